// Stand-in for Easy Movie Texture's MediaPlayerCtrl: a video player component (load, play, pause, stop, seek position, callbacks); nothing is decoded, so every loaded video lasts 10 s.
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the player state. Nothing decodes video, so a loaded file is given a fixed length of
/// <see cref="FixedDurationMs"/> (10 s). While PLAYING, Update advances the position by Time.unscaledDeltaTime;
/// at the end the state becomes END and OnEnd is called (or, with m_bLoop, playback restarts). After Load, the next
/// Update reports OnReady and, with m_bAutoPlay, starts playing. DownloadStreamingVideoAndLoad downloads with WWW
/// into persistentDataPath/Data/&lt;file name&gt; and loads that file. Without a scene-given FullScreenVideoBorder, Awake
/// makes an inactive child object for it.
/// </summary>
public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY = 0,
        READY = 1,
        END = 2,
        PLAYING = 3,
        PAUSED = 4,
        STOPPED = 5,
        ERROR = 6
    }

    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_IO = -1004,
        MEDIA_ERROR_UNKNOWN = 1
    }

    public delegate void VideoEnd();

    public delegate void VideoReady();

    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public delegate void VideoFirstFrameReady();

    /// <summary>Length given to every loaded video, milliseconds.</summary>
    public const int FixedDurationMs = 10000;

    /// <summary>The player that was awakened last.</summary>
    public static MediaPlayerCtrl Instance;

    public string m_strFileName;
    public bool m_bFullScreen;
    public bool m_bAutoPlay = true;
    public bool m_bLoop;
    public GameObject FullScreenVideoBorder;

    public VideoReady OnReady;
    public VideoEnd OnEnd;
    public VideoError OnVideoError;
    public VideoFirstFrameReady OnVideoFirstFrameReady;

    private MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;
    private float _positionMs;
    private bool _readyPending;
    private bool _firstFrameReported;

    private void Awake()
    {
        Instance = this;
        if (FullScreenVideoBorder == null)
        {
            // The scene gives the player its border object; the engine stand-in does not fill stand-in components.
            FullScreenVideoBorder = new GameObject("FullScreenVideoBorder");
            FullScreenVideoBorder.transform.SetParent(transform, false);
            FullScreenVideoBorder.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>Downloads the URL into persistentDataPath/Data/&lt;last URL segment&gt;, then loads that file.</summary>
    public IEnumerator DownloadStreamingVideoAndLoad(string strURL)
    {
        strURL = strURL.Trim();
        var writePath = Application.persistentDataPath + "/Data" + strURL.Substring(strURL.LastIndexOf("/"));

        var www = new WWW(strURL);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(writePath));
            File.WriteAllBytes(writePath, www.bytes);
            Load("file://" + writePath);
        }
        else
        {
            Debug.Log("MediaPlayerCtrl download failed: " + www.error);
        }
        www.Dispose();
    }

    /// <summary>Opens a video: a local path (or file:// URL) must exist, a streaming URL is taken as is.</summary>
    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
        _positionMs = 0f;
        _readyPending = false;
        _firstFrameReported = false;

        var path = strFileName ?? string.Empty;
        if (path.StartsWith("file://"))
        {
            path = path.Substring("file://".Length);
        }
        var isLocal = !path.Contains("://");
        if (path.Length == 0 || (isLocal && Path.IsPathRooted(path) && !File.Exists(path)))
        {
            _state = MEDIAPLAYER_STATE.ERROR;
            if (OnVideoError != null)
            {
                OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_IO, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
            }
            return;
        }

        _state = MEDIAPLAYER_STATE.READY;
        _readyPending = true;
    }

    public void Play()
    {
        switch (_state)
        {
            case MEDIAPLAYER_STATE.END:
            case MEDIAPLAYER_STATE.STOPPED:
                _positionMs = 0f;
                _state = MEDIAPLAYER_STATE.PLAYING;
                break;
            case MEDIAPLAYER_STATE.READY:
            case MEDIAPLAYER_STATE.PAUSED:
                _state = MEDIAPLAYER_STATE.PLAYING;
                break;
        }
    }

    public void Pause()
    {
        if (_state == MEDIAPLAYER_STATE.PLAYING)
        {
            _state = MEDIAPLAYER_STATE.PAUSED;
        }
    }

    public void Stop()
    {
        if (_state == MEDIAPLAYER_STATE.PLAYING || _state == MEDIAPLAYER_STATE.PAUSED || _state == MEDIAPLAYER_STATE.END)
        {
            _state = MEDIAPLAYER_STATE.STOPPED;
            _positionMs = 0f;
        }
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return _state;
    }

    /// <summary>Playback position in milliseconds (0 when nothing is loaded).</summary>
    public int GetSeekPosition()
    {
        return HasVideo() ? (int)_positionMs : 0;
    }

    /// <summary>Length in milliseconds, or -1 when no video is loaded.</summary>
    public int GetDuration()
    {
        return HasVideo() ? FixedDurationMs : -1;
    }

    private bool HasVideo()
    {
        return _state != MEDIAPLAYER_STATE.NOT_READY && _state != MEDIAPLAYER_STATE.ERROR;
    }

    private void Update()
    {
        if (_readyPending)
        {
            _readyPending = false;
            if (OnReady != null)
            {
                OnReady();
            }
            if (m_bAutoPlay && _state == MEDIAPLAYER_STATE.READY)
            {
                Play();
            }
        }

        if (_state != MEDIAPLAYER_STATE.PLAYING)
        {
            return;
        }

        if (!_firstFrameReported)
        {
            _firstFrameReported = true;
            if (OnVideoFirstFrameReady != null)
            {
                OnVideoFirstFrameReady();
            }
        }

        _positionMs += Time.unscaledDeltaTime * 1000f;
        if (_positionMs < FixedDurationMs)
        {
            return;
        }

        if (m_bLoop)
        {
            _positionMs -= FixedDurationMs;
            return;
        }

        _positionMs = FixedDurationMs;
        _state = MEDIAPLAYER_STATE.END;
        if (OnEnd != null)
        {
            OnEnd();
        }
    }
}
