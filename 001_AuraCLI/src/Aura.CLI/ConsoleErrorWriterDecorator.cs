/*
 * Wraps an existing error writer so that text written through it appears in red on the console.
 * Each override saves the current foreground color, switches to red, forwards the text to the
 * wrapped writer, then restores the color. ApplyToConsole installs the wrapper over the current
 * Console.Error.
 */
using System;
using System.IO;
using System.Text;

namespace Aura.CLI
{
    public class ConsoleErrorWriterDecorator : TextWriter
    {
        private readonly TextWriter m_OriginalConsoleStream;

        public ConsoleErrorWriterDecorator(TextWriter consoleTextWriter)
        {
            m_OriginalConsoleStream = consoleTextWriter;
        }

        public override void WriteLine(string value)
        {
            // The previous color is saved and restored after the write, so later console output
            // keeps the caller's color.
            var savedColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            m_OriginalConsoleStream.WriteLine(value);
            Console.ForegroundColor = savedColor;
        }

        public override void Write(char value)
        {
            var savedColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            m_OriginalConsoleStream.Write(value);
            Console.ForegroundColor = savedColor;
        }

        public override Encoding Encoding => Encoding.Default;

        public static void ApplyToConsole()
        {
            // Console.Error is read before SetError replaces it, so the wrapper forwards to the
            // writer that was in place before it.
            System.Console.SetError(new ConsoleErrorWriterDecorator(Console.Error));
        }
    }
}
