/*
 * Lists three collection scopes, All, Volume and Children, with All as the zero default.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All = 0,
        Volume = 1,
        Children = 2,
    }
}
