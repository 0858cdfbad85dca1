/*
 * Post-processor block that holds one integer value, set when it is built and read-only
 * afterwards.
 */
namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    public class Acceleration : PPBlock
    {
        private readonly int _value;
        public int Value => _value;

        public Acceleration(int value)
        {
            _value = value;
        }
    }
}
