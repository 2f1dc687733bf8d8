/*
 * Drives a skating rigidbody from player input messages. Move input turns the body with torque,
 * which is weaker in the air. Skoots, which are left or right pushes, build up over skootDuration
 * in Update and are applied as force in FixedUpdate while grounded. The build state also drives
 * the sprite animator and the ControllerUI progress display, and grounding comes from
 * SkatingMomentumTransfer.
 */
using Tiger.Util;
using UnityEngine;
using UnityEngine.InputSystem;

[SelectionBase]
public class PlayerController3D : MonoBehaviour
{
    public float acceleration = 10f;
    public float skootDuration = 1f;
    public float torque = 0.5f;
    public float airControl = 0.3f;
    public float skootBuildForceForward = 5f;
    public float skootBuildForceSideways = 2f;
    [Range(0, 1)]
    public float skootExponent = 0.2f;

    Rigidbody _rigidbody;
    Vector3 _move;
    public Transform view;

    public float skootBuildTime = 0;
    const float SkootEpsilon = 0.1f;

    [SerializeField]
    float skootInput = 0;
    [SerializeField]
    float turnInput = 0;
    [SerializeField]
    int lastInput = 0;
    [SerializeField]
    float smoothedInput;

    private SkatingMomentumTransfer _momentum;

    [SerializeField]
    private bool isGrounded;

    public Animator playerSpriteAnimator;

    public ControllerUI controllerUI;
    
    private Vector3 _spawnPosition;
    private Quaternion _spawnRotation;

    private void Awake()
    {
        // The spawn pose is recorded in Awake so OnResetPlayer can restore it later.
        _spawnPosition = transform.position;
        _spawnRotation = transform.rotation;
    }

    void Start()
    {
        _momentum = GetComponent<SkatingMomentumTransfer>();
        _rigidbody = GetComponent<Rigidbody>();
        controllerUI = FindObjectOfType<ControllerUI>();
        isGrounded = _momentum.Grounded;
    }

    void OnInteract(InputValue value)
    {
    }

    void OnMove(InputValue value)
    {
        _move = value.Get<Vector2>();
        // Stick y is moved to z so the input lies on the ground plane. turnInput keeps the raw x
        // from before normalization.
        _move.z = _move.y;
        _move.y = 0;
        turnInput = _move.x;
        if (_move.sqrMagnitude > 1f)
            _move.Normalize();
    }

    void OnSkootL(InputValue value)
    {
        OnSkoot(-1);
    }

    void OnSkootR(InputValue value)
    {
        OnSkoot(1);
    }

    void OnSkoot(int input)
    {
        // A skoot is accepted when there is no earlier side, when it switches side, or when no
        // build is in progress. Repeating the same side mid-build is ignored, and accepting a
        // nonzero side restarts the build from zero.
        if (input * lastInput <= 0 || skootBuildTime == 0)
        {
            if (input != 0)
            {
                lastInput = input;
                skootBuildTime = 0;
            }

            skootInput = input;
            playerSpriteAnimator.SetFloat("skootValue", _momentum.Grounded ? input : 0);
        }
    }

    void OnResetPlayer(InputValue value)
    {
        transform.position = _spawnPosition;
        transform.rotation = _spawnRotation;
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
    }


    private void Update()
    {
        // When the build reaches 1, the skoot ends and smoothedInput goes through Filter.FIR with
        // target 0. Once it falls below SkootEpsilon, all skoot state resets, which lets the same
        // side skoot again.
        if (skootInput == 0 || skootBuildTime >= 1)
        {
            skootInput = 0;
            smoothedInput = Filter.FIR(smoothedInput, 0f, 0.9f);
            if (Mathf.Abs(smoothedInput) < SkootEpsilon)
            {
                skootBuildTime = 0;
                smoothedInput = 0;
                lastInput = 0;
            }
            if (Mathf.Abs(smoothedInput) < 0.5f)
            {
                playerSpriteAnimator.SetFloat("skootValue", 0f);
            }
        }
        else
        {
            skootBuildTime += Time.deltaTime / skootDuration;
            skootBuildTime = Mathf.Clamp01(skootBuildTime);
            // For example, with skootDuration 1, half a second in gives a build of 0.5 and
            // smoothedInput of about ±0.81, which is sqrt(0.65). At full build it reaches
            // sqrt(1.3), about 1.14.
            smoothedInput = skootInput * Mathf.Sqrt(skootBuildTime * 1.3f);
        }

        isGrounded = _momentum.Grounded;
        if (!_momentum.Grounded)
        {
            playerSpriteAnimator.SetFloat("skootValue", 0f);
        }
    }

    void FixedUpdate()
    {
        // turnInput is the raw stick x, so torque grows linearly with the stick.
        _rigidbody.AddRelativeTorque(Vector3.up * turnInput * (_momentum.Grounded ? torque : airControl));

        if (_momentum.Grounded && Mathf.Abs(skootInput) > SkootEpsilon)
        {
            // The sideways force carries the skoot's sign, while the forward force uses its
            // magnitude, so both sides push forward.
            Vector3 force = view.right * (smoothedInput * skootBuildForceSideways) +
                            view.forward * (Mathf.Abs(smoothedInput) * skootBuildForceForward);

            // With skootExponent 0.2, a build of 0.5 scales the force by about 0.87, so most of
            // the push arrives early in the build.
            _rigidbody.AddForce(force * Mathf.Pow(skootBuildTime, skootExponent));
        }
        
        if (_momentum.Grounded)
        {
            // The UI shows zero progress while airborne but keeps the last side.
            controllerUI.SetSkootProgress(skootBuildTime, lastInput);
        }
        else
        {
            controllerUI.SetSkootProgress(0, lastInput);
        }
    }

    public float GetControllerInput()
    {
        return skootInput;
    }

    public float GetSkootBuildTime()
    {
        return skootBuildTime;
    }
}
