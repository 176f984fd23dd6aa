/*
 * Produces the six vertices of a flat-topped regular hexagon of a given height, starting at the
 * bottom-left corner. With height 10, a = 10·tan(30°)/2 ≈ 2.887, giving (2.887,0), (8.660,0),
 * (11.547,5), (8.660,10), (2.887,10) and (0,5), with every side ≈ 5.774.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.SignMaker.TileMaker.Internal
{
	public class HexagonCreator
	{
		static double constant = Math.Tan(Math.PI / 6) / 2;

		static List<DALVEREX.Genamo.Point2d> List(params double[] args)
		{
			var list = new List<DALVEREX.Genamo.Point2d>();
			for (int i = 0; i < args.Length; i += 2)
			{
				list.Add(new DALVEREX.Genamo.Point2d(args[i], args[i+1]));
			}
			return list;
		}

		public static List<DALVEREX.Genamo.Point2d> Generate(double height)
		{
			double a = ComputeA(height);
			double b = 3 * a;
			double halfHeight = height / 2;
			return List(
				a, 0,
				b, 0,
				4 * a, halfHeight,
				b, height,
				a, height,
				0, halfHeight
			);
		}

		public static double ComputeA(double height)
		{
			return height * constant;
		}
	}
}
