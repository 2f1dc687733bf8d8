/*
 * Plays skating sounds for a body whose SkatingMomentumTransfer reports whether it is grounded.
 * Skoot input messages trigger push sounds on the left or right source. Update watches for changes
 * in grounding and plays jump and land sounds on the middle source.
 */
using Tiger.Audio;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlaySkateSounds : MonoBehaviour
{
    public AudioEvent skootSounds;
    public AudioEvent jumpSounds;
    public AudioEvent landSounds;

    public AudioSource _sourceM;
    public AudioSource _sourceR;
    public AudioSource _sourceL;
    private SkatingMomentumTransfer _momentum;
    
    private bool lastGround = false;
    // Start is called before the first frame update
    void Start()
    {
        _momentum = GetComponent<SkatingMomentumTransfer>();
    }

    void OnSkootL(InputValue value)
    {
        OnSkoot(-1);
    }
    
    void OnSkootR(InputValue value)
    {
        OnSkoot(1);
    }

    public void OnSkoot(int input)
    {
        // Push sounds play only while grounded. A side's sound is not restarted while that side's
        // source is still playing.
        if (_momentum.Grounded)
        {
            if (input > 0 && !_sourceR.isPlaying)
            {
                skootSounds.Play(_sourceR);
            }
            
            if (input < 0 && !_sourceL.isPlaying)
            {
                skootSounds.Play(_sourceL);
            }
        }
    }

    public void Update()
    {
        // lastGround starts false, so a body that is already grounded on its first frame gets a
        // land sound. Each change of grounding plays exactly one sound.
        if (!lastGround && _momentum.Grounded)
        {
            landSounds.Play(_sourceM);
        }
        else if (lastGround && !_momentum.Grounded)
        {
            jumpSounds.Play(_sourceM);
        }

        lastGround = _momentum.Grounded;
    }
}
