/*
 * An on-screen log console for a Unity scene. Once subscribed to Application.logMessageReceived,
 * it appends every message to two buffers. When Show is set and the panel is expanded, OnGUI draws
 * the display buffer in a scroll view. The backquote key in Update and the Console button both
 * flip the same expand flag. GetLogs returns the full buffer, which always holds stack traces.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.SimpleAndroidNotifications.Helpers
{
    public partial class DebugConsole : MonoBehaviour
    {
        public bool Show;
        public bool StackTrace;
        public Rect ButtonRect;
        public Rect PosRect;
        public Rect ViewRect;
        /// <summary>
        /// Guards Subscribe so that calling it again after Awake does not add HandleLog a second
        /// time, which would log each message twice.
        /// </summary>
        private bool _subscribed;
        private bool _expand;
        private Vector2 _scrollPos;
        /// <summary>
        /// The display buffer takes stack traces only while StackTrace is true when the message
        /// arrives.
        /// </summary>
        private readonly System.Text.StringBuilder _log = new System.Text.StringBuilder();
        private readonly System.Text.StringBuilder _fullLog = new System.Text.StringBuilder();

        public void Awake()
        {
            Subscribe();
        }

        public void Subscribe()
        {
            if (!_subscribed)
            {
                Application.logMessageReceived += HandleLog;
                _subscribed = true;
            }
        }

        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.BackQuote))
                _expand = !_expand;
        }

        public void HandleLog(string message, string stackTrace, LogType type)
        {
            _log.AppendLine(message);
            if (StackTrace)
                _log.AppendLine(stackTrace);

            _fullLog.AppendLine(message);
            _fullLog.AppendLine(stackTrace);
        }

        public void OnGUI()
        {
            if (!Show)
                return;

            if (GUI.Button(ButtonRect, "Console"))
                _expand = !_expand;

            if (_expand)
            {
                _scrollPos = GUI.BeginScrollView(PosRect, _scrollPos, ViewRect);
                // The text area is 50 units narrower than ViewRect, which leaves a strip beside it
                // inside the scroll view.
                GUI.TextArea(new Rect(0, 0, ViewRect.width - 50, ViewRect.height), _log.ToString());
                GUI.EndScrollView();
            }
        }

        public string GetLogs()
        {
            return _fullLog.ToString();
        }
    }
}
