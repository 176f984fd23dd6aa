using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Values known at scattered points of the plane (a vector at each), read anywhere by inverse
	/// distance weighting: exact at a sample, a weighted mean of all samples elsewhere, the near
	/// ones weighing most (weights 1/d^2).
	/// </summary>
	public class SampleInterpolator2d
	{
		readonly List<Point2d> points = new List<Point2d>();
		readonly List<double[]> values = new List<double[]>();

		public void AddSample(double x, double y, double[] v)
		{
			points.Add(new Point2d(x, y));
			values.Add(v);
		}

		public double[] Interpolate(double x, double y)
		{
			if (points.Count == 0)
				return new double[0];
			Point2d p = new Point2d(x, y);
			double[] res = new double[values[0].Length];
			double wsum = 0;
			for (int i = 0; i < points.Count; i++)
			{
				double d2 = p.SquaredDistance(points[i]);
				if (d2 < 1e-24)
					return (double[])values[i].Clone();
				double w = 1 / d2;
				wsum += w;
				for (int k = 0; k < res.Length && k < values[i].Length; k++)
					res[k] += values[i][k] * w;
			}
			for (int k = 0; k < res.Length; k++)
				res[k] /= wsum;
			return res;
		}
	}
}
