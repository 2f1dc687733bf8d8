/*
 * Turns the view so its up axis follows the touched surface's normal while it faces along the main
 * camera's forward. Collisions store a normal in _lastNormal, and Update uses and clears it, so
 * the view turns only after a contact.
 */
using Tiger.Util;
using UnityEngine;

public class AlignSpriteWithCollisionNormal : MonoBehaviour
{
	private Rigidbody _rigidbody;
public Transform view;

    private Vector3 _lastNormal;
    private Transform _cam;
    void Start()
    {
	    _rigidbody = GetComponent<Rigidbody>();
	    _cam = Camera.main.transform;
    }

    private void OnCollisionEnter(Collision collision)
    {
	    OnCollisionStay(collision);
    }

    void OnCollisionStay(Collision collision)
    {
	    if(collision.gameObject.layer == 0)
	    {
		    var point = collision.GetContact(0).point;
		    var dir = -collision.GetContact(0).normal;
		    // Starts the ray one unit back from the contact, so the 2-unit ray, which tests only
		    // this collider, crosses the surface.
		    point -= dir;
		    if (collision.collider.Raycast(new Ray(point, dir), out RaycastHit hit, 2f))
		    {
			    _lastNormal = hit.normal;
		    }
	    }
    }

    void Update()
    {
	    if(_lastNormal != Vector3.zero)
	    {
		    view.rotation = Filter.FIRSQ(view.rotation, Quaternion.LookRotation(_cam.forward, _lastNormal), 0.9f);
		    Debug.DrawLine(transform.position, transform.position + _lastNormal * 2);
		    _lastNormal = Vector3.zero;
	    }
    }
}
