/*
 * Two-dimensional gradient noise and fractal sums built on it. PerlinNoise fixes a shuffled
 * 256-entry permutation and random gradients at construction, and Noise2 hashes the four lattice
 * corners around a point through that table and blends their contributions. FbmBase owns one
 * PerlinNoise and a table of per-octave amplitudes; Fbm and RidgeFbm sample Noise2 at a frequency
 * multiplied by the lacunarity each octave and weight each octave from that table. Setting
 * Persistance or Lacunarity rebuilds the table, and setting Seed rebuilds the noise.
 */
using System;

namespace FTCWorld
{
    public class PerlinNoise
    {
        /// <summary>
        /// Lattice size 256. MASK wraps lattice coordinates and hash sums into 0..255, so the noise
        /// repeats every 256 units on each axis.
        /// </summary>
        private static int B = 0x100;
        private static int MASK = 0xff;

        private Random rnd;

        private int[] p = new int[B];
        
        private double[] gx = new double[B];
        private double[] gy = new double[B];

        public PerlinNoise(int seed)
        {
            // A seed of 0 uses an unseeded Random, so the output then differs between runs; any
            // other seed repeats the same field.
            if (seed == 0)
                rnd = new System.Random();
            else
                rnd = new System.Random(seed);

            p = new int[B];
            for (int i = 0; i < B; i++) p[i] = i;
            // Swaps each slot with a random slot, so p stays a permutation of 0..255.
            for (int i = 0; i < B; i++)
            {
                int k, k0;

                k0 = p[i];
                k = rnd.Next() & MASK;
                p[i] = p[k];
                p[k] = k0;
            }
            for (int i = 0; i < B; i++)
            {
                // Gradient components are uniform in [-1, 1) on each axis and are not normalised.
                gx[i] = rnd.NextDouble() * 2.0 - 1.0;
                gy[i] = rnd.NextDouble() * 2.0 - 1.0;
            }
        }

        public double Noise2(double x, double y)
        {
            int bx0, bx1, by0, by1, b00, b10, b01, b11;
            double rx0, rx1, ry0, ry1, q, sy, sx, a, b, t, u, v;
            int i, j;
            t = x;
            bx0 = (int)Math.Floor(t);
            bx1 = bx0 + 1;

            rx0 = t - bx0;
            rx1 = rx0 - 1.0;

            t = y;
            by0 = (int)Math.Floor(t);

            by1 = by0 + 1;
            ry0 = t - by0;
            ry1 = ry0 - 1.0;
            bx0 &= MASK;
            bx1 &= MASK;
            by0 &= MASK;
            by1 &= MASK;
            // Operator precedence makes this p[(by0 + p[bx0]) & MASK], hashing the corner's y onto
            // the permuted x.
            i = p[by0 + p[bx0] & MASK];
            j = p[by0 + p[bx1] & MASK];
            b00 = i;
            b10 = j;
            i = p[by1 + p[bx0] & MASK];
            j = p[by1 + p[bx1] & MASK];
            b01 = i;
            b11 = j;

            // Each corner contributes the dot product of its gradient with the offset from that
            // corner, so the result is 0 at any integer lattice point.
            a = gx[b00] * rx0 + gy[b00] * ry0;
            b = gx[b10] * rx1 + gy[b10] * ry0;

            u = gx[b01] * rx0 + gy[b01] * ry1;
            v = gx[b11] * rx1 + gy[b11] * ry1;

            // Smoothstep weights 3t^2 - 2t^3 are 0 at t = 0 and 1 at t = 1, with zero slope at
            // both ends, so neighbouring cells join without creases.
            sx = (3.0 - 2.0 * rx0) * rx0 * rx0;
            sy = (3.0 - 2.0 * ry0) * ry0 * ry0;
            q = a - sx * (a - b);
            t = u - sx * (u - v);
            return (q - sy * (q - t));
        }
    }

    public abstract class FbmBase
    {
        static protected int MaxOctaves = 35;

        protected int seed;

        protected PerlinNoise N;

        protected double lac = 2.012385845184326;
        protected double h = 0.8999999761581421;

        /// <summary>
        /// Amplitude per octave, EA[i] = lac^(-i*h); with the defaults EA[1] is about 0.53. It
        /// holds MaxOctaves + 1 entries, which bounds the octave count Get may use.
        /// </summary>
        protected double[] EA = new double[MaxOctaves+1];

        public FbmBase(int seed)
        {
            this.seed = seed;
            N = new PerlinNoise(seed);
            for (int i = 0; i < MaxOctaves + 1; i++)
                EA[i] = Math.Pow(lac, -(i) * h);
        }

        public FbmBase(double h, double lac, int seed)
        {
            this.h = h;
            this.lac = lac;
            N = new PerlinNoise(seed);
            for (int i = 0; i < MaxOctaves + 1; i++)
                EA[i] = Math.Pow(lac,-(i)*h);
        }

        public abstract double Get(double px, double py, double octaves);

        public double Persistance
        {
            get
            {
                return h;
            }
            set
            {
                h = value;
                for (int i = 0; i < MaxOctaves + 1; i++)
                    EA[i] = Math.Pow(lac, -(i) * h);
            }
        }

        public double Lacunarity
        {
            set
            {
                lac = value;
                for (int i = 0; i < MaxOctaves + 1; i++)
                    EA[i] = Math.Pow(lac, -(i) * h);
            }
            get
            {
                return lac;
            }
        }

        public int Seed
        {
            get
            {
                return seed;
            }
            set
            {
                seed = value;
                N = new PerlinNoise(seed);
            }
        }
    }

    public class Fbm : FbmBase
    {
        public Fbm(int seed)
            : base(seed)
        { }

        public Fbm(double h, double lac, int seed)
            : base(h, lac, seed)
        { }

        public override double Get(double px, double py, double octaves)
        {
            double value = 0;

            // A fractional octave count rounds up: 3.5 runs octaves 0 to 3. The sum is not divided
            // by the total amplitude.
            for (int i = 0; i < octaves; i++)
            {
                value += N.Noise2(px, py) * EA[i];
                px *= lac;
                py *= lac;
            }

            return value;
        }
    }

    public class RidgeFbm : FbmBase
    {
        public double Offset { get; set; }
        public double Gain { get; set; }

        public RidgeFbm(int seed)
            : base(seed)
        {
            Offset = .7f;
            Gain = 2;
        }

        public RidgeFbm(double h, double lac, int seed)
            : base(h, lac, seed)
        {
            Offset = .7f;
            Gain = 2;
        }

        /// <summary>
        /// The first octave is added with no weight and no amplitude factor; each later octave uses
        /// EA[i] and a weight taken from the previous octave.
        /// </summary>
        public override double Get(double px, double py, double octaves)
        {
            // get first octave
            double n = N.Noise2(px, py);

            // get absolute value of signal (this creates the ridges)
            if (n < 0.0) n = -n;

            // invert and translate
            n = Offset - n;

            // square the result
            n *= n;

            // set initial "weight" to 1.0
            double sum = n, weight = 1.0;

            // cycle through remaining octaves
            for (int i = 1; weight > 0.001f && i < octaves; i++)
            {
                // increase the frequency
                px *= lac;
                py *= lac;

                // update the weight
                weight = FTCMath.Clamp(n * Gain, 0, 1);

                // get the next octave, modifying it as we did above
                n = N.Noise2(px, py);
                if (n < 0.0) n = -n;
                n = Offset - n;
                // This gives n^2 times the weight, where the weight comes from the previous
                // octave's value. With Offset 0.7 and a noise of 0.2, n becomes 0.25, so the next
                // weight is clamp(0.25 * 2) = 0.5. The loop stops before the next octave once a
                // weight is 0.001 or less.
                n *= (n * weight);

                // add it in
                sum += n * EA[i];
            }
            return sum;
        }
    }
}
