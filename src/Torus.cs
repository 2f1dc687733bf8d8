/*
 * Builds a torus or partial torus mesh in both edit and play mode, and also assigns it to the
 * MeshCollider. Awake creates the mesh, and setting rerender in the Inspector makes Update rebuild
 * it once. Vertices come from GetPointOnTorus, with u running around the main curve and v around
 * the pipe. They are laid out four per quad with no sharing, and the triangles index those quads
 * in the same order.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Torus : MonoBehaviour
{

    [SerializeField]
    public bool rerender = false;
    
    public float curveRadius;
    public float pipeRadius;

    public int curveSegmentCount;
    public int pipeSegmentCount;
    public float curveCircumferencePercentage = 100f;
    public float pipeCircumferencePercentage = 100f;

    public bool isOuterTorus = true;


    private Mesh _mesh;
    private Vector3[] _vertices;
    private int[] _triangles;

    private MeshCollider _meshCollider;

    private void Awake()
    {
        _mesh = new Mesh();
        
        GetComponent<MeshFilter>().mesh = _mesh;
        _mesh.name = "Torus";
        
        _meshCollider = gameObject.GetComponent<MeshCollider>();

        SetVertices();
        SetTriangles();
        _mesh.RecalculateNormals();

        _meshCollider.sharedMesh = _mesh;
    }
    
    private void Update()
    {
        if (rerender)
        {
            Rerender();
        }
    }

    public void Rerender()
    {
        SetVertices();
        SetTriangles();
        _mesh.RecalculateNormals();
        _meshCollider.sharedMesh = _mesh;
            
        rerender = false;
    }
    
    private void SetVertices()
    {
        // When either count is not positive, nothing is rebuilt, and the old vertices stay in the
        // mesh.
        if (pipeSegmentCount <= 0 || curveSegmentCount <= 0)
            return;
        
        // Each quad gets four vertices of its own; for example, 4 pipe segments by 3 curve
        // segments gives 48 vertices.
        _vertices = new Vector3[pipeSegmentCount * curveSegmentCount * 4];
        // This is the angle per curve segment. At 100 percent the curve spans a full circle, so 50
        // percent with 8 segments gives π/8 per segment.
        float step = Mathf.PI * 2f * (curveCircumferencePercentage / 100f) / curveSegmentCount;

        CreateFirstQuadRing(step);
        int t = pipeSegmentCount * 4;
        // Ring u spans angles from (u-1)·step to u·step and starts t vertices after the previous
        // ring.
        for (int u = 2, i = t; u <= curveSegmentCount; u++, i += t) {
            CreateQuadRing(u * step, i);
        }
        _mesh.Clear();
        _mesh.vertices = _vertices;
    }

    /// <summary>
    /// Quad layout: i and i+1 lie at the ring's start angle on consecutive pipe angles, and i+2 and
    /// i+3 lie at its end angle.
    /// </summary>
    void CreateFirstQuadRing (float u) {
        float vStep = Mathf.PI * 2f * (pipeCircumferencePercentage / 100f) / pipeSegmentCount;

        Vector3 vertexA = GetPointOnTorus(0f, 0f);
        Vector3 vertexB = GetPointOnTorus(u, 0f);
        for (int v = 1, i = 0; v <= pipeSegmentCount; v++, i += 4) {
            _vertices[i] = vertexA;
            vertexA = GetPointOnTorus(0f, v * vStep);
            _vertices[i + 1] = vertexA;
            _vertices[i + 2] = vertexB;
            vertexB = GetPointOnTorus(u, v * vStep);
            _vertices[i + 3] = vertexB;
        }
    }

    void CreateQuadRing (float u, int i) {
        float vStep = Mathf.PI * 2f * (pipeCircumferencePercentage / 100f) / pipeSegmentCount;

        int ringOffset = pipeSegmentCount * 4;

        Vector3 vertex = GetPointOnTorus(u, 0f);
        for (int v = 1; v <= pipeSegmentCount; v++, i += 4) {
            // The start vertices copy the previous ring's end vertices, so adjacent rings meet at
            // identical positions.
            _vertices[i] = _vertices[i - ringOffset + 2];
            _vertices[i + 1] = _vertices[i - ringOffset + 3];
            _vertices[i + 2] = vertex;
            vertex = GetPointOnTorus(u, v * vStep);
            _vertices[i + 3] = vertex;
        }
    }
    
    private void SetTriangles()
    {
        if (pipeSegmentCount <= 0 || curveSegmentCount <= 0)
            return;
        
        int t1 = 1, t2 = 2;
        // Swapping t1 and t2 reverses each triangle's winding, which flips the side the faces and
        // the recalculated normals point to.
        if (!isOuterTorus) {
            t1 = 2;
            t2 = 1;
        }

        _triangles = new int[pipeSegmentCount * curveSegmentCount * 6];
        for (int t = 0, v = 0; t < _triangles.Length; t += 6, v += 4)
        {
            _triangles[t] = v;
            // Each quad becomes the triangles (v, v+t1, v+t2) and (v+t2, v+t1, v+3), which share
            // the diagonal between v+1 and v+2.
            _triangles[t + 4] = v + t1;
            _triangles[t + 1] = _triangles[t + 4];
            _triangles[t + 3] = v + t2;
            _triangles[t + 2] = _triangles[t + 3];
            _triangles[t + 5] = v + 3;        
        }
        _mesh.triangles = _triangles;
    }

    Vector3 GetPointOnTorus (float u, float v) {
        Vector3 p;
        // u turns around the z axis starting from +y, and v turns around the pipe, whose centre
        // line lies curveRadius from the origin.
        float r = (curveRadius + pipeRadius * Mathf.Cos(v));
        p.x = r * Mathf.Sin(u);
        p.y = r * Mathf.Cos(u);
        p.z = pipeRadius * Mathf.Sin(v);
        return p;
    }
}
