// Stand-in for Spine's runtime (Spine.Unity, not available here): the skeleton UI component as a plain component type; nothing is animated.
namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.MonoBehaviour { }
}
