// Stand-in for the Adjust SDK's AdjustConfig and AdjustEvent: the game's IAdjust names only the types
// (AdjustController, which would use more, stays out of the build).
namespace com.adjust.sdk
{
    public class AdjustConfig
    {
    }

    public class AdjustEvent
    {
    }
}
