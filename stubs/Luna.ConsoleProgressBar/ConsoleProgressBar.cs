// Stand-in for Luna.ConsoleProgressBar (not served by any registry): a one-line console progress
// bar. Report takes the progress from 0 to 1; the bar is redrawn in place on the current line.

namespace Luna.ConsoleProgressBar
{
    public class ConsoleProgressBar : IProgress<double>, IDisposable
    {
        private readonly object _lock = new object();
        private int _animationIndex;
        private int _lastLength;

        public int NumberOfBlocks { get; set; } = 10;
        public ConsoleColor ForegroundColor { get; set; } = ConsoleColor.White;
        public string StartBracket { get; set; } = "[";
        public string EndBracket { get; set; } = "]";
        public string CompletedBlock { get; set; } = "#";
        public string IncompleteBlock { get; set; } = "-";
        public string AnimationSequence { get; set; } = @"-\|/";

        /// <summary>The last progress reported, 0 to 1.</summary>
        public double Progress { get; private set; }

        public void Report(double value)
        {
            lock (_lock)
            {
                Progress = Math.Clamp(value, 0, 1);
                int completed = (int)Math.Round(Progress * NumberOfBlocks);
                string animation = string.IsNullOrEmpty(AnimationSequence) || Progress >= 1
                    ? " "
                    : AnimationSequence[_animationIndex++ % AnimationSequence.Length].ToString();
                string text = StartBracket
                    + string.Concat(Enumerable.Repeat(CompletedBlock, completed))
                    + string.Concat(Enumerable.Repeat(IncompleteBlock, NumberOfBlocks - completed))
                    + EndBracket + $" {Progress * 100,3:0}% {animation}";

                ConsoleColor color = Console.ForegroundColor;
                Console.ForegroundColor = ForegroundColor;
                Console.Write("\r" + text.PadRight(_lastLength));
                Console.ForegroundColor = color;
                _lastLength = text.Length;
            }
        }

        public void Dispose()
        {
        }
    }
}
