namespace DALVEREX.Genamo
{
    /// <summary>The conic a*x^2 + b*x*y + c*y^2 + d*x + e*y + f = 0 (IGES entity 104 coefficients).</summary>
    public class Conic2d
    {
        public double A, B, C, D, E, F;

        public Conic2d(double a, double b, double c, double d, double e, double f)
        {
            A = a; B = b; C = c; D = d; E = e; F = f;
        }

        /// <summary>By the discriminant b^2-4ac: below zero an ellipse, zero a parabola, above a hyperbola.</summary>
        public ConicType Type
        {
            get
            {
                double disc = B * B - 4 * A * C;
                double scale = B * B + System.Math.Abs(4 * A * C);
                if (System.Math.Abs(disc) <= 1e-12 * scale)
                    return ConicType.Parabola;
                return disc < 0 ? ConicType.Ellipse : ConicType.Hyperbola;
            }
        }
    }
}
