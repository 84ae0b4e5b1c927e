using UnityEngine;
using Union.Common;

namespace Union.Visuals
{
    /// <summary>
    /// The frame rate of the game: battery saving lowers it (unless paused or suspended for a time),
    /// max performance raises it above all.
    /// </summary>
    public class GlobalCamera : LoadableComponent
    {
        private const int NormalFrameRate = 60;
        private const int BatterySavingFrameRate = 30;
        private const int MaxPerformanceFrameRate = -1; // As fast as the platform goes.

        private bool isBatterySaving = false;
        private bool isBatterySavingPaused = false;
        private float batterySavingSuspendedUntil = 0.0f;
        private bool isMaxPerformance = false;

        public void StartBatterySaving()
        {
            isBatterySaving = true;
            isBatterySavingPaused = false;
            RefreshFrameRate();
        }

        public void StopBatterySaving()
        {
            isBatterySaving = false;
            RefreshFrameRate();
        }

        public void PauseBatterySaving()
        {
            isBatterySavingPaused = true;
            RefreshFrameRate();
        }

        public void UnpauseBatterySaving()
        {
            isBatterySavingPaused = false;
            RefreshFrameRate();
        }

        /// <summary>
        /// No battery saving for this time (seconds, real time).
        /// </summary>
        public void SuspendBatterySaving(float time)
        {
            batterySavingSuspendedUntil = Mathf.Max(batterySavingSuspendedUntil, Time.unscaledTime + time);
            RefreshFrameRate();
        }

        public void StartMaxPerformance()
        {
            isMaxPerformance = true;
            RefreshFrameRate();
        }

        public void StopMaxPerformance()
        {
            isMaxPerformance = false;
            RefreshFrameRate();
        }

        private void RefreshFrameRate()
        {
            bool isSaving = isBatterySaving && !isBatterySavingPaused && (Time.unscaledTime >= batterySavingSuspendedUntil);
            Application.targetFrameRate = isMaxPerformance ? MaxPerformanceFrameRate : (isSaving ? BatterySavingFrameRate : NormalFrameRate);
        }

        protected void Update()
        {
            // A suspension ends with time.
            if ((batterySavingSuspendedUntil > 0.0f) && (Time.unscaledTime >= batterySavingSuspendedUntil))
            {
                batterySavingSuspendedUntil = 0.0f;
                RefreshFrameRate();
            }
        }
    }
}
