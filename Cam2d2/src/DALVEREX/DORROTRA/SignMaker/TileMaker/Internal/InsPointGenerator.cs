using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.SignMaker.TileMaker.Internal
{
	public class InsPointGenerator
	{
		#region Pattern types
		/// <summary>
		/// Grid keeps rows aligned. JaggedGrid shifts every other row by half a step.
		/// JaggedGridThird cycles row shifts of 0, 1/3 and 2/3 of a step.
		/// </summary>
		public enum Pattern
		{
			Grid,
			JaggedGrid,
			JaggedGridThird
		}
		#endregion
		Vector2d step;
		Vector2d tilesize;
		Pattern pattern;
		// this value is used to offset every point from calculations, for instance 0,0 
		// means that base point is 0,0
		public Vector2d BasePointOffset = new Vector2d();
        public InsPointGenerator(Pattern pattern, Vector2d step, Vector2d tilesize)
		{
                      this.step = step;
                      this.tilesize = tilesize;
                      this.pattern = pattern;
		}

		/// <summary>
		/// Generate insertion points for associated pattern type
		/// </summary>
		/// <param name="rectsize"></param>
		/// <returns></returns>
		public List<Point2d> GenerateInsPoints(Vector2d rectsize)
		{
			var insPoints = new List<Point2d>();

			// A zero step would never advance, so the loop would not end.
			if (step.x == 0 || step.y == 0)
				return insPoints;

			// Starts one row below the rectangle so that tiles poking up through the bottom edge
			// are included.
			Point2d current = new Point2d(step.x / 2, -step.y) + 
				BasePointOffset;
			// JaggedGrid starts at -1, and -1 % 2 is -1 in C#, so the first wrap applies no
			// half-step shift.
			int count = -1;

			if (pattern == Pattern.JaggedGridThird)
				count = 0;
			while (current.y < rectsize.y)
			{
				if (OverlapsRectangle(rectsize, current))
				{
					insPoints.Add(new Point2d(current));
				}

				current.x += step.x;

				if (current.x >= rectsize.x)
				{
					// After a wrap, rows restart at the offset's x, not at the half-step start of
					// the first row.
					current.x = BasePointOffset.x;
					if (pattern == Pattern.JaggedGrid && count % 2 == 0)
						current.x -= step.x / 2;
					else if (pattern == Pattern.JaggedGridThird)
					{
						if (count % 3 == 1)
						{
							current.x -= step.x / 3;
						}
						else if (count % 3 == 2)
						{
							current.x -= 2 * (step.x / 3);
						}
					}
					current.y += step.y;
					count++;
				}
			}

			return insPoints;
		}

		/// <summary>
		/// Used to determine if the base point is part of wanted area
		/// </summary>
		/// <param name="rectsize"></param>
		/// <param name="basePoint"></param>
		/// <returns></returns>
		private bool OverlapsRectangle(Vector2d rectsize, Point2d basePoint)
		{
			if (basePoint.x + tilesize.x <= 0)
				return false;
			if (basePoint.y + tilesize.y <= 0)
				return false;
			if (basePoint.x >= rectsize.x)
				return false;
			if (basePoint.y >= rectsize.y)
				return false;
			return true;
		}
	}
}
