/*
 * Immutable command with a target, a type and a payload string; the two-argument constructor sets
 * an empty payload.
 */
namespace IT.Evvorix.GarbeVik.Business.Models
{
    public class FluidCommand
    {
        public readonly string Target;
        public readonly string Type;
        public readonly string Payload;

        public FluidCommand(string target, string type, string payload)
        {
            this.Target = target;
            this.Type = type;
            this.Payload = payload;
        }

        public FluidCommand(string target, string type) : this(target, type, string.Empty)
        {

        }
    }
}
