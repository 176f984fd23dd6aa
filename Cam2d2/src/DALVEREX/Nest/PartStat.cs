/*
 * Keeps one part's overlap as a quadratic A·t² + B·t + C in a step t, plus a penalty weight.
 * UpdateMinOverlap evaluates the quadratic, and Utility and AugmentedOverlap rank the part from
 * the result.
 */
namespace DALVEREX.Nest;

public class PartStat
{
	public double Penalty;

	public double Overlap;

	public double A;

	public double B;

	public double C;

	public double T;

	public double lambda;

	public PartStat(double lambda)
	{
		this.lambda = lambda;
	}

	public PartStat(PartStat ps)
	{
		Penalty = ps.Penalty;
		Overlap = ps.Overlap;
		A = ps.A;
		B = ps.B;
		C = ps.C;
		T = ps.T;
		this.lambda = ps.lambda;
	}

	public void Reset()
	{
		Overlap = 0.0;
		A = 0.0;
		B = 0.0;
		C = 0.0;
		T = 0.0;
	}

	public double UpdateMinOverlap(double t)
	{
		T = t;
		Overlap = A * t * t + B * t + C;
		// Values below 1e-6, including small negatives from rounding, count as no overlap.
		if (Overlap < 1E-06)
		{
			Overlap = 0.0;
		}
		return Overlap;
	}

	public double Utility()
	{
		return Overlap / (Penalty + 1.0);
	}

	public double AugmentedOverlap()
	{
		if (Overlap <= 0.0)
		{
			return 0.0;
		}
		return Overlap + lambda * Penalty;
	}

	internal void CopyFrom(PartStat ps)
	{
		Penalty = ps.Penalty;
		Overlap = ps.Overlap;
		A = ps.A;
		B = ps.B;
		C = ps.C;
		T = ps.T;
	}
}
