// Stand-in for the Spine runtime's Spine.AnimationState: tracks of set/queued animations advanced in time, raising Start, End and Complete.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Per track one current entry and a queue. Update(delta) advances each current entry by delta × TimeScale ×
    /// entry.TimeScale; Complete fires each time an entry passes the end of a play (every loop for looping ones,
    /// once for others); a queued entry starts when the current one's time reaches its delay (Start; End for the one
    /// it replaces); a finished non-looping entry with nothing queued is cleared on the following update (End).
    /// </summary>
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);

        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        /// <summary>Length given to every animation, seconds (no skeleton data is loaded).</summary>
        public const float DefaultDuration = 1f;

        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event CompleteDelegate Complete;

        public AnimationState()
        {
            TimeScale = 1f;
        }

        public float TimeScale { get; set; }

        /// <summary>Replaces the track's entry and its queue with the animation, which starts now.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(animationName, loop, DefaultDuration);
            var current = GetCurrent(trackIndex);
            if (current != null)
            {
                current.next = null;
            }
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues the animation after the track's last entry. A delay above 0 is the previous entry's time at which
        /// it starts; 0 or less is added to the previous entry's end. On an empty track it starts now.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay = 0f)
        {
            var entry = new TrackEntry(animationName, loop, DefaultDuration);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }

            while (last.next != null)
            {
                last = last.next;
            }
            if (delay <= 0f)
            {
                delay += last.EndTime;
            }
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (var i = 0; i < _tracks.Count; i++)
            {
                var current = _tracks[i];
                if (current == null)
                {
                    continue;
                }

                var previousTime = current.Time;
                current.Time += delta * current.TimeScale;
                var endTime = current.EndTime;

                if (endTime > 0f && current.Time > previousTime)
                {
                    if (current.Loop)
                    {
                        var loopsBefore = (int)(previousTime / endTime);
                        var loopsNow = (int)(current.Time / endTime);
                        if (loopsNow > loopsBefore && Complete != null)
                        {
                            Complete(this, i, loopsNow);
                        }
                    }
                    else if (previousTime < endTime && current.Time >= endTime && Complete != null)
                    {
                        Complete(this, i, 1);
                    }
                }

                if (_tracks.Count <= i || _tracks[i] != current)
                {
                    continue;
                }

                var next = current.next;
                if (next != null)
                {
                    var nextTime = current.Time - next.Delay;
                    if (nextTime >= 0f)
                    {
                        next.Time = nextTime;
                        SetCurrent(i, next);
                    }
                }
                else if (!current.Loop && current.lastTime >= endTime)
                {
                    _tracks[i] = null;
                    if (End != null)
                    {
                        End(this, i);
                    }
                }

                current.lastTime = current.Time;
            }
        }

        private void SetCurrent(int index, TrackEntry entry)
        {
            while (_tracks.Count <= index)
            {
                _tracks.Add(null);
            }

            var old = _tracks[index];
            _tracks[index] = entry;
            if (old != null && End != null)
            {
                End(this, index);
            }
            if (Start != null)
            {
                Start(this, index);
            }
        }
    }
}
