namespace Cyrinia.Aura.Engine.PostProcessor.PostProcessors
{
    public partial class PostProcessorProm
    {
        #region Фрагменты кода диалекта

        /// <summary>
        /// A fixed line of the dialect's code
        /// </summary>
        private sealed class Snippet
        {
            public string Code { get; }

            public Snippet(string code)
            {
                Code = code;
            }
        }

        private static readonly Snippet setExtrusionAbsolute = new Snippet("M82; Set extruder to absolute mode\n");
        private static readonly Snippet setExtrusionRelative = new Snippet("M83; Set extruder to relative mode\n");
        private static readonly Snippet setPositioningAbsolute = new Snippet("G90; Set absolute positioning\n");
        private static readonly Snippet synchronizeMotions = new Snippet("M400; Wait for all motions to finish\n");

        private static class constants
        {
            /// <summary>Feed rate (mm/min) of the move that counts the extruder back</summary>
            public const int Fretract = 1800;
        }

        #endregion
    }
}
