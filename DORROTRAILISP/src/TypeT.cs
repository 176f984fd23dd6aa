/*
 * The type of the true value; T is the instance that the engine's T property returns.
 */
namespace DORROTRA.ILISP
{
    public class TypeT
    {
        public static TypeT T = new TypeT();
        public TypeT() { }
    }
}
