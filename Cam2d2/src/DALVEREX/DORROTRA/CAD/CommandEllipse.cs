/*
 * Builds an ellipse or elliptical arc from a chain of prompts: a first point from InputEllipse, a
 * second point, a distance for the other radius, and optionally a start and an end angle. Each
 * prompt draws a live XOR preview through a PaintDelegate. The axis from p1 to p2 gives the
 * center, the first radius and the rotation. Cancelling any prompt ends the command without adding
 * an entity.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DALVEREX.DORROTRA.CAD
{
    internal class CommandEllipse : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Ellipse;
            unique_id = _Tr._("DawnofCAD10");
        }

        public void Execute()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            InputEllipse inp = new InputEllipse(drw);

            if (inp.Activate() == InputResult.OK)
            {
                CoreAPI.EchoLine(Format.PointToString(drw, inp.SelectedPoint, false));
                drw.Variables.LastPoint = new Point2d(inp.SelectedPoint);
                Point2d p1 = inp.SelectedPoint;
                Point2d p2;

                PaintDelegate del = delegate (XORDrawer s)
                {
                    s.DrawWorldLine(p1, s.TrackingPoint);
                };

                // While the second point is picked, the preview is a line from the first point to
                // the cursor.
                if (CoreAPI.GetPoint(out p2, null, LTF.SpecifyNextPoint, del, inp.SelectedPoint, GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    Point2d m;
                    double r = 0;
                    if (inp.center)
                        p1 = p2.Polar(p2.Angle(p1), p2.Distance(p1)*2);
                    // The midpoint of the axis is the center; the first radius and the rotation
                    // are taken from m toward p1.
                    m = new Line2d(p1, p2).MidPoint;
                    PaintDelegate del2 = delegate (XORDrawer s)
                    {
                        // The preview uses the cursor's distance from m as the second radius, and
                        // builds and disposes a new entity on each repaint.
                        using (EntityEllipse ee = new EntityEllipse(new Ellipse2d(m, m.Distance(p1), m.Distance(s.TrackingPoint), m.Angle(p1))))
                            ee.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                    };
                    if (CoreAPI.GetDist(out r, m, LTF.SpecifyRadius, null, del2) == InputResult.OK)
                    {
                        Ellipse2d e = new Ellipse2d(m, m.Distance(p1), r, m.Angle(p1));
                        if (inp.arc)
                        {
                            double ang1;

                            PaintDelegate del3 = delegate (XORDrawer s)
                            {
                                using (EntityEllipse ee = new EntityEllipse(e))
                                    ee.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                            };
                            if (CoreAPI.GetAngle(out ang1, m, LTF.SpecifyStartAngle, null, del3) == InputResult.OK)
                            {
                                // Angles are made relative to the axis rotation; for example, an
                                // axis at 30° and a pick at 90° give a start angle of 60°.
                                ang1 -= m.Angle(p1);
                                PaintDelegate del4 = delegate (XORDrawer s)
                                {
                                    // The end angle follows the cursor and is also relative to the
                                    // axis.
                                    double endAngle = m.Angle(s.TrackingPoint) - m.Angle(p1);
                                    using (EntityEllipse ee = new EntityEllipse(new Ellipse2d(m, m.Distance(p1), r, m.Angle(p1), ang1, endAngle)))
                                        ee.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                                };
                                double ang2;
                                if (CoreAPI.GetAngle(out ang2, m, LTF.SpecifyEndAngle, null, del4) == InputResult.OK)
                                {
                                    ang2 -= m.Angle(p1);
                                    // The arc is added only after both angles are accepted.
                                    CoreAPI.AddEntity(drw, new EntityEllipse(new Ellipse2d(m, m.Distance(p1), r, m.Angle(p1), ang1, ang2)));
                                }
                            }
                        }
                        else
                        {
                            CoreAPI.AddEntity(drw, new EntityEllipse(e));
                        }
                    }
                }
            }
        }

        #endregion IUserCommand Members
    }
}
