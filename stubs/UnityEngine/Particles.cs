// Stand-in for Unity's ParticleSystem (UnityEngine): no particles are emitted. It plays between Play and Stop, and
// from its first awake on when playOnAwake (the default); its module structs hold the system, so writes through a
// copy reach it as in Unity.
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Cone,
        SkinnedMeshRenderer,
    }

    public sealed class ParticleSystem : Component
    {
        MinMaxGradient mStartColor = Color.white;
        ParticleSystemShapeType mShapeType = ParticleSystemShapeType.Cone;
        MeshRenderer mMeshRenderer;
        SkinnedMeshRenderer mSkinnedMeshRenderer;

        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        /// <summary>
        /// Sets only this system's flag; Unity's Play and Stop also act on child particle systems
        /// by default.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem mSystem;

            internal MainModule(ParticleSystem system) { mSystem = system; }

            public MinMaxGradient startColor
            {
                get { return mSystem.mStartColor; }
                set { mSystem.mStartColor = value; }
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem mSystem;

            internal ShapeModule(ParticleSystem system) { mSystem = system; }

            public ParticleSystemShapeType shapeType
            {
                get { return mSystem.mShapeType; }
                set { mSystem.mShapeType = value; }
            }

            public MeshRenderer meshRenderer
            {
                get { return mSystem.mMeshRenderer; }
                set { mSystem.mMeshRenderer = value; }
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return mSystem.mSkinnedMeshRenderer; }
                set { mSystem.mSkinnedMeshRenderer = value; }
            }
        }
    }
}
