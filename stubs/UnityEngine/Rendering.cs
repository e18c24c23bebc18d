// Stand-in for Unity's rendering types (UnityEngine): Renderer family, Material, Mesh, BoneWeight, Texture,
// Sprite, RuntimeAnimatorController, Canvas, CanvasRenderer. Nothing is drawn; they hold their data.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, float> mFloats = new Dictionary<string, float>();

        public Color color { get; set; } = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mFloats = new Dictionary<string, float>(source.mFloats);
        }

        public void SetFloat(string name, float value) { mFloats[name] = value; }
        public float GetFloat(string name) { mFloats.TryGetValue(name, out float v); return v; }
    }

    public class Texture : Object
    {
    }

    public sealed class Sprite : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public float weight0 { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public Color[] colors { get; set; }
        public int[] triangles { get; set; }
        public BoneWeight[] boneWeights { get; set; }
        public Matrix4x4[] bindposes { get; set; }

        // Normals are not kept: nothing is lit.
        public void RecalculateNormals()
        {
        }
    }

    public class Renderer : Component
    {
        // Not a UnityEngine.Object, so a cloned renderer gets its own empty slot and makes its own copy.
        sealed class MaterialSlot { public Material instance; }

        Material mSharedMaterial;
        readonly MaterialSlot mOwn = new MaterialSlot();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return mOwn.instance ?? mSharedMaterial; }
            set { mSharedMaterial = value; mOwn.instance = null; }
        }

        // This renderer's own copy of its shared material, made on first use.
        public Material material
        {
            get
            {
                // Unity names this copy after the shared material with " (Instance)" appended; in
                // this stub the copy keeps the shared material's name unchanged.
                if (mOwn.instance is null) mOwn.instance = mSharedMaterial is null ? new Material() : new Material(mSharedMaterial);
                return mOwn.instance;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] mPositions = new Vector3[2];

        public Vector3 GetPosition(int index) { return mPositions[index]; }

        public void SetPosition(int index, Vector3 position)
        {
            // An index past the end grows the array in this stub; Unity's LineRenderer reports
            // such an index as out of bounds unless positionCount has been raised first.
            if (index >= mPositions.Length) System.Array.Resize(ref mPositions, index + 1);
            mPositions[index] = position;
        }

        public void SetPositions(Vector3[] positions)
        {
            mPositions = (Vector3[])positions.Clone();
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
    }
}
