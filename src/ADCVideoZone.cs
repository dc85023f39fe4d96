/// <summary>
/// Pairs an ad zone identifier string with its video zone type.
/// </summary>
public class ADCVideoZone
{
	public ADCVideoZoneType zoneType;
	public string zoneId = string.Empty;

	public ADCVideoZone(string newZoneId, ADCVideoZoneType newVideoZoneType)
	{
		zoneId = newZoneId;
		zoneType = newVideoZoneType;
	}
}
