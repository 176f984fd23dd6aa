/*
 * Lets the user pick one face from a given list of Eyeshot quads by clicking in the viewport. The
 * constructor splits every quad into two triangles kept in a parallel list, and Startup adds the
 * quads to the viewport as faint red faces. Each mouse move casts a ray from the camera through
 * the cursor, finds the nearest triangle hit and highlights that triangle's quad. A mouse down
 * repeats the hit test and ends the event once a point is hit, leaving SelectedPoint and
 * SelectedNormal set, and Cleanup removes the quads again.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Entity = devDept.Eyeshot.Entities.Entity;
using Line = devDept.Eyeshot.Entities.Line;
using Quad = devDept.Eyeshot.Entities.Quad;
using Triangle3d = DALVEREX.Genamo.Triangle3d;


namespace Cam2d2.Bev5xV2
{
	class PickQuad : Event3d5x
	{
		public Point3D SelectedPoint { get; internal set; }
		public Vector3D SelectedNormal { get; internal set; }

		/// <summary>
		/// The quad under the cursor; only OnMouseMove updates it.
		/// </summary>
		public Quad SelectedQuad { get; internal set; } = null;
		List<Quad> quads;
		/// <summary>
		/// Two triangles per quad in quad order, so triangle i belongs to quad i / 2; the quad list
		/// must not change after construction or the mapping breaks.
		/// </summary>
		List<Triangle3d> triangles = new List<Triangle3d>();

		bool showaxis = false;

		public PickQuad(string Caption, List<Quad> quads, bool showaxis = false) : base(Caption)
		{
			this.showaxis = showaxis;
			this.quads = quads;
			SelectedQuad = null;
			foreach (Quad quad in quads)
			{
				var p0 = new DALVEREX.Genamo.Point3d(quad.Vertices[0].X, quad.Vertices[0].Y, quad.Vertices[0].Z);
				var p1 = new DALVEREX.Genamo.Point3d(quad.Vertices[1].X, quad.Vertices[1].Y, quad.Vertices[1].Z);
				var p2 = new DALVEREX.Genamo.Point3d(quad.Vertices[2].X, quad.Vertices[2].Y, quad.Vertices[2].Z);
				var p3 = new DALVEREX.Genamo.Point3d(quad.Vertices[3].X, quad.Vertices[3].Y, quad.Vertices[3].Z);
				// Splits the quad 0-1-2-3 along its 0-2 diagonal, listing the vertices as 0-2-1
				// and 0-3-2.
				var tri0 = new Triangle3d(p0, p2, p1);
				var tri1 = new Triangle3d(p0, p3, p2);
				triangles.Add(tri0);
				triangles.Add(tri1);
			}
		}

		protected override void Startup()
		{
			foreach (Quad quad in quads)
			{
				// Alpha 20 makes the faces faint; byEntity makes the entity's own color the one
				// used.
				quad.Color = Color.FromArgb(20, Color.Red);
				quad.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
				vp.Entities.Add(quad);
			}

			vp.Invalidate();
		}

		public override void OnMouseDown(Point point, MouseEventArgs e)
		{
			// CalcIntersection sets SelectedPoint, so a click that hits no face leaves the event
			// running.
			CalcIntersection(point);
			if (SelectedPoint != null)
				End();
		}

		/// <summary>
		/// Returns the quad whose triangle the camera ray hits nearest the ray start, or null, and
		/// sets SelectedPoint and SelectedNormal to that hit or to null.
		/// </summary>
		Quad CalcIntersection(Point point)
		{
			var campos = BevAPI.GetCamPos(point);
			var dir = BevAPI.CalcDir(point);
			Segment3D seg = new Segment3D(campos, campos + dir);

			DALVEREX.Genamo.Line3d line = new DALVEREX.Genamo.Line3d(
				seg.P0.X, seg.P0.Y, seg.P0.Z,
				seg.P1.X, seg.P1.Y, seg.P1.Z
				);

			double mindist = double.MaxValue;
			int imin = -1;
			SelectedPoint = null;
			SelectedNormal = null;
			for (int i = 0; i < triangles.Count; i++)
			{
				Triangle3d r = triangles[i];
				if (DALVEREX.Genamo.Intersect3d.TriangleLineParametric(r, line, out double t))
				{
					// Only hits at t >= 0 count, so faces behind the camera position are ignored.
					if (t >= 0)
					{
						var ptx = line.Eval(t);
						var dist = line.Start.Distance(ptx);
						if (dist < mindist)
						{
							mindist = dist;
							SelectedPoint = new Point3D(ptx.x, ptx.y, ptx.z);
							SelectedNormal = new Vector3D(r.Normal.x, r.Normal.y, r.Normal.z);
							// Maps the triangle back to its quad, e.g. triangle 5 gives quad 2.
							imin = i / 2;

						}
					}
				}
			}
			if (imin < 0)
				return null;
			return quads[imin];


		}

		public override void DrawOverlayFull(DrawSceneParams myParams)
		{
			// With showaxis set, draws an arrow from the middle of the quad's bounding box
			// diagonal, pointing against the quad's normal.
			if (SelectedQuad != null && showaxis)
			{
				Line line = new Line(SelectedQuad.BoxMin, SelectedQuad.BoxMax);
				Line axis = new Line(line.MidPoint, line.MidPoint - SelectedQuad.Normal);
				vp.DrawScreenArrow(axis.StartPoint, axis.Direction, Color.Red);
			}
		}

		public override void OnMouseMove(Point point)
		{
			var quad = CalcIntersection(point);
			// Clears the previous highlight only when the hovered quad changed.
			if (SelectedQuad != null && SelectedQuad != quad)
				SelectedQuad.Selected = false;

			SelectedQuad = quad;
			if (SelectedQuad != null)
				SelectedQuad.Selected = true;

			vp.Invalidate();
		}

		public override void Cleanup()
		{
			foreach (Quad quad in quads)
				vp.Entities.Remove(quad);
		}
	}
}
