// Stand-in for the Spine runtime (Spine, Spine.Unity): empty declarations of the types the src/Spine fragments
// name; nothing in the game uses them.
namespace Spine
{
    public class AtlasPage
    {
    }

    public class AnimationState
    {
    }

    public class Skeleton
    {
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset
    {
    }

    public class SkeletonRenderer
    {
    }

    public class MeshGenerator
    {
    }
}
