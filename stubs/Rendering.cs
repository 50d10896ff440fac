// Stand-in for the parts of Unity's rendering the scripts touch (Renderer, MeshRenderer, SkinnedMeshRenderer,
// Mesh, Material, ParticleSystem, Camera, RenderSettings, Gizmos, Sprite): they hold what is set on them and
// draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        [System.NonSerialized] internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
    }

    public class Mesh : Object
    {
        [System.NonSerialized] readonly List<string> blendShapes = new List<string>();

        public int blendShapeCount => blendShapes.Count;

        /// <summary>
        /// Only the shape name is kept here, and the frame weight and delta arrays are ignored, so
        /// no blend shape geometry is stored, unlike Unity's Mesh.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!blendShapes.Contains(shapeName))
            {
                blendShapes.Add(shapeName);
            }
        }

        public int GetBlendShapeIndex(string blendShapeName) => blendShapes.IndexOf(blendShapeName);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [System.NonSerialized] Material instance;
        /// <summary>
        /// The first read makes a new empty Material, unlike Unity, which returns an instance
        /// copied from the renderer's shared material.
        /// </summary>
        public Material material => instance ??= new Material();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public float[] blendShapeWeights = new float[0];

        public float GetBlendShapeWeight(int index)
        {
            if (!Valid(index))
            {
                return 0;
            }
            return index < blendShapeWeights.Length ? blendShapeWeights[index] : 0;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            if (!Valid(index))
            {
                return;
            }
            if (index >= blendShapeWeights.Length)
            {
                float[] weights = blendShapeWeights;
                System.Array.Resize(ref weights, sharedMesh.blendShapeCount);
                blendShapeWeights = weights;
            }
            blendShapeWeights[index] = value;
        }

        bool Valid(int index)
        {
            if (sharedMesh != null && index >= 0 && index < sharedMesh.blendShapeCount)
            {
                return true;
            }
            Debug.LogError($"Array index ({index}) is out of bounds (size={sharedMesh?.blendShapeCount ?? 0})");
            return false;
        }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1;
        public float startSpeed = 5;
        [System.NonSerialized] public bool isPlaying;

        public MainModule main => new MainModule(this);
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startSize
            {
                get => system.startSize;
                set => system.startSize = value.constant;
            }

            public MinMaxCurve startSpeed
            {
                get => system.startSpeed;
                set => system.startSpeed = value.constant;
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This stub does not check that the camera is enabled, unlike Unity, which returns the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(camera => camera.CompareTag("MainCamera"));
    }

    public static class RenderSettings
    {
        public static bool fog;
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
