/*
 * Reads a text file line by line, where each row begins with a numeric type code: 1 for a line, 2
 * for an arc, 3 for a circle. Each shape is added in white to the root block. ReadStream must
 * store target and rootblock through Init before rows are read, because AddEntity relies on those
 * fields. Rows with any other code add nothing, and a row that throws while parsing or building is
 * silently dropped.
 */
using System.IO;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using Genamo = DALVEREX.Genamo;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.DataExchange.Util;
using static DALVEREX.DORROTRA.LTF;

namespace DALVEREX.DORROTRA.DataExchange
{
	public class FileReaderMEC : IFileReader
	{
		public void GetSupportedFormats(System.Collections.Generic.List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat(LantekFiles, _("MEC File *.mec"), typeof(FileReaderMEC)));
		}


		public System.Drawing.Image GetPreviewImage(string filename, ref string extrainfo)
		{
			return null;
		}

		public void ReadStream(Stream stream, Drawing target, Genamo.LinkListNode<BlockDefinition> rootblock, ref Genamo.Extents2d viewextents, out Genamo.Point2d inspt, bool readvariables)
		{
			Init(target, rootblock);
			inspt = null;
			foreach (var line in StreamUtil.ReadAllLines(stream))
			{
				ReadRow(line);
			}
		}

		private LinkListNode<BlockDefinition> rootblock;

		private Drawing target;

		private void Init(Drawing target, Genamo.LinkListNode<BlockDefinition> rootblock)
		{
			this.rootblock = rootblock;
			this.target = target;
		}

		private void ReadRow(string row)
		{
			// This header row is skipped before any number parsing is attempted.
			if (row == "CODE GESTIONE: 2")
				return;

			try
			{
				DoubleReader nr = new DoubleReader(row);

				// The first value is truncated to an int to select the shape.
				int id = (int)nr.ReadNext();

				Switch(nr, id);
			}
			catch
			{

			}
		}

		private void Switch(DoubleReader nr, int type)
		{
			switch (type)
			{
				case 1:
					ReadLine(nr);
					break;
				case 2:
					ReadArc(nr);
					break;
				case 3:
					ReadCircle(nr);
					break;
			}
		}

		/// <summary>
		/// After the type code, three values are read and ignored by every shape.
		/// </summary>
		static void SkipDummies(DoubleReader nr)
		{
			nr.ReadNext();
			nr.ReadNext();
			nr.ReadNext();
		}

		private void ReadCircle(DoubleReader nr)
		{
			SkipDummies(nr);
			var cx = nr.ReadNext();
			var cy = nr.ReadNext();
			var cr = nr.ReadNext();

			Circle2d cir = new Circle2d(cx, cy, cr);

			AddEntity(new EntityCircle(cir));
		}

		/// <summary>
		/// Layout after the three ignored values: two more ignored values, w, one ignored value, a
		/// direction value, then the start x,y and end x,y.
		/// </summary>
		void ReadArc(DoubleReader nr)
		{
			SkipDummies(nr);

			nr.ReadNext();
			nr.ReadNext();

			double w = nr.ReadNext();

			nr.ReadNext();
			double dv = nr.ReadNext();
			double x1v = nr.ReadNext();
			double y1v = nr.ReadNext();
			double x2v = nr.ReadNext();
			double y2v = nr.ReadNext();

			// A negative direction value gives CW; zero and positive values give CCW.
			Direction dir = (dv < 0 ? Genamo.Direction.CW : Genamo.Direction.CCW);

			Arc2d ark = Arc2d.CreateSER(new Point2d(x1v, y1v), new Point2d(x2v, y2v), w, dir, false);

			AddEntity(new EntityArc(ark));
		}

		/// <summary>
		/// For example, "1,a,b,c,10,20,30,40" yields a line from (10,20) to (30,40).
		/// </summary>
		private void ReadLine(DoubleReader nr)
		{
			SkipDummies(nr);
			var lx1 = nr.ReadNext();
			var ly1 = nr.ReadNext();
			var lx2 = nr.ReadNext();
			var ly2 = nr.ReadNext();

			Line2d ln = new Line2d(lx1, ly1, lx2, ly2);

			AddEntity(new EntityLine(ln));
		}

		private void AddEntity(Entity ent)
		{
			AddUtil.AddEntity(target, rootblock, ent, (int)Col.White);
		}
	}
}
