/*
 * Replays a recorded list of poses as a looping ghost. Each frame it advances a playback clock,
 * turns it into a sample index at the fixed physics step, and blends position and rotation from
 * that sample toward the next one. Each sample's sprite is mapped through two dictionaries onto a
 * back renderer and a side renderer, and each renderer fades by how squarely it faces the main
 * camera. GhostInTimeData is assigned from outside after the ghost is instantiated, and Start
 * caches the camera and trail.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;

namespace Ghosts
{
    public class GhostBody : SerializedMonoBehaviour
    {
        public GameObject spawnEffect;
        public bool waitBeforeRepeat;
        public float playbackSpeed = 0.8f;
        public float kickSpeed = 200.0f;
        public bool repeatPlayback = true;
        public bool playbackComplete = false;

        public List<GhostInTimeDatum> GhostInTimeData { get; set; } = new List<GhostInTimeDatum>();
        public SpriteRenderer backView;
        public SpriteRenderer sideView;

        int _playbackIndex;
        Camera _cam;
        Rigidbody _rb;
        TrailRenderer _trail;
        float _waitTimeBeforeRepeat;
        float _playbackTime;

        public Dictionary<Sprite, Sprite> lookupBack;
        public Dictionary<Sprite, Sprite> lookupSide;
    
        void Start()
        {
            _rb = GetComponent<Rigidbody>();
            _cam = Camera.main;
            _trail = GetComponentInChildren<TrailRenderer>();

            // The trail stays off until playback moves past the first sample, so no streak is
            // drawn from the spawn point.
            _trail.emitting = false;

            // The spawn effect appears one unit along the ghost's up axis and is parented to it,
            // so it moves with the ghost.
            Instantiate(spawnEffect, transform.position + transform.up, transform.rotation, transform);
        }
    
        void Update()
        {
            _playbackTime += Time.deltaTime * playbackSpeed;
            // Samples are one fixed step apart, so the clock divided by fixedDeltaTime gives the
            // sample index. For example, a clock of 0.05 with a step of 0.02 gives 2.5: index 2,
            // and lerp 0.5 on the next line.
            _playbackIndex = ((int)(_playbackTime / Time.fixedDeltaTime)) % GhostInTimeData.Count;
            float lerp = (_playbackTime / Time.fixedDeltaTime) % 1;
            Playback(lerp);
        }

        private void Playback(float lerp)
        {
            if (playbackComplete || GhostInTimeData.IsNullOrEmpty())
            {
                // The wait counts down by fixedDeltaTime on each Update call, not by the frame
                // time.
                _waitTimeBeforeRepeat -= Time.fixedDeltaTime;        
                if (!repeatPlayback || _waitTimeBeforeRepeat > 0) return;
            
                playbackComplete = false;
                _playbackIndex = 0;
                if (waitBeforeRepeat)
                {
                    _trail.emitting = false;
                }
            }
        
            var datumA = GhostInTimeData[_playbackIndex];
            // The next index wraps to 0, so the last sample blends back into the first and closes
            // the loop.
            var datumB = GhostInTimeData[(_playbackIndex+1)%GhostInTimeData.Count];
        
            Vector3 translation = Vector3.Lerp(datumA.position, datumB.position, lerp);
            Quaternion rotation = Quaternion.Slerp(datumA.rotation, datumB.rotation, lerp);
            transform.SetPositionAndRotation(translation, rotation);

            // Every recorded sprite must be a key in both lookups, or the dictionary indexer
            // throws.
            backView.sprite = lookupBack[datumA.sprite];
            sideView.sprite = lookupSide[datumA.sprite];
        
            var camForward = _cam.transform.forward;
            // Alpha is the absolute dot product, so it is 1 when facing toward or away from the
            // camera and 0 when side-on. The side view uses the right axis, so the two views
            // crossfade; at 45 degrees both are about 0.71.
            backView.color = new Color(1,1,1,Mathf.Abs( Vector3.Dot(transform.forward, camForward)));
            sideView.color = new Color(1,1,1,Mathf.Abs( Vector3.Dot(transform.right, camForward)));
        
            if (_playbackIndex > 0)
            {
                _trail.emitting = true;
            }
            if (_playbackIndex >= GhostInTimeData.Count)
            {
                playbackComplete = true;
                if (waitBeforeRepeat)
                {
                    // Waiting for the trail's lifetime lets the old trail fade before the next
                    // pass.
                    _waitTimeBeforeRepeat = _trail.time;
                }
            }
        }
    }
}
