using UnityEngine;

namespace Tiger.Audio
{
    /// <summary>
    /// A sound asset: each play picks one of its clips.
    /// </summary>
    public class AudioEvent : ScriptableObject
    {
        public AudioClip[] clips;

        public void Play(AudioSource source)
        {
            Play(source, 0f);
        }

        public void Play(AudioSource source, float delay)
        {
            source.clip = clips[Random.Range(0, clips.Length)];
            source.PlayDelayed(delay);
        }

        /// <summary>
        /// Plays on a copy of the prefab placed at the position, removed once the clip has ended.
        /// </summary>
        public void PlayAtPoint(Vector3 position, AudioSource sourcePrefab, float delay)
        {
            AudioSource source = Instantiate(sourcePrefab, position, Quaternion.identity);
            Play(source, delay);
            Destroy(source.gameObject, delay + source.clip.length);
        }
    }
}
