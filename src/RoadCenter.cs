/*
 * Flies a target transform through camera buoys, which are the children whose names contain
 * "Buoy", as a looping cutscene. Nothing moves until BeginCutscene. After that, Update advances a
 * playback clock: its whole part picks the buoy being approached, and its fraction eases position
 * and rotation away from the previous buoy.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadCenter : MonoBehaviour
{
    public List<Transform> cameraBuoys;
    public Transform target;

    private Transform _oldBuoy;
    private Transform _newBuoy;
    
    private float _playbackTime = 0;
    private float _playbackLerp = 0;
    private int _playbackIndex = 0;

    public float cameraSpeed = 0.5f;

    private int _newBuoyIndex = 0;
    private int _oldBuoyIndex = 0;
    
    // Start is called before the first frame update
    void Start()
    {
        cameraBuoys = GetCameraBuoys();
        // int.MinValue marks the cutscene as not started, so Update returns early until
        // BeginCutscene runs.
        _oldBuoyIndex = int.MinValue;
    }

    public void BeginCutscene()
    {
        _playbackIndex = 0;
        _playbackTime = 0;
        _newBuoyIndex = 0;
        // Index -1 makes the first leg start from the main camera's transform instead of from a
        // buoy.
        _oldBuoyIndex = -1;
        _oldBuoy = Camera.main.transform;
    }

    private List<Transform> GetCameraBuoys()
    {
        List<Transform> cameraBuoys = new List<Transform>();
        
        foreach (Transform child in transform)
        {
            if (child.name.Contains("Buoy"))
            {
                cameraBuoys.Add(child);
            }
        }

        return cameraBuoys;
    }

    private void Interpolate()
    {
        if (_oldBuoyIndex >= 0)
            _oldBuoy = cameraBuoys[_oldBuoyIndex];
        
        _newBuoy = cameraBuoys[_newBuoyIndex];

        // Both position and rotation use the same sine ease, so they start and end slowly
        // together.
        Vector3 position = Vector3.Lerp(_oldBuoy.position, _newBuoy.position, LeanTween.easeInOutSine(0, 1, _playbackLerp));
        Quaternion rotation = Quaternion.Slerp(_oldBuoy.rotation, _newBuoy.rotation, LeanTween.easeInOutSine(0, 1, _playbackLerp));
        target.SetPositionAndRotation(position, rotation);
    }
    
    // Update is called once per frame
    void Update()
    {
        if (_oldBuoyIndex == int.MinValue)
            return;

        _playbackTime += Time.deltaTime * cameraSpeed;
        _playbackLerp = _playbackTime % 1;
        // For example, with 4 buoys, a playbackTime of 5.3 gives leg index 1 and a lerp of 0.3.
        // With cameraSpeed 0.5, each leg takes 2 seconds. An empty buoy list makes the modulo
        // throw.
        _playbackIndex = ((int)_playbackTime) % cameraBuoys.Count;
        
        if (_playbackIndex != _newBuoyIndex)
        {
            // When the index changes, the previous target becomes the new start, so after the last
            // buoy the path wraps back to the first.
            _oldBuoyIndex = _newBuoyIndex;
            _newBuoyIndex = _playbackIndex;
        }
        
        Interpolate();
    }
}
