using System;
using Assets.Dranolio.PanAdMediation.Models;

namespace Assets.Dranolio.PanAdMediation
{
    public class AdFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// True when the provider reports the ad watched to the end (a rewarded video earns its reward).
        /// </summary>
        public bool Success { get; set; }
        public AdTypes AdType { get; set; }
        public AdProvider Provider { get; set; }
    }
}
