// Stand-in for the plain parts of the Unity engine that the scripts touch (UnityEngine, UnityEngine.UI): time,
// debug output, camera, meshes, renderers, animator, audio, scriptable objects, UI image and script attributes.
// Nothing is drawn: a sound that starts writes a line, as the speaker would be heard.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        public int[] triangles = new int[0];

        /// <summary>As in Unity, an array too small for the triangles is refused and the mesh keeps its old vertices.</summary>
        public Vector3[] vertices
        {
            get => _vertices;
            set
            {
                if (triangles.Any(i => i >= value.Length))
                    Console.Error.WriteLine("Mesh.vertices is too small for the triangles array.");
                else
                    _vertices = value;
            }
        }

        public void Clear() => (_vertices, triangles) = (new Vector3[0], new int[0]);

        /// <summary>Vertex normals only shade; rays take each triangle's face normal from its winding.</summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Component
    {
        public bool emitting = true;
        public float time = 5f;
    }

    public class Animator : Behaviour
    {
        /// <summary>Parameters only drive the animation that is drawn.</summary>
        public void SetFloat(string name, float value) { }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        float _end = float.MinValue;
        public AudioClip clip;

        public bool isPlaying => Time.time < _end;

        public void PlayDelayed(float delay)
        {
            _end = Time.time + delay + clip.length;
            Console.WriteLine($"sound {clip.name} at {name}" + (delay > 0 ? $" in {delay} s" : ""));
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class SerializeField : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class SelectionBaseAttribute : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float _fillAmount;
        public Color color = Color.white;
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }
}
