/*
 * Defines a single routed UI command, OpenAbout, created once in the static constructor with
 * MainWindow as its owner type.
 */
using System .Windows.Input;

namespace Aura.CORE
{
    internal static class AuraCommands
    {
        internal static RoutedUICommand OpenAbout { get; }

        static AuraCommands()
        {
            OpenAbout = new RoutedUICommand("Open about", "OpenABout", 
                typeof(MainWindow));
        }
    }
}
