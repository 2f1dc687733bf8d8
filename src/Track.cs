/*
 * Generates one randomly sized curved tube section and chains it onto another section. Generate
 * picks a curve radius and a segment count within the configured ranges and rebuilds the mesh.
 * AlignWith then parents, rotates and offsets this section so its start meets the previous
 * section's end. CurveRadius and CurveAngle hold meaningful values only after Generate has run.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class Track : MonoBehaviour
{
    public float trackRadius;
    public int trackSegmentCount;

    public float arcDistance;

    public bool isRing;
    public bool isInner;

    public float minCurveRadius, maxCurveRadius;
    public int minCurveSegmentCount, maxCurveSegmentCount;

    private Mesh _mesh;
    private Vector3[] _vertices;
    private int[] _triangles;

    private float _curveAngle, _curveRadius;
    private int _curveSegmentCount;
    private float _relativeRotation;

    public float CurveRadius => _curveRadius;
    public float CurveAngle => _curveAngle;
    public float RelativeRotation => _relativeRotation;

    private void Awake()
    {
        GetComponent<MeshFilter>().mesh = _mesh = new Mesh();
        _mesh.name = "Track";
    }
    
    public void Generate()
    {
        _curveRadius = Random.Range(minCurveRadius, maxCurveRadius);
        // The maximum is made inclusive by adding 1, because the integer overload of Random.Range
        // excludes its upper bound.
        _curveSegmentCount = Random.Range(minCurveSegmentCount, maxCurveSegmentCount + 1);

        _mesh.Clear();
        SetVertices();
        SetTriangles();
        _mesh.RecalculateNormals();
    }
    
    Vector3 GetPointOnTorus(float u, float v)
    {
        Vector3 p;
        float r = (_curveRadius + trackRadius * Mathf.Cos(v));
        p.x = r * Mathf.Sin(u);
        p.y = r * Mathf.Cos(u);
        p.z = trackRadius * Mathf.Sin(v);
        return p;
    }

    private void SetVertices()
    {
        _vertices = new Vector3[trackSegmentCount * _curveSegmentCount * 4];
        float step = 0;
        // A ring closes a full circle. Otherwise each segment covers arcDistance of arc length;
        // for example, arcDistance 2 on radius 10 gives 0.2 rad per segment, and 5 segments span 1
        // rad, about 57.3 degrees.
        if (isRing)
            step = 2f * Mathf.PI / _curveSegmentCount;
        else
            step = arcDistance / _curveRadius;
        
        // The total bend is stored in degrees for AlignWith.
        _curveAngle = step * _curveSegmentCount * Mathf.Rad2Deg;
        CreateFirstQuadRing(step);
        int t = trackSegmentCount * 4;
        for (int u = 2, i = t; u <= _curveSegmentCount; u++, i += t)
        {
            CreateQuadRing(u * step, i);
        }
        _mesh.vertices = _vertices;
    }

    private void CreateFirstQuadRing(float u)
    {
        float vStep = 2f * Mathf.PI / trackSegmentCount;

        Vector3 vertexA = GetPointOnTorus(0f, 0f);
        Vector3 vertexB = GetPointOnTorus(u, 0f);
        // Vertices i and i+1 lie on the start angle and i+2 and i+3 on angle u, at consecutive
        // tube angles.
        for (int v = 1, i = 0; v <= trackSegmentCount; v++, i += 4)
        {
            _vertices[i] = vertexA;
            vertexA = GetPointOnTorus(0f, v * vStep);
            _vertices[i + 1] = vertexA;
            _vertices[i + 2] = vertexB;
            vertexB = GetPointOnTorus(u, v * vStep);
            _vertices[i + 3] = vertexB;
        }
    }

    private void CreateQuadRing(float u, int i)
    {
        float vStep = 2f * Mathf.PI / trackSegmentCount;

        int ringOffset = trackSegmentCount * 4;

        Vector3 vertex = GetPointOnTorus(u, 0f);
        for (int v = 1; v <= trackSegmentCount; v++, i += 4)
        {
            // This ring reuses the previous ring's end vertices as its start, so the rings join
            // exactly.
            _vertices[i] = _vertices[i - ringOffset + 2];
            _vertices[i + 1] = _vertices[i - ringOffset + 3];
            _vertices[i + 2] = vertex;
            vertex = GetPointOnTorus(u, v * vStep);
            _vertices[i + 3] = vertex;
        }
    }

    public void AlignWith(Track track)
    {
        // The result is a random whole number of steps of 360/trackSegmentCount degrees, drawn
        // from 0 to _curveSegmentCount - 1.
        _relativeRotation = Random.Range(0, _curveSegmentCount) * 360f / trackSegmentCount;

        transform.SetParent(track.transform, false);
        transform.localPosition = Vector3.zero;
        // Rotating by the previous section's curve angle around z carries its +y start direction
        // to its end.
        transform.localRotation =
            Quaternion.Euler(0f, 0f, -track._curveAngle);
        // First this moves out to the previous tube's centre line at its end. It then twists
        // around the local x axis, which is the tangent there, and steps back by this section's
        // own radius so that this section's start lands on that point.
        transform.Translate(0f, track._curveRadius, 0f);
        transform.Rotate(_relativeRotation, 0f, 0f);
        transform.Translate(0f, -_curveRadius, 0f);
        // Reparenting with the world pose kept leaves all sections as siblings under the system,
        // and the scale is reset to one.
        transform.SetParent(track.transform.parent);
        transform.localScale = Vector3.one;
    }
    
    private void SetTriangles()
    {
        _triangles = new int[trackSegmentCount * _curveSegmentCount * 6];
        int t1, t2;
        // Inner sections reverse the triangle winding, which flips which side the faces point to.
        if (!isInner)
        {
            t1 = 1;
            t2 = 2;
        }
        else
        {
            t1 = 2;
            t2 = 1;
        }
        for (int t = 0, v = 0; t < _triangles.Length; t += 6, v += 4)
        {
            _triangles[t] = v;
            // Each quad becomes two triangles that share the diagonal from v+1 to v+2.
            _triangles[t + 4] = v + t1;
            _triangles[t + 1] = _triangles[t + 4];
            _triangles[t + 3] = v + t2;
            _triangles[t + 2] = _triangles[t + 3];
            _triangles[t + 5] = v + 3;
        }
        _mesh.triangles = _triangles;
    }
}
