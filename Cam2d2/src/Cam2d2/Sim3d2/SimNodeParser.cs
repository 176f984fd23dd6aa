using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;


namespace Cam2d2.Sim3d2{

    /// <summary>
    /// Converts a list of simulation nodes into NC lines for playback and fills the caller's entity
    /// lists with preview geometry: red feed moves, blue dashed rapids, yellow cut-direction
    /// markers and any drawn or probe lines.
    /// </summary>
    public static class SimNodeParser
    {

        /// <summary>
        /// Walks the nodes in order, carrying machine state (position, rotation c, tilt angles,
        /// on/off, pause, model offset V, label text) from node to node. Each SimInfoText closes
        /// one NCLine that takes the current state and every node collected since the previous one.
        /// Outputs not set by a node keep their defaults: the origin for the points and null for
        /// the C-axis pair. Drill nodes insert extra nodes into simnodes, so the caller's list is
        /// changed.
        /// </summary>
        public static List<NCLine> Load(List<SimNode> simnodes, out Point3d initialPoint, out Point3d originpos, out Point3d caxisOrigin, out Vector3d caxisDirection, List<Entity> lines, List<Entity> curves)
        {
            caxisDirection = null;
            caxisOrigin = null;
            initialPoint = Point3d.Origo;
            originpos = Point3d.Origo;

            Material2 matdata;
            Machine2 machinedata;
            // Only machinedata is read below, to decide whether probe lines are drawn.
            CamAPI.GetMatMac(out matdata, out machinedata);

            List<NCLine> ncLines = new List<NCLine>();
            // The tool position and rapid flag are static fields, so they are reset here at the
            // start of each call.
            toolx = toolz = tooly = 0;
            rapid = false;
            Point3d drawEndPoint = null;
            Arc2d drawEndProfile = null;
            double major = 0, minor = 0;
            bool on = false;
            double c = 0;
            double dAxis = 0, angleL = 0, angleR = 0;
            // -1 means no pause has been accumulated for the current NCLine. The first node that
            // adds pause first raises it to 0.
            double pauseTime = -1;
            Vector3d V = new Vector3d(0, 0, 0);
            List<SimNode> lineNodes = new List<SimNode>();
            bool angleInterpolation = true;
            string id = string.Empty;
            Color col = Color.Black;
            float textHeight = 10;

            // The loop bound is re-read on every pass because drill nodes grow the list while it
            // is being walked.
            for (int i = 0; i < simnodes.Count; i++)
            {
                SimNode node = simnodes[i];

                if (node is SimDrill)
                {
                    SimDrill drillNode = node as SimDrill;

                    // A drill is expanded in place into a plunge line, an info text and a retract
                    // line, and these are handled on the following passes. For example, with
                    // drawEndPoint (10,20,5) and Distance 3, the nodes go to (10,20,2), close an
                    // NCLine, and then return to (10,20,5). The inserted lines start from
                    // drawEndPoint, the last position set by a setup or move.
                    simnodes.Insert(i + 1, new SimLine(drawEndPoint.x, drawEndPoint.y, drawEndPoint.z - drillNode.Distance, drillNode.Speed, drillNode.Speed, c, 0, 0, 0, drillNode.Distance));
                    simnodes.Insert(i + 2, new SimInfoText(string.Empty));
                    simnodes.Insert(i + 3, new SimLine(drawEndPoint.x, drawEndPoint.y, drawEndPoint.z, drillNode.Speed, drillNode.Speed, c, 0, 0, 0, drillNode.Distance));
                    continue;
                }

                // Every node except drills is kept for the NCLine that the next SimInfoText
                // closes, and that includes the info text node itself.
                lineNodes.Add(node);

                if (node is SimLine)
                {
                    SimLine simLine = node as SimLine;

                    toolx = simLine.X;
                    tooly = simLine.Y;
                    toolz = simLine.Z;
                    c = simLine.C;

                    if (drawEndPoint != null)
                    {
                        // The profile is a straight XY segment from the previous end point (last
                        // argument 0). It is kept in drawEndProfile so that the closing NCLine
                        // receives it.
                        drawEndProfile = new Arc2d(drawEndPoint.x, drawEndPoint.y, toolx, tooly, 0);
                        AddArc(drawEndProfile, drawEndPoint, new Point3d(toolx, tooly, toolz), simLine.CutDir, curves);
                    }

                    drawEndPoint = new Point3d(toolx, tooly, toolz);

                    rapid = false;
                }
                else if (node is SimMoveModel)
                {
                    // Model offsets add up over the whole run and are never reset. Each NCLine
                    // gets the running total.
                    V = V + (node as SimMoveModel).V;

                }
                else if (node is SimDrawLine)
                {
                    lines.Add((node as SimDrawLine).l);
                }
                else if (node is SimProbe)
                {
                    if (machinedata.ShowSensoringInSimulation)
                    {
                        lines.Add((node as SimProbe).l);
                    }
                }
                else if (node is SimSetup)
                {

                    SimSetup simSetup = node as SimSetup;

                    // A setup sets the start point for the next drawn move as well as the initial
                    // point that is returned.
                    drawEndPoint = new Point3d(simSetup.InitPos);

                    initialPoint = new Point3d(simSetup.InitPos);
                    originpos = new Point3d(simSetup.PrepXPos, simSetup.PrepYPos, simSetup.PrepZPos);
                    toolx = initialPoint.x;
                    tooly = initialPoint.y;
                    toolz = initialPoint.z;
                }
                else if (node is SimZ)
                {
                    SimZ simZ = node as SimZ;

                    toolz = simZ.ZPos;

                    // Each Z move adds half a unit of pause, so a Z move followed by a delay gives
                    // 1.5.
                    if (pauseTime < 0) pauseTime = 0;
                    pauseTime = pauseTime + 0.5;

                    // A Z move before any setup or move has no start point, so no rapid is drawn
                    // for it.
                    if (drawEndPoint != null)
                        AddRapid(drawEndPoint, new Point3d(toolx, tooly, toolz), curves);

                    drawEndPoint = new Point3d(toolx, tooly, toolz);
                    rapid = true;
                }
                else if (node is SimArc)
                {
                    SimArc simArc = node as SimArc;

                    toolx = simArc.X;
                    tooly = simArc.Y;
                    toolz = simArc.Z;
                    c = simArc.C;

                    if (drawEndPoint != null)
                    {
                        // The arc profile is built from the centre (I,J), the previous end point
                        // and the new end point, in the node's direction.
                        drawEndProfile = Arc2d.CreateCSE(new Point2d(simArc.I, simArc.J), new Point2d(drawEndPoint.x, drawEndPoint.y), new Point2d(toolx, tooly), simArc.Dir);
                        AddArc(drawEndProfile, drawEndPoint, new Point3d(toolx, tooly, toolz), simArc.CutDir, curves);
                    }

                    drawEndPoint = new Point3d(toolx, tooly, toolz);

                    rapid = false;
                }
                else if (node is SimTubeMove)
                {

                    SimTubeMove simTubeMove = node as SimTubeMove;

                    // A tube move sets the rotation and the tool position but adds no
                    // geometry. It adds pause only when its SimTime is positive.
                    c = simTubeMove.TubeAngleAbs;
                    toolx = simTubeMove.X; tooly = simTubeMove.Y; toolz = simTubeMove.Z;


                    if (pauseTime < 0) pauseTime = 0;
                    if (simTubeMove.SimTime > 0) pauseTime += simTubeMove.SimTime;

                    drawEndPoint = new Point3d(simTubeMove.X, simTubeMove.Y, simTubeMove.Z);

                    // Angles arrive in radians and are stored negated, in degrees. For example,
                    // π/2 becomes -90.
                    major = -simTubeMove.MajorAxis * (180 / Math.PI);
                    minor = -simTubeMove.MinorAxis * (180 / Math.PI);
                }
                else if (node is Sim3dRotaxis)
                {
                    Sim3dRotaxis rotAxis = node as Sim3dRotaxis;
                    // The last rotary-axis node wins. If there is none, both C-axis outputs stay
                    // null.
                    caxisOrigin = rotAxis.Origin;
                    caxisDirection = rotAxis.Direction;
                }
                else if (node is SimRapid)
                {
                    SimRapid simRapid = node as SimRapid;

                    toolx = simRapid.X;
                    tooly = simRapid.Y;
                    toolz = simRapid.Z;
                    c = simRapid.C;

                    if (drawEndPoint != null)
                    {
                        // A rapid also sets a straight profile, so the NCLine it belongs to
                        // carries its XY segment.
                        drawEndProfile = new Arc2d(drawEndPoint.x, drawEndPoint.y, toolx, tooly, 0);
                        AddRapid(drawEndPoint, new Point3d(toolx, tooly, toolz), curves);
                    }

                    drawEndPoint = new Point3d(toolx, tooly, toolz);

                    rapid = true;
                }
                else if (node is SimText)
                {
                    // The label text, colour and height apply to every later NCLine until another
                    // SimText replaces them.
                    id = (node as SimText).txt;
                    col = (node as SimText).Col;
                    textHeight = (node as SimText).Height;
                }
                else if (node is SimInfoText)
                {
                    SimInfoText simInfo = node as SimInfoText;

                    Point3d tool;

                    // An info text that comes before any positioning reports the tool at the
                    // origin.
                    if (drawEndPoint == null)
                        tool = new Point3d(0, 0, 0);
                    else
                        tool = new Point3d(drawEndPoint.x, drawEndPoint.y, drawEndPoint.z);

                    // Only the profile and the pause are cleared after an NCLine is made. On/off,
                    // angles, c, the axis values and V carry over to the following lines.
                    NCLine ncline = new NCLine(simInfo.txt, drawEndProfile, tool, (double)major, (double)minor, rapid, on, c, dAxis, pauseTime, V, angleL, id, col, textHeight, angleR);
                    ncline.AngleInterpolation = angleInterpolation;
                    ncline.SimNodes.AddRange(lineNodes);
                    lineNodes.Clear();
                    drawEndProfile = null;
                    pauseTime = -1;
                    ncLines.Add(ncline);
                }
                else if (node is Sim3dToolDir)
                {
                    Sim3dToolDir simDir = (Sim3dToolDir)node;

                    major = -simDir.MajorAngle * (180 / Math.PI);
                    minor = -simDir.MinorAngle * (180 / Math.PI);
                }
                else if (node is SimOn)
                {
                    on = true;
                }
                else if (node is SimIAIP)
                {

                    // This flag is copied onto each later NCLine until another SimIAIP node
                    // changes it.
                    angleInterpolation = (node as SimIAIP).on;
                }
                else if (node is SimOff)
                {

                    on = false;
                }
                else if (node is Sim3dTilt)
                {
                    Sim3dTilt simTilt = node as Sim3dTilt;

                    major = -simTilt.MajorAngle * (180 / Math.PI);
                    minor = -simTilt.MinorAngle * (180 / Math.PI);
                }
                else if (node is SimDelay)
                {
                    if (pauseTime < 0) pauseTime = 0;
                    pauseTime = pauseTime + 1;
                }
                else if (node is SimDAxis)
                {
                    // The D axis is converted to degrees but not negated, unlike the tilt angles.
                    dAxis = (node as SimDAxis).D * (180 / Math.PI);
                }
                else if (node is SimLAxis1)
                {
                    // The L and R axis values are stored as given, with no unit conversion, and
                    // their times add to the pending pause.
                    angleL = (node as SimLAxis1).D;
                    if (pauseTime < 0) pauseTime = 0;
                    pauseTime += (node as SimLAxis1).t;
                }
                else if (node is SimRAxis1)
                {
                    angleR = (node as SimRAxis1).Angle;
                    if (pauseTime < 0) pauseTime = 0;
                    pauseTime += (node as SimRAxis1).t;
                }

            }

            return ncLines;

        }

        /// <summary>
        /// These fields are shared by every call of Load and are overwritten as each node is
        /// processed.
        /// </summary>
        private static double toolx = 0;
        private static double tooly = 0;
        private static double toolz = 0;
        private static bool rapid = true;

        private static void AddRapid(Point3d p1, Point3d p2, List<Entity> curves)
        {

            // A rapid is drawn as a straight 3D segment from p1 to p2, whatever the profile looks
            // like.
            devDept.Eyeshot.Entities.Line c = new devDept.Eyeshot.Entities.Line(p1.x, p1.y, p1.z, p2.x, p2.y, p2.z);
            c.ColorMethod = colorMethodType.byLayer;
            c.Color = System.Drawing.Color.Blue;
            c.LineTypeMethod = colorMethodType.byLayer;
            c.LineTypeName = "DASHED";
            curves.Add(c);
        }

        /// <summary>
        /// Draws one feed move: a line or a three-point arc from p1 to p2, followed by an optional
        /// cut-direction marker at p2.
        /// </summary>
        private static void AddArc(Arc2d arc, Point3d p1, Point3d p2, Vector3d pv, List<Entity> curves)
        {
            Line3d line3D = new Line3d(p1, p2);

            Point3D sp = new Point3D(p1.x, p1.y, p1.z);
            // The arc's middle point uses the 2D profile midpoint in XY and the height halfway
            // between p1 and p2. For example, a move from z 4 to z 0 passes through z 2.
            Point3D sa = new Point3D(arc.MidPoint.x, arc.MidPoint.y, line3D.MidPoint.z);
            Point3D ep = new Point3D(p2.x, p2.y, p2.z);

            // A linear profile cannot be drawn as a three-point arc, so a straight line is used
            // instead.
            if (arc.Linear)
            {
                devDept.Eyeshot.Entities.Line l = new devDept.Eyeshot.Entities.Line(sp, ep);
                l.ColorMethod = colorMethodType.byLayer;
                l.Color = System.Drawing.Color.Red;

                curves.Add(l);
            }
            else
            {
                devDept.Eyeshot.Entities.Arc a = new devDept.Eyeshot.Entities.Arc(sp, sa, ep, false);
                a.ColorMethod = colorMethodType.byLayer;
                a.Color = System.Drawing.Color.Red;

                curves.Add(a);
            }

            // A zero cut direction draws no marker. Otherwise the marker runs from p2 along pv at
            // its full length.
            if (pv.Length > 0)
            {
                devDept.Eyeshot.Entities.Line sv = new devDept.Eyeshot.Entities.Line(p2.x, p2.y, p2.z, p2.x + pv.x, p2.y + pv.y, p2.z + pv.z);
                sv.ColorMethod = colorMethodType.byLayer;
                sv.Color = System.Drawing.Color.Yellow;
                curves.Add(sv);
            }
        }
    }

}
