// Stand-in for the Spine.Unity namespace, which the game imports without using anything from it.
namespace Spine.Unity
{
    internal static class NamespaceMarker
    {
    }
}
