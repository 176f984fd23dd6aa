using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Cam2d2
{
    /// <summary>
    /// Head definition class.
    /// </summary>
    public class HeadDefinition
    {
        /// <summary>
        /// The defaults give a Z major axis, a Y minor axis through the origin, and two units, a
        /// pen and a jet; the jet cuts and skips collision checks. All limits start at zero, unlike
        /// the defaults Load uses when keys are missing.
        /// </summary>
        public HeadDefinition()
        {
            Name = "";
            MajorAxis=new Line3d(0, 0, 0, 0, 0, 1);
            MinorAxis1=new Line3d(0, 0, 0, 0, 1, 0);

            HeadDefinitionUnit u=new HeadDefinitionUnit();
            u.Name="Pen";
            u.Axis=HeadAxis.None;
            u.Color=System.Drawing.Color.Gray;

            HeadDefinitionUnit u1=new HeadDefinitionUnit();
            u1.Name="Jet";
            u1.Axis=HeadAxis.None;
            u1.CutOn=true;
            u1.Jet=true;
            u1.NoCollision=true;
            u1.Color=System.Drawing.Color.LightBlue;

            Units=new List<HeadDefinitionUnit>();
            Units.Add(u);
            Units.Add(u1);

            MajorMax = 0;
            MajorMin = 0;

            MinorMax = 0;
            MinorMin = 0;

            MaxTilt = 0;
            MinTilt = 0;
            MaxTiltChange = 0;
            MaxForbiddenRot = 0;
            ClampTAC = false;
            TiltForward = false;
        }

        /// <summary>
        /// Load unit settings.
        /// </summary>
        /// <param name="i">INI file.</param>
        /// <param name="section">Section string.</param>
        /// <returns>Unit object.</returns>
        private HeadDefinitionUnit LoadUnit(IniFile i, string section)
        {
            HeadDefinitionUnit u=new HeadDefinitionUnit();

            u.Name=i.ReadString(section, "Name", ""); //NOLNG

            HeadAxis a;
            // An unrecognised Axis string leaves the unit at the default Axis of
            // HeadDefinitionUnit rather than failing; parsing ignores case.
            if (Enum.TryParse<HeadAxis>(i.ReadString(section, "Axis", "MajorAxis"), true, out a)) u.Axis=a; //NOLNG

            u.PosRot=i.ReadBool(section, "PosRot", false); //NOLNG
            u.CutOn=i.ReadBool(section, "CutOn", false); //NOLNG
            u.NoCollision=i.ReadBool(section, "NoCollision", false); //NOLNG
            u.Jet=i.ReadBool(section, "Jet", false); //NOLNG
            u.Simulate=i.ReadBool(section, "Simulate", false); //NOLNG

            // A jet unit is always exempt from collision checks, whatever NoCollision says in the
            // file.
            if (u.Jet) u.NoCollision=true;

            u.Color=i.ReadColor(section, "Color", System.Drawing.Color.Gray); //NOLNG
            u.RotationPos=i.ReadPoint3d(section, "RotationPos", Point3d.Origo); //NOLNG
            u.Linear1=i.ReadBool(section, "Linear1", false); //NOLNG
            u.Rotation1=i.ReadBool(section, "Rotation1", false); //NOLNG

            return u;
        }

        /// <summary>
        /// Save unit data to INI file.
        /// </summary>
        /// <param name="i">INI file.</param>
        /// <param name="u">Unit definition.</param>
        /// <param name="section">Section name.</param>
        private void SaveUnit(IniFile i, HeadDefinitionUnit u, string section)
        {
            i.Write(section, "Name", u.Name); //NOLNG
            i.Write(section, "Axis", u.Axis.ToString()); //NOLNG
            i.Write(section, "PosRot", u.PosRot); //NOLNG
            i.Write(section, "CutOn", u.CutOn); //NOLNG
            i.Write(section, "NoCollision", u.NoCollision); //NOLNG
            i.Write(section, "Jet", u.Jet); //NOLNG
            i.Write(section, "Simulate", u.Simulate); //NOLNG
            i.Write(section, "Color", u.Color); //NOLNG
            i.Write(section, "RotationPos", u.RotationPos); //NOLNG
            i.Write(section, "Linear1", u.Linear1); //NOLNG
            i.Write(section, "Rotation1", u.Rotation1); //NOLNG
        }

        /// <summary>
        /// Get sim unit file, if any.
        /// </summary>
        /// <param name="inifile">Filename as string.</param>
        public static string GetSimUnitFile(string inifile)
        {
            // An empty string means no simulation file was found, both for a missing INI file and
            // when no unit qualifies.
            if (!File.Exists(inifile)) return "";

            using (IniFile i=new IniFile(inifile))
            {
                foreach (string s in i.Sections) //NOLNG
                {
                    // Only the first simulated unit whose XML file exists is returned; units with
                    // a missing XML file are skipped and the search continues.
                    if (s.StartsWith("Unit") && i.ReadBool(s, "Simulate", false)) //NOLNG
                    {
                        string simfile=i.ReadString(s, "Name", ""); //NOLNG

                        // The simulation file is the unit Name with ".xml" appended, in the same
                        // folder as the INI file.
                        string fullsimfile=Path.GetDirectoryName(inifile)+"\\"+simfile+".xml"; //NOLNG //IGEMSINTERNAL

                        if (File.Exists(fullsimfile)) return fullsimfile;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Load head definition from file.
        /// </summary>
        /// <param name="fname">Filename.</param>
        /// <returns>True if success.</returns>
        public bool Load(string fname)
        {
            if (!File.Exists(fname)) return false;

            using (IniFile i=new IniFile(fname))
            {
                // The head name is the name of the folder holding the INI file, not the file name
                // itself.
                Name = Path.GetFileName(Path.GetDirectoryName(fname));

                // Defaults for missing keys: tilt 0..45, tilt change 5 per second, major range
                // -720..720, minor mode 2.
                MaxTilt = i.ReadFloat("General", "MaxTilt", 45); //NOLNG
                MinTilt = i.ReadFloat("General", "MinTilt", 0); //NOLNG
                MaxTiltChange = i.ReadFloat("General", "MaxTiltChange", 5); //NOLNG
                MaxForbiddenRot = i.ReadFloat("General", "MaxForbiddenRot", 0); //NOLNG
                ClampTAC = i.ReadBool("General", "ClampTAC", false); //NOLNG
                TiltForward = i.ReadBool("General", "TiltForward", false); //NOLNG
                RTCPMethod = i.ReadInt("General", "RTCPMethod", 0); //NOLNG

                MajorMin = i.ReadFloat("General", "MajorMin", -720); //NOLNG
                MajorMax = i.ReadFloat("General", "MajorMax", 720); //NOLNG
                MajorInfinite = i.ReadBool("General", "MajorInfinite", false); //NOLNG

                MinorMin = i.ReadFloat("General", "MinorMin", -90); //NOLNG
                MinorMax = i.ReadFloat("General", "MinorMax", 90); //NOLNG

                MinorMode = i.ReadInt("General", "MinorMode", 2); //NOLNG

                // MinorMode overrides any MinorMin/MinorMax read just above, so those two keys
                // never take effect on load. Mode 0 gives -180..MaxForbiddenRot, e.g.
                // MaxForbiddenRot 30 yields -180..30; mode 1 gives -30..180; any other value gives
                // -180..180.
                if (MinorMode==0)
                {
                    MinorMin = -180;
                    MinorMax = MaxForbiddenRot;
                }
                else if (MinorMode==1)
                {
                    MinorMin = -MaxForbiddenRot;
                    MinorMax = 180;
                }
                else
                {
                    // Every MinorMode other than 0 and 1, including out-of-range values, falls
                    // back to free rotation.
                    MinorMin = -180;
                    MinorMax = 180;
                }

                MajorAxis=ReadAxis(i, "MajorAxis"); //NOLNG
                MinorAxis1=ReadAxis(i, "MinorAxis1"); //NOLNG
                MinorAxis2=ReadAxis(i, "MinorAxis2"); //NOLNG
                MinorAxis3=ReadAxis(i, "MinorAxis3"); //NOLNG
                MinorAxis4=ReadAxis(i, "MinorAxis4"); //NOLNG
                MinorAxis5=ReadAxis(i, "MinorAxis5"); //NOLNG
                MinorAxis6=ReadAxis(i, "MinorAxis6"); //NOLNG

                RotationAxis1 = ReadAxis(i, "RotationAxis1"); //NOLNG
                LinearAxis1 = ReadLinearAxis(i, "LinearAxis1"); //NOLNG

                RTCPPos=i.ReadPoint3d("General", "RTCPPos", Point3d.Origo); //NOLNG

                // Units are replaced only when the file exists; every section whose name starts
                // with "Unit" becomes one unit, in section order, so a file with no such sections
                // leaves the list empty.
                Units.Clear();
                foreach (string s in i.Sections) //NOLNG
                {
                    if (s.StartsWith("Unit")) //NOLNG
                    {
                        Units.Add(LoadUnit(i, s));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Save head definition to file.
        /// </summary>
        /// <param name="fname">Filename.</param>
        public void Save(string fname)
        {
            // The file is cleared first so sections of units that were removed, and axes that are
            // now null, do not survive from an earlier save.
            using (IniFile i=new IniFile(fname))
            {
                //Always clear it first!
                i.Clear();

                //General

                i.Write("General", "MaxTilt", MaxTilt); //NOLNG
                i.Write("General", "MinTilt", MinTilt); //NOLNG
                i.Write("General", "MaxTiltChange", MaxTiltChange); //NOLNG
                i.Write("General", "MaxForbiddenRot", MaxForbiddenRot); //NOLNG
                i.Write("General", "ClampTAC", ClampTAC); //NOLNG
                i.Write("General", "TiltForward", TiltForward); //NOLNG
                i.Write("General", "RTCPMethod", RTCPMethod); //NOLNG

                i.Write("General", "MajorMin", MajorMin); //NOLNG
                i.Write("General", "MajorMax", MajorMax); //NOLNG
                i.Write("General", "MajorInfinite", MajorInfinite); //NOLNG

                i.Write("General", "MinorMin", MinorMin); //NOLNG
                i.Write("General", "MinorMax", MinorMax); //NOLNG

                i.Write("General", "MinorMode", MinorMode); //NOLNG

                // A null axis writes no keys, so ReadAxis returns null for it on the next load.
                if (MajorAxis!=null)
                {
                    i.Write("General", "MajorAxisStart", MajorAxis.Start); //NOLNG
                    i.Write("General", "MajorAxisDir", MajorAxis.Direction); //NOLNG
                }

                if (MinorAxis1!=null)
                {
                    i.Write("General", "MinorAxis1Start", MinorAxis1.Start); //NOLNG
                    i.Write("General", "MinorAxis1Dir", MinorAxis1.Direction); //NOLNG
                }

                if (MinorAxis2!=null)
                {
                    i.Write("General", "MinorAxis2Start", MinorAxis2.Start); //NOLNG
                    i.Write("General", "MinorAxis2Dir", MinorAxis2.Direction); //NOLNG
                }

                if (MinorAxis3!=null)
                {
                    i.Write("General", "MinorAxis3Start", MinorAxis3.Start); //NOLNG
                    i.Write("General", "MinorAxis3Dir", MinorAxis3.Direction); //NOLNG
                }

                if (MinorAxis4!=null)
                {
                    i.Write("General", "MinorAxis4Start", MinorAxis4.Start); //NOLNG
                    i.Write("General", "MinorAxis4Dir", MinorAxis4.Direction); //NOLNG
                }

                if (MinorAxis5!=null)
                {
                    i.Write("General", "MinorAxis5Start", MinorAxis5.Start); //NOLNG
                    i.Write("General", "MinorAxis5Dir", MinorAxis5.Direction); //NOLNG
                }

                if (MinorAxis6!=null)
                {
                    i.Write("General", "MinorAxis6Start", MinorAxis6.Start); //NOLNG
                    i.Write("General", "MinorAxis6Dir", MinorAxis6.Direction); //NOLNG
                }

                if (RotationAxis1!=null)
                {
                    i.Write("General", "RotationAxis1Start", RotationAxis1.Start); //NOLNG
                    i.Write("General", "RotationAxis1Dir", RotationAxis1.Direction); //NOLNG
                }

                if (LinearAxis1!=null)
                {
                    // LinearAxis1 is stored as a single key, unlike the Start/Dir pairs of the
                    // line axes, matching ReadLinearAxis.
                    i.Write("General", "LinearAxis1", LinearAxis1); //NOLNG
                }

                if (RTCPPos!=null)
                {
                    i.Write("General", "RTCPPos", RTCPPos); //NOLNG
                }

                for (int j=0; j<Units.Count;j++)
                {
                    // Units are written as Unit1, Unit2 and so on with invariant digits, so Load
                    // reads them back in the same order.
                    SaveUnit(i, Units[j], "Unit"+(j+1).ToString(CultureInfo.InvariantCulture)); //NOLNG
                }
            }
        }

        /// <summary>
        /// Rotate all axis to accomodate different grounded tool support.
        /// </summary>
        /// <param name="ang">Angle in radians around Z axis.</param>
        public void Rotate(double ang)
        {
            // All axes are rotated about the Z axis through the origin, so axis start points off
            // the Z axis move as well as their directions. Repeated calls accumulate.
            Matrix3d mm = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, ang);

            if (MajorAxis!=null) MajorAxis.Transform(mm);
            if (MinorAxis1!=null) MinorAxis1.Transform(mm);
            if (MinorAxis2!=null) MinorAxis2.Transform(mm);
            if (MinorAxis3!=null) MinorAxis3.Transform(mm);
            if (MinorAxis4!=null) MinorAxis4.Transform(mm);
            if (MinorAxis5!=null) MinorAxis5.Transform(mm);
            if (MinorAxis6!=null) MinorAxis6.Transform(mm);
            if (LinearAxis1!=null) LinearAxis1.Transform(mm);
            if (RotationAxis1!=null) RotationAxis1.Transform(mm);
        }

        /// <summary>
        /// Read axis from file.
        /// </summary>
        /// <param name="i">INI file.</param>
        /// <param name="name">Name.</param>
        /// <returns>Axis or null.</returns>
        private Line3d ReadAxis(IniFile i, string name)
        {
            // Both the Start and Dir keys must exist; if either is missing the axis is null rather
            // than defaulted.
            if (i.KeyExists("General", name+"Start") && i.KeyExists("General", name+"Dir")) //NOLNG
            {
                Point3d p=i.ReadPoint3d("General", name+"Start", Point3d.Origo); //NOLNG
                Vector3d v=i.ReadVector3d("General", name+"Dir", Vector3d.ZAxis); //NOLNG
                // The direction is normalized so the line spans exactly one unit, e.g. Dir (0, 0,
                // 5) becomes a line from Start to Start + (0, 0, 1).
                v.Normalize();

                return new Line3d(p, p+v);
            }

            return null;
        }

        /// <summary>
        /// Reads a direction-only axis, normalized to unit length; returns null when the key is
        /// absent.
        /// </summary>
        private Vector3d ReadLinearAxis(IniFile i, string name)
        {
            if (i.KeyExists("General", name)) //NOLNG
            {
                Vector3d v=i.ReadVector3d("General", name, Vector3d.ZAxis); //NOLNG
                v.Normalize();

                return v;
            }

            return null;
        }

        /// <summary>
        /// Gets and sets name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets and sets major axis tilt angle maximum
        /// </summary>
        public double MaxTilt { get; set; } = 45;
        /// <summary>
        /// Gets and sets major axis tilt angle minimum
        /// </summary>
        public double MinTilt { get; set; }
        /// <summary>
        /// Gets and sets forbidden rotation on minor axis
        /// </summary>
        public double MaxForbiddenRot { get; set; }
        /// <summary>
        /// Gets and sets maximum change per second in tilt angle.
        /// </summary>
        public double MaxTiltChange { get; set; } = 5;
        /// <summary>
        /// Gets and sets flag if TAC shall be clamped in Major angles.
        /// </summary>
        public bool ClampTAC { get; set; }
        /// <summary>
        /// Gets and sets flag if tilt angle is forward or backwards.
        /// </summary>
        public bool TiltForward { get; set; }
        /// <summary>
        /// Gets and sets units.
        /// </summary>
        public List<HeadDefinitionUnit> Units { get; set; }

        /// <summary>
        /// Gets and sets axis that is the main axis, the center, and normally describes "tilt" motion.
        /// </summary>
        [TypeConverter(typeof(Line3dConverter))]
        public Line3d MajorAxis { get; set; }
        /// <summary>
        /// Gets and sets axis that describes closest tilt rotation motion.
        /// </summary>
        public Line3d MinorAxis1 { get; set; }
        /// <summary>
        /// Gets and sets axis that describes next tilt rotation motion.
        /// </summary>
        public Line3d MinorAxis2 { get; set; }
        /// <summary>
        /// Gets and sets axis that describes third tilt rotation motion.
        /// </summary>
        public Line3d MinorAxis3 { get; set; }
        /// <summary>
        /// Gets and sets axis that describes fourth tilt rotation motion.
        /// </summary>
        public Line3d MinorAxis4 { get; set; }
        /// <summary>
        /// Gets and sets axis that describes fifth tilt rotation motion.
        /// </summary>
        public Line3d MinorAxis5 { get; set; }
        /// <summary>
        /// Gets and sets axis that describes sixth rotation motion.
        /// </summary>
        public Line3d MinorAxis6 { get; set; }
        /// <summary>
        /// Gets and sets axis that describes linear motion.
        /// </summary>
        public Vector3d LinearAxis1 { get; set; }
        /// <summary>
        /// Gets and sets axis that describes the fixture rotation.
        /// </summary>
        public Line3d RotationAxis1 { get; set; }
        /// <summary>
        /// Gets and sets major axis min (same as Major axis).
        /// </summary>
        public double MajorMin
        {
            get
            {
                return majmin;
            }
            set
            {
                majmin = value;
            }
        }
        /// <summary>
        /// Gets and sets major axis max (same as Major axis).
        /// </summary>
        public double MajorMax
        {
            get
            {
                return majmax;
            }
            set
            {
                majmax = value;
            }
        }
        /// <summary>
        /// Gets and sets flag if major axis is "infinite" (i.e. can rotate forever without winding up).
        /// </summary>
        public bool MajorInfinite { get; set; }
        /// <summary>
        /// Gets and sets minor axis min.
        /// </summary>
        public double MinorMin { get; set; }
        /// <summary>
        /// Gets and sets minor axis max.
        /// </summary>
        public double MinorMax { get; set; }
        /// <summary>
        /// Gets and sets mode for minor rotation. 0=Allow counter clockwize negative, 1=Allow clockwize negative, 2=Normal (free rotation).
        /// </summary>
        public int MinorMode { get; set; } = 2;
        /// <summary>
        /// Gets and sets RTCP method.
        /// 0=KeepToolPos
        /// 1=KeepToolVector
        /// </summary>
        public int RTCPMethod { get; set; }
        /// <summary>
        /// Gets and sets point of rotation for RTCP (Rotation Tool Center Point).
        /// Should be relative to tool tip.
        /// </summary>
        public Point3d RTCPPos { get; set; }

        private double majmax, majmin;

        /// <summary>
        /// Gets the tool vector from the two rotation angles. Does not take bounds into acccount!
        /// </summary>
        /// <param name="major_degrees">Major axis rotation in degrees.</param>
        /// <param name="minor_degrees">Minor axis rotation in degrees.</param>
        /// <returns></returns>
        public Vector3d GetToolVector(double major_degrees, double minor_degrees)
        {
            // The unrotated tool points straight down along -Z; with both angles zero the result
            // is (0, 0, -1) unless the axes do not pass through a pure rotation about themselves.
            Vector3d v=new Vector3d(0, 0, -1);
            v.Transform(ToolRotationMatrix(major_degrees, minor_degrees));
            return v;
        }

        /// <summary>
        /// Return a matrix transform for the rotation defined by the angles given in degrees.
        /// Does not account for forbidden angles or min/max.
        /// </summary>
        /// <param name="majrot_degrees">Rotation in degrees around major axis.</param>
        /// <param name="minrot_degrees">Rotation in degrees around minor axis.</param>
        /// <returns>Matrix.</returns>
        public Matrix3d ToolRotationMatrix(double majrot_degrees, double minrot_degrees)
        {
            // Requires MinorAxis1 and MajorAxis to be non-null; Load sets both to null when their
            // Start/Dir keys are missing, so this throws on such a head. Angles are converted from
            // degrees to radians, e.g. 90 degrees gives PI/2.
            Matrix3d matrmin = Matrix3d.Rotate(MinorAxis1.Start, MinorAxis1.Direction, minrot_degrees * (Math.PI / 180.0));
            // Minor rotation matrix is composed with the major one as matrmin * matrmaj; the order
            // decides which axis acts first, so swapping the operands changes the resulting tool
            // vector whenever both angles are non-zero.
            Matrix3d matrmaj = Matrix3d.Rotate(MajorAxis.Start, MajorAxis.Direction, majrot_degrees * (Math.PI / 180.0));
            Matrix3d mattr = matrmin * matrmaj;

            return mattr;
        }
    }

    /// <summary>
    /// Class for creating strings for Line3d objects.
    /// </summary>
    public class Line3dConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type 
        /// to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">A Type that represents the type you want to convert from.</param>
        /// <returns>The conversion result.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType==typeof(string);
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A Type that represents the type you want to convert to.</param>
        /// <returns>The conversion result.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType==typeof(Line3d);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">The CultureInfo to use as the current culture.</param>
        /// <param name="value">The object to convert.</param>
        /// <returns>The converted object.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s=value as string;
            if (s==null) return base.ConvertFrom(context, culture, value);

            string[] arr=s.Trim().Split(',');
            // Fewer than six comma-separated values falls back to the base converter; values
            // beyond the sixth are ignored.
            if (arr.Length<6) return base.ConvertFrom(context, culture, value);

            double x=Format.ParseReal(arr[0]);
            double y=Format.ParseReal(arr[1]);
            double z=Format.ParseReal(arr[2]);
            double vx=Format.ParseReal(arr[3]);
            double vy=Format.ParseReal(arr[4]);
            double vz=Format.ParseReal(arr[5]);

            Point3d p1=new Point3d(x, y, z);
            Vector3d v=new Vector3d(vx, vy, vz);

            // The last three values are a direction added to the start point; unlike ReadAxis, the
            // direction is not normalized here.
            return new Line3d(p1, p1+v);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The Object to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        /// <returns>The converted object.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Line3d)
            {
                Line3d l=(Line3d)value;
                // The direction is written as a point so it can share the point formatting;
                // ConvertFrom reads it back as the second triple.
                Point3d dir=new Point3d(l.Direction.x, l.Direction.y, l.Direction.z);
                return Format.PointToString(CoreAPI.CurrentDrawing, l.Start, false)+", "+Format.PointToString(CoreAPI.CurrentDrawing, dir, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
