// Stand-in for the OrbCreationExtensions namespace, which the game imports without using anything from it.
namespace OrbCreationExtensions
{
    internal static class NamespaceMarker
    {
    }
}
