using System;

namespace VideoEditor.Components
{
    /// <summary>
    /// Tells (through MarkupControlStatusHandler) whether the markup is tracking an object.
    /// </summary>
    public sealed class TrackingModeEventArgs : EventArgs
    {
        public bool IsAutoTracking { get; set; }

        public bool IsManualTracking { get; set; }
    }
}
