/*
 * Records the player's view pose and sprite once per physics step while isRecording is set.
 * StopRecord turns the recording into a looping ghost. Start must first find the object tagged
 * Player. MakeGhost keeps only recordings longer than 100 samples. It appends a path from the last
 * pose back to the first, spawns the ghost prefab, hands it the list and parents it here. Shorter
 * recordings are dropped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ghosts
{
    public class GhostMaker : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public bool isRecording = false;
  
        private List<GhostInTimeDatum> _ghostInTimeData;
        private GameObject _player;
        private Transform _playerView;
        private SpriteRenderer _playerSprite;
 

        void Start()
        {
            _ghostInTimeData = new List<GhostInTimeDatum>();
            _player = GameObject.FindWithTag("Player");
            // The tagged player must carry PlayerController3D, and its view must have a
            // SpriteRenderer.
            _playerView = _player.GetComponent<PlayerController3D>().view;
            _playerSprite = _playerView.GetComponent<SpriteRenderer>();
        }
    
        /// <summary>
        /// Sampling in FixedUpdate gives one datum per fixed step, which GhostBody relies on to
        /// turn time into an index.
        /// </summary>
        void FixedUpdate()
        {
            if (isRecording)
            { 
                Record();
            }
        }

        void Record()
        {
            _ghostInTimeData.Add(new GhostInTimeDatum(_playerView.position, _playerView.rotation, _playerSprite.sprite));
        }

        public void StartRecord()
        {
            isRecording = true;
        }

        public void StopRecord()
        {
            isRecording = false;
            MakeGhost();
        }

        void MakeGhost()
        {
            // This also ensures indices 0, 1, Count-2 and Count-1 exist.
            if (_ghostInTimeData.Count > 100)
            {   
                var a0 = _ghostInTimeData[0].position;
                var a1 = _ghostInTimeData[1].position;
                var b0 = _ghostInTimeData[_ghostInTimeData.Count-1].position;
                var b1 = _ghostInTimeData[_ghostInTimeData.Count-2].position;
                // Speed is the average distance covered by the first and last steps, in units per
                // sample.
                float speed = (Vector3.Distance(a0,a1)+ Vector3.Distance(b0,b1))/2;

                var deltaPosition = b0 - a0;
                // E.g. a 3-unit gap at 0.1 units per step gives 30 steps. The path back takes at most
                // as many steps as the lap, so standing still at both ends cannot stretch it endlessly.
                int numOfLoopIterations = (int)Mathf.Min(deltaPosition.magnitude / speed, _ghostInTimeData.Count);

                var b = _ghostInTimeData[_ghostInTimeData.Count - 1].rotation;
                var a = _ghostInTimeData[0].rotation;
                // The loop runs i from 1 to numOfLoopIterations-3. For 30 steps it adds 27 samples
                // at fractions 1/29 to 27/29, stopping short of the first pose.
                for (int i = 1; i < numOfLoopIterations-2; i++)
                {
                    float biasedValue = (float)i / (numOfLoopIterations-1);
                    // Position moves linearly back, while rotation eases in and out on a sine
                    // curve.
                    float nonLinearBiasedValue = LeanTween.easeInOutSine(0, 1, biasedValue);
                    var newPosition = Vector3.Lerp(b0, a0, biasedValue);
                    var newRotation = Quaternion.Slerp(b, a, nonLinearBiasedValue);
                    // The return path reuses the sprite the player shows at the time StopRecord is
                    // called.
                    _ghostInTimeData.Add(new GhostInTimeDatum(newPosition, newRotation, _playerSprite.sprite));
                }

                GameObject ghost = Instantiate(ghostPrefab, _ghostInTimeData[0].position, _ghostInTimeData[0].rotation);
                // The ghost keeps this list itself, so a fresh list is created below for the next
                // recording.
                ghost.GetComponent<GhostBody>().GhostInTimeData = _ghostInTimeData;
                ghost.transform.parent = gameObject.transform;
            }

            _ghostInTimeData = new List<GhostInTimeDatum>();
        }

        public void CancelRecord()
        {
            isRecording = false;
            // Cancelling clears the samples without making a ghost.
            _ghostInTimeData.Clear();
        }
    }
}
