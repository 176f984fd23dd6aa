/*
 * Exact rational arithmetic on a BigInteger numerator and denominator. Every result passes through
 * the private constructor, which moves the sign to the numerator and divides out the greatest
 * common divisor. Each value therefore has one stored form, and comparison and hashing rely on
 * that. The conversion from double reads the IEEE 754 bit fields to build an exact power-of-two
 * fraction.
 */
using System;
using System.Numerics;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// An exact rational number, for geometry that must not suffer rounding (the nesting no-fit
	/// polygons). A double converts exactly (its binary fraction); results stay exact.
	/// </summary>
	public struct Rat64 : IComparable<Rat64>
	{
		readonly BigInteger num;
		readonly BigInteger den;

		/// <summary>
		/// Example: 6 / -4 becomes -6 / 4, then the gcd 2 gives -3 / 2. A zero numerator has the
		/// denominator as gcd, so 0 / 7 is stored as 0 / 1.
		/// </summary>
		Rat64(BigInteger n, BigInteger d)
		{
			if (d.Sign < 0)
			{
				n = -n;
				d = -d;
			}
			BigInteger g = BigInteger.GreatestCommonDivisor(n, d);
			if (!g.IsZero && !g.IsOne)
			{
				n /= g;
				d /= g;
			}
			num = n;
			den = d;
		}

		// a default Rat64 has den 0 and means zero
		BigInteger Den
		{
			get { return den.IsZero ? BigInteger.One : den; }
		}

		/// <summary>
		/// Numerator.
		/// </summary>
		public BigInteger A
		{
			get { return num; }
		}

		/// <summary>
		/// Denominator, always positive.
		/// </summary>
		public BigInteger B
		{
			get { return Den; }
		}

		public static Rat64 Zero
		{
			get { return new Rat64(BigInteger.Zero, BigInteger.One); }
		}

		public static Rat64 One
		{
			get { return new Rat64(BigInteger.One, BigInteger.One); }
		}

		public static explicit operator Rat64(double v)
		{
			if (double.IsNaN(v) || double.IsInfinity(v))
				throw new ArgumentException("not a finite number");
			long bits = BitConverter.DoubleToInt64Bits(v);
			bool neg = bits < 0;
			// Splits the bits into sign, biased exponent and 52-bit fraction. A normal number gets
			// its hidden leading 1; exponent field 0 (zero and subnormals) has none and is read as
			// field 1.
			int exp = (int)((bits >> 52) & 0x7FF);
			long mant = bits & 0xFFFFFFFFFFFFFL;
			if (exp == 0)
				exp++;
			else
				mant |= 1L << 52;
			// Removes the bias and the 52 fraction bits so that value = mant * 2^exp. Example 0.5:
			// field 1022 gives exp -53 and mant 2^52, and 2^52 / 2^53 reduces to 1/2.
			exp -= 1075;
			BigInteger n = neg ? -mant : mant;
			return exp >= 0 ? new Rat64(n * BigInteger.Pow(2, exp), BigInteger.One) : new Rat64(n, BigInteger.Pow(2, -exp));
		}

		public static explicit operator double(Rat64 r)
		{
			return (double)r.num / (double)r.Den;
		}

		public static Rat64 operator +(Rat64 a, Rat64 b)
		{
			return new Rat64(a.num * b.Den + b.num * a.Den, a.Den * b.Den);
		}

		public static Rat64 operator -(Rat64 a, Rat64 b)
		{
			return new Rat64(a.num * b.Den - b.num * a.Den, a.Den * b.Den);
		}

		public static Rat64 operator -(Rat64 a)
		{
			return new Rat64(-a.num, a.Den);
		}

		public static Rat64 operator *(Rat64 a, Rat64 b)
		{
			return new Rat64(a.num * b.num, a.Den * b.Den);
		}

		public static Rat64 operator /(Rat64 a, Rat64 b)
		{
			if (b.num.IsZero)
				throw new DivideByZeroException();
			return new Rat64(a.num * b.Den, a.Den * b.num);
		}

		public int CompareTo(Rat64 b)
		{
			// Cross multiplication keeps the order because both denominators are positive.
			return (num * b.Den).CompareTo(b.num * Den);
		}

		public static bool operator <(Rat64 a, Rat64 b) { return a.CompareTo(b) < 0; }
		public static bool operator >(Rat64 a, Rat64 b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(Rat64 a, Rat64 b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(Rat64 a, Rat64 b) { return a.CompareTo(b) >= 0; }
		public static bool operator ==(Rat64 a, Rat64 b) { return a.CompareTo(b) == 0; }
		public static bool operator !=(Rat64 a, Rat64 b) { return a.CompareTo(b) != 0; }

		public override bool Equals(object obj)
		{
			return obj is Rat64 && this == (Rat64)obj;
		}

		public override int GetHashCode()
		{
			// Reduced form gives equal values the same num and den. A default value hashes like
			// Zero because Den reads it as 1.
			return num.GetHashCode() ^ Den.GetHashCode();
		}

		public override string ToString()
		{
			return ((double)this).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
