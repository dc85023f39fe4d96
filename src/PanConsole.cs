/*
 * On-screen log console: while enabled it records every Unity log message through
 * Application.logMessageReceived, and a square button in the bottom-right corner toggles a
 * draggable IMGUI window that lists them. The window colors entries by type or by a "->" or "<-"
 * prefix, can be filtered down to the prefixed messages, hides consecutive repeats, and has
 * auto-scroll, clear and close buttons.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PanConsole : MonoBehaviour
{
    public KeyCode toggleKey = KeyCode.BackQuote;
    /// <summary>
    /// When the list is over this count the oldest entry is dropped, so it can hold one more than
    /// this; see HandleLog.
    /// </summary>
    public int logLimit = 100;

    private const int margin = 20;
    private Vector2 scrollPos;
    private bool show;
    private GUIStyle opaqueBgStyle;

    private bool isFiltered;

    List<ConsoleMessage> entries = new List<ConsoleMessage>();

    private bool autoScroll = true;

    /// <summary>
    /// Fills the screen minus 20 px on each side, so 1880×1040 at (20, 20) on a 1920×1080 screen;
    /// OnGUI reassigns it from GUILayout.Window so a drag persists.
    /// </summary>
    private Rect windowRect = new Rect(margin, margin, Screen.width - (margin * 2), Screen.height - (margin * 2));

    private GUIContent clearLabel = new GUIContent("Clear", "Clear the contents of the console.");

    public static readonly Version version = new Version(1, 0);

    private void Awake()
    {
        // The window background is a 600×1 texture of black at 40% alpha, stretched by the style.
        opaqueBgStyle = new GUIStyle
        {
            normal =
            {
                background = MakeTex(600, 1, new Color(0f, 0f, 0f, 0.4f)),
            }
        };
    }

    private void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
        // Logged after subscribing, so it reaches HandleLog and becomes an entry.
        Debug.Log("Version: " + VersionProvider.Instance.BuildNumber + " " + VersionProvider.Instance.Commit);
    }

    private void OnDisable()
    {
        // Unsubscribing stops the static event from calling into a disabled or destroyed console.
        Application.logMessageReceived -= HandleLog;
    }

    void OnGUI()
    {
        // Resize buttons
        int fontSize = Mathf.CeilToInt(Screen.height * 0.02f);
        // Sizes follow screen height: 1080 px gives a font of 22 (the ceiling of 21.6) and buttons
        // 64.8 px tall.
        GUI.skin.label.fontSize = fontSize;
        GUI.skin.button.fontSize = fontSize;
        GUI.skin.toggle.fontSize = fontSize;
        GUI.skin.button.fixedHeight = (Screen.height * 0.06f);

        // A square with side Screen.height/15 flush with the bottom-right corner, 72 px on a 1080
        // px screen.
        if (GUI.Button(new Rect(Screen.width - Screen.height / 15f, Screen.height - Screen.height / 15f, Screen.height / 15f, Screen.height / 15f), "C"))
        {
            show = !show;
        }

        if (!show)
        {
            return;
        }

        // A fixed window id; the returned rect keeps any drag.
        windowRect = GUILayout.Window(123456, windowRect, ConsoleWindow, "Console", opaqueBgStyle);
    }

    /// <summary>
    /// A window that displays the recorded log messages.
    /// </summary>
    /// <param name="windowID">The ID of the window.</param>
    private void ConsoleWindow(int windowID)
    {
        scrollPos = GUILayout.BeginScrollView(scrollPos);

        // The filter keeps messages starting with "->" or "<-"; without it the live list is used
        // directly.
        var filteredElements = isFiltered ? entries.Where(e => e.message.StartsWith("->") || e.message.StartsWith("<-")).ToList() : entries;

        for (int i = 0; i < filteredElements.Count; i++)
        {
            var log = filteredElements[i];

            // check for repeats
            if (i > 0)
            {
                // Compared with the previous entry even when that one was skipped, so a run of
                // identical messages shows once.
                if (log.message == filteredElements[i - 1].message)
                {
                    continue;
                }
            }

            string message = log.message;
            switch (log.type)
            {
                case LogType.Error:
                    GUI.contentColor = Color.yellow;
                    break;

                case LogType.Exception:
                    GUI.contentColor = Color.red;
                    // Only exceptions show their stack trace, appended to the message.
                    message += log.stackTrace;
                    break;

                case LogType.Warning:
                    GUI.contentColor = Color.grey;
                    break;

                default:
                    GUI.contentColor = Color.white;
                    break;
            }

            // Prefix colors override the type color; the magenta check needs "<- " with a space,
            // while the filter accepts "<-" alone.
            if (log.message.StartsWith("->"))
            {
                GUI.contentColor = Color.cyan;
            }
            else if (log.message.StartsWith("<- "))
            {
                GUI.contentColor = Color.magenta;
            }

            GUILayout.Label(message);
            // Adds 20 to the vertical scroll for each drawn entry on every GUI pass, pushing the
            // view toward the bottom while auto-scroll is on.
            if (autoScroll) scrollPos = new Vector2(scrollPos.x, scrollPos.y + 20);
        }

        // Reset so the buttons below draw in the default color.
        GUI.contentColor = Color.white;
        GUILayout.EndScrollView();
        GUILayout.BeginHorizontal();

        if (autoScroll)
        {
            if (GUILayout.Button("Manual Scroll"))
            {
                autoScroll = false;
            }
        }
        else
        {
            if (GUILayout.Button("Auto Scroll"))
            {
                autoScroll = true;
            }
        }

        if (GUILayout.Button(clearLabel))
        {
            entries.Clear();
        }

        if (isFiltered)
        {
            if (GUILayout.Button("Unfilter"))
            {
                isFiltered = false;
            }
        }
        else
        {
            if (GUILayout.Button("Filter"))
            {
                isFiltered = true;
            }
        }

        if (GUILayout.Button("Close"))
        {
            show = false;
        }
        GUILayout.EndHorizontal();
        // Only the top 20 px strip, wide enough for any window, starts a drag.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
    }

    /// <summary>
    /// Records a log from the log callback.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="stackTrace">Trace of where the message came from.</param>
    /// <param name="type">Type of message (error, exception, warning, assert).</param>
    private void HandleLog(string message, string stackTrace, LogType type)
    {
        ConsoleMessage entry = new ConsoleMessage(message, stackTrace, type);

        // Trimmed before adding, so with logLimit 100 the list grows to 101 entries and then stays
        // there.
        if (entries.Count > logLimit)
        {
            entries.RemoveAt(0);
        }

        entries.Add(entry);
    }

    private Texture2D MakeTex(int width, int height, Color col)
    {
        // Every pixel gets col, and Apply uploads the pixels so the texture can be drawn.
        Color[] pix = new Color[width * height];

        for (int i = 0; i < pix.Length; i++)
            pix[i] = col;

        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();

        return result;
    }

    private struct ConsoleMessage
    {
        public readonly string message;
        public readonly string stackTrace;
        public readonly LogType type;

        public ConsoleMessage(string message, string stackTrace, LogType type)
        {
            this.message = message;
            this.stackTrace = stackTrace;
            this.type = type;
        }
    }
}
