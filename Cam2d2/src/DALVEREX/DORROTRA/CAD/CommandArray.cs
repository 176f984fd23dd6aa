/*
 * Runs the Array command, which copies the user's selected entities in a rectangular grid, around
 * a centre (polar) or along a picked path. Execute gathers the selection and its combined extents.
 * It then shows ArrayForm again and again. Each time the form closes with OK, its action field
 * either asks for a pick in the drawing, which fills form fields before the form reopens, or asks
 * for the final build. The selected tab decides which of ArrayRect, ArrayPolar or ArrayPath does
 * the build. Each of these adds copies to the drawing and never moves the originals.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DALVEREX.Genamo;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Array
	/// </summary>
	public class CommandArray : IUserCommand
	{
		/// <summary>
		/// Kept as a field so the form and the values typed into it survive between runs of the
		/// command on this instance.
		/// </summary>
		private ArrayForm array = new ArrayForm();
		/// <summary>
		/// Cleared after the form first returns OK, so later reopenings use manual placement
		/// instead of the form's initial start position.
		/// </summary>
		private bool first = true;
		/// <summary>
		/// Combined extents of the selection, reset on each Execute; spacing and area picks measure
		/// from it.
		/// </summary>
		private Extents2d bbox = new Extents2d();
		/// <summary>
		/// Drawing that receives every copy; set at the start of Execute.
		/// </summary>
		private Drawing drw;

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Array;
			unique_id = "JKL6";
		}

		public void Execute()
		{
			drw = CoreAPI.GetDrawingOrExcept();

			bool metric = (CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric);
			
			InputSelect input = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);

			if (input.Activate() != InputResult.OK)
			{
				return;
			}

			if (input.SelectedEntites.Count <= 0)
			{
				return;
			}

			// The form gets the selection before its first display.
			array.SetObjects(input.SelectedEntites);

			bbox = new Extents2d();
			foreach (LinkListNode<Entity> node in input.SelectedEntites)
			{
				bbox.Append(node.Data.Extents);
			}

			// Any other dialog result ends the command. An OK either performs the array and
			// returns, or runs one of the pick branches below and then reopens the form with the
			// updated fields.
			while(array.ShowDialog() == DialogResult.OK)
			{
				if (first)
				{
					first = false;
					array.StartPosition = FormStartPosition.Manual;
				}

				// Only this action builds anything; every other action edits form values.
				if (array.action == ArrayFormResultEnum.OK)
				{
					if (array.tabControl1.SelectedTab == array.tabPage1)
					{
						ArrayRect(input.SelectedEntites, array.Rows.IntValue, array.Columns.IntValue, array.DeltaX.Value, array.DeltaY.Value);
					}
					else if (array.tabControl1.SelectedTab == array.tabPage3)
					{
						ArrayPath
							(
							input.SelectedEntites,
							array.PathQty.IntValue,
							array.PathDist.Value,
							bbox,
							array.PathRotate.Checked,
							new Point2d(array.PathX.Value, array.PathY.Value)
							);
					}
					else
					{
						ArrayPolar
							(
							input.SelectedEntites, 
							array.CenterX.Value, 
							array.CenterY.Value, 
							array.NumberOfItems.IntValue, 
							array.AngleToFill.Value, 
							array.AngleBetween.Value, 
							array.Rotate.Checked,
							array.BaseX.Value,
							array.BaseY.Value
							);
					}
					return;
				}		
				else if (array.action == ArrayFormResultEnum.SpacingBetween)
				{
					// The gap is asked in display units and stored in millimetres. The pitch is
					// the selection size plus the gap, e.g. a width of 20 and a gap of 5 give
					// DeltaX 25.
					double dx = 0.0;
					double dy = 0.0;

					if (CoreAPI.GetDouble(ref dx, LTF.SpacingBetweenX, null, null, array.SpacingBetweenX) == InputResult.OK)
					{
						if (!metric)
						{
							dx = UnitConverter.Convert(dx, UnitType.Inch, UnitType.Millimeter);
						}
						array.DeltaX.Value = bbox.Width + dx;

						if (CoreAPI.GetDouble(ref dy, LTF.SpacingBetweenY, null, null, array.SpacingBetweenX) == InputResult.OK)
						{
							if (!metric)
							{
								dy = UnitConverter.Convert(dy, UnitType.Inch, UnitType.Millimeter);
							}
							array.DeltaY.Value = bbox.Height + dy;
						}
					}
				}
				else if (array.action == ArrayFormResultEnum.DeltaX)
				{
					double dist;
					if (CoreAPI.GetDist(out dist, null, LTF.SpecifyDistance) == InputResult.OK)
					{
						array.DeltaX.Value = dist;
					}
				}
				else if (array.action == ArrayFormResultEnum.DeltaY)
				{
					double dist;
					if (CoreAPI.GetDist(out dist, null, LTF.SpecifyDistance) == InputResult.OK)
					{
						array.DeltaY.Value = dist;
					}
				}
				else if (array.action == ArrayFormResultEnum.Area)
				{
					Point2d pos;
					if (CoreAPI.GetPoint(out pos, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
					{
						// The offset is measured from the lower-left of the selection extents. Its
						// sign flips the matching delta's sign so copies grow toward the picked
						// point. Its size divided by the delta gives the count, e.g. w 100 and
						// DeltaX 25 give 4 columns. The 0.000001 floor stops a division by zero
						// when a delta is 0.
						double w = pos.x - bbox.Left;
						double h = pos.y - bbox.Bottom;
						
						if (w < 0)
						{
							array.DeltaX.Value = -Math.Abs(array.DeltaX.Value);
							w = -w;
						}
						else
						{
							array.DeltaX.Value = Math.Abs(array.DeltaX.Value);
						}

						if ( h < 0)
						{
							array.DeltaY.Value = -Math.Abs(array.DeltaY.Value);
							h = -h;
						}
						else
						{
							array.DeltaY.Value = Math.Abs(array.DeltaY.Value);
						}

						array.Rows.Value = h / Math.Max(0.000001, Math.Abs(array.DeltaY.Value));
						array.Columns.Value = w / Math.Max(0.000001, Math.Abs(array.DeltaX.Value));						
					}
				}
				else if (array.action == ArrayFormResultEnum.Delta)
				{
					Point2d corner1, corner2;
					if (
						CoreAPI.GetPoint(out corner1, null, LTF.SpecifyFirstCorner, null, null, GetPointFlags.SetLastPoint) == InputResult.OK &&
						CoreAPI.GetCorner(out corner2, corner1, LTF.SpecifyOppositeCorner) == InputResult.OK
						)
					{
						// The signed difference of the two corners becomes the pitch, so dragging
						// left or down gives negative spacing.
						array.DeltaX.Value = (corner2.X - corner1.X);
						array.DeltaY.Value = (corner2.Y - corner1.Y);
					}
				}
				else if (array.action == ArrayFormResultEnum.Center)
				{
					Point2d pt;
					if (CoreAPI.GetPoint(out pt, null, LTF.SpecifyCenter, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
					{
						array.CenterX.Value = pt.X;
						array.CenterY.Value = pt.Y;
					}
				}
				else if (array.action == ArrayFormResultEnum.AngleToFill)
				{
					double ang;
					if (CoreAPI.GetAngle(out ang, null, LTF.SpecifyAngle, null, null) == InputResult.OK)
					{
						// The item count is the truncated absolute ratio, e.g. 360 to fill with 45
						// between gives 8. A zero spacing sets the count to 0 rather than
						// dividing.
						array.AngleToFill.Value = ang;
						if (array.AngleBetween.Value == 0.0)
						{
							array.NumberOfItems.Value = 0;
						}
						else
						{
							array.NumberOfItems.Value = (int)Math.Abs(array.AngleToFill.Value / array.AngleBetween.Value);
						}
					}

				}
				else if (array.action == ArrayFormResultEnum.AngleBetween)
				{
					double ang;
					if (CoreAPI.GetAngle(out ang, null, LTF.SpecifyAngle, null, null) == InputResult.OK)
					{
						// Same count rule as AngleToFill, recomputed with the new spacing.
						array.AngleBetween.Value = ang;
						if (array.AngleBetween.Value == 0.0)
						{
							array.NumberOfItems.Value = 0;
						}
						else
						{
							array.NumberOfItems.Value = (int)Math.Abs(array.AngleToFill.Value / array.AngleBetween.Value);
						}
					}
				}
                else if (array.action == ArrayFormResultEnum.Base)
                {
                    Point2d pt;
                    if (CoreAPI.GetPoint(out pt, null, LTF.SpecifyBasePoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
                    {
                        // One Base button serves two tabs. The path tab stores the point as the
                        // entity base for path copies, and the other tab stores it as the polar
                        // base.
                        if (array.tabControl1.SelectedTab == array.tabPage3) //path
                        {
                            array.PathX.Value = pt.X;
                            array.PathY.Value = pt.Y;
                        }
                        else
                        {
                            array.BaseX.Value = pt.X;
                            array.BaseY.Value = pt.Y;
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Builds qty sets of copies along one polyline of the picked entity. It returns with
		/// nothing added if the entity pick or GetPath is cancelled.
		/// </summary>
		private void ArrayPath(List<LinkListNode<Entity>> ss, int qty, double dist, Extents2d bb, bool rotate, Point2d entbp)
		{
			LinkListNode<Entity> node = null;
            Point2d pos;
            InputResult resultEnt = CoreAPI.SelectEntity(out node, out pos, LTF.PickObject);
			if(resultEnt != InputResult.OK)
				return;

			// The picked entity is turned into a region so GetPath can pick the polyline nearest
			// the user's start point.
			Region2d reg = node.Data.ToRegion();

            Poly2d poly;
            Point2d startPoint;
            int dir;

            if (!GetPath(reg, out poly, out startPoint, out dir))
            {
                return;
            }

			double st = poly.Param(startPoint);
			// The step is the spacing scaled by the polyline length and signed by the chosen
			// direction. For example, dist 10 on a length of 100 gives 0.1 per copy, or -0.1
			// backward.
			double d = dist / poly.Length * dir;

			for (int i = 0; i < qty; ++i)
			{
				// Copy 0 sits on the start point itself, and each later copy is one step further
				// along.
				double param = st + d * i;
				double ang;
				Point2d pt = poly.Eval(param, out ang);

				foreach(LinkListNode<Entity> n in ss)
				{
					Entity e = n.Data.Copy();
					if (rotate)
					{						
						// With rotation, each copy is turned by the path tangent angle about the
						// base point before the base point is moved onto the path point. Without
						// rotation, only the translation is applied.
						e.Transform(Matrix2d.CreateRotation(ang, entbp) *  Matrix2d.CreateTranslation(pt.x - entbp.x, pt.y - entbp.y));
					}
					else
					{
						e.Transform(Matrix2d.CreateTranslation(pt.x - entbp.x, pt.y - entbp.y));
					}
					CoreAPI.AddEntity(drw, e);
				}
			}
		}

        /// <summary>
        /// Asks for a start point, snaps it onto the nearest polyline of the region, then asks for
        /// a second point that chooses a travel direction. It returns false only when a prompt
        /// fails or is cancelled.
        /// </summary>
        bool GetPath(Region2d r, out Poly2d basePoly, out Point2d basePoint, out int dir)
        {
            basePoly = null;
            basePoint = null;
            dir = 1;

            Poly2d pl = null;
            Point2d pos = null;

            // pl and pos are set inside the tracking callback for the preview, and again at the
            // picked point once it is given.
            if (CoreAPI.GetPoint(out var startPT, null, LTF.SpecifyStart, (s) =>
            {
                var pt = s.TrackingPoint;
                pl = r.ClosestPoly(pt);
                pos = pl.ClosestPoint(pt);

                var p = s.GetPainter();
                p.DrawLineT(pt.x, pt.y, pos.x, pos.y);

            }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
            {
                //don't do anything
                return false;
            }

            // The closest polyline and point are worked out again from the accepted point. The
            // callback values belong to the last tracked cursor position, not necessarily the
            // point that was accepted.
            pl = r.ClosestPoly(startPT);
            pos = pl.ClosestPoint(startPT);

            // Only the tangent angle at the start point is wanted here.
            pl.Eval(pl.Param(pos), out var ang);

            // Splitting at the start point gives the parts behind and ahead of it. When that
            // yields one piece, the piece is halved at 0.5 and the halves are reversed, so two
            // entries always exist.
            var pieces = pl.Split(pl.Param(pos));
            if (pieces.Count == 1)
            {
                pieces = pieces[0].Split(0.5);
                pieces.Reverse();
            }

            //pieces[0] is backward
            //pieces[1] is forward

            var bck = DirectDrawUtil.ToPath(pieces[0]);
            var fwd = DirectDrawUtil.ToPath(pieces[1]);
            // A unit ray along the tangent. The sign of a point's projection onto it tells whether
            // the cursor lies ahead of the start point or behind it.
            var ray1 = new Line2d(pos, pos.Polar(ang, 1));
            var ray2 = new Line2d(pos, pos.Polar(ang + Math.PI / 2, 1));


            int d = 1;
            if (CoreAPI.GetPoint(out var endPT, null, LTF.SpecifyStart, (s) =>
            {
                var pt = s.TrackingPoint;
                var t1 = ray1.Param(ray1.ClosestPointInfinite(pt));
                var t2 = ray2.Param(ray2.ClosestPointInfinite(pt));

                // d is captured by the closure. The direction used afterwards is the one from the
                // last tracked cursor position, and the preview highlights the forward or backward
                // piece to match.
                d = (t1 > 0) ? 1 : -1;

                var p = s.GetPainter();
                p.Color = 0xFF0000;
                p.LineWidth = 3;
                p.DrawPathT((d > 0) ? fwd : bck);
             


            }, null, GetPointFlags.SetLastPoint) == InputResult.Cancel)
            {
                return false;
            }

            

            basePoint = pos;
            basePoly = pl;
            dir = d;
            return true;
        }
		

		/// <summary>
		/// Builds a polar array: item 0 is the original, so qty items need qty - 1 sets of copies,
		/// each advanced by anglebetween times its index about the centre.
		/// </summary>
		private void ArrayPolar(List<LinkListNode<Entity>> ss, double cx, double cy, int qty, double angletofill, double anglebetween, bool rotate, double basex, double basey)
		{
			Point2d center = new Point2d(cx, cy);
			Point2d basept = new Point2d(basex, basey);

			// Refuses more than 100000 new objects and tells the user instead of adding any.
			if (qty*ss.Count > 100000)
			{
				MessageBox.Show(CoreAPI.NotifyString(LTF.NotPossible + String1.FromInt(100000) + LTF.ObjectsErr));
				return;
			}

			if (rotate)
			{
				for (int i = 1; i < qty; ++i)
				{
					foreach(LinkListNode<Entity> node in ss)
					{
						Entity e = node.Data.Copy();						
						// With rotation, the whole copy turns about the centre, so its orientation
						// follows its position.
						e.Transform(Matrix2d.CreateRotation(anglebetween * i, center));
						CoreAPI.AddEntity(drw, e);
					}	
				}	
			}
			else
			{
				for (int i = 1; i < qty; ++i)
				{					
					// Without rotation, only the base point is rotated. Each copy is then shifted
					// by the base point's displacement, which keeps its original orientation.
					Point2d pt = new Point2d(basept);
					pt.Rotate(anglebetween * i, center);
					foreach(LinkListNode<Entity> node in ss)
					{
						Entity e = node.Data.Copy();
						e.Transform(Matrix2d.CreateTranslation(pt.x - basept.x, pt.y - basept.y));
						CoreAPI.AddEntity(drw, e);
					}	
				}
			}
		}

		/// <summary>
		/// Builds a grid in which column c and row r are offset by (c*dx, r*dy). The cell at (0,0)
		/// is left to the originals, so 2 rows by 3 columns add 5 copies of each entity. A
		/// non-positive count or more than 100000 new objects adds nothing.
		/// </summary>
		private void ArrayRect(List<LinkListNode<Entity>> ss, int rows, int cols, double dx, double dy)
		{
			if (rows <= 0 || cols <= 0)
				return;

			if (rows*cols*ss.Count > 100000)
			{
				MessageBox.Show(CoreAPI.NotifyString(LTF.NotPossible + String1.FromInt(100000) + LTF.ObjectsErr));
				return;
			}

			for (int c = 0; c < cols; ++c)
			{
				for (int r = 0; r < rows; ++r)
				{
					if (c != 0 || r != 0)
					{
						foreach(LinkListNode<Entity> node in ss)
						{
							Entity e = node.Data.Copy();
							e.Transform(Matrix2d.CreateTranslation(c * dx, r * dy));
							CoreAPI.AddEntity(drw, e);
						}
					}
				}
			}
		}
	}
}
