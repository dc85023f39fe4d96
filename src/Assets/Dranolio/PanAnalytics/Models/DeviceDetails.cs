using UnityEngine;

namespace Assets.Dranolio.PanAnalytics.Models
{
    /// <summary>
    /// Identifies the device to the analytics server until it has assigned a user id.
    /// </summary>
    public class DeviceDetails
    {
        public string DeviceId;
        public string Platform;
        public string Language;

        public DeviceDetails()
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier;
            Platform = Application.platform.ToString();
            Language = Application.systemLanguage.ToString();
        }
    }
}
