/*
 * Interfaces through which Spine Unity components expose their animation state, skeleton, data
 * asset or renderer. ISkeletonAnimation also raises three bone update events. MeshGeneratorBuffers
 * bundles the vertex, UV and color arrays with a vertex count and the generator, and is handed to
 * MeshGeneratorDelegate callbacks.
 */
using UnityEngine;

namespace Spine.Unity
{
    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    public interface IHasSkeletonComponent
    {
        ISkeletonComponent SkeletonComponent { get; }
    }

    public interface IHasSkeletonDataAsset
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
    }

    public interface IHasSkeletonRenderer
    {
        SkeletonRenderer SkeletonRenderer { get; }
    }

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;
        Skeleton Skeleton { get; }
    }

    public interface ISkeletonComponent
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
        Skeleton Skeleton { get; }
    }

    public struct MeshGeneratorBuffers
    {
        public int vertexCount;
        public Vector3[] vertexBuffer;
        public Vector2[] uvBuffer;
        public Color32[] colorBuffer;
        public MeshGenerator meshGenerator;
    }

    public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    public enum UpdateMode
    {
        Nothing = 0,
        OnlyAnimationStatus = 1,
        /// <summary>
        /// Values differ from declaration order: Nothing 0, OnlyAnimationStatus 1,
        /// EverythingExceptMesh 2, FullUpdate 3, OnlyEventTimelines 4, so sorting by value places
        /// OnlyEventTimelines after FullUpdate.
        /// </summary>
        OnlyEventTimelines = 4,
        EverythingExceptMesh = 2,
        FullUpdate = 3,
    }
}
