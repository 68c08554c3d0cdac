// Stand-in for the engine's scene components (Camera, Renderer, Material, Collider and Physics, ParticleSystem,
// Animator, Sprite, CanvasGroup): they hold their state and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A disabled Camera on an active object tagged MainCamera can still be returned in this stub,
    /// unlike Unity, which returns only an enabled camera.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return GameObject.all.Where(go => go.tag == "MainCamera" && go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c); }
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Behaviour
    {
        public Material material { get; } = new Material();
    }

    /// <summary>
    /// A box of the given size about its position, turned with its transform.
    /// </summary>
    public class Collider : Behaviour
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active, enabled collider that the ray enters within maxDistance.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float nearest = float.MaxValue;
            foreach (var collider in GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider>()).Where(c => c.enabled))
            {
                var toLocal = Quaternion.Inverse(collider.transform.rotation);
                float distance = Enter(toLocal * (origin - collider.transform.position), toLocal * direction, collider.size * 0.5f);
                if (distance <= maxDistance && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.point = origin + direction * distance;
                }
            }
            return nearest != float.MaxValue;
        }

        // Distance along the ray to where it enters the box about the origin, or MaxValue.
        static float Enter(Vector3 origin, Vector3 direction, Vector3 half)
        {
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z }, h = { half.x, half.y, half.z };
            float near = float.MinValue, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (Math.Abs(o[i]) > h[i])
                    {
                        return float.MaxValue;
                    }
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0 ? near : float.MaxValue;
        }
    }

    public enum ParticleSystemCurveMode
    {
        Constant,
        TwoConstants
    }

    /// <summary>
    /// Holds the settings the scripts change; its module structs write through to it, as in Unity.
    /// </summary>
    public class ParticleSystem : Component
    {
        MinMaxCurve startLifetime = new MinMaxCurve(5);
        MinMaxGradient colorOverLifetimeColor;

        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startLifetime
            {
                get { return system.startLifetime; }
                set { system.startLifetime = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient color
            {
                get { return system.colorOverLifetimeColor; }
                set { system.colorOverLifetimeColor = value; }
            }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
            }

            public float constant { get { return constantMax; } }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;

            public MinMaxGradient(Gradient gradient)
            {
                this.gradient = gradient;
            }
        }

        public struct Particle
        {
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        /// <summary>
        /// Any name is stored in this stub; Unity keeps only parameters defined in the controller
        /// and logs a warning for others.
        /// </summary>
        public void SetInteger(string name, int value)
        {
            integers[name] = value;
        }

        public int GetInteger(string name)
        {
            return integers.TryGetValue(name, out int value) ? value : 0;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
