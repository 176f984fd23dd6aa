/*
 * Splits one segment of known length into three timed phases: a ramp from the entry feed to f1, a
 * middle phase whose speed changes at a constant rate from f1 to f2, and a ramp from f2 down to
 * the exit feed. The constructor solves for the total time, finds where each ramp meets the
 * nominal feed line, and turns these into phase times and lengths. When the ramps overlap, it
 * falls back to a two-ramp profile or a single ramp. The time, position and feed queries only read
 * the fields set by the constructor.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
	public class SpeedProfile
	{
		/// <summary>
		/// t1, t2 and t3 are the phase durations. f0 is the entry speed, f1 the speed at the end of
		/// the first ramp, f2 the speed at the start of the last ramp, and f3 the exit speed. l0,
		/// l1 and l2 are the phase lengths.
		/// </summary>
		public double TotalTime;
		public double t1;
		public double t2;
		public double t3;
		public double f0;
		public double f1;
		public double f2;
		public double f3;
		public double l0;
		public double l1;
		public double l2;
		public Boolean shortSeg;
		public double Accel;
		public double Deaccel;
		

		public double CruisingStartTime
		{
			get { return t1; }
		}
		public double CruisingEndTime
		{
			get { return t1 + t2; }
		}
		public double AccelLength
		{
			get { return l0; }
		}
		public double DeaccelLength
		{
			get { return l2; }
		}
		public double CruisingLength
		{
			get { return l1; }
		}
		public double Length
		{
			get { return l0 + l1 + l2; }
		}
		/// <summary>
		/// nominalEntryFeed is the current speed of the feedspertmm 
		//  entryFeed is the previous speed of the feedspermm
		// accel and decceleration is in units/s^2
		/// </summary>
		/// <param name="nominalEntryFeed"></param>
		/// <param name="entryFeed"></param>
		/// <param name="nominalExitFeed"></param>
		/// <param name="exitFeed"></param>
		/// <param name="length"></param>
		/// <param name="accel"></param>
		/// <param name="deaccel"></param>
		public SpeedProfile(double nominalEntryFeed, double entryFeed, double nominalExitFeed, double exitFeed, double length, double accel,double deaccel)
		{
			// A zero rate is replaced by 1, so the divisions that use it further on stay finite.
			if (accel == 0)
				accel = 1;
			if (deaccel == 0)
				deaccel = 1;
			// l0 + l1 + l2 = length

			// Overall time
			double totalTime = CalcTotalTime(length, entryFeed, nominalEntryFeed, exitFeed, nominalExitFeed, accel, deaccel);
			// This is the slope of the nominal feed, taken as linear in time across the segment.
			// For example, nominal feeds of 100 and 200 over 2 s give 50.
			double dstdt;

			// Calculate target cruising speed
			dstdt = (nominalExitFeed - nominalEntryFeed) / totalTime;

			f0 = entryFeed;
			f3 = exitFeed;

			// Save profile
			Accel = accel;
			Deaccel = deaccel;

			// Calc time and speed for each section
			var crSt = Intercept(accel,		entryFeed,	dstdt,	nominalEntryFeed,	out t1,	out f1);
			var crEn = Intercept(deaccel,	exitFeed,	-dstdt,	nominalExitFeed,	out t3,	out f2);

			// t3 is measured backward from the segment end, where the deceleration line from
			// exitFeed meets the nominal line. A negative remainder means the two ramps overlap.
			t2 = totalTime - t1 - t3;
			shortSeg = t2 < 0;
			if (shortSeg)
			{
				// This is the peak speed at which an accel ramp from f0 and a decel ramp to f3
				// exactly fill the length. With a = d = 1, f0 = f3 = 0 and length 1, it gives 1,
				// with l0 = l2 = 0.5.
				f1 = f2 = Math.Sqrt(accel * f3 * f3 / (deaccel + accel) + deaccel * f0 * f0 / (deaccel + accel) + 2 * length * accel * deaccel / (deaccel + accel));
				// If the peak is below an end speed, a single ramp of constant rate joins f0 to
				// f3, taking length divided by the average speed. For example, 10 to 20 over 30
				// takes 2 s at a rate of 5.
				if (f1 < f0 || f1 < f3)
				{
					double time = length / ((f0 + f3) * 0.5);
					if (f0 > f3)
					{
						t1 = t2 = 0;
						t3 = time;
						f1 = f2 = f0;
						Deaccel = CalcAccelFromLengthAndDV(f3, f0, length);
						l0 = l1 = 0;
						l2 = length;
					}
					else
					{
						t1 = time;
						t2 = t3 = 0;
						f1 = f2 = f3;
						Accel = CalcAccelFromLengthAndDV(f0, f3, length);
						l0 = length;
						l1 = l2 = 0;
					}
				}
				else
				{
					l0 = CalcLengthFromAccelAndDV(accel, entryFeed, f1);
					l1 = 0;
					l2 = length - l0;
					// Each ramp time is its length divided by its average speed.
					t1 = 2 * l0 / (entryFeed + f1);
					t2 = 0;
					t3 = 2 * l2 / (f2 + exitFeed);
				}
			}
			else
			{
				// The ramp times t1 and t3 come from the intercepts, and the middle length is what
				// remains.
				l0 = CalcLengthFromAccelAndDV(accel, f0, f1);
				l2 = CalcLengthFromAccelAndDV(-deaccel, f2, f3);
				l1 = length - l0 - l2;
			}
			TotalTime = t1 + t2 + t3;
		}
		//            t0           t1           t2
		// d1 ___________          ____________ d3
		//    \         |\         |            |
		//     \        | \        |            |
		//      \       |  \       |            |
		//       \      |   \      |            |
		//        \     |    \     |            |
		//         \    |     \    |            |
		//          \   |      \   |            |
		//        d0 \  |  d2   \  |d4          |
		//______________|_______\__|____________|____
		//                                       d5
		//

		public double TimeToPosition(double time)
		{
			// Integrates the speed of the phase that contains the time. A phase shorter than 1e-9
			// counts as absent, and the position stays at the end of the phases before it.
			double dist = 0;

			if (time <= t1) // Accelleration
			{
				if (l0 > 1e-9)
				{
					var a = Accel;
					var t = time;
					dist = f0 * t + a * t * t * 0.5;
				}
			}
			else if (time <= t1 + t2) // Cruising
			{
				if (l1 > 1e-9)
				{
					// This is the constant rate of the middle phase, from v² = v0² + 2·a·l.
					double dvdl = (f2 * f2 - f1 * f1) / 2 / l1;
					var t = time - t1;
					dist = l0 + f1 * t + dvdl * t * t * 0.5;
				}
				else
				{
					dist = l0;
				}
			}
			else // Deceleration
			{
				if (l2 > 1e-9)
				{
					var a = -Deaccel;
					var t = time - t1 - t2;
					dist = l0 + l1 + f2 * t + a * t * t * 0.5;
				}
				else
				{
					dist = l0 + l1;
				}
			}
			return dist;
		}

		public double PositionToTime(double DeltaLength)
		{
			// Inverts l = v0·t + a·t²/2 in the phase that contains the length. For example, v0 =
			// 0, a = 2 and l = 4 give t = 2.
			double time = 0;

			if (DeltaLength < l0)
			{
				var a = Accel;
				time = (Math.Sqrt(f0 * f0 + 2 * a * DeltaLength) - f0) / a;
			}
			else if (DeltaLength <= l0 + l1)
			{
				if (l1 > 1e-9)
				{

					double dvdl = (f2 * f2 - f1 * f1) / 2 / l1;
					double l = DeltaLength - l0;
					if (Math.Abs(dvdl) > 1e-9)
					{
						time = (Math.Sqrt(f1 * f1 + 2 * dvdl * l) - f1) / dvdl + t1;
					}
					else
					{
						// When the middle rate is near zero, the speed is taken as constant.
						time = l / f1 + t1;
					}
				}
				else
				{
					time = t1;
				}
			}
			else if(l2 > 1e-9)
			{
				double d = -Deaccel;
				double l = DeltaLength - l0 - l1;
				time = (Math.Sqrt(f2 * f2 + 2 * d * l) - f2) / d + t1 + t2;
			}
			else
				time = t1 + t2;
			return time;
		}
		
		/// <summary>
		/// Builds the coefficients of a cubic in the total time, passing the acc·dec term first. It
		/// takes the largest real root, and throws when there is none.
		/// </summary>
		private static double CalcTotalTime(double len, double f0, double nf0, double f3, double nf1, double acc, double dec)
		{
			// A negative answer means that the end vector cannot be reached in the human time frame, as this code assumes nominal speed is achieved throughout the line
			double a = 2 * len * nf1 * nf1 - 4 * len * nf0 * nf1 + 2 * len * nf0 * nf0;
			double b = -2 * f3 * nf1 * nf1 + 
				((2 * f3 + 2 * f0) * nf0 + f3 * f3 - f0 * f0 + (2 * len * dec) - (2 * len * acc)) * nf1 - 
				2 * f0 * nf0 * nf0 + (-f3 * f3 + f0 * f0 - 2 * len * dec + 2 * len * acc) * nf0;
			double c = -dec * nf1 * nf1 + 2 * acc * f3 * nf1 - acc * nf0 * nf0 + 2 * dec * f0 * nf0 - acc * f3 * f3 - dec * f0 * f0 - 2 * len * acc * dec;

			double[] sol = RealPolynomial.SolveCubic(acc * dec * nf1 + acc * dec * nf0, c, b, a, 1e-6);

			switch (sol.Length)
			{
				case 1:
					return sol[0];
				case 2:
					return Math.Max(sol[0], sol[1]);
				case 3:
					return Math.Max(sol[0], Math.Max(sol[1], sol[2]));
				case 0:
				default:
					throw new Exception("Logic Error");
			}
		}
		/// <summary>
		/// Returns the length divided by the average speed.
		/// </summary>
		private static double CalcTimeFromLengthAndDF(double L, double f0, double f1)
		{
			return 2 * L / (f0 + f1);
		}

		/// <summary>
		/// Returns (vend² − vstart²) / (2·acc). A negative acc with vend below vstart still gives a
		/// positive length.
		/// </summary>
		private static double CalcLengthFromAccelAndDV(double acc, double vstart, double vend)
		{
			//v1^2 = v0^2 + 2 * acc * dx
			// dv^2 = 2 acc dx
			//       dx = 1/2 * dv^2 / acc
			return (vend * vend - vstart * vstart) / (2 * acc);

		}
		private static double CalcAccelFromLengthAndDV(double v0, double v1, double dx)
		{
			// v1^2 = v0^2 + 2 * acc * l
			// v1^2 - v0^2 = 2 * acc * l
			// acc = (v1^2-v0^2) / 2l
			return (v1 * v1 - v0 * v0) / (2 * dx);
		}
		/// <summary>
		/// Intersects the lines f = k1·t + m1 and f = k2·t + m2. With k1 = 100, m1 = 0, k2 = 0 and
		/// m2 = 100, this gives t = 1 and f = 100. When the start values are within 1e-6 of each
		/// other, it returns no ramp and the average speed.
		/// </summary>
		private static bool Intercept(double k1, double m1, double k2, double m2, out double t, out double f)
		{
			var dist = m2 - m1;

			if(Math.Abs(dist) < 1e-6)
			{
				t = 0;
				f = (m1 + m2) * 0.5;
				return false;
			}
			t = (dist) / (k1 - k2);
			f = k1 * t + m1;
			return true;
		}
		/// <summary>
		/// Evaluates the speed of the phase that contains the time. When t2 is 0, the middle branch
		/// cannot be reached, so a zero l1 never divides here.
		/// </summary>
		public double TimeToFeed(double time)
		{
			double f;
			if (time < t1)
			{
				// Accellerating
				f = f0 + Accel * time;
			}
			else if (time < t1 + t2)
			{
				// Cruising
				// dv/dl = (f2^2-f1^2) / 2*l1
				double l = time - t1;
				var dvdl2 = (f2 * f2 - f1 * f1) / 2 / l1;
				f = f1 + dvdl2 * l;
			}
			else
			{
				// Decelerating
				f = f2 - Deaccel * (time - t1 - t2);
			}
			return f;
		}
	}
}
