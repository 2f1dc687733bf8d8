using Tiger.Audio;
using UnityEngine;

/// <summary>
/// RequireComponent guarantees an AudioSource, so the lookup in Start never returns null.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PlaySoundOnCollision : MonoBehaviour {

    public string collisionTag = "Player";

    public AudioEvent soundEffect; // The sound to play

    private AudioSource _source; // The AudioSource component attached to this GameObject

    private void Start() {
        // Get the AudioSource component attached to this GameObject
        _source = this.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Unity calls this only when one of the two colliders is a trigger.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag(collisionTag)) {
            soundEffect.Play(_source, 0f);
        }
    }
}
