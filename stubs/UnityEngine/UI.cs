// Stands in for Unity's UI namespace (UnityEngine.UI): src/Unlockable.cs names it in a using
// directive and uses none of its types, so it only has to exist.
namespace UnityEngine.UI
{
    internal static class Namespace
    {
    }
}
