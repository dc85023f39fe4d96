using System;
using Assets.Dranolio.PanAdMediation.Models;

namespace Assets.Dranolio.PanAdMediation
{
    public class AdStartedEventArgs : EventArgs
    {
        public bool Success { get; set; }
        public AdTypes AdType { get; set; }
        /// <summary>
        /// Why the ad did not start; meaningful only when Success is false.
        /// </summary>
        public AdFailReasons FailReason { get; set; }
        public AdProviderSettings Location { get; set; }
    }
}
