/*
 * Builds a simulated machine head in an Eyeshot Design and poses it from machine axis values.
 * HeadUni makes one Block per unit, fills it with geometry and adds a SimBlockRef for it to the
 * scene. A unit's geometry comes from a .25dcad mesh when one exists, otherwise from an STL file,
 * and the "Jet" unit gets a generated bar instead. TransformEyeshotModel then sets every
 * reference's transformation from the shared ConstructionRotation, the major axis and the unit's
 * own minor, sub-minor, linear and rotary steps. PrepareCollision grids each unit's triangles in
 * block-local coordinates, and BoundingBox and UpdateConstraints refresh the references' boxes.
 */
using Extents3d = Cam2d2.Bev5xV2.Extents3d;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Cam2d2.Bev5xV2;

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Sim3d2
{
    /// <summary>
    /// Block reference whose frustum checks are overridden, so whether it is drawn depends only on
    /// its Visible property and not on where the camera is looking.
    /// </summary>
    public class SimBlockRef : BlockReference
    {
        public SimBlockRef (string bname) : base(bname) { }
        public SimBlockRef (double x, double y, double z, string bname, double sx, double sy, double sz, double rot) : base(x, y, z, bname, sx, sy, sz, rot) { }
        public SimBlockRef (Transformation t, string bname) : base(t, bname) { }

        /// <summary>
        /// The parents, layers and attribute mode passed in are not used.
        /// </summary>
        protected override bool IsVisibleAndInFrustum(Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType attributeReferenceMode)
        {
            return Visible;
        }

        /// <summary>
        /// This override and the two after it report true for any input, so the camera frustum
        /// never culls the reference.
        /// </summary>
        protected override bool AllVerticesInFrustum(FrustumParams data)
        {
            return true;
        }

        protected override bool InsideOrCrossingFrustum(FrustumParams data)
        {
            return true;
        }

        public override bool IsInFrustum(FrustumParams data, Point3D center, double radius)
        {
            return true;
        }
    }

    /// <summary>
    /// Abstract head model. Subclasses map tool angles to a tool direction and pose their geometry
    /// from machine axis values.
    /// </summary>
    public abstract class Head
    {
        public static Block MajorMoveBlock;
        public static Block MajorBlock;
        public static Block MinorBlock;
        public static Block MinorBlock2;
        public static Block MinorBlock3;
        public static Block MinorPosRotBlock;
        public static Block MinorPosRotBlock2;
        public static Block WaterBlock;

        public static SimBlockRef MajorMoveBlockRef;
        public static SimBlockRef MajorBlockRef;
        public static SimBlockRef MinorBlockRef;
        public static SimBlockRef MinorBlockRef2;
        public static SimBlockRef MinorBlockRef3;
        public static SimBlockRef MinorPosRotBlockRef;
        public static SimBlockRef MinorPosRotBlockRef2;
        public static SimBlockRef WaterBlockRef;

        /// <summary>
        /// TransformEyeshotModel copies this into Visible for units flagged Cuton. Those units stay
        /// hidden until this is set to true and the head is posed again.
        /// </summary>
        public bool CuttingOn = false;
        /// <summary>
        /// Alpha 100 out of 255 gives a semi-transparent sky blue.
        /// </summary>
        public static Color WaterColor = Color.FromArgb(100, Color.SkyBlue);
        internal abstract Vector3d GetToolVector(double majangle, double minangle);
        public abstract void TransformEyeshotModel(double dx, double dy, double dz, double aaxis, double baxis, double daxis, double ltrans1, double rot1, Transformation mx = null);
        public abstract Extents3d BoundingBox { get; }
        public abstract void UpdateConstraints();
        protected devDept.Eyeshot.Entities.Line MakeLine(Point3d p1, Point3d p2)
        {
            return new devDept.Eyeshot.Entities.Line(p1.x, p1.y, p1.z, p2.x, p2.y, p2.z);
        }
        /// <summary>
        /// Builds a 16-facet cylinder from p1 to p2 and colours it by entity, so col overrides any
        /// layer or parent colour.
        /// </summary>
        protected void AddCylinder(Point3d p1, Point3d p2, double radius, Color col, Block blk)
        {
            Solid aline = Solid.CreateCylinder(radius, new Point3D(p1.x, p1.y, p1.z), new Point3D(p2.x, p2.y, p2.z), nFacets: 16);
            aline.Color = col;
            aline.ColorMethod = colorMethodType.byEntity;
            blk.Entities.Add(aline);
        }
        protected void AddCone(Point3d p1, Point3d p2, double radius1, double radius2, Color col, Block blk)
        {
            Solid aline = Solid.CreateCone(radius1, radius2, new Point3D(p1.x, p1.y, p1.z), new Point3D(p2.x, p2.y, p2.z), nFacets: 16);
            aline.Color = col;
            aline.ColorMethod = colorMethodType.byEntity;
            blk.Entities.Add(aline);
        }
    }

    public class HeadUni : Head
    {
        public Vector3D MajorAxis;       // Main head rotation
        /// <summary>
        /// MinorAxis..MinorAxis6 pair with MinorOrg..MinorOrg6. GetMinorAxisForUnit picks a pair
        /// from a unit's flags, and a pair stays null when the head definition has no such axis.
        /// </summary>
        public Vector3D MinorAxis;
        public Vector3D MinorAxis2;
        public Vector3D MinorAxis3;
        public Vector3D MinorAxis4;
        public Vector3D MinorAxis5;
        public Vector3D MinorAxis6;
        public Vector3D SubMinorAxis;     // Sub-minor is a rotation axis between a minor unit and the tool
        /// <summary>
        /// Not normalized. The linear step is LinearAxis1 * ltrans1, so an axis of length 2 with
        /// ltrans1 = 5 shifts the unit by 10.
        /// </summary>
        public Vector3D LinearAxis1;
        public Vector3D RotationAxis1;

        public Point3D MajorOrg;
        public Point3D MinorOrg;
        public Point3D MinorOrg2;
        public Point3D MinorOrg3;
        public Point3D MinorOrg4;
        public Point3D MinorOrg5;
        public Point3D MinorOrg6;
        public Point3D RotationOrg1;
        public Point3D SubMinorOrg;
        /// <summary>
        /// Used by BoundingBox and UpdateConstraints to build TraversalParams.
        /// </summary>
        public Design VPLayout;

        /// <summary>
        /// Rotation about world Z through the origin. Every pose applies it after the axis
        /// rotations and before the world translation.
        /// </summary>
        public Transformation ConstructionRotation;
        public List<HeadUnit> Units = new List<HeadUnit>();

        /// <summary>
        /// Copies the axes and origins by assignment and each unit through HeadUnit's own
        /// constructor. VPLayout is assigned, so the copy refers to the same Design and its Blocks.
        /// </summary>
        public HeadUni(HeadUni hu)
        {
            MajorAxis = hu.MajorAxis;
            MinorAxis = hu.MinorAxis;
            MinorAxis2 = hu.MinorAxis2;
            MinorAxis3 = hu.MinorAxis3;
            MinorAxis4 = hu.MinorAxis4;
            MinorAxis5 = hu.MinorAxis5;
            MinorAxis6 = hu.MinorAxis6;
            LinearAxis1 = hu.LinearAxis1;
            RotationAxis1 = hu.RotationAxis1;
            SubMinorAxis = hu.SubMinorAxis;
            MajorOrg = hu.MajorOrg;
            MinorOrg = hu.MinorOrg;
            MinorOrg2 = hu.MinorOrg2;
            MinorOrg3 = hu.MinorOrg3;
            MinorOrg4 = hu.MinorOrg4;
            MinorOrg5 = hu.MinorOrg5;
            MinorOrg6 = hu.MinorOrg6;
            RotationOrg1 = hu.RotationOrg1;
            SubMinorOrg = hu.SubMinorOrg;
            ConstructionRotation = hu.ConstructionRotation;
            foreach (HeadUnit h in hu.Units)
            {
                Units.Add(new HeadUnit(h));
            }
            VPLayout = hu.VPLayout;
        }
        /// <summary>
        /// Maps headpos 1, 2 and 3 to 90, 180 and 270 degrees, and any other value to 0. It
        /// replaces any earlier rotation. For example, headpos 2 gives a rotation of π radians
        /// about Z.
        /// </summary>
        public void SetConstructionRotation(int headpos)
        {

            double angle = 0.0;
            if (headpos == 1)
            {
                angle = 90;
            }
            else if (headpos == 2)
            {
                angle = 180;
            }
            else if (headpos == 3)
            {
                angle = 270;
            }
            ConstructionRotation = new Transformation();
            ConstructionRotation.Rotation(angle * (Math.PI / 180.0), Vector3D.AxisZ);

        }
        /// <summary>
        /// Builds the head from a machine and a head definition. Axis directions are normalized and
        /// origins copied. An axis missing from the definition leaves its field null, and the
        /// posing code treats that as no rotation for units tied to it.
        /// </summary>
        public HeadUni(Design vplayout, Machine2 mac, bool Collision, HeadDefinition hdef)
        {
            VPLayout = vplayout;

            // Same quarter-turn mapping as SetConstructionRotation, here taken from mac.HeadPos.
            double angle = 0.0;
            if (mac.HeadPos == 1)
            {
                angle = 90;
            }
            else if (mac.HeadPos == 2)
            {
                angle = 180;
            }
            else if (mac.HeadPos == 3)
            {
                angle = 270;
            }
            ConstructionRotation = new Transformation();
            ConstructionRotation.Rotation(angle * (Math.PI / 180.0), Vector3D.AxisZ);

            if (hdef.MajorAxis != null)
            {
                MajorAxis = new Vector3D(hdef.MajorAxis.Direction.x, hdef.MajorAxis.Direction.y, hdef.MajorAxis.Direction.z);
                MajorOrg = new Point3D(hdef.MajorAxis.Start.x, hdef.MajorAxis.Start.y, hdef.MajorAxis.Start.z);
                MajorAxis.Normalize();
            }
            if (hdef.MinorAxis1 != null)
            {
                MinorAxis = new Vector3D(hdef.MinorAxis1.Direction.x, hdef.MinorAxis1.Direction.y, hdef.MinorAxis1.Direction.z);
                MinorOrg = new Point3D(hdef.MinorAxis1.Start.x, hdef.MinorAxis1.Start.y, hdef.MinorAxis1.Start.z);
                MinorAxis.Normalize();
            }
            if (hdef.MinorAxis2 != null)
            {
                MinorAxis2 = new Vector3D(hdef.MinorAxis2.Direction.x, hdef.MinorAxis2.Direction.y, hdef.MinorAxis2.Direction.z);
                MinorOrg2 = new Point3D(hdef.MinorAxis2.Start.x, hdef.MinorAxis2.Start.y, hdef.MinorAxis2.Start.z);
                MinorAxis2.Normalize();
            }
            if (hdef.MinorAxis3 != null)
            {
                MinorAxis3 = new Vector3D(hdef.MinorAxis3.Direction.x, hdef.MinorAxis3.Direction.y, hdef.MinorAxis3.Direction.z);
                MinorOrg3 = new Point3D(hdef.MinorAxis3.Start.x, hdef.MinorAxis3.Start.y, hdef.MinorAxis3.Start.z);
                MinorAxis3.Normalize();
            }
            if (hdef.MinorAxis4 != null)
            {
                MinorAxis4 = new Vector3D(hdef.MinorAxis4.Direction.x, hdef.MinorAxis4.Direction.y, hdef.MinorAxis4.Direction.z);
                MinorOrg4 = new Point3D(hdef.MinorAxis4.Start.x, hdef.MinorAxis4.Start.y, hdef.MinorAxis4.Start.z);
                MinorAxis4.Normalize();
            }
            if (hdef.MinorAxis5 != null)
            {
                MinorAxis5 = new Vector3D(hdef.MinorAxis5.Direction.x, hdef.MinorAxis5.Direction.y, hdef.MinorAxis5.Direction.z);
                MinorOrg5 = new Point3D(hdef.MinorAxis5.Start.x, hdef.MinorAxis5.Start.y, hdef.MinorAxis5.Start.z);
                MinorAxis5.Normalize();
            }
            if (hdef.MinorAxis6 != null)
            {
                MinorAxis6 = new Vector3D(hdef.MinorAxis6.Direction.x, hdef.MinorAxis6.Direction.y, hdef.MinorAxis6.Direction.z);
                MinorOrg6 = new Point3D(hdef.MinorAxis6.Start.x, hdef.MinorAxis6.Start.y, hdef.MinorAxis6.Start.z);
                MinorAxis6.Normalize();
            }
            if (hdef.LinearAxis1 != null)
            {
                // The linear axis is taken as a bare vector with no origin and is not normalized.
                LinearAxis1 = new Vector3D(hdef.LinearAxis1.x, hdef.LinearAxis1.y, hdef.LinearAxis1.z);
            }
            if (hdef.RotationAxis1 != null)
            {
                RotationAxis1 = new Vector3D(hdef.RotationAxis1.Direction.x, hdef.RotationAxis1.Direction.y, hdef.RotationAxis1.Direction.z);
                RotationOrg1 = new Point3D(hdef.RotationAxis1.Start.x, hdef.RotationAxis1.Start.y, hdef.RotationAxis1.Start.z);
                RotationAxis1.Normalize();
            }

            foreach  (HeadDefinitionUnit hu in hdef.Units)
            {
                Units.Add(new HeadUnit(hu));
            }
          
            // Files come from PathShared\Machines\<head name>. When the machine has no 5-axis
            // kinematics and its static head definition name is not "NONE", they come from
            // PathShared\StaticHeads\<head name> instead.
            string headDirectory = CoreAPI.PathShared + "\\" + "Machines" + "\\" + hdef.Name;
            if (!mac.Has5XKinematics && (mac._staticheadDefinitionName != "NONE"))
            {
                headDirectory = CoreAPI.PathShared + "\\" + "StaticHeads" + "\\" + hdef.Name;
            }
                foreach (HeadUnit hu in Units)
            {
                string stlname = System.IO.Path.Combine(headDirectory, hu.Name + ".stl");
                string cadname = System.IO.Path.Combine(headDirectory, hu.Name + ".25dcad");
                string blockname = "Block_" + hu.Name;

                hu.Block = new Block(blockname);
                vplayout.Blocks.Add(hu.Block);
                // Placed at the origin with unit scale and no rotation. TransformEyeshotModel sets
                // the real placement later.
                hu.BlockRef = new SimBlockRef(0, 0, 0, blockname, 1.0, 1.0, 1.0, 0);
                vplayout.Entities.Add(hu.BlockRef);


                // The Jet has no file. It is a 16-sided bar from z=5 down to z=-200 whose radius
                // is half the tool diameter, with a floor of 0.05. A diameter of 0.08 gives 0.04,
                // which rises to 0.05, and a diameter of 1 gives 0.5. The continue skips file
                // loading.
                if (hu.Name == "Jet")
                {
                    Bar aline = new Bar(0, 0, 5, 0, 0, -200, Math.Max(.05,mac.ToolDiameter*.5), 16);
                    hu.Block.Entities.Add(aline);
                    aline.ColorMethod = colorMethodType.byEntity;
                    aline.Color = hu.Color;
                    aline.Regen(0.1);
                    continue;
                }
                else
                {
                    List<Entity> elist = new List<Entity>();
                    bool use25dcad = false;
                    // A .25dcad file wins over the STL. Its entities keep their own colours and
                    // normals. STL entities get their mesh normals recomputed, take the unit
                    // colour and are regenerated at 0.1 tolerance.
                    if (File.Exists(cadname))
                    {
                        elist = LoadMeshModel.Load(cadname);
                        use25dcad = true;
                    }
                    else
                    {
                        ReadSTL reader = new ReadSTL(stlname);
                        reader.DoWork();

                        elist.AddRange(reader.Entities);
                    }

                    foreach (Entity e in elist)
                    {
                        if (!use25dcad && (e as Mesh) != null)
                        {
                            (e as Mesh).UpdateNormals();

                        }

                        if (!use25dcad)
                        {
                            e.Color = hu.Color;
                            e.ColorMethod = colorMethodType.byEntity;
                            e.Regen(0.1);
                        }

                        hu.Block.Entities.Add(e);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the geometry of the first unit named "Jet" with a 32-facet cone. The cone has
        /// radius r1 at z=5 and radius r2 at z=5-l, so l=200 puts its tip end at z=-195. It does
        /// nothing if there is no Jet unit.
        /// </summary>
        public void ModifyJet(double r1, double l, double r2)
        {
            foreach (HeadUnit hu in Units)
            {
                if  (hu.Name == "Jet")
                {
                    Solid aline = Solid.CreateCone(r1, r2, new Point3D(0, 0, 5), new Point3D(0, 0, 5-l), nFacets: 32);
                    hu.Block.Entities.Clear();
                    hu.Block.Entities.Add(aline);
                    aline.ColorMethod = colorMethodType.byEntity;
                    aline.Color = hu.Color;
                    aline.Regen(0.1);
                    aline.Visible = true;
                    return;
                }
            }
        }
        /// <summary>
        /// Builds the head from a head directory. File names are prefixed with headName and an
        /// underscore. constructionDegrees can be any angle, not only a quarter turn. The loop only
        /// has work if Units has entries by then, and creating the engine with this head is the
        /// only step before it.
        /// </summary>
        public HeadUni(Design vplayout, string headDirectory, string headName,double constructionDegrees, double toolDiameter, bool Collision)
        {
            VPLayout = vplayout;

            Sim3dLispEngine engine = new Sim3dLispEngine(this, headDirectory, headName);

            ConstructionRotation = new Transformation();
            ConstructionRotation.Rotation(constructionDegrees * (Math.PI / 180.0), Vector3D.AxisZ);

            foreach (HeadUnit hu in Units)
            {
                string stlname = System.IO.Path.Combine(headDirectory,headName + "_" + hu.Name + ".stl");
                string cadname = System.IO.Path.Combine(headDirectory, headName + "_" + hu.Name + ".25dcad");
                string blockname = "Block_" + hu.Name;

                hu.Block = new Block(blockname);
                vplayout.Blocks.Add(hu.Block);
                hu.BlockRef = new SimBlockRef(0, 0, 0, blockname, 1.0, 1.0, 1.0, 0);
                vplayout.Entities.Add(hu.BlockRef);


                if  (hu.Name == "Jet")
                {
                    Bar aline = new Bar(0, 0, 5, 0, 0, -200, Math.Max(.05, toolDiameter * .5), 16);
                    hu.Block.Entities.Add(aline);
                    aline.ColorMethod = colorMethodType.byEntity;
                    aline.Color = hu.Color;
                    aline.Regen(0.1);
                    continue;
                }

                List<Entity> elist = new List<Entity>();
                bool use25dcad = false ;
                if (File.Exists(cadname))
                {
                    elist = LoadMeshModel.Load(cadname);
                    use25dcad = true;
                }
                else
                {
                    ReadSTL reader = new ReadSTL(stlname);
                    reader.DoWork();


                    elist.AddRange(reader.Entities);
                }

                foreach (Entity e in elist)
                {
                    if (!use25dcad && (e as Mesh) != null)
                    {
                        (e as Mesh).UpdateNormals();

                    }

                    if (!use25dcad)
                    {
                        e.Color = hu.Color;
                        e.ColorMethod = colorMethodType.byEntity;
                        e.Regen(0.1);
                    }

                    hu.Block.Entities.Add(e);
                }

            }
        }

        /// <summary>
        /// Removes every unit's reference and block definition from the given design. The static
        /// blocks on Head are left alone.
        /// </summary>
        public void RemoveHead(Design vp)
        {
            foreach (HeadUnit hu in Units)
            {
                vp.Entities.Remove(hu.BlockRef);
                vp.Blocks.Remove(hu.Block);
            }
        }
        /// <summary>
        /// For each unit not flagged NoCollision, sets the reference to identity for a moment so
        /// the triangles come out in block-local coordinates, then restores the saved pose. The
        /// triangles are indexed in a grid built over their combined extents offset by 1.0.
        /// vplayout must really be a Design, or the cast throws.
        /// </summary>
        public void PrepareCollision(Model vplayout)
        {
            foreach (HeadUnit hu in Units)
            {
                if (!hu.Flags.HasFlag(UnitFlags.NoCollision))
                {
                    Transformation save = hu.BlockRef.Transformation;
                    hu.BlockRef.Transformation = new Transformation(1.0);
                    hu.Triangles = CollisionDetection2.ToTriangle3d(hu.BlockRef, (Design)vplayout);
                    DALVEREX.Genamo.Extents3d e = new DALVEREX.Genamo.Extents3d();
                    foreach (Triangle3d t in hu.Triangles)
                    {
                        e.Append(t.Extents);
                    }
                    hu.TrianglesGrid = new GeometryGrid3d<Triangle3d>();
                    e.Offset(1.0);
                    hu.TrianglesGrid.Reset(e, 10);
                    foreach (Triangle3d t in hu.Triangles)
                    {
                        hu.TrianglesGrid.Add(t);
                    }
                    hu.BlockRef.Transformation = save;
                }
            }
        }
        /// <summary>
        /// On collision, entities switch to colouring by parent and the unit's Color becomes red.
        /// Passing false only switches them back to colouring by entity and does not restore Color,
        /// so a later ModifyJet builds a red cone.
        /// </summary>
        public void SetColor(bool collision)
        {
            foreach (HeadUnit hu in Units)
            {
                if (collision)
                {
                    foreach (Entity e in hu.Block.Entities)
                    {
                        e.ColorMethod = colorMethodType.byParent;
                    }

                    hu.Color = Color.Red;

                }
                else
                {
                    foreach (Entity e in hu.Block.Entities)
                    {
                        e.ColorMethod = colorMethodType.byEntity;
                    }

                }
            }
        }

        /// <summary>
        /// The first flag that matches wins, checked in the order Minor, Minor2 … Minor6. With none
        /// of these flags, or with an axis the definition left undefined, the axis comes back null.
        /// </summary>
        private void GetMinorAxisForUnit(UnitFlags flags, out Point3D pt, out Vector3D axis)
        {
            if (flags.HasFlag(UnitFlags.Minor))
            {
                pt = MinorOrg;
                axis = MinorAxis;
            }
            else if  (flags.HasFlag(UnitFlags.Minor2))
            {
                pt = MinorOrg2;
                axis = MinorAxis2;
            }
            else if  (flags.HasFlag(UnitFlags.Minor3))
            {
                pt = MinorOrg3;
                axis = MinorAxis3;
            }
            else if (flags.HasFlag(UnitFlags.Minor4))
            {
                pt = MinorOrg4;
                axis = MinorAxis4;
            }
            else if (flags.HasFlag(UnitFlags.Minor5))
            {
                pt = MinorOrg5;
                axis = MinorAxis5;
            }
            else if (flags.HasFlag(UnitFlags.Minor6))
            {
                pt = MinorOrg6;
                axis = MinorAxis6;
            }
            else
            {
                pt = null;
                axis = null;
            }
        }
        /// <summary>
        /// Rotates the +Z unit vector by the tool rotation. With a zero construction rotation and
        /// both angles 0, the result is (0,0,1).
        /// </summary>
        internal override Vector3d GetToolVector(double major_degrees, double minor_degrees)
        {
            Vector3D v = new Vector3D(0, 0, 1.0);

            v.TransformBy(ToolRotationMatrix(major_degrees, minor_degrees));
            return new Vector3d(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Uses only the first minor axis. With the product order ConstructionRotation * major *
        /// minor, a point is rotated about the minor axis first, then the major axis, then the
        /// construction rotation.
        /// </summary>
        internal Transformation ToolRotationMatrix(double majrot, double minrot)
        {
            Transformation trMinor = new Transformation();
            Transformation trMajor = new Transformation();
            trMinor.Rotation(minrot * (Math.PI / 180.0), MinorAxis, MinorOrg);
            trMajor.Rotation(majrot * (Math.PI / 180.0), MajorAxis, MajorOrg);
            
            Transformation mx = ConstructionRotation * trMajor * trMinor;

            return mx;
        }

        /// <summary>
        /// Gives the point the local origin moves to under the tool rotation. TransformEyeshotModel
        /// subtracts it so that origin lands exactly on (dx,dy,dz). When every rotation axis passes
        /// through the origin, the delta is (0,0,0).
        /// </summary>
        public Point3D CalcToolCenterDelta(double majrot, double minrot)
        {
            Point3D p = new Point3D(0, 0, 0);

            p.TransformBy(ToolRotationMatrix(majrot, minrot));

            return p;
         }

        /// <summary>
        /// Recomputes every unit's transformation from scratch on each call, except where noted.
        /// The tr1 translation is leftmost, so it is applied last, in world space. daxis only
        /// affects SubMinor units.
        /// </summary>
        public override void TransformEyeshotModel(double dx, double dy, double dz, double rmaj, double rmin, double daxis, double ltrans1, double rot1, Transformation mx= null)
        {
            Point3D offset = CalcToolCenterDelta(rmaj, rmin);

            Transformation tr1 = new Transformation();
            tr1.Translation(dx - offset.X,dy-offset.Y,dz-offset.Z);

            foreach (HeadUnit hu  in Units)
            {
                Vector3D vminor;
                Point3D porg;

                GetMinorAxisForUnit(hu.Flags, out porg, out vminor);

                // Major units follow only the major rotation, with no minor step.
                if (hu.Flags.HasFlag(UnitFlags.Major))
                {

                    Transformation tr3 = new Transformation();
                    tr3.Rotation((Math.PI / 180.0) * rmaj, MajorAxis, MajorOrg);

                    Transformation mx1 = tr1*ConstructionRotation * tr3;

                    hu.BlockRef.Transformation = mx1;
                }
                else
                {
                    // Sub-minor units always use the first minor axis, whatever their own minor
                    // flags. The daxis rotation about local Z is applied first. When no first
                    // minor axis exists, the unit keeps its previous transformation, including
                    // steps appended by earlier calls.
                    if (hu.Flags.HasFlag(UnitFlags.SubMinor))
                    {
                        Transformation trmaj = new Transformation();
                        trmaj.Rotation((Math.PI / 180.0) * rmaj, MajorAxis, MajorOrg);

                        GetMinorAxisForUnit(UnitFlags.Minor, out porg, out vminor);

                        if (porg != null && vminor != null)
                        {

                            Transformation trsub = new Transformation();
                            trsub.Rotation((Math.PI / 180.0) * rmin, vminor, porg);

                            Transformation tmat = new Transformation();
                            tmat.Rotation((Math.PI / 180.0) * daxis, Vector3D.AxisZ, Point3D.Origin);


                            Transformation mx1 = tr1 * ConstructionRotation * trmaj * trsub * tmat;

                            hu.BlockRef.Transformation = mx1;
                        }
                    }
                    else if  (vminor != null)
                    {
                        Transformation tr3 = new Transformation();
                        tr3.Rotation((Math.PI / 180.0) * rmaj, MajorAxis, MajorOrg);
                        Transformation tr2 = new Transformation();

                        // PosRot units keep their orientation and move by the displacement that
                        // the minor rotation gives RotPos. For RotPos (10,0,0), a minor axis along
                        // Z through the origin and rmin = 90, p2 is (0,10,0), so the translation
                        // is (-10,10,0).
                        if (hu.Flags.HasFlag(UnitFlags.PosRot))
                        {
                            tr2.Rotation((Math.PI / 180.0) * rmin, vminor, porg);
                            Point3D p2 = hu.RotPos.Clone() as Point3D;

                            p2.TransformBy(tr2);

                            // Cleared so that tr2 holds only the translation.
                            tr2.Identity();

                            tr2.Translation(p2.X- hu.RotPos.X, p2.Y - hu.RotPos.Y, p2.Z - hu.RotPos.Z);
                           
                        }
                        else
                        {

                            tr2.Rotation((Math.PI / 180.0) * rmin, vminor, porg);
                        }

                        Transformation mx1 = tr1* ConstructionRotation  * tr3  * tr2;

                        hu.BlockRef.Transformation = mx1;
                    }
                    else
                    {
                         Transformation mx1 = tr1 * ConstructionRotation;

                        hu.BlockRef.Transformation = mx1;
                    }
                }
              
                // Appended on the right, so this shift acts in the unit's local frame before the
                // rotations above.
                if (hu.Flags.HasFlag(UnitFlags.LinearAxis1))
                {
                    Transformation tr5 = new Transformation();
                    tr5.Translation(LinearAxis1 * ltrans1);
                    hu.BlockRef.Transformation *= tr5;
                 }

                // Appended after the linear step, so geometry is rotated about RotationOrg1 first
                // and then shifted along LinearAxis1.
                if  (hu.Flags.HasFlag(UnitFlags.RotationAxis1))
                {
                    Transformation tr6 = new Transformation();
                    tr6.Rotation((Math.PI / 180.0) * rot1, RotationAxis1, RotationOrg1);
                    hu.BlockRef.Transformation *= tr6;
                }
                // Units flagged Cuton are shown only while CuttingOn is true.
                if  (hu.Flags.HasFlag(UnitFlags.Cuton))
                {
                   hu.BlockRef. Visible = CuttingOn;
                }

                // The optional mx is multiplied on the left, so it moves the whole posed head in
                // world space.
                if  (mx !=null)
                {
                    hu.BlockRef.Transformation = mx * hu.BlockRef.Transformation;
                }
            }
        }

       


        /// <summary>
        /// Refreshes each reference's box with an identity parent transform and merges its min and
        /// max corners. References that are null are skipped. With no units, a new, unchanged
        /// Extents3d is returned.
        /// </summary>
        public override Extents3d BoundingBox
        {
            get
            {

                Transformation mx = new Transformation(1.0);
                Extents3d ret = new Extents3d();
                foreach  (HeadUnit hu in Units)
                {
                    if (hu.BlockRef != null)
                    {
                        hu.BlockRef.UpdateBoundingBox(new TraversalParams(VPLayout, mx));
                        Point3D min = hu.BlockRef.BoxMin;
                        Point3D max = hu.BlockRef.BoxMax;
                        
                        ret.Append(min.X, min.Y, min.Z);
                        ret.Append(max.X, max.Y, max.Z);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Performs the same box refresh as BoundingBox without collecting the extents.
        /// </summary>
        public override void UpdateConstraints()
        {
            Transformation mx = new Transformation(1.0);
            foreach (HeadUnit hu in Units)
            {
                if (hu.BlockRef != null)
                {
                    hu.BlockRef.UpdateBoundingBox(new TraversalParams(VPLayout, mx));

                }
            }
        }
    }
}
