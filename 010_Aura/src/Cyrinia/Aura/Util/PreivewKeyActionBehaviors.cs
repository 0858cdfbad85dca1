/*
 * An attached boolean property that, when set true on a Window, subscribes to its PreviewKeyDown
 * so Escape closes every other application window; setting it false unsubscribes. Non-Window
 * targets are ignored.
 */
using System.Windows;

namespace Cyrinia.Aura.Util
{
    public static class PreivewKeyActionBehaviors
    {
        public static readonly DependencyProperty EnableEscKeyCloseProperty =
            DependencyProperty.RegisterAttached("EnableEscKeyClose",
                typeof(bool), typeof(PreivewKeyActionBehaviors),
                new PropertyMetadata(false, OnEnableEscKeyCloseChanged));

        public static void SetEnableEscKeyClose(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableEscKeyCloseProperty, value);
        }

        private static void OnEnableEscKeyCloseChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not Window window) return;

            if ((bool)e.NewValue)
            {
                window.PreviewKeyDown += Window_PreviewKeyDown;
            }
            else
            {
                window.PreviewKeyDown -= Window_PreviewKeyDown;
            }
        }

        /// <summary>
        /// The handler is static and shared, so one Escape press closes all windows except the main
        /// window, including the window that received the key, not just the sender.
        /// </summary>
        private static void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {
            if (args.Key != System.Windows.Input.Key.Escape) return;

            var mainWindow = Application.Current.MainWindow;

            foreach (Window window in Application.Current.Windows)
            {
                if (window != mainWindow)
                    window.Close();
            }
        }


    }
}
