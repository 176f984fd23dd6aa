/*
 * Defines the node types of a simulation stream, each a SimNode subclass that carries the data of
 * one step (setup, tool set, rapid, line, arc, axis move, drawing, cost and so on), and one static
 * pass that rewrites such a stream. FixSpeedInterpolate walks a node list in order and feeds
 * setup, toolset, rapid, line and arc nodes to a SimBar, so the current position and the shared
 * static SimBar.CurrentTime advance move by move. Lines and arcs whose start and end speeds differ
 * are split into equal-parameter pieces run at the mean speed. Every other node is copied through
 * unchanged. Order matters: the setup node initialises the SimBar, the toolset node configures its
 * tools, and each later move starts where the previous one left the first tool.
 */
using System;
using System.Collections.Generic;

using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using CAD = DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    /// <summary>
    /// Plain holder with no behavior: a total area plus three int fields and three double fields,
    /// split into Large, Medium and Small groups.
    /// </summary>
    class SheetInfo
    {
        public double area;
        public int qLarge;
        public int qMedium;
        public int qSmall;
        public double aLarge;
        public double aMedium;
        public double aSmall;
    };

    /// <summary>
    /// Base of every node in the simulation stream. Subclasses keep their data in fields, and many
    /// override ToString to return a short label or a formatted description of the step.
    /// </summary>
    public class SimNode
    {
        /// <summary>Interpolates large line and arc commands to a input number of steps/lines/arcs with specific feedrate</summary>

        static public List<SimNode> FixSpeedInterpolate(List<SimNode> nodes, int steps)
        {

            // A fresh SimBar replays the moves so that each one is timed from where and when the
            // previous one finished. Its Bar and Tools expose the start and end times read after
            // every move below.
            SimBar sim = new SimBar();
            // CurrentTime is static and so shared by all SimBar instances; it is reset to zero so
            // this pass's timing starts fresh.
            SimBar.CurrentTime = 0;

            List<SimNode> newnodes = new List<SimNode>();

            // The first move starts from the origin; after each timed move this is replaced by the
            // SimBar's first tool position.
            Point2d curPos = new Point2d(0, 0);

            foreach (SimNode n in nodes)
            {
                if (n is SimSetup)
                {
                    // The SimBar is initialised from the setup and then driven with no path at the
                    // current time, before the node is passed through.
                    sim.Init(n as SimSetup);
                    sim.DriveTo(null, SimBar.CurrentTime);
                    newnodes.Add(n);
                }
                else if (n is SimToolset)
                {
                    // Tool configuration goes to the SimBar so that later moves are timed with the
                    // active tools; the node is kept in the output.
                    sim.ToolSetup(n as SimToolset);
                    newnodes.Add(n);
                }
                else if (n is SimRapid)
                {
                    // A rapid is modelled as a straight Arc2d (third argument 0, as for lines
                    // below) from the current position to its target, driven over one time unit;
                    // the node itself is passed through unchanged.
                    SimRapid r = (n as SimRapid);
                    Arc2d a = new Arc2d(curPos, new Point2d(r.X, r.Y), 0);
                    sim.DriveTo(a, SimBar.CurrentTime + 1);
                    newnodes.Add(n);
                }
                else if (n is SimLine)
                {
                    SimLine r = (n as SimLine);
                    Arc2d a = new Arc2d(curPos, new Point2d(r.X, r.Y), 0);
                    sim.DriveTo(a, SimBar.CurrentTime + 1);

                    // Only exact equality keeps the node whole; any difference between the two
                    // speeds, however small, splits it.
                    if (r.Speed == r.Speed2)
                    {
                        newnodes.Add(n);
                    }
                    else
                    {
                        // Every piece runs at the mean of the two speeds: Speed 100 and Speed2 200
                        // give 150 as both speeds of each piece, so the change in speed over the
                        // move is replaced by its mean.
                        double avgspeed = (r.Speed + r.Speed2) / 2.0;

                        // The original clength is shared evenly among the pieces: clength 50 with
                        // steps 10 gives 5 per piece.
                        double stepdist = r.clength / steps;
                        for (int i = 0; i < steps; i++)
                        {
                            // Pieces cover equal parameter intervals of the segment; with steps 4,
                            // piece i = 1 spans t = 0.25 to 0.5.
                            double t0 = i * (1.0 / steps);
                            double t1 = (i + 1) * (1.0 / steps);
                            // Copying a keeps its geometry, then start and end are moved to the
                            // evaluated points, so sa is the piece between t0 and t1.
                            Arc2d sa = new Arc2d(a);
                            Point2d p0 = a.Eval(t0);
                            Point2d p1 = a.Eval(t1);
                            sa.SetStart(p0);
                            sa.SetEnd(p1);

                            // Each piece ends at the end of its sub-arc, so the pieces chain
                            // together and the last one ends where the original move ended. The
                            // original cut direction vector is passed on to every piece.
                            newnodes.Add(new SimLine(sa.End.x, sa.End.y, r.Z,
                                avgspeed,
                                avgspeed,
                                r.C,
                                r.CutDir.x, r.CutDir.y, r.CutDir.z, stepdist
                                ));

                        }
                    }
                }
                else if (n is SimArc)
                {
                    SimArc r = (n as SimArc);
                    Arc2d a = Arc2d.CreateCSE(
                        new Point2d(r.I, r.J),
                        curPos,
                        new Point2d(r.X, r.Y),
                        r.Dir
                        );
                    sim.DriveTo(a, SimBar.CurrentTime + 1);

                    // Same rule as for lines: only exactly equal speeds keep the arc as one node.
                    if (r.Speed == r.Speed2)
                    {
                        newnodes.Add(n);
                    }
                    else
                    {
                        double avgspeed = (r.Speed + r.Speed2) / 2.0;

                        // Same equal-parameter split as the line branch; no length is handed on
                        // because SimArc has no length field.
                        for (int i = 0; i < steps; i++)
                        {
                            double t0 = i * (1.0 / steps);
                            double t1 = (i + 1) * (1.0 / steps);
                            Arc2d sa = new Arc2d(a);
                            Point2d p0 = a.Eval(t0);
                            Point2d p1 = a.Eval(t1);
                            sa.SetStart(p0);
                            sa.SetEnd(p1);

                            // Each piece keeps the sub-arc's center and direction, so all pieces
                            // lie on the original circle, and each ends at its sub-arc end, so
                            // they chain back to the original end point.
                            newnodes.Add(new SimArc(sa.End.x, sa.End.y, r.Z, sa.Center.x, sa.Center.y, sa.Direction,
                                avgspeed,
                                avgspeed,
                                r.C,
                                r.CutDir.x, r.CutDir.y, r.CutDir.z
                                ));

                        }
                    }
                }
                else
                {
                    // Nodes of any other type are copied and skip the timing step below, so they
                    // neither advance CurrentTime nor change curPos.
                    newnodes.Add(n);
                    continue;
                }

                //StopMoving

                double td = SimBar.CurrentTime;

                // The clock moves to the latest end time. The bar's end counts only if its move
                // started at the current time; each tool's end counts whenever it is later.
                // Example: CurrentTime 3, bar start 3 end 5, tools ending at 4 and 6 gives td = 6.
                if (sim.Bar.start == SimBar.CurrentTime && sim.Bar.end > td)
                    td = sim.Bar.end;

                for (int i = 0; i < sim.Tools.Count; i++)
                    if (sim.Tools[i].end > td)
                        td = sim.Tools[i].end;

                // Setting the shared clock here is what makes the next DriveTo, called at
                // CurrentTime + 1, start after this move has finished.
                SimBar.CurrentTime = td;

                // The next move starts from the first tool's position after this one, so positions
                // chain through the moves in list order.
                curPos = sim.FirstToolPos();
            }

            return newnodes;
        }
    }


    /// <summary>
    /// Machine and table settings that open a simulation; FixSpeedInterpolate passes it to
    /// SimBar.Init.
    /// </summary>
    public class SimSetup : SimNode
    {
        public readonly double PrepXPos;
        public readonly double PrepYPos;
        public readonly double PrepZPos;
        public readonly double TableXLen;
        public readonly double TableYLen;
        public readonly double BarLength;
        public readonly int NumNozzles;
        public readonly double NozzleMinDist;
        public readonly double NozzleMaxDist;
        public readonly bool NozzleParking;
        public readonly bool XOrientation;
        public readonly bool AxisReversed;
        /// <summary>
        /// ToolDX, ToolDY, MarkDX and MarkDY are writable and are not set by the constructor, so
        /// they start at zero until assigned.
        /// </summary>
        public double ToolDX;
        public double ToolDY;
        public readonly byte DrillMask;
        public readonly double DrillDX;
        public readonly double DrillDY;
        public readonly byte MarkMask;
        public double MarkDX;
        public double MarkDY;
        public readonly double MarkDXOrig;
        public readonly double MarkDYOrig;
        public readonly bool Measure;
        public readonly double MeasureDX;
        public readonly double MeasureDY;
        public readonly double MaxFeed;
        public readonly double MinFeed;
        /// <summary>
        /// This initial value is always replaced by the constructor.
        /// </summary>
        public Point3d InitPos = new Point3d(0, 0, 0);

        public SimSetup(double prepxpos, double prepypos, double prepzpos, double tablexlen, double tableylen, double barlength, int numnozzles,
            double nozzlemindist, double nozzlemaxdist, bool nozzleparking, int orentation, double maxfeed, double minfeed,
            double initx, double inity, double initz
            )
        {
            // Prep X and Y are stored as absolute values, so a negative input becomes positive;
            // Prep Z keeps its sign.
            PrepXPos = Math.Abs(prepxpos);
            PrepYPos = Math.Abs(prepypos);
            PrepZPos = prepzpos;
            TableXLen = tablexlen;
            TableYLen = tableylen;
            BarLength = barlength;
            NumNozzles = numnozzles;
            NozzleMinDist = nozzlemindist;
            NozzleMaxDist = nozzlemaxdist;
            NozzleParking = nozzleparking;
            // The orientation code sets two flags: 0 gives X orientation, 1 gives X orientation
            // reversed, 2 gives neither, 3 gives reversed only; any other value leaves both false.
            XOrientation = (orentation == 0 || orentation == 1);
            AxisReversed = (orentation == 1 || orentation == 3);

            MaxFeed = maxfeed;
            MinFeed = minfeed;

            InitPos = new Point3d(initx, inity, initz);
        }

        public override string ToString()
        {
            return LTF.Setup;
        }

    }

    /// <summary>
    /// Active tools, their spacings and speed for the following moves; FixSpeedInterpolate passes
    /// it to SimBar.ToolSetup.
    /// </summary>
    public class SimToolset : SimNode
    {
        public readonly int ActiveTools;
        public readonly double[] ToolDists;
        public double Speed;
        public int RapidType;
        public double XOffset;
        public double YOffset;

        /// <summary>
        /// This constructor sets RapidType and leaves XOffset and YOffset at zero; the other sets
        /// the offsets and leaves RapidType at zero.
        /// </summary>
        public SimToolset(int activetools, List<double> tooldists, double speed, int rapidtype)
        {
            this.ActiveTools = activetools;
            // ToolDists is a new array copied from the list, so later changes to the caller's list
            // do not reach the node; a null list throws here.
            this.ToolDists = tooldists.ToArray();
            Speed = speed;
            RapidType = rapidtype;
        }

        public SimToolset(int activetools, List<double> tooldists, double speed, double xoffset, double yoffset)
        {
            this.ActiveTools = activetools;
            this.ToolDists = tooldists.ToArray();
            Speed = speed;
            this.XOffset = xoffset;
            this.YOffset = yoffset;
        }

        public override string ToString()
        {
            return LTF.ToolSetup;
        }
    }

    public class SimRapid : SimNode
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Z;
        public readonly double C;
        public readonly double Speed;
        public readonly double Acceleration;

        /// <summary>
        /// Argument order is x, y, z, speed, acc, then c, so the C coordinate comes last and not
        /// after z.
        /// </summary>
        public SimRapid(double x, double y, double z, double speed, double acc, double c)
        {
            X = x;
            Y = y;
            Z = z;
            Speed = speed;
            Acceleration = acc;
            C = c;
        }

        public override string ToString()
        {
            return LTF.Rapid;
        }
    }

    public class SimDraw : SimNode
    {
        public readonly bool On;
        public SimDraw(bool on)
        {
            On = on;
        }
    }

    public class SimDrawRectangle : SimNode
    {
        /// <summary>
        /// The color and lw initializers are always replaced by the constructor.
        /// </summary>
        public Extents2d rect;
        public int color = 1;
        public double lw = 1;

        public SimDrawRectangle(Extents2d rect, int color, double lw)
        {
            this.rect = rect;
            this.color = color;
            this.lw = lw;
        }
    }

    public class SimTubeMove : SimNode
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Z;
        public readonly double MajorAxis;
        public readonly double MinorAxis;
        public readonly double TubeAngleAbs;
        public readonly double SimTime;
        public SimTubeMove(double x, double y, double z, double majoraxis, double minoraxis, double tubeangle_abs, double simtime)
        {
            X = x;
            Y = y;
            Z = z;
            MajorAxis = majoraxis;
            MinorAxis = minoraxis;
            TubeAngleAbs = tubeangle_abs;
            SimTime = simtime;
        }

        public override string ToString()
        {
            // Prints X, Y and Z to three decimals and the tube angle converted from radians to
            // degrees to two decimals; TubeAngleAbs of pi/2 is printed as 90.
            return "move xyic=(" + Format.RealToString(X, 3, true) + ","
                + Format.RealToString(Y, 3, true) + ","
                + Format.RealToString(Z, 3, true) + "),"
                + Format.RealToString(TubeAngleAbs * 180 / Math.PI, 2, true);
        }
    }

    public class SimMoveModel : SimNode
    {
        public readonly Vector3d V;

        public SimMoveModel(double dx, double dy, double dz)
        {
            // The three deltas are kept as one vector; the node holds no absolute position.
            V = new Vector3d(dx, dy, dz);
        }

        public override string ToString()
        {
            return LTF.Move;
        }
    }

    public class SimDrawLine : SimNode
    {
        public devDept.Eyeshot.Entities.Entity l;
        public SimDrawLine(double x1, double y1, double z1,
            double x2, double y2, double z2, System.Drawing.Color col, float lw)
        {
            // Builds an Eyeshot line between the two 3D points; setting both methods to byEntity
            // makes the entity's own color and line weight apply instead of inherited ones.
            l = new devDept.Eyeshot.Entities.Line(x1, y1, z1, x2, y2, z2);
            l.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            l.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            l.LineWeight = lw;
            l.Color = col;

        }
    }

    public class SimHeadUnit : SimNode
    {
        public double dx;
        public double dy;
        public double dz;
        /// <summary>
        /// The default name and visibility are always replaced by the constructor.
        /// </summary>
        public string name = "Head";
        public bool visible = true;
        public SimHeadUnit(string name, bool visible, double dx, double dy, double dz)
        {
            this.name = name;
            this.visible = visible;
            this.dx = dx;
            this.dy = dy;
            this.dz = dz;
        }
    }

    /// <summary>
    /// Holds the same circle twice: a DORROTRA circle at (x1, y1), which takes no z, and an Eyeshot
    /// circle at height z1, both drawn with the given color and width.
    /// </summary>
    public class SimProbe : SimNode
    {
        public devDept.Eyeshot.Entities.Entity l;
        public DALVEREX.DORROTRA.CAD.EntityCircle c;
        public readonly double Seconds;

        /// <summary>
        /// dx and dy are not set by the constructor and stay zero until assigned.
        /// </summary>
        public double dx;
        public double dy;

        public int icol = 1;
        public double lw = 1;
        public SimProbe(double x1, double y1, double z1, double r, System.Drawing.Color col, float lw, double seconds)
        {
            // The color is converted once for icol and again for the DORROTRA circle, so both hold
            // the same value.
            icol = ColorUtil.ColorToDORROTRAInt(col);
            this.lw = lw;

            c = new CAD.EntityCircle(x1, y1, r);
            c.Color = ColorUtil.ColorToDORROTRAInt(col);
            // The DORROTRA circle takes a line weight ID looked up from the width, while the
            // Eyeshot circle below takes the width directly.
            c.LineWeightID = LineWeight.LineWeightIDFromWidth(lw);


            l = new devDept.Eyeshot.Entities.Circle(x1, y1, z1, r);
            l.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            l.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            l.LineWeight = lw;
            l.Color = col;
            Seconds = seconds;
        }
    }

    public class SimIAIP : SimNode
    {
        public bool on;
        public SimIAIP(bool on)
        {
            this.on = on;
        }
    }

    public class SimZ : SimNode
    {
        public readonly double ZPos;
        public readonly double Speed;
        public readonly double Acceleration;
        public SimZ(double zpos, double speed, double acceleration)
        {
            ZPos = zpos;
            Speed = speed;
            Acceleration = acceleration;
        }

        public override string ToString()
        {
            return LTF.ZAxisMovement;
        }
    }

    public class SimDown : SimNode
    {
        public readonly double Distance;
        public readonly double Speed;
        public readonly double Acceleration;

        public SimDown(double dist, double speed, double acceleration)
        {
            Distance = dist;
            Speed = speed;
            Acceleration = acceleration;
        }

        public override string ToString()
        {
            return LTF.Down;
        }
    }
    public class SimUp : SimNode
    {
        public readonly double Distance;
        public readonly double Speed;
        public readonly double Acceleration;

        public SimUp(double dist, double speed, double acceleration)
        {
            Distance = dist;
            Speed = speed;
            Acceleration = acceleration;
        }

        public override string ToString()
        {
            return LTF.Up;
        }
    }
    public class SimOn : SimNode
    {
        public readonly double Speed;
        public readonly bool IsCutting;
        /// <summary>
        /// Argument order is cutting flag first, then speed.
        /// </summary>
        public SimOn(bool cutting, double speed)
        {
            IsCutting = cutting;
            Speed = speed;
        }

        public override string ToString()
        {
            return LTF.CutOn;
        }
    }
    public class SimStop : SimNode
    {
        public readonly string msg;
        public SimStop(string msg)
        {
            this.msg = msg;
        }
        public override string ToString()
        {
            return LTF.Stop;
        }
    }

    public class SimLine : SimNode
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Z;
        public readonly double C;
        public readonly double Speed;
        public readonly double Speed2;
        /// <summary>
        /// This initial vector is always replaced by the constructor.
        /// </summary>
        public readonly Vector3d CutDir = new Vector3d(0, 0, 0);
        /// <summary>
        /// Length of the move; FixSpeedInterpolate divides it evenly among the pieces when it
        /// splits a line.
        /// </summary>
        public readonly double clength;

        public SimLine(double x, double y, double z, double speed, double speed2, double C, double vx, double vy, double vz, double clength)
        {
            X = x;
            Y = y;
            Z = z;
            CutDir = new Vector3d(vx, vy, vz);
            this.C = C;
            Speed = speed;
            Speed2 = speed2;
            this.clength = clength;
        }
        public override string ToString()
        {
            // Appends the end point to the label, X and Y to three decimals each; Z, C and the
            // speeds are not printed.
            return LTF.LineTo + " " + Format.RealToString(X, 3, true) + "," + Format.RealToString(Y, 3, true);
        }
    }

    public class Sim3dRotaxis : SimNode
    {
        /// <summary>
        /// Both defaults are always replaced by the constructor.
        /// </summary>
        public Point3d Origin = Point3d.Origo;
        public Vector3d Direction = Vector3d.XAxis;
        public Sim3dRotaxis(Point3d org, Vector3d dir)
        {
            Origin = org;
            Direction = dir;
        }

        public override string ToString()
        {
            return "rotaxis org:" + Origin.ToString() + ' ' + Direction.ToString();
        }
    }

    public class SimArc : SimNode
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Z;
        public readonly double C;
        public readonly double I;
        public readonly double J;
        public readonly Direction Dir;
        public readonly double Speed;
        public readonly double Speed2;
        public readonly Vector3d CutDir = new Vector3d(0, 0, 0);
        public SimArc(double x, double y, double z, double i, double j, Direction dir, double speed, double speed2, double c, double vx, double vy, double vz)
        {
            X = x;
            Y = y;
            Z = z;
            CutDir = new Vector3d(vx, vy, vz);
            C = c;
            I = i;
            J = j;
            Dir = dir;
            Speed = speed;
            Speed2 = speed2;
        }

        public override string ToString()
        {
            // Prints the end point and the center, each coordinate to three decimals, after the
            // label.
            return LTF.ArcTo + " " + Format.RealToString(X, 3, true) + "," + Format.RealToString(Y, 3, true) + " ic=" + Format.RealToString(I, 3, true) + "," + Format.RealToString(J, 3, true);
        }
    }
    public class SimOff : SimNode
    {
        public override string ToString()
        {
            return LTF.Cutoff;
        }
    }

    public class SimPierceOff : SimNode
    {
        public override string ToString()
        {
            return LTF.PierceOff;
        }
    }
    public class SimPierceOn : SimNode
    {
        public override string ToString()
        {
            return LTF.PierceOn;
        }
    }

    public class SimDelay : SimNode
    {
        public readonly double Seconds;

        public SimDelay(double seconds)
        {
            Seconds = seconds;
        }

        public override string ToString()
        {
            return LTF.Delay;
        }
    }

    public class SimDrill : SimNode
    {
        public readonly byte ActiveTools;
        public readonly double Distance;
        public readonly double Speed;
        public readonly double Diameter;
        /// <summary>
        /// ExtraTime is writable and not set by the constructor, so it starts at zero.
        /// </summary>
        public double ExtraTime;
        public SimDrill(byte tools, double distance, double speed, double diameter)
        {
            ActiveTools = tools;
            Distance = distance;
            Speed = speed;
            Diameter = diameter;
        }

        public override string ToString()
        {
            return LTF.Drilling;
        }
    }

    public class SimMeasure : SimNode
    {
        public override string ToString()
        {
            return LTF.Measure;
        }
    }

    public class SimPart : SimNode
    {
        /// <summary>
        /// Reference to the part whose moves follow in the stream.
        /// </summary>
        public readonly EntityPart Part;

        public SimPart(EntityPart part)
        {
            Part = part;
        }

        public override string ToString()
        {
            return LTF.Part;
        }
    }

    public class SimText : SimNode
    {
        public readonly string txt;
        public System.Drawing.Color Col;
        public float Height;
        public SimText(string txt, System.Drawing.Color c, float h)
        {
            this.txt = txt;
            this.Col = c;
            Height = h;
        }

        public override string ToString()
        {
            // A fixed label; the text, color and height are not part of it.
            return "drawtext";
        }
    }

    public class SimInfoText : SimNode
    {
        public readonly string txt;
        public SimInfoText(string txt)
        {
            this.txt = txt;
        }
        public override string ToString()
        {
            return "sysinfotext";
        }
    }

    public class Sim3dSetup : SimNode
    {
        public readonly string Head;
        public readonly string Construction;

        public Sim3dSetup(string head, string construction)
        {
            Head = head;
            Construction = construction;
        }
    }

    public class Sim3dTilt : SimNode
    {
        public readonly double MajorAngle;
        public readonly double MinorAngle;
        public readonly double ADiff;
        public readonly double BDiff;

        public Sim3dTilt(double majangle, double minangle, double adiff, double bdiff)
        {
            MajorAngle = majangle;
            MinorAngle = minangle;
            ADiff = adiff;
            BDiff = bdiff;
        }

        public override string ToString()
        {
            return "tilt major=" + Format.RealToString(MajorAngle, 3, false) + ",minor=" + Format.RealToString(MinorAngle, 3, false);
        }
    }

    public class Sim3dToolDir : SimNode
    {
        public readonly double MajorAngle;
        public readonly double MinorAngle;

        public Sim3dToolDir(double majorangle, double minorangle)
        {
            MajorAngle = majorangle;
            MinorAngle = minorangle;
        }

    }

    /// <summary>Nodeinformation to be gathered for postprocessing</summary>
    public class SimNodePartInfo
    {
        /// <summary>
        /// Part this summary is gathered for; every other field starts at zero and is filled in
        /// elsewhere.
        /// </summary>
        public EntityPart Part;

        public double CuttingTime;
        public double RapidTime;
        public double RapidTiltTime;
        public double MarkingTime;
        public double DrillTime;
        public double PiercingTime;
        public double SensorTime;

        public double TotalTime
        {
            // Sums eight times: cutting, rapid, rapid tilt, marking, drill, piercing, handling and
            // sensor. Other1Time to Other3Time are left out: cutting 10, rapid 2 and handling 3
            // with the rest zero gives 15.
            get { return CuttingTime + RapidTime + RapidTiltTime + MarkingTime + DrillTime + PiercingTime + HandlingTime + SensorTime; }
        }

        public double CuttingLength;
        public double RapidLength;
        public double MarkingLength;
        public double PiercingLength;

        public double HandlingTime;
        public double Other1Time;
        public double Other2Time;
        public double Other3Time;

        public double CutCost;
        public double MatCost;
        public double HandlingCost;
        public double OtherCost1;
        public double OtherCost2;
        public double OtherCost3;

        public double TotCost;

        public int Copies;
        public int CopiesSingle;

        /// <summary>
        /// Stored as a double although it is a count.
        /// </summary>
        public double PierceCount;

        /// <summary>
        /// All per-head arrays have fixed length 13, so a head index must lie between 0 and 12.
        /// </summary>
        public double[] HeadCuttingTime = new double[13];
        public double[] HeadCuttingLength = new double[13];
        public double[] HeadMarkingTime = new double[13];
        public double[] HeadPiercingTime = new double[13];
        public double[] HeadDrillingTime = new double[13];

        public double[] HeadTotalTime = new double[13];

        public SimNodePartInfo(EntityPart p)
        {
            Part = p;
        }

        public override string ToString()
        {
            return "nodepartinfo";
        }
    }

    /// <summary>
    /// Each SimCost node carries one cost value; FixSpeedInterpolate copies such nodes through
    /// unchanged and does not time them.
    /// </summary>
    public class SimCostMac : SimNode
    {
        public double cost;
        public SimCostMac(double cost)
        {
            this.cost = cost;
        }
    }

    public class SimCostMat : SimNode
    {
        public double cost;
        public SimCostMat(double cost)
        {
            this.cost = cost;
        }

    }
    public class SimCostTool : SimNode
    {
        public double cost;
        public SimCostTool(double cost)
        {
            this.cost = cost;
        }
    }

    public class SimCostAbrasive : SimNode
    {
        public double cost;
        public SimCostAbrasive(double cost)
        {
            this.cost = cost;
        }
    }

    public class SimCostPiercing : SimNode
    {
        public double cost;
        public SimCostPiercing(double cost)
        {
            this.cost = cost;
        }
    }

    public class SimDAxis : SimNode
    {
        public double D;
        public SimDAxis(double newd)
        {
            D = newd;
        }
    }

    public class SimLAxis1 : SimNode
    {
        public double D;
        public double t;
        /// <summary>
        /// The constructor takes the new value first and t second, and stores them in the other
        /// order.
        /// </summary>
        public SimLAxis1(double newd, double t)
        {
            this.t = t;
            D = newd;
        }
    }

    public class SimRAxis1 : SimNode
    {
        public double Angle;
        public double t;
        /// <summary>
        /// Same argument order as SimLAxis1: the new angle first, then t.
        /// </summary>
        public SimRAxis1(double newang, double t)
        {
            this.t = t;
            Angle = newang;
        }
    }

    public class SimCostDist : SimNode
    {
        public double cost;
        public SimCostDist(double cost)
        {
            this.cost = cost;
        }
    }
}
