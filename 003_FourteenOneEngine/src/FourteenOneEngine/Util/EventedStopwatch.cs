using System;
using System.Diagnostics;

namespace FourteenOneEngine.Util
{
    /// <summary>
    /// A stopwatch that raises StateChanged on every start, stop or reset, and that can restart
    /// from an offset (undo and redo restore a shot's recorded time).
    /// </summary>
    public class EventedStopwatch
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private TimeSpan _offset = TimeSpan.Zero;

        public event Action StateChanged;

        public bool IsRunning => _stopwatch.IsRunning;

        public TimeSpan Elapsed => _offset + _stopwatch.Elapsed;

        public void Start()
        {
            _stopwatch.Start();
            StateChanged?.Invoke();
        }

        public void Stop()
        {
            _stopwatch.Stop();
            StateChanged?.Invoke();
        }

        public void Reset()
        {
            ResetWithOffset(TimeSpan.Zero);
        }

        public void Restart()
        {
            _offset = TimeSpan.Zero;
            _stopwatch.Restart();
            StateChanged?.Invoke();
        }

        /// <summary>
        /// Stops the stopwatch and sets its elapsed time to the offset.
        /// </summary>
        public void ResetWithOffset(TimeSpan offset)
        {
            _offset = offset;
            _stopwatch.Reset();
            StateChanged?.Invoke();
        }
    }
}
