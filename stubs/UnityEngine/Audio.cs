// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener): sources keep their play state and position on the unscaled clock; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds; 0 when unknown (a blank clip), and then a playing source plays on until stopped.</summary>
        public float length { get; internal set; }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float _volume = 1f;

        static AudioListener()
        {
            Hosting.Engine.Resetting += () => _volume = 1f;
        }

        public static float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private float _volume = 1f;
        private float _pitch = 1f;
        private bool _playing;
        private bool _paused;
        private float _startAt;   // unscaled time at which playback position 0 was (or will be) reached
        private float _position;  // position while stopped or paused

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public bool mute { get; set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        private static float Now
        {
            get { return Time.unscaledTime; }
        }

        private float Length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public bool isPlaying
        {
            get
            {
                if (!_playing)
                    return false;
                if (!loop && Length > 0f && (Now - _startAt) * _pitch >= Length)
                {
                    _playing = false;
                    _position = 0f;
                }
                return _playing;
            }
        }

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get
            {
                if (!isPlaying)
                    return _position;
                float t = System.Math.Max(0f, (Now - _startAt) * _pitch);
                return loop && Length > 0f ? t % Length : t;
            }
            set
            {
                _position = System.Math.Max(0f, value);
                if (_playing)
                    _startAt = Now - Offset(_position);
            }
        }

        private float Offset(float position)
        {
            return _pitch > 0f ? position / _pitch : 0f;
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            float from = _paused || !_playing ? _position : 0f;
            _paused = false;
            // This stub counts a source with no clip as playing until it is stopped; Unity plays
            // nothing without a clip.
            _playing = true;
            _startAt = Now + System.Math.Max(0f, delay) - Offset(from);
        }

        public void Pause()
        {
            if (!isPlaying)
                return;
            _position = time;
            _playing = false;
            _paused = true;
        }

        public void UnPause()
        {
            if (!_paused)
                return;
            _paused = false;
            _playing = true;
            _startAt = Now - Offset(_position);
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _position = 0f;
        }
    }
}
