/*
 * A named value cell; the engine interns one per uppercase name and stores both variable values
 * and functions in Value.
 */
namespace DORROTRA.ILISP
{
    public class Symbol
    {
        public readonly string Name;
        public object Value;
        public Symbol(string _name)
        {
            Name = _name;
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
