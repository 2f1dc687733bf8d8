// Stand-in for Unity's physics (UnityEngine): bodies move by their velocity every fixed step, with no gravity and
// no collision response. The host tells which colliders touch, as the engine would detect it. Rays hit the
// triangles of mesh colliders; other colliders have no shape here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for Unity rigidbodies, colliders and contact events: each fixed Step moves the
    /// bodies by their velocity, then sends Enter, Stay or Exit for each registered contact to both
    /// colliders, with triggers getting the other Collider and solid contacts a Collision. Only
    /// Force and Impulse exist, where Unity also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// No mass is applied: Force adds force times the fixed step and Impulse adds the force as
        /// it is, which Unity does only for a body of mass 1.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;

        public void AddRelativeTorque(Vector3 torque) => angularVelocity += transform.rotation * torque * Time.fixedDeltaTime;

        /// <summary>
        /// Here a radius of zero pushes nothing beyond the centre, whereas Unity then applies the
        /// full force at any distance.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode = ForceMode.Force)
        {
            var away = transform.position - explosionPosition;
            if (away.magnitude <= explosionRadius)
                AddForce((away + Vector3.up * upwardsModifier).normalized * explosionForce * (1 - away.magnitude / explosionRadius), mode);
        }

        internal void Step(float dt)
        {
            velocity = Free(velocity, (int)RigidbodyConstraints.FreezePositionX);
            angularVelocity = Free(angularVelocity, (int)RigidbodyConstraints.FreezeRotationX);
            transform.position += velocity * dt;
            if (angularVelocity != Vector3.zero)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }

        Vector3 Free(Vector3 v, int xFlag)
        {
            int frozen = (int)constraints;
            return new Vector3((frozen & xFlag) != 0 ? 0 : v.x, (frozen & xFlag * 2) != 0 ? 0 : v.y, (frozen & xFlag * 4) != 0 ? 0 : v.z);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;

        internal void Step(float dt) => transform.position += (Vector3)(velocity * dt);
    }

    public class Collider : Component
    {
        public bool isTrigger;

        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }
    }

    public class BoxCollider : Collider { }

    public class MeshCollider : Collider
    {
        Mesh _mesh;
        Vector3[] _vertices;
        int[] _triangles;

        /// <summary>As in Unity, the shape is baked when the mesh is set; later changes to the mesh need it set again.</summary>
        public Mesh sharedMesh { get => _mesh; set => (_mesh, _vertices, _triangles) = (value, value.vertices, value.triangles); }

        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var found = false;
            var v = Array.ConvertAll(_vertices, transform.TransformPoint);
            var t = _triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], b = v[t[i + 1]], c = v[t[i + 2]], normal = Vector3.Cross(b - a, c - a).normalized;
                float facing = Vector3.Dot(normal, ray.direction), distance = Vector3.Dot(normal, a - ray.origin) / facing;
                var point = ray.origin + ray.direction * distance;
                if (facing < 0 && distance >= 0 && distance <= maxDistance && Inside(a, b, point, normal) && Inside(b, c, point, normal) && Inside(c, a, point, normal))
                {
                    hitInfo = new RaycastHit { point = point, normal = normal, distance = distance };
                    maxDistance = distance;
                    found = true;
                }
            }
            return found;
        }

        static bool Inside(Vector3 from, Vector3 to, Vector3 point, Vector3 normal) => Vector3.Dot(Vector3.Cross(to - from, point - from), normal) >= 0;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        internal ContactPoint contact;
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// Any index gives the one stored contact, where Unity's Collision holds one entry per
        /// contact point.
        /// </summary>
        public ContactPoint GetContact(int index) => contact;
    }

    public static class Physics
    {
        class Contact
        {
            public Collider a, b;
            public Vector3 point, normal;
            public bool began, ended;
        }

        static readonly List<Contact> _contacts = new();

        /// <summary>The host's call: a and b touch from the next physics step on, at point, with normal pointing toward a.</summary>
        public static void Touch(Collider a, Collider b, Vector3 point, Vector3 normal) =>
            _contacts.Add(new Contact { a = a, b = b, point = point, normal = normal });

        /// <summary>The host's call: a and b part at the next physics step.</summary>
        public static void Untouch(Collider a, Collider b) =>
            _contacts.FindAll(c => c.a == a && c.b == b || c.a == b && c.b == a).ForEach(c => c.ended = true);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var found = false;
            foreach (var collider in Object.FindObjectsOfType<MeshCollider>())
                if ((layerMask & 1 << collider.gameObject.layer) != 0 && collider.Raycast(ray, out var hit, maxDistance))
                {
                    (hitInfo, maxDistance, found) = (hit, hit.distance, true);
                }
            return found;
        }

        internal static void Clear() => _contacts.Clear();

        internal static void Step()
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                body.Step(Time.fixedDeltaTime);
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                body.Step(Time.fixedDeltaTime);
            foreach (var contact in _contacts.ToArray())
            {
                var phase = !contact.began ? "Enter" : contact.ended ? "Exit" : "Stay";
                if (contact.began && contact.ended || !contact.a || !contact.b)
                    _contacts.Remove(contact);
                contact.began = true;
                if (!contact.a || !contact.b)
                    continue;
                bool trigger = contact.a.isTrigger || contact.b.isTrigger;
                Tell(contact.a, contact.b, phase, trigger, new ContactPoint { point = contact.point, normal = contact.normal });
                Tell(contact.b, contact.a, phase, trigger, new ContactPoint { point = contact.point, normal = -contact.normal });
            }
        }

        static void Tell(Collider self, Collider other, string phase, bool trigger, ContactPoint contact) =>
            self.gameObject.SendMessage((trigger ? "OnTrigger" : "OnCollision") + phase,
                trigger ? other : new Collision { gameObject = other.gameObject, collider = other, contact = contact });
    }
}
