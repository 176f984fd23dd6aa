namespace DALVEREX.Genamo
{
    /// <summary>A point in cylinder coordinates about the Z axis: x the angle, y the radius, z the height.</summary>
    public class PolarPoint3d
    {
        public double x, y, z;

        public PolarPoint3d(double angle, double radius, double z)
        {
            x = angle;
            y = radius;
            this.z = z;
        }

        public double Angle { get { return x; } }
    }
}
