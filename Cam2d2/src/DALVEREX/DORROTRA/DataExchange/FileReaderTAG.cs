/*
 * Reads comma-separated rows where the first number selects the shape: 2 for a line, 3 for an arc,
 * 4 for a circle. Each shape is added in white to the root block that ReadStream stores in fields.
 * Reading stops at the END row, and rows not starting with a digit are skipped. A shape whose last
 * field equals 4 is not added.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using static DALVEREX.DORROTRA.LTF;

namespace DALVEREX.DORROTRA.DataExchange
{
	public class FileReaderTAG : IFileReader
	{
		private Drawing target;
		private Genamo.LinkListNode<BlockDefinition> rootblock;

		public static List<double> ParseTaglioLine(string line)
		{
			return DataExchange.Util.DoubleUtil.ParseLine(line, new char[] { ',' });
		}

		public static bool RejectLine(string line)
		{
			return line.Length == 0 || !char.IsDigit(line[0]);
		}

		public void ReadStream(System.IO.Stream stream, Drawing target, Genamo.LinkListNode<BlockDefinition> rootblock, ref Genamo.Extents2d viewextents, out Genamo.Point2d inspt, bool readvariables)
		{
			inspt = null;
			this.target = target;
			this.rootblock = rootblock;

			foreach (var row in Util.StreamUtil.ReadAllLines(stream))
			{
				// This row ends reading; anything after it is ignored.
				if (row == "END,0,0,0,0,0,0")
					break;
				
				LoadRow(row);
			}
		}

		void LoadRow(string row)
		{
			if (RejectLine(row))
				return;

			var args = ParseTaglioLine(row);

			// The type value is truncated to an int; other types add nothing.
			switch ((int)args[0])
			{
				case 2:
					LoadLine(args);
					break;
				case 3:
					LoadArc(args);
					break;
				case 4:
					LoadCircle(args);
					break;
			}
		}

		/// <summary>
		/// Fields: centre x, y, a signed radius, and start and end angles in degrees. A radius of
		/// zero or more gives CCW, and a negative one gives CW with its absolute value used. For
		/// CW, the angles are swapped before building the arc. For example, "3,0,0,-5,0,90,0" gives
		/// radius 5, CW, from 90° to 0°.
		/// </summary>
		void LoadArc(List<double> args)
		{
			if (args[6] == 4)
				return;
			double r0 = Math.Abs(args[3]);
			Genamo.Direction dir = args[3] >= 0 ? Genamo.Direction.CCW : Genamo.Direction.CW;
			Genamo.Point2d cc = new Genamo.Point2d(args[1], args[2]);
			double a = args[4] * Genamo.Calc.DEG2RAD;
			double b = args[5] * Genamo.Calc.DEG2RAD;

			if (dir == Genamo.Direction.CW)
			{
				Genamo.Calc.Swap(ref a, ref b);
			}

			EntityArc ea = new EntityArc(Genamo.Arc2d.CreateCRAA(cc, r0, a, b, dir));

			DataExchange.Util.AddUtil.AddEntity(target, rootblock, ea, (int)Col.White);
		}

		/// <summary>
		/// Fields: centre x, y and radius; a fourth field equal to 4 skips the circle.
		/// </summary>
		void LoadCircle(List<double> args)
		{
			if (args[4] == 4)
				return;

			EntityCircle ec = new EntityCircle(new Genamo.Circle2d(args[1], args[2], args[3]));

			DataExchange.Util.AddUtil.AddEntity(target, rootblock, ec, (int)Col.White);
		}

		/// <summary>
		/// Fields: start x, y and end x, y; a fifth field equal to 4 skips the line.
		/// </summary>
		void LoadLine(List<double> args)
		{
			if (args[5] == 4)
				return;

			EntityLine el = new EntityLine(new Genamo.Line2d(args[1], args[2], args[3], args[4]));

			DataExchange.Util.AddUtil.AddEntity(target, rootblock, el, (int)Col.White);
		}

		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat(TaglioFiles, _("TAG File *.tag"), typeof(FileReaderTAG)));
		}

		public System.Drawing.Image GetPreviewImage(string filename, ref string extrainfo)
		{
			return null;
		}
	}
}
