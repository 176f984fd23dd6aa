/*
 * Runs an interactive measuring loop. Each pass asks for a first point or the radius option, then
 * records either a linear dimension between two picked points or a radial dimension on a chosen
 * arc or circle, and writes a readout to the info line. Run hooks an overlay handler that redraws
 * every stored dimension and the current readout, and its finally block unhooks that handler when
 * the loop ends. The loop has no break, so it ends only through the return after a failed
 * second-point prompt or through an exception from another prompt.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Collections.Generic;
using System.Windows.Forms;
using GuppyGUI;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
    class CommandMeasure
    {
        [Command("Measure")]
        public static void Measure()
        {
			BevAPI.SetCommand(LTF.Measure);
			CommandMeasure cc = new CommandMeasure();			
			cc.Run();
        }

        public void Run()
        {
            try
            {
                BevAPI.Viewport.OverlayEventFull += Viewport_OverlayEventFull;
                // Stays null until the radius option is first used, so the drawing's curves are
                // gathered once per run and reused by later radius picks.
                List<ICurve> curves = null;
                List<ICurve> radialCurves = new List<ICurve>();
                while (true)
                {
					EventOption radiusdim = new EventOption(ad.ajm.joc(), LTF.RadiusDimension, new ShortKey(ad.ajm.fgg()), true, true);
                    Point3D p1 = BevAPI.GetPoint(LTF.SpecifyFirstPoint, out EventOption option, options: BevAPI.ConvertToList(new EventOption[] { radiusdim }), accept: GetPointAccept.Lastpoint);
                    if (option == radiusdim)
                    {
                        if (curves == null)
                        {
                            var wait = BevAPI.ShowNonModalInfo(LTF.Working, ad.ajm.jjm());
                            curves = BevAPI.GetAllCurves(false, true);                            
                            foreach (ICurve c in curves)
                            {
								// Only circles and arcs are kept, which lets the casts below treat
								// the selection as one or the other.
								if (c is Circle || c is Arc)
								{
									radialCurves.Add(c);
								}
                            }
							wait.Dispose();
                        }
                        var cc = BevAPI.SelectICurve(LTF.SelectArcOrCircle, radialCurves, out EventOption unused, out Point3D ptsel);
						Point3D center = null;
						double radius = 0;
						if (cc is Circle)
						{
							center = (cc as Circle).Center;
							radius = (cc as Circle).Radius;
						}
						else
						{
							center = (cc as Arc).Center;
							radius = (cc as Arc).Radius;
						}						
						// The radial dimension runs from the centre to the point where the curve
						// was picked, and its label is built from the formatted radius.
						radialdims.Add(new(new(center, ptsel), ad.ajm.fgg() + DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing,radius,false,false)));
						info = LTF.Radius + ad.ajm.dne() + DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, radius, false, false);
						BevAPI.SetInfo(info);
						BevAPI.Viewport.Invalidate();
					}
                    else
                    {
						Point3D p2 = null;
						try
						{
							p2 = BevAPI.GetPoint(LTF.SpecifySecondPoint, p1);
						}
						catch
						{
							// When the second prompt throws, the run ends by showing the first
							// point's coordinates instead of a distance.
							Point3d pp = new(p1.X, p1.Y, p1.Z);
							BevAPI.SetInfo(DALVEREX.DORROTRA.Format.PointToString(CoreAPI.CurrentDrawing, pp, false));
							return;
						}
						double dist = p1.DistanceTo(p2);
						Vector3D v = new Vector3D(p1, p2);
						v.Normalize();
						// Flipping the direction so it points upward keeps the angle from the Z
						// axis between 0 and 90 degrees. For p1 (0,0,0) and p2 (1,0,-1), the
						// vector becomes (-0.707,0,0.707) and the angle is 45 degrees.
						if (v.Z < 0)
						{
							v.Negate();
						}
						double angle = Vector3D.AngleBetween(Vector3D.AxisZ, v);
						string sang = DALVEREX.DORROTRA.Format.AngleToString(CoreAPI.CurrentDrawing, angle, false, true);
						string sdist = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, dist, false, true);
						string dx = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, p2.X - p1.X, false, true);
						string dy = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, p2.Y - p1.Y, false, true);
						string dz = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, p2.Z - p1.Z, false, true);
						info = LTF.Length + ad.ajm.dne() + sdist + ad.ajm.jod() + sang + ad.ajm.joe() + dx + ad.ajm.jof() + dy + ad.ajm.jog() + dz;
						BevAPI.SetInfo(info);
						// The stored label uses different formatting flags than the readout above.
						dims.Add(new(new(p1, p2), DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, dist, false, false)));
						BevAPI.Viewport.Invalidate();
					}
                }
            }
            finally
            {
                BevAPI.Viewport.OverlayEventFull -= Viewport_OverlayEventFull;
            }
        }

        public List<KeyValuePair<Line, string>> dims = new List<KeyValuePair<Line, string>>();
        public List<KeyValuePair<Line, string>> radialdims = new List<KeyValuePair<Line, string>>();
        public string info = ad.ajm.dkb();
        /// <summary>
        /// Runs on each full overlay pass while subscribed; the second colour of each dimension
        /// depends on whether the background is dark.
        /// </summary>
        private void Viewport_OverlayEventFull(DrawSceneParams obj)
        {  
            foreach(KeyValuePair<Line, string> kp in dims)
            {
                BevAPI.Viewport.DrawLinearDim(kp.Key.StartPoint, kp.Key.EndPoint, kp.Value, Color.Red, BevAPI.IsDarkBackground ? Color.Yellow : Color.Blue);
            }
			foreach (KeyValuePair<Line, string> kp in radialdims)
			{
				BevAPI.Viewport.DrawRadiaDim(kp.Key.StartPoint, kp.Key.EndPoint, kp.Value, Color.Red, BevAPI.IsDarkBackground ? Color.Yellow : Color.Blue);
			}
			// The readout sits at a fixed screen position of 90 by 10.
			Point2D pos = new Point2D(90, 10);
            BevAPI.Viewport.Draw(info, pos, BevAPI.IsDarkBackground ? Color.White : Color.Black, 14, ContentAlignment.BottomLeft, FontStyle.Regular);
        }
    }

}
