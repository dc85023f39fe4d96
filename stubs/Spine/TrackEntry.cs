// Stand-in for the Spine runtime's Spine.TrackEntry: one animation queued or playing on a track.
namespace Spine
{
    /// <summary>
    /// An animation on a track. With no skeleton data loaded every animation lasts
    /// <see cref="AnimationState.DefaultDuration"/> (1 s) unless EndTime is changed. ToString gives the animation name.
    /// </summary>
    public class TrackEntry
    {
        internal readonly string animationName;
        internal TrackEntry next;
        internal float lastTime = -1f;

        internal TrackEntry(string animationName, bool loop, float endTime)
        {
            this.animationName = animationName;
            Loop = loop;
            EndTime = endTime;
            TimeScale = 1f;
        }

        /// <summary>Seconds played on the track.</summary>
        public float Time { get; set; }

        /// <summary>Length of one play of the animation, seconds.</summary>
        public float EndTime { get; set; }

        public bool Loop { get; set; }

        /// <summary>For a queued entry: track time of the previous entry at which this one starts.</summary>
        public float Delay { get; set; }

        public float TimeScale { get; set; }

        public override string ToString()
        {
            return animationName ?? "<none>";
        }
    }
}
