/*
 * Owns the game's audio sources and clips and switches between menu music and level sound.
 * OnLevelWasLoaded picks the atmosphere volume and looping episode clip for the current episode.
 * PlayMenuAudioClip and StopMenuAudioClip swap menu music with level sound, guarded by
 * _isMenuAudioPlay. A recurring flute coroutine plays at random intervals. Most volume changes go
 * through SetVolume, which does nothing while muted; MuteAudio sets that flag and zeroes every
 * source. Effects share EffectAudioSource, so starting a new effect replaces the clip and play
 * position of the last one.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts;

namespace Assets.Scripts.Controllers
{
    public class UIAudioController : MonoBehaviour
    {
        public AudioClip GoodFinishAudioClip;
        public AudioClip BadFinishAudioClip;
        public AudioClip ButtonAudioClip;
        public AudioClip MenuAudioClip;
        public AudioClip SplashAudioClip;
        public AudioClip WizardAudioClip;
        public AudioClip TimeAlertAudio;
        public AudioClip BuubleAudioClip;
        public AudioClip LavaAudioClip;
        public AudioClip PopUpOpenAudioClip;
        public AudioClip PopUpCloseAudioClip;
        public AudioClip ZeroBananaAudioClip;
        public AudioClip StoreAudioClip;
        public AudioClip HorrorAudioClip;
        public AudioClip TempleAudioClip;

        public AudioSource EffectAudioSource;
        public AudioSource ButtonAudioSource;
        public AudioSource BackgroundAudioSource;
        public AudioSource AtmosphereAudioSource;
        public AudioSource FlutAudioSource;
        public AudioSource BackgroundEpisodeAudioSource;
        public AudioSource PopUpAudioSource;

        /// <summary>
        /// _isFlutePlay stops a second flute cycle from starting, and _isMenuAudioPlay stops the
        /// menu music from restarting.
        /// </summary>
        private bool _isFlutePlay = false;
        private bool _isMenuAudioPlay;
        /// <summary>
        /// When true, SetVolume ignores all volume changes.
        /// </summary>
        private bool _mute;

        void Start()
        {
            PlayMenuAudioClip();
        }

        /// <summary>
        /// Unity calls this after each scene load. The episode loop is stopped first so the
        /// previous episode's clip does not keep playing.
        /// </summary>
        void OnLevelWasLoaded(int level)
        {
            BackgroundEpisodeAudioSource.Stop();
            if (QuadaLia.Instance.LevelController == null)
            {
                return;
            }
            // River and InfiniteRun get no episode clip, only atmosphere at 0.8. The other
            // episodes silence the atmosphere and loop their own clip at a set volume.
            switch (QuadaLia.Instance.LevelController.Episode)
            {
                case EpisodeTypes.River:
                    SetVolume(AtmosphereAudioSource, 0.8f);
                    BackgroundEpisodeAudioSource.volume = 0.3f;
                    BackgroundEpisodeAudioSource.clip = null;
                    break;
                case EpisodeTypes.Swamp:
                    SetVolume(AtmosphereAudioSource, 0.8f);
                    BackgroundEpisodeAudioSource.volume = 0.5f;
                    BackgroundEpisodeAudioSource.clip = BuubleAudioClip;
                    break;
                case EpisodeTypes.Volcano:
                    SetVolume(AtmosphereAudioSource, 0.0f);
                    BackgroundEpisodeAudioSource.volume = 0.7f;
                    BackgroundEpisodeAudioSource.clip = LavaAudioClip;
                    break;
                case EpisodeTypes.Horror:
                    SetVolume(AtmosphereAudioSource, 0.0f);
                    BackgroundEpisodeAudioSource.volume = 1.0f;
                    BackgroundEpisodeAudioSource.clip = HorrorAudioClip;
                    break;
                case EpisodeTypes.Temple:
                    SetVolume(AtmosphereAudioSource, 0.0f);
                    BackgroundEpisodeAudioSource.volume = 0.9f;
                    BackgroundEpisodeAudioSource.clip = TempleAudioClip;
                    break;
                // add atmospjere for infiniterun
                case EpisodeTypes.InfiniteRun:
                    SetVolume(AtmosphereAudioSource, 0.8f);
                    BackgroundEpisodeAudioSource.volume = 0.0f;
                    BackgroundEpisodeAudioSource.clip = null;
                    break;
            }
            // On the welcome panel the menu music plays instead; StopMenuAudioClip later starts
            // the episode source.
            if (QuadaLia.Instance.UiController.CurrentPanel != Panels.Welcome)
            {
                BackgroundEpisodeAudioSource.Play();
            }
        }

        void Update()
        {

        }

        public void PlayFinishAudio(bool isGood)
        {
            if (isGood)
            {
                EffectAudioSource.clip = GoodFinishAudioClip;
            }
            else
            {
                EffectAudioSource.clip = BadFinishAudioClip;
            }
            // Stops a running time-alert fade on the shared effect source, which would otherwise
            // pull the new clip's volume back down.
            StopCoroutine("AudioFadeOut");
            SetVolume(EffectAudioSource, 1);
            // Resets the play position, since PlayTimeAlertAudio leaves the same source starting
            // 0.9 s into its clip.
            EffectAudioSource.time = 0;
            EffectAudioSource.Play();
        }

        public void PlayButtonAudio()
        {
            SetVolume(ButtonAudioSource, 1f);
            ButtonAudioSource.Play();
        }

        public void PlayPopUpOpenAudio()
        {
            SetVolume(PopUpAudioSource, 1f);
            PopUpAudioSource.clip = PopUpOpenAudioClip;
            PopUpAudioSource.Play();
        }

        public void PlayPopUpCloseAudio()
        {
            SetVolume(PopUpAudioSource, 1f);
            PopUpAudioSource.clip = PopUpCloseAudioClip;
            PopUpAudioSource.Play();
        }

        public void PlayZeroBananaAudio()
        {
            SetVolume(PopUpAudioSource, 1f);
            PopUpAudioSource.clip = ZeroBananaAudioClip;
            PopUpAudioSource.Play();
        }

        public void PlayStoreAudio()
        {
            SetVolume(EffectAudioSource, 1f);
            EffectAudioSource.clip = StoreAudioClip;
            EffectAudioSource.Play();
        }

        public void PlayMenuAudioClip()
        {
            // The guard keeps repeated calls from restarting the menu track and its fade-in.
            if (_isMenuAudioPlay)
            {
                return;
            }

            // The fade sets volume to 0 at once and then raises it by deltaTime each frame,
            // reaching 1 after about a second.
            StartCoroutine("AudioFadeIn", BackgroundAudioSource);
            BackgroundAudioSource.clip = MenuAudioClip;
            BackgroundAudioSource.loop = true;
            BackgroundAudioSource.Play();
            // Silences all level sound, including the flute coroutine, while the menu plays.
            AtmosphereAudioSource.Stop();
            BackgroundEpisodeAudioSource.Stop();
            FlutAudioSource.Stop();
            StopFluteAudio();
            _isMenuAudioPlay = true;
        }

        public void StopMenuAudioClip()
        {
            BackgroundAudioSource.loop = false;
            BackgroundAudioSource.Stop();
            // Reverses PlayMenuAudioClip: level atmosphere, the episode loop and the flute cycle
            // start again.
            AtmosphereAudioSource.Play();
            BackgroundEpisodeAudioSource.Play();
            PlayFluteAudio();
            _isMenuAudioPlay = false;
        }
        public void PlayWelcomeScreenPassAudio()
        {
            SetVolume(EffectAudioSource, 1f);
            EffectAudioSource.time = 0f;
            EffectAudioSource.clip = SplashAudioClip;
            EffectAudioSource.Play();
            // After the splash effect starts, playback switches from menu music to level sound.
            StopMenuAudioClip();
        }

        public void PlayWizardAudio()
        {
            SetVolume(EffectAudioSource, 1f);
            EffectAudioSource.time = 0f;
            EffectAudioSource.clip = WizardAudioClip;
            EffectAudioSource.Play();
        }

        public void PlayFluteAudio()
        {
            if (_isFlutePlay)
            {
                return;
            }
            // Unity's integer Random.Range excludes its maximum, so the first flute waits 5 to 14
            // seconds.
            var delay = Random.Range(5, 15);
            StartCoroutine("FluteAudioCycle", delay);
            _isFlutePlay = true;
        }

        public void PlayTimeAlertAudio()
        {
            SetVolume(EffectAudioSource, 1f);
            EffectAudioSource.clip = TimeAlertAudio;
            // Playback starts 0.9 s into the alert clip.
            EffectAudioSource.time = 0.9f;
            EffectAudioSource.Play();
        }

        public void StopTimeAlertAudio()
        {
            // Fades only if the effect source still holds the alert clip, so a newer effect is not
            // faded.
            if (EffectAudioSource.clip == TimeAlertAudio)
            {
                // String-started coroutines take one argument, so the source and the speed 4
                // travel in an array; from volume 1 the fade lasts about 0.25 s.
                StartCoroutine("AudioFadeOut", new object[] { EffectAudioSource, 4 });
            }
        }

        public void StopFluteAudio()
        {
            StopCoroutine("FluteAudioCycle");
            _isFlutePlay = false;
        }

        private IEnumerator FluteAudioCycle(int delay)
        {
            yield return new WaitForSeconds(delay);
            SetVolume(FlutAudioSource, 1f);
            FlutAudioSource.Play();
            // Waits 24 s after playing, then clears the flag so that PlayFluteAudio's guard lets
            // the next cycle start. The loop runs until StopFluteAudio stops it by name.
            yield return new WaitForSeconds(24);
            _isFlutePlay = false;
            PlayFluteAudio();
        }

        private IEnumerator AudioFadeIn(AudioSource audioSource)
        {
            SetVolume(audioSource, 0f);
            var control = true;
            while (control)
            {
                SetVolume(audioSource, audioSource.volume + Time.deltaTime);
                yield return null;
                if (audioSource.volume >= 1f)
                {
                    control = false;
                }
            }
        }

        private IEnumerator AudioFadeOut(object[] parms)
        {
            var control = true;
            while (control)
            {
                AudioSource audioSource = parms[0] as AudioSource;
                var k = (int)parms[1];
                // Each frame lowers volume by deltaTime times k, and the loop ends once volume
                // reaches 0.
                SetVolume(audioSource, audioSource.volume - Time.deltaTime * k);
                yield return null;
                if (audioSource.volume <= 0f)
                {
                    control = false;
                }
            }
        }

        public void SetBackgroundAudio(float volume)
        {
            SetVolume(BackgroundAudioSource, volume);
        }

        public void PauseEfectAudios()
        {
            EffectAudioSource.Pause();
        }

        public void ResumeEffectAudios()
        {
            EffectAudioSource.UnPause();
        }

        public void SetVolume(AudioSource audioSource, float volume)
        {
            // While muted every call returns early, so sources zeroed by MuteAudio stay silent.
            if (_mute)
            {
                return;
            }
            audioSource.volume = volume;
        }

        public void MuteAudio(bool mute)
        {
            _mute = mute;
            // Unmuting restores no volumes; each source regains volume only when it is next set
            // through SetVolume. Muting zeroes all seven sources.
            if (mute)
            {
                EffectAudioSource.volume = 0f;
                ButtonAudioSource.volume = 0f;
                BackgroundAudioSource.volume = 0f;
                AtmosphereAudioSource.volume = 0f;
                FlutAudioSource.volume = 0f;
                BackgroundEpisodeAudioSource.volume = 0f;
                PopUpAudioSource.volume = 0f;
            }
        }
    }
}
