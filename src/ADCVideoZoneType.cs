/// <summary>
/// Lists the video zone kinds: None, Interstitial or V4VC.
/// </summary>
public enum ADCVideoZoneType
{
    None,
    Interstitial,
    V4VC
}
