/*
 * A post-processor block holding lines of comment text; the list passed in is stored as given.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    public class Comment : PPBlock
    {
        private readonly List<string> _text;

        public List<string> Text => _text;

        public Comment(List<string> text)
        {
            _text = text;
        }
    }
}
