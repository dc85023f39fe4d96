// Stand-in for the Everyplay SDK's Everyplay: gameplay recording state, face-cam session, metadata and the recording viewer, raising the SDK's events.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

/// <summary>
/// Recording is supported. The first call (or subscription to ReadyForRecording) creates a hidden kept object
/// "Everyplay"; on its first Update it raises ReadyForRecording(true). StartRecording/StopRecording and the face-cam
/// session calls raise their events at once. PlayLastRecording (after a recording was stopped) and ShowWithPath open
/// the viewer, which nobody watches here: it closes on the next frame and raises WasClosed.
/// Engine.Resetting clears the state and the handlers.
/// </summary>
public class Everyplay : MonoBehaviour
{
    public delegate void WasClosedDelegate();

    public delegate void ReadyForRecordingDelegate(bool enabled);

    public delegate void RecordingStartedDelegate();

    public delegate void RecordingStoppedDelegate();

    public delegate void FaceCamSessionStartedDelegate();

    public delegate void FaceCamSessionStoppedDelegate();

    public enum FaceCamPreviewOrigin
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    private static Everyplay _instance;
    private static ReadyForRecordingDelegate _readyForRecording;

    private static bool _ready;
    private static bool _recording;
    private static bool _paused;
    private static bool _hasRecording;
    private static bool _faceCamRunning;
    private static bool _viewerOpen;
    private static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();

    static Everyplay()
    {
        Engine.Resetting += () =>
        {
            _instance = null;
            _readyForRecording = null;
            RecordingStarted = null;
            RecordingStopped = null;
            WasClosed = null;
            FaceCamSessionStarted = null;
            FaceCamSessionStopped = null;
            _ready = _recording = _paused = _hasRecording = _faceCamRunning = _viewerOpen = false;
            Metadata.Clear();
        };
    }

    /// <summary>Raised with true once the SDK is ready to record.</summary>
    public static event ReadyForRecordingDelegate ReadyForRecording
    {
        add
        {
            EnsureInstance();
            _readyForRecording += value;
        }
        remove
        {
            _readyForRecording -= value;
        }
    }

    public static event RecordingStartedDelegate RecordingStarted;
    public static event RecordingStoppedDelegate RecordingStopped;
    public static event WasClosedDelegate WasClosed;
    public static event FaceCamSessionStartedDelegate FaceCamSessionStarted;
    public static event FaceCamSessionStoppedDelegate FaceCamSessionStopped;

    public static bool IsSupported()
    {
        return true;
    }

    public static bool IsRecording()
    {
        return _recording;
    }

    public static bool IsPaused()
    {
        return _recording && _paused;
    }

    public static void SetDisableSingleCoreDevices(bool state)
    {
        EnsureInstance();
    }

    public static void SetLowMemoryDevice(bool state)
    {
        EnsureInstance();
    }

    /// <summary>Attaches a value to the current recording (cleared when a new recording starts).</summary>
    public static void SetMetadata(string key, object val)
    {
        Metadata[key] = val;
    }

    public static void StartRecording()
    {
        EnsureInstance();
        if (_recording)
        {
            return;
        }
        Metadata.Clear();
        _recording = true;
        _paused = false;
        if (RecordingStarted != null)
        {
            RecordingStarted();
        }
    }

    public static void StopRecording()
    {
        if (!_recording)
        {
            return;
        }
        _recording = false;
        _paused = false;
        _hasRecording = true;
        if (RecordingStopped != null)
        {
            RecordingStopped();
        }
    }

    public static void PauseRecording()
    {
        if (_recording)
        {
            _paused = true;
        }
    }

    public static void ResumeRecording()
    {
        if (_recording)
        {
            _paused = false;
        }
    }

    /// <summary>Opens the viewer on the last stopped recording; does nothing when there is none.</summary>
    public static void PlayLastRecording()
    {
        if (_hasRecording)
        {
            OpenViewer();
        }
    }

    /// <summary>Opens the viewer on a page of the Everyplay site, e.g. "/feed/game".</summary>
    public static void ShowWithPath(string path)
    {
        OpenViewer();
    }

    // The face-cam preview is drawn on the device's screen, so its settings change nothing here.
    public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin)
    {
    }

    public static void FaceCamSetPreviewSideWidth(int width)
    {
    }

    public static void FaceCamSetPreviewScaleRetina(bool autoScale)
    {
    }

    public static void FaceCamSetPreviewBorderColor(float r, float g, float b, float a)
    {
    }

    public static void FaceCamSetPreviewPositionX(int x)
    {
    }

    public static void FaceCamSetPreviewPositionY(int y)
    {
    }

    public static bool FaceCamIsSessionRunning()
    {
        return _faceCamRunning;
    }

    public static void FaceCamStartSession()
    {
        if (_faceCamRunning)
        {
            return;
        }
        _faceCamRunning = true;
        if (FaceCamSessionStarted != null)
        {
            FaceCamSessionStarted();
        }
    }

    private static void OpenViewer()
    {
        EnsureInstance();
        _viewerOpen = true;
    }

    private static void EnsureInstance()
    {
        if (_instance == null)
        {
            var host = new GameObject("Everyplay");
            DontDestroyOnLoad(host);
            _instance = host.AddComponent<Everyplay>();
        }
    }

    private void Update()
    {
        if (_instance != this)
        {
            return;
        }

        if (!_ready)
        {
            _ready = true;
            if (_readyForRecording != null)
            {
                _readyForRecording(true);
            }
        }

        if (_viewerOpen)
        {
            _viewerOpen = false;
            if (WasClosed != null)
            {
                WasClosed();
            }
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
