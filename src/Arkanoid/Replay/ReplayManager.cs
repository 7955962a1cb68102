/*
 * Provides the recording API and the events ReplayController uses. Every query here returns false
 * and the actions do nothing, so the controller keeps its replay UI hidden.
 */
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Arkanoid.Replay
{
    public class ReplayManager : MonoBehaviour
    {
        /// <summary>
        /// Listeners attach through += and -=, as ReplayController does.
        /// </summary>
        public QAction OnRecordingStarted = new QAction();
        public QAction OnRecordingStopped = new QAction();
        public QAction<string> OnRecordingError = new QAction<string>();
        private bool _isShouldSendStartedRecordingEvent;

        public bool IsSupported()
        {
            return false;
        }

        public void StartRecording()
        {
        }

        public void StopRecording()
        {
        }

        public bool IsRecording()
        {
            return false;
        }

        public bool ShowRecorded()
        {
            return false;
        }

        public void CancelRecording()
        {
        }

        private void Awake()
        {
            _isShouldSendStartedRecordingEvent = false;
        }

        private void Update()
        {
        }

        private bool IsRecorded()
        {
            return false;
        }
    }
}
