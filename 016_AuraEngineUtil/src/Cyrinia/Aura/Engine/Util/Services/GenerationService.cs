using System;
using System.Threading;

namespace Cyrinia.Aura.Engine.Util.Services
{
    public class GenerationService
    {
        private int _percentProgress;

        /// <summary>Event handler for percent completion changed</summary>
        public event EventHandler<int>? PercentProgressChanged;

        /// <summary>Amount of completion</summary>
        public int PercentProgress
        {
            get => _percentProgress;
            private set
            {
                // The event is raised only when the value actually changes.
                if (_percentProgress == value)
                    return;

                _percentProgress = value;
                // The handler is copied first so an unsubscribe between the null check and the
                // call cannot null it.
                var handler = PercentProgressChanged;
                handler?.Invoke(this, value);
            }
        }

        private int _tick;
        private int _maxTicks;

        /// <summary>
        /// Current number of ticks taken
        /// </summary>
        public int Tick
        {
            get => _tick;
            private set => _tick = value;
        }

        /// <summary>
        /// Increment the tick count by one and output the new percent progress count as a percent value
        /// </summary>
        public virtual void IncrementTick()
        {
            // Atomic increment, so concurrent callers do not lose ticks.
            Interlocked.Increment(ref _tick);
            // Integer percent that truncates, e.g. Tick 3 of MaxTicks 8 gives 300 / 8 = 37. A
            // MaxTicks of 0 throws DivideByZeroException.
            var localTick = Tick * 100 / MaxTicks;
            // Ticks beyond MaxTicks are capped at 100.
            localTick = localTick <= 100 ? localTick : 100;
            if (localTick != PercentProgress)
                PercentProgress = localTick;
        }

        /// <summary>
        /// Set the latest percent progress value to the maximum value 100
        /// </summary>
        public virtual void ToMaxPercentProgress() => PercentProgress = 100;

        public void ResetTick() => Tick = 0;

        /// <summary>
        /// Maximum number of ticks to be taken to complete the generation
        /// </summary>
        public int MaxTicks
        {
            get => _maxTicks;
            set => _maxTicks = value;
        }

        public GenerationService()
        {
            // Starting MaxTicks at 1 keeps IncrementTick from dividing by zero before a caller
            // sets it.
            Reset();
        }

        /// <summary>
        /// Reset both the Tick and MaxTicks values to 0 and 1 respectively
        /// </summary>
        public void Reset()
        {
            Tick = 0;
            MaxTicks = 1;
        }
    }
}
