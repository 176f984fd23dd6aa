namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// One unit: its symbol and how a value in it is brought to and from the base unit of its
    /// kind (mm, ms, mm², mm³, radians counter-clockwise, mm/s², J, W, Pa, K, kg).
    /// </summary>
    public class UnitLogic
    {
        public UnitLogic(string symbol, double factor, double offset = 0)
        {
            this.Symbol = symbol;
            this.factor = factor;
            this.offset = offset;
        }

        public string Symbol { get; private set; }

        private double factor;
        private double offset;

        public double ToBase(double value)
        {
            return (value + offset) * factor;
        }

        public double FromBase(double value)
        {
            return value / factor - offset;
        }
    }
}
