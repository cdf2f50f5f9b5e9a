// Stand-in for Unity's runtime services and built-in components: Time, Input, Debug,
// Application, Screen, Camera, 2D physics and layers, renderers, attributes. Renderers hold
// their values only; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Axes other than Mouse X and Mouse Y always give 0 here, whereas Unity reads the axes set up
    /// in its input manager.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    /// <summary>
    /// The host feeds the pointer for one frame; at rest it is at the screen centre and the mouse
    /// axes are 0.
    /// </summary>
    public static class Input
    {
        static Vector3 rest = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        static Vector2 motion;

        public static Vector3 mousePosition { get; private set; } = rest;

        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return motion.x;
            if (axisName == "Mouse Y") return motion.y;
            return 0;
        }

        public static void MovePointer(float x, float y)
        {
            var position = new Vector3(x, y, 0);
            motion = position - mousePosition;
            mousePosition = position;
        }

        /// <summary>
        /// Puts the pointer back at the screen centre every frame; Unity keeps the last pointer
        /// position until the pointer moves.
        /// </summary>
        internal static void EndFrame()
        {
            motion = Vector2.zero;
            mousePosition = rest;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }

        public static void LogException(Exception exception)
        {
            string where = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Console.WriteLine(string.Format("{0}: {1} {2}", exception.GetType().Name, exception.Message, where));
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at false; Unity gives true when the game runs inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }

        /// <summary>
        /// Raised by Quit; the host ends its loop.
        /// </summary>
        public static event Action quitting;

        public static void Quit() { quitting?.Invoke(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080; Unity reports the actual window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                // The Camera component's enabled flag is not checked here, while Unity's
                // Camera.main returns only an enabled camera tagged MainCamera.
                return Engine.LiveObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
            }
        }

        /// <summary>
        /// Orthographic projection: the screen's height spans twice orthographicSize.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                centre.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize, centre.z + position.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    /// <summary>
    /// Rays with a zero direction are point tests: the boxes of enabled colliders on active
    /// objects in the mask's layers that hold the point, with z between the depths.
    /// </summary>
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            return RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        }

        /// <summary>
        /// direction and distance are never read, so every call tests the origin as a point, while
        /// Unity casts along the direction up to the distance.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            foreach (GameObject go in Engine.LiveObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
            {
                float z = go.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                foreach (BoxCollider2D box in go.components.OfType<BoxCollider2D>().Where(b => b.enabled))
                {
                    Vector2 centre = (Vector2)go.transform.position + box.offset;
                    if (Math.Abs(origin.x - centre.x) <= box.size.x / 2 && Math.Abs(origin.y - centre.y) <= box.size.y / 2)
                    {
                        hits.Add(new RaycastHit2D { collider = box });
                    }
                }
            }
            return hits.ToArray();
        }
    }

    public static class LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "UI", 5 } };

        /// <summary>
        /// Each layer name gets a fixed number on first use.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name gets a new number here, 8 for the first, then 9 and so on; Unity
            // returns -1 for a layer name that is not defined.
            if (!layers.ContainsKey(layerName)) layers[layerName] = 8 + layers.Count - 2;
            return layers[layerName];
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color") color = value;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal Color color;

        public void SetColor(string propertyName, Color value) { color = value; }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public Material[] materials = { new Material() };
        internal MaterialPropertyBlock propertyBlock;

        public Bounds bounds { get { return new Bounds { center = transform.position }; } }

        public void SetPropertyBlock(MaterialPropertyBlock block) { propertyBlock = block; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public float characterSize = 1f;
        public Color color = Color.white;
    }

    public sealed class Texture2D : Object { }

    public sealed class Canvas : Behaviour
    {
        public string sortingLayerName = "Default";
    }

    public sealed class ParticleSystem : Component
    {
        public Color startColor = Color.white;

        public MainModule main { get { return new MainModule(this); } }

        /// <summary>
        /// Writes through to its particle system, as Unity's modules do.
        /// </summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public Color startColor { get { return system.startColor; } set { system.startColor = value; } }
        }
    }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type type;

        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; private set; }

        public DefaultExecutionOrder(int order) { this.order = order; }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}
