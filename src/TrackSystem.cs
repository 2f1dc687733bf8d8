/*
 * Keeps a fixed window of chained Track sections and recycles them. Awake creates and chains
 * trackCount sections. SetupFirstTrack and SetupNextTrack both return the current first section
 * after lowering the system by that section's curve radius.
 */
using UnityEngine;

public class TrackSystem : MonoBehaviour
{
    public Track trackPrefab;
    public int trackCount;

    Track[] _tracks;

    private void Awake()
    {
        _tracks = new Track[trackCount];
        for (int i = 0; i < _tracks.Length; i++)
        {
            Track t = _tracks[i] = Instantiate(trackPrefab);
            t.transform.SetParent(transform, false);
            t.Generate();
            // The first section has nothing to attach to, and each later one is chained to its
            // predecessor.
            if (i > 0)
            {
                t.AlignWith(_tracks[i - 1]);
            }
        }
    }

    public Track SetupFirstTrack()
    {
        transform.localPosition = new Vector3(0, -_tracks[0].CurveRadius);
        return _tracks[0];
    }

    public Track SetupNextTrack()
    {
        // The oldest section moves to the end, is regenerated and is chained onto the new
        // second-to-last section. This needs at least two sections.
        ShiftTracks();
        AlignNextTrackWithOrigin();
        _tracks[^1].Generate();
        _tracks[^1].AlignWith(_tracks[_tracks.Length - 2]);
        transform.localPosition = new Vector3(0, -_tracks[0].CurveRadius);
        return _tracks[0];
    }

    private void ShiftTracks()
    {
        Track temp = _tracks[0];
        for (int i = 1; i < _tracks.Length; i++)
        {
            _tracks[i - 1] = _tracks[i];
        }

        // The former first section becomes the last one, ready to be regenerated.
        _tracks[^1] = temp;
    }

    private void AlignNextTrackWithOrigin()
    {
        // The other sections are parented to the new first section, so they move with it when its
        // local pose is reset to identity and the chain stays intact. They are then returned to
        // the system with their world poses kept.
        Transform originTrack = _tracks[0].transform;
        for (int i = 1; i < _tracks.Length; i++)
        {
            _tracks[i].transform.SetParent(originTrack);
        }
        originTrack.localPosition = Vector3.zero;
        originTrack.localRotation = Quaternion.identity;
        for (int i = 1; i < _tracks.Length; i++)
        {
            _tracks[i].transform.SetParent(transform);
        }
    }
}
