/*
 * A simple 2D rigidbody mover. Move input pushes on every physics step, and an interact press
 * queues one upward impulse.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController2D : MonoBehaviour
{
    public float acceleration = 10f;
    public float jumpImpulse = 20f;
    
    Rigidbody2D _rigidbody;
    Vector2 _move;
    bool _jump;

    void Start()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
    }

    void OnMove(InputValue value)
    {
        _move = value.Get<Vector2>();
        // Diagonal input longer than 1 is cut to length 1, so diagonals push no harder than
        // straight input.
        if (_move.sqrMagnitude > 1f)
            _move.Normalize();
    }

    void OnInteract(InputValue value)
    {
        // The flag is consumed in FixedUpdate, so the impulse is applied once, on the next physics
        // step.
        _jump = true;
    }

    void FixedUpdate()
    {
        _rigidbody.AddForce(_move * acceleration);

        if (_jump)
        {
            _rigidbody.AddForce(Vector2.up * jumpImpulse, ForceMode2D.Impulse);
            _jump = false;
        }
    }
}
