using UnityEngine;

namespace Assets.Dranolio.PanLog
{
    /// <summary>
    /// Writes tagged lines ("[Tag] message") to the Unity log. Each instance writes only the levels
    /// at or above its own level. The details of a line are written only while IsDebugModeOn.
    /// </summary>
    public class PanLog
    {
        #region Properties

        /// <summary>
        /// Debug output switch shared by every PanLog; a release build turns it off, which leaves out
        /// the details of each line.
        /// </summary>
        public static bool IsDebugModeOn { get; set; } = true;

        private readonly string _tag;
        private readonly DebugLevels _level;

        #endregion Properties

        #region Constructors

        public PanLog(string tag, DebugLevels level)
        {
            _tag = tag;
            _level = level;
        }

        #endregion Constructors

        #region Log Methods

        public void Write(string message, string detail = null)
        {
            if (_level <= DebugLevels.Log)
            {
                Debug.Log(Format(message, detail));
            }
        }

        public void Warning(string message, string detail = null)
        {
            if (_level <= DebugLevels.Warning)
            {
                Debug.LogWarning(Format(message, detail));
            }
        }

        public void Error(string message)
        {
            Debug.LogError(Format(message, null));
        }

        private string Format(string message, string detail)
        {
            var line = "[" + _tag + "] " + message;
            return string.IsNullOrEmpty(detail) || !IsDebugModeOn ? line : line + "\n" + detail;
        }

        #endregion Log Methods
    }
}
