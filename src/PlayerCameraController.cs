/*
 * A third-person camera that trails a rigidbody. In Start it records its offset and detaches from
 * its parent. Each LateUpdate it smooths toward an offset from the target, caps its distance,
 * keeps clear of the ground and blends its rotation toward the target's heading.
 */
using Tiger.Util;
using UnityEngine;

public class PlayerCameraController : MonoBehaviour
{
    private Rigidbody _rb;
    public Transform target;
    public Transform view;

    [SerializeField] private Vector3 _offset;
    private Vector3 _velocity;

    public float maxDistance = 20f;
    public float minimumHeight = 0.5f;
    public float smoothTime = 0.1f;
    public float deathHeight = -50f;

    private void Start()
    {
        _rb = GetComponentInParent<Rigidbody>();
        target = _rb.transform;
        view = GetComponentInParent<SpriteRenderer>().transform;
        _offset = transform.localPosition;
        // The local position is saved as the offset before detaching, so the camera no longer
        // inherits the parent's transform.
        transform.SetParent(null);
    }

    private void EnsureMinimumHeight(ref Vector3 new_pos)
    {
        Vector3 down = -view.up;
        // The ray starts 3 units above new_pos along the view's up, runs 6 units down and only
        // tests layer mask 1. For example, a hit at distance 3.2 means a height of 0.2; with
        // minimumHeight 0.5, the camera is pushed up 0.3.
        if (Physics.Raycast(new Ray(new_pos - down * 3, down), out RaycastHit hit, 6f, 1))
        {
            float height = hit.distance - 3;
            if (height < minimumHeight)
                new_pos -= down * (minimumHeight - height);
        }
    }

    private void LateUpdate()
    {
        // Determine what is/will be the position.
        Vector3 current_pos = transform.position;
        Vector3 target_pos = target.position;
        // The offset's x is ignored: y follows the target's up and z follows its forward.
        Vector3 correct_offset = target.up * _offset.y + target.forward * _offset.z;
        Vector3 new_pos = Vector3.SmoothDamp(current_pos, target_pos + correct_offset, ref _velocity, smoothTime, 100f);

        // Check distance
        Vector3 diff_vector = target_pos - new_pos;
        float diff = diff_vector.magnitude;
        if (diff > maxDistance)
        {
            // This places the camera on the same line at exactly maxDistance. For example, a
            // camera 25 away with maxDistance 20 has the vector scaled by 0.8.
            diff_vector *= maxDistance / diff;
            new_pos = target_pos - diff_vector;
        }

        EnsureMinimumHeight(ref new_pos);
        
        // Once the target drops below deathHeight, the camera looks from its current position
        // toward the world origin instead of along the heading.
        Vector3 forward = target_pos.y > deathHeight ? target.forward : Vector3.zero - current_pos;
        Quaternion cameraAngle = Filter.FIRSQ(transform.rotation, Quaternion.LookRotation(forward, view.up), 0.9f);

        transform.SetPositionAndRotation(new_pos, cameraAngle);
    }
}
