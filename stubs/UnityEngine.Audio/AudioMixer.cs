// Stand-in for Unity's UnityEngine.Audio namespace, which the game only imports: the mixer asset type, with no members.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
