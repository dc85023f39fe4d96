/*
 * Plays the character's sound effects through three AudioSources: the component's own source for
 * rope, stone, turn, fire and water sounds, and two assigned sources for banana and bird sounds.
 * Each Play method sets a fixed volume through SetVolume, picks a clip and starts playback. The
 * clip is random for rope, stone and turn, alternates for bananas and depends on the episode for
 * water. MuteAudio sets the volumes to zero and raises a flag that keeps SetVolume from raising
 * them again.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers
{
public class CharacterAudioController : MonoBehaviour
{
     public AudioSource BananaAudioSource;
    public AudioSource BirdAudioSource;
    public AudioClip ArmReachShortAudioClip;
    public AudioClip ArmReachMidAudioClip;
    public AudioClip ArmReachLongAudioClip;
    public AudioClip Banana1AudioClip;
    public AudioClip Banana2AudioClip;
    public AudioClip EndBananaAudioClip;
    public AudioClip StoneImpactAudioClip1;
    public AudioClip StoneImpactAudioClip2;
    public AudioClip TurnAudioClip1;
    public AudioClip TurnAudioClip2;
    public AudioClip TurnAudioClip3;
    public AudioClip WaterAudioClip;
    public AudioClip EatBananaAudioClip;
    public AudioClip FireDeadClip;
  
      public AudioClip BurnLavaAudioClip;

    public AudioClip PosionDeadAudioClip;
    public AudioClip BirdAudioClip;
  

    /// <summary>
    /// Fetched in Start, so calling the methods that use it before Start has run throws a null
    /// reference.
    /// </summary>
    private AudioSource _characterAudioSource;
    private bool _stoneImpactCycle;
  
    private bool _mute;

    /// <summary>
    /// Static, so one counter is shared by every instance and the banana clips alternate across all
    /// of them.
    /// </summary>
    static int bananaSoundIndex = 0;

    // Use this for initialization
    private void Start()
    {
        _characterAudioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public void PlayCreateRopeAudio( float dist )
    {
        SetVolume( _characterAudioSource, 0.25f );
        _characterAudioSource.time = 0;

        // Unity's integer Random.Range excludes its maximum, so index is 0, 1 or 2 and one of the
        // three branches always sets the clip.
        var index = UnityEngine.Random.Range( 0, 3 );

        if ( index == 0 )
        {
            _characterAudioSource.clip = ArmReachShortAudioClip;
        }
        else if ( index == 1 )
        {
            _characterAudioSource.clip = ArmReachMidAudioClip;
        }
        else if ( index == 2 )
        {
            _characterAudioSource.clip = ArmReachLongAudioClip;
        }

        _characterAudioSource.Play();
    }
    public void PlayEatBananaAudio()
    {
        SetVolume( BananaAudioSource, 0.6f );
        BananaAudioSource.clip = EatBananaAudioClip;
        BananaAudioSource.time = 0;
        // The clip starts 0.7 seconds after the call instead of at once.
        BananaAudioSource.PlayDelayed(0.7f);
    }
   
    public void PlayBananaAudio()
    {
        SetVolume( BananaAudioSource, 0.7f );

        // The post-increment tests the old value, so the first call plays Banana1, the second
        // Banana2, the third Banana1 again.
        if ( bananaSoundIndex++ % 2 == 0 )
        {
            BananaAudioSource.clip = Banana1AudioClip;
        }
        else
        {
            BananaAudioSource.clip = Banana2AudioClip;
        }

        BananaAudioSource.Play();
    }
    public void PlayEndBananaAudio()
    {
        SetVolume( BananaAudioSource, 0.7f );
        BananaAudioSource.clip = EndBananaAudioClip;

        BananaAudioSource.Play();
    }
    public void PlayBirdAudio()
    {
        SetVolume( BirdAudioSource, 1f );
        BirdAudioSource.clip = BirdAudioClip;

        BirdAudioSource.Play();
    }
    public void PlayStoneImpactAudio()
    {
        SetVolume( _characterAudioSource, 1f );
        _characterAudioSource.time = 0;
        var index = UnityEngine.Random.Range( 0, 2 );

        if ( index == 0 )
        {
            _characterAudioSource.clip = StoneImpactAudioClip1;
        }
        else
        {
            _characterAudioSource.clip = StoneImpactAudioClip2;
        }

        _characterAudioSource.Play();
        _stoneImpactCycle = !_stoneImpactCycle;
    }

    public void PlayFireDeadAudio()
    {
        SetVolume( _characterAudioSource, 0.6f );
        _characterAudioSource.clip = FireDeadClip;
        // Playback starts 0.3 seconds into the clip rather than at its beginning.
        _characterAudioSource.time = 0.3f;

        _characterAudioSource.Play();
    }
    public void PlayTurnAudio()
    {
        SetVolume( _characterAudioSource, 0.5f );
        _characterAudioSource.time = 0;
        var index = UnityEngine.Random.Range( 0, 3 );

        if ( index == 0 )
        {
            _characterAudioSource.clip = TurnAudioClip1;
        }
        else if ( index == 1 )
        {
            _characterAudioSource.clip = TurnAudioClip2;
        }
        else
        {
            _characterAudioSource.clip = TurnAudioClip3;
        }

        _characterAudioSource.Play();
        _stoneImpactCycle = !_stoneImpactCycle;
    }
    public void PlayWaterAudio()
    {
        SetVolume( _characterAudioSource, 0.6f );
        _characterAudioSource.time = 0;
        // The episode comes from LevelController when there is one, otherwise from
        // InfiniteRunnerController; the cast assumes its values line up numerically with
        // EpisodeTypes.
        var currentEpisode = QuadaLia.Instance.LevelController != null
            ? QuadaLia.Instance.LevelController.Episode
            : (EpisodeTypes)QuadaLia.Instance.InfiniteRunnerController.CurrentEpisode;

        if ( currentEpisode == EpisodeTypes.River 
          || currentEpisode == EpisodeTypes.Temple 
          || currentEpisode == EpisodeTypes.Horror )
        {
            _characterAudioSource.clip = WaterAudioClip;
        }
        else if ( currentEpisode == EpisodeTypes.Swamp )
        {
            // Swamp raises the 0.6 set above to 0.8; when muted, neither call changes the volume.
            SetVolume( _characterAudioSource, 0.8f );

            _characterAudioSource.clip = PosionDeadAudioClip;
        }
        else if ( currentEpisode == EpisodeTypes.Volcano )
        {
            _characterAudioSource.clip = BurnLavaAudioClip;
        }
        // For any other episode the clip is not changed, so whatever clip the source last held is
        // played again.
        _characterAudioSource.Play();
    }

    private void SetVolume( AudioSource audioSource, float volume )
    {
        // While muted the volume is left at the zero set by MuteAudio, so playback continues
        // silently.
        if ( _mute )
        {
            return;
        }

        audioSource.volume = volume;
    }

    public void MuteAudio( bool mute )
    {
        _mute = mute;
        // Unmuting only clears the flag: each source stays at zero volume until its next Play
        // method sets a volume through SetVolume.
        if ( mute )
        {
            BananaAudioSource.volume = 0;
            BirdAudioSource.volume = 0;
            _characterAudioSource.time = 0;
            _characterAudioSource.volume = 0;
        }
    }
}
}
