/*
 * Turns sideways skating motion into speed along the view's forward direction. Contact with layer
 * 0 refreshes a ground timer, and while it runs each physics step takes speed away in proportion
 * to the velocity along view.right and adds that same amount along view.forward.
 */
using UnityEngine;

public class SkatingMomentumTransfer : MonoBehaviour
{
    public float trimX = 15f;
    public float minSpeed = 1f;

    public float timeBeforeAirborne = 0.2f;

    Rigidbody _rigidbody;

    bool _grounded;
    float _groundTime;
    public bool Grounded => _grounded;

    public Transform view;

    // Start is called before the first frame update
    void Start()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        // Ground status lasts timeBeforeAirborne seconds after the last ground contact.
        _groundTime -= Time.fixedDeltaTime;
        _grounded = _groundTime > 0;
        if (_grounded)
        {

            Vector3 vel = _rigidbody.velocity;
            float speed = vel.magnitude;
            if (speed > minSpeed)
            {
                Vector3 dir = vel.normalized;

                float dotX = Vector3.Dot(view.right, vel);
                // With trimX 15, a sideways speed of 2 and a 0.02 step, trim is 0.6.
                float trim = trimX * Mathf.Abs(dotX) * Time.deltaTime;

                float newSpeed = speed - trim;

                Vector3 xVel = trim * view.forward;
                Vector3 yVel = newSpeed * dir;

                _rigidbody.velocity = xVel + yVel;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Enter reuses the stay logic so the first contact also resets the timer.
        OnCollisionStay(collision);
    }

    private void OnCollisionStay(Collision collision)
    {
        bool isGround = collision.gameObject.layer == 0;
        _grounded |= isGround;
        if (isGround)
        {
            _groundTime = this.timeBeforeAirborne;
        }
    }
}
