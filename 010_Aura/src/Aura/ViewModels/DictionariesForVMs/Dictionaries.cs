using System.Collections.Generic;
using System.Drawing;

namespace Aura.ViewModels.DictionariesForVMs
{
    /// <summary>
    /// Colours of the layup layers and masks by layer index: (the colour of the layer, a lighter one for its outline).
    /// </summary>
    public static class Dictionaries
    {
        public static Dictionary<int, (Color, Color)> LayerColors { get; } = new Dictionary<int, (Color, Color)>
        {
            { 0, (Color.FromArgb(255, 0x42, 0x86, 0xF4), Color.FromArgb(255, 0xA0, 0xC2, 0xF9)) },
            { 1, (Color.FromArgb(255, 0xEC, 0x70, 0x63), Color.FromArgb(255, 0xF5, 0xB7, 0xB1)) },
            { 2, (Color.FromArgb(255, 0x7D, 0xCE, 0xA0), Color.FromArgb(255, 0xBE, 0xE6, 0xCF)) },
            { 3, (Color.FromArgb(255, 0xF7, 0xDC, 0x6F), Color.FromArgb(255, 0xFB, 0xED, 0xB7)) },
            { 4, (Color.FromArgb(255, 0xBB, 0x8F, 0xCE), Color.FromArgb(255, 0xDD, 0xC7, 0xE6)) },
            { 5, (Color.FromArgb(255, 0x76, 0xD7, 0xC4), Color.FromArgb(255, 0xBA, 0xEB, 0xE1)) },
            { 6, (Color.FromArgb(255, 0xE5, 0x98, 0x66), Color.FromArgb(255, 0xF2, 0xCB, 0xB2)) },
            { 7, (Color.FromArgb(255, 0xF0, 0x62, 0x92), Color.FromArgb(255, 0xF7, 0xB0, 0xC8)) },
            { 8, (Color.FromArgb(255, 0x69, 0x5D, 0xDB), Color.FromArgb(255, 0xB4, 0xAE, 0xED)) },
            { 9, (Color.FromArgb(255, 0xA6, 0x2B, 0x91), Color.FromArgb(255, 0xD2, 0x95, 0xC8)) },
        };
    }
}
