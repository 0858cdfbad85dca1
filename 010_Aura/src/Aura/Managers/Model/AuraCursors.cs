/*
 * Loads the eyedropper cursor once, from an application resource stream, the first time the class
 * is used.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Aura.Managers.Model;

internal static class AuraCursors
{
    public static Cursor Eyedropper { get; } = new Cursor(Application.GetResourceStream(new Uri("/Controls/Resources/Images/eyedropper_cursor.cur", UriKind.Relative)).Stream);
}
