/*
 * Holds one material's cutting data: a list of thickness entries, a list of quality entries, and
 * marking and drilling settings for each machine type. A quality and a thickness are picked from
 * those lists, and most properties then read the selected thickness entry for the current
 * SelectedMachineType. Load reads the material from an XML file in a metric or inch subfolder of
 * the shared path, reapplies the selection and tidies the lists. Save writes the same path back.
 * Static helpers read AWJ quality factors and acceleration factors from text files, with built-in
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    /// <summary>
    /// Materialdaten mit verfügbaren Dicken und Qualitäten
    /// </summary>
    [Serializable]
    public class Material2 : System.IComparable
    {
        /// <summary>
        /// Five AWJ quality factors in the order XRough, Rough, Medium, Fine, XFine. The first
        /// non-automatic call of AWJQuality fills it, and it is then kept for the life of the
        /// process. Later edits to qualities.txt are not seen until restart.
        /// </summary>
        static double[] AWQualCache;

        /// <summary>
        /// Qualitäts-Faktor für AWJ ermitteln
        /// </summary>
        public static double AWJQuality(Quality q, bool automatic)
        {
            // These are the built-in factors. They are returned as they are in automatic mode, and
            // they are also cached when qualities.txt is missing or does not have exactly five
            // lines.
            double xRough = 1.5, rough = 2, medium = 3, fine = 4,
            xFine = 5;
            // Automatic mode skips both the file and the cache, so it always returns the built-in
            // factors.
            if (!automatic)
            {
                if (AWQualCache == null)
                {
                    string filename = CoreAPI.PathShared + @"\" + "qualities.txt";
                    if (File.Exists(filename))
                    {
                        // Reads the file line by line. Only a file of exactly five lines is used;
                        // any other count leaves all five defaults in place. Each line is parsed
                        // with its own default as the second argument.
                        List<string> vals = new List<string>(File.ReadAllLines(filename));
                        if (vals.Count == 5)
                        {
                            xRough = Format.ParseReal(vals[0], 1.5);
                            rough = Format.ParseReal(vals[1], 2);
                            medium = Format.ParseReal(vals[2], 3);
                            fine = Format.ParseReal(vals[3], 4);
                            xFine = Format.ParseReal(vals[4], 5);
                        }
                    }
                    // The array is built from whatever the locals hold at this point, either file
                    // values or defaults.
                    if (AWQualCache == null)
                        AWQualCache = new double[] { xRough, rough, medium, fine, xFine };
                }
                // Every non-automatic call reads from the cache, so the file is read at most once.
                xRough = AWQualCache[0];
                rough = AWQualCache[1];
                medium = AWQualCache[2];
                fine = AWQualCache[3];
                xFine = AWQualCache[4];
            }
            // Maps the quality to its factor. For example, Fine with automatic=true gives 4.
            switch (q)
            {
                case Quality.XRough:
                    return xRough;
                case Quality.Rough:
                    return rough;
                case Quality.Medium:
                    return medium;
                case Quality.Fine:
                    return fine;
                case Quality.XFine:
                    return xFine;
            }
            // Any quality value not listed above falls through to 3, the same as the Medium
            // default.
            return 3;
        }

        /// <summary>
        /// Gives the high feed for the selected thickness. Automatic AWJ thicknesses get it from
        /// Abrasive2.SpeedInfo, which fills several outputs of which only the high feed is used
        /// here. Other thicknesses are looked up through an Abrasive built for this material and
        /// machine. Reading SelectedThickness may select, or even create, the first thickness
        /// entry.
        /// </summary>
        public double HighFeed(Machine2 mac, Quality qual)
        {
            if (SelectedThickness.AWJAutomatic)
            {
                double feed_high, feed_low, hf, lf;
                int jetqual;
                Abrasive2.SpeedInfo(this, mac, qual, out feed_high, out feed_low, out jetqual, out hf, out lf);
                return feed_high;
            }
            Abrasive abr = new Abrasive(this, mac);
            return abr.GetFeed(qual, Thickness, true).High;
        }

        /// <summary>
        /// Same path as HighFeed, but returns the low feed from either source.
        /// </summary>
        public double LowFeed(Machine2 mac, Quality qual)
        {
            if (SelectedThickness.AWJAutomatic)
            {
                double feed_high, feed_low, hf, lf;
                int jetqual;
                Abrasive2.SpeedInfo(this, mac, qual, out feed_high, out feed_low, out jetqual, out hf, out lf);
                return feed_low;
            }
            Abrasive abr = new Abrasive(this, mac);
            return abr.GetFeed(qual, Thickness, true).Low;
        }
        /// <summary>
        /// Beschleunigungsfaktoren [11-15]
        /// </summary>
        public static List<double> AccDecFactors()
        {
            // Always returns exactly five factors. With accdec.txt present and at least five lines
            // long, the first five lines are parsed and any further lines are ignored. Otherwise
            // the defaults fall from 0.200 to 0.100 in steps of 0.025.
            List<double> res = new List<double>();
            string fname = CoreAPI.PathShared + @"\accdec.txt";
            if (File.Exists(fname))
            {
                string[] lines = File.ReadAllLines(fname);
                if (lines.Length >= 5)
                {
                    res.Add(Format.ParseReal(lines[0]));
                    res.Add(Format.ParseReal(lines[1]));
                    res.Add(Format.ParseReal(lines[2]));
                    res.Add(Format.ParseReal(lines[3]));
                    res.Add(Format.ParseReal(lines[4]));
                    return res;
                }
            }
            res.Add(0.200);
            res.Add(0.175);
            res.Add(0.150);
            res.Add(0.125);
            res.Add(0.100);
            return res;
        }
        /// <summary>
        /// Sets the defaults a new material starts with: empty thickness and quality lists, AWJ as
        /// the machine type, and the same marking and drilling speeds for every machine type. The
        /// drilling step values are not set, so they stay 0 unless they are loaded.
        /// </summary>
        public Material2()
        {
            AvailableQualities = new List<MaterialQuality>();
            AvailableThicknesses = new List<MaterialThickness>();
            SelectedMachineType = MachineType.AWJ;
            Name = "Edelstahl";
            Density = 1000;
            Machinability = 100;
            Brittle = false;
            Sandwiched = false;
            AWJMarkingAbrasiveFlow = 1000; // ml
            AWJMarkingAbrasiveFlowByMachine = true;
            AWJMarkingPressure = 3800; // bar
            AWJMarkingPressureByMachine = true;
            AWJMarkingSpeed = 4000; // mm/min
            AWJSpecialMarkingSpeed = 1000;
            AWJDrillingRotationSpeed = 2000; // rpm
            AWJDrillingSpeed = 1000; // mm/min
            WaterMarkingSpeed = 4000; // mm/min
            WaterSpecialMarkingSpeed = 1000;
            WaterDrillingRotationSpeed = 2000; // rpm
            WaterDrillingSpeed = 1000; // mm/min
            PlasmaMarkingSpeed = 4000; // mm/min
            PlasmaSpecialMarkingSpeed = 1000;
            PlasmaDrillingRotationSpeed = 2000; // rpm
            PlasmaDrillingSpeed = 1000; // mm/min
            OxyfuelMarkingSpeed = 4000; // mm/min
            OxyfuelSpecialMarkingSpeed = 1000;
            OxyfuelDrillingRotationSpeed = 2000; // rpm
            OxyfuelDrillingSpeed = 1000; // mm/min
            LaserMarkingSpeed = 4000; // mm/min
            LaserSpecialMarkingSpeed = 1000;
            LaserDrillingRotationSpeed = 2000; // rpm
            LaserDrillingSpeed = 1000; // mm/min
            AWJPointMarkingDelay = 1;
        }

        /// <summary>
        /// Material-Datei laden
        /// </summary>
        public static Material2 Load(string fname, double thickness, string quality)
        {
            // Takes the unit system from the current drawing.
            return Load(fname, thickness, quality, CoreAPI.CurrentDrawing);
        }

        /// <summary>
        /// Material-Datei laden
        /// </summary>
        public static Material2 Load(string fname, double thickness, string quality, Drawing drw)
        {
            // Only the drawing's unit system matters here; it chooses the metric or the inch
            // material folder.
            return Load(fname, thickness, quality, drw.Variables.UnitSystem == UnitSystem.Metric);
        }

        /// <summary>
        /// Material-Datei laden
        /// </summary>
        public static Material2 Load(string fname, double thickness, string quality, bool metric)
        {
            // Builds the path as shared path, material folder, name and ".xml". fname is used as
            // given, unlike FileName and Save, which replace invalid characters first.
            string filename = CoreAPI.PathShared + @"\" + Cam2WPF.LoadMatDir + fname + ".xml";
            if (!metric)
                filename = CoreAPI.PathShared + @"\" + Cam2WPF.LoadMatDirInch + fname + ".xml";
            // A missing file gives null, not an exception.
            if (!File.Exists(filename))
                return null;
            try
            {
                // Deserializes the whole material. Any exception up to the return, including a
                // null mat from the cast, ends in the outer catch and gives null.
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Material2));
                FileStream fileStream = new FileStream(filename, FileMode.Open);
                Material2 mat = serializer.Deserialize(fileStream) as Material2;
                fileStream.Close();
                // The stored name is replaced by fname, so the file name becomes the material's
                // name.
                mat.Name = fname;
                // The quality must be selected first, because SelectThickness returns false while
                // no quality is selected. SelectQuality already picks the first thickness with
                // that quality; SelectThickness then replaces it with the entry whose value
                // matches. If none matches, the selection is left empty and SelectedThickness
                // later falls back to the first entry of the sorted list.
                mat.SelectQuality(quality);
                mat.SelectThickness(thickness);
                // Sorting uses the element types' own comparison and runs after the selection, so
                // it does not change which objects are selected.
                mat.AvailableQualities.Sort();
                mat.AvailableThicknesses.Sort();
                // Collects the material's quality names for the check below. The check uses
                // List.Contains, which is case-sensitive, while SelectQuality compares names
                // case-insensitively.
                List<string> quals = new List<string>();
                foreach (MaterialQuality qual in mat.AvailableQualities)
                {
                    quals.Add(qual.Name);
                }
                bool convert = false;
                // Drops from each thickness every quality name the material does not define. For
                // example, a thickness that lists "Fine" and "Old", in a material with only
                // "Fine", keeps just "Fine". The loop also notes whether any thickness is not yet
                // AWJ-converted.
                foreach (MaterialThickness t in mat.AvailableThicknesses)
                {
                    List<string> availableQ = new List<string>();
                    foreach (string s in t.AvailableQualities)
                    {
                        if (quals.Contains(s))
                            availableQ.Add(s);
                    }
                    t.AvailableQualities = availableQ;
                    if (!t.AWJConverted)
                        convert = true;
                }
                // If even one thickness is unconverted, every thickness is passed to ConvertAuto.
                // The change happens only in memory; this method does not write the material file.
                if (convert)
                {
                    foreach (MaterialThickness t in mat.AvailableThicknesses)
                    {
                        EditSpeedsForm.ConvertAuto(t);
                    }
                    // und nach dem speichern auch das AWJ-Speed-File aktualisieren
                    try
                    {
                        // Picks the AWJ speed folder for the unit system and creates it if needed,
                        // then copies the material file as it is on disk there, overwriting any
                        // existing copy.
                        string shareddir = CoreAPI.PathShared + @"\" + Cam2WPF.AWJSpeedValuesDir;
                        if (!metric)
                            shareddir = CoreAPI.PathShared + @"\" + Cam2WPF.AWJSpeedValuesDirInch;
                        if (!Directory.Exists(shareddir))
                            Directory.CreateDirectory(shareddir);
                        File.Copy(filename, shareddir + @"\" + fname + ".xml", true);
                    }
                    catch { }
                }
                return mat;
            }
            catch (Exception)
            {
                // Probleme
            }
            return null;
        }

        /// <summary>
        /// Gives the path Save writes to. Characters invalid in file names are replaced by '_' (for
        /// example, "St 37/2" becomes "St 37_2" on Windows), and the metric or inch folder follows
        /// the current drawing.
        /// </summary>
        public string FileName()
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            string name = Name;
            // delete invalid file name characters
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            string filename = CoreAPI.PathShared + @"\" + Cam2WPF.LoadMatDir + name + ".xml";
            if (!metric)
                filename = CoreAPI.PathShared + @"\" + Cam2WPF.LoadMatDirInch + name + ".xml";
            return filename;
        }
        /// <summary>
        /// Material-Datei speichern
        /// </summary>
        public bool Save()
        {
            // The unit system of the current drawing chooses the folder, as in FileName.
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            // Makes sure the saved file always holds at least one thickness and one quality, so a
            // later Load has something to select.
            if (AvailableThicknesses.Count <= 0)
                AvailableThicknesses.Add(new MaterialThickness());
            if (AvailableQualities.Count <= 0)
                AvailableQualities.Add(new MaterialQuality());
            // The serializer is built for the runtime type of this object.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(GetType());

            string name = Name;
            // delete invalid file name characters
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');

            string filename = CoreAPI.PathShared + @"\" + Cam2WPF.LoadMatDir + name + ".xml";
            if (!metric)
                filename = CoreAPI.PathShared + @"\" + Cam2WPF.LoadMatDirInch + name + ".xml";
            // Creates the material folder if it is missing. Exceptions from this call or from
            // opening the stream are not caught and reach the caller.
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            // FileMode.Create empties an existing file first. If serialization fails, the method
            // returns false, and the file may have been partly written.
            FileStream fileStream = new FileStream(filename, FileMode.Create);
            try
            {
                serializer.Serialize(fileStream, this);
            }
            catch
            {
                fileStream.Close();
                return false;
            }
            fileStream.Close();
            return true;
        }

        public bool NeedSave { get; set; }

        /// <summary>
        /// [*Name*]
        /// Name des Materials
        /// </summary>
        [LISPName("*Name*", "")]
        public string Name { get; set; }
        /// <summary>
        /// [*Density*]
        /// Dichte
        /// </summary>
        [LISPName("*Density*", "")]
        public double Density { get; set; }
        /// <summary>
        /// [*Machinability*]
        /// </summary>
        [LISPName("*Machinability*", "")]
        public double Machinability { get; set; }
        /// <summary>
        /// [*Brittle*]
        /// Material ist spröde
        /// </summary>
        [LISPName("*Brittle*", "")]
        public bool Brittle { get; set; }
        /// <summary>
        /// [*Sandwiched*]
        /// </summary>
        [LISPName("*Sandwiched*", "")]
        public bool Sandwiched { get; set; }

        /// <summary>
        /// Lists and other text output show the material by its name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// [*DisplayName*]
        /// Name für die Anzeige
        /// </summary>
        [LISPName("*DisplayName*", "")]
        public string DisplayName
        {
            get { return Name; }
        }

        /// <summary>
        /// Builds the material name, the quality name with a trailing space, and the thickness with
        /// 3 decimals in metric or 4 in inch. Reading SelectedQuality and SelectedThickness may
        /// create or select default entries.
        /// </summary>
        public string DisplayNameQualityThickness
        {
            get
            {
                bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
                MaterialThickness th = SelectedThickness;
                MaterialQuality qual = SelectedQuality;
                return DisplayName + " " + (qual == null ? "" : qual.Name + " ") + Format.DistToString(CoreAPI.CurrentDrawing, th.Thickness, (metric ? 3 : 4), true, false, metric ? UnitType.Millimeter : UnitType.Inch);
            }
        }
        /// <summary>
        /// [*MarkingSpeed*]
        /// Vorschub beim Markieren in mm/min
        /// </summary>
        [LISPName("*MarkingSpeed*", "")]
        public double MarkingSpeed
        {
            // Marking speed is a material-level value, not a per-thickness one. The default branch
            // covers LASER and any other machine type value.
            get
            {
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return AWJMarkingSpeed;
                    case MachineType.WATER:
                        return WaterMarkingSpeed;
                    case MachineType.PLASMA:
                        return PlasmaMarkingSpeed;
                    case MachineType.GAS:
                        return OxyfuelMarkingSpeed;
                    default:
                        return LaserMarkingSpeed;
                }
            }
        }
        /// <summary>
        /// [*SpecialMarkingSpeed*]
        /// Vorschub beim Markieren von Sonderzeichen in mm/min
        /// </summary>
        [LISPName("*SpecialMarkingSpeed*", "")]
        public double SpecialMarkingSpeed
        {
            // Chosen the same way as MarkingSpeed, from the material-level values.
            get
            {
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return AWJSpecialMarkingSpeed;
                    case MachineType.WATER:
                        return WaterSpecialMarkingSpeed;
                    case MachineType.PLASMA:
                        return PlasmaSpecialMarkingSpeed;
                    case MachineType.GAS:
                        return OxyfuelSpecialMarkingSpeed;
                    default:
                        return LaserSpecialMarkingSpeed;
                }
            }
        }
        /// <summary>
        /// [*DrillingRotationSpeed*]
        /// Umdrehungen pro Minute
        /// </summary>
        [LISPName("*DrillingRotationSpeed*", "")]
        public double DrillingRotationSpeed
        {
            // Uses the same per-machine-type switch; LASER and any other value take the default
            // branch.
            get
            {
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return AWJDrillingRotationSpeed;
                    case MachineType.WATER:
                        return WaterDrillingRotationSpeed;
                    case MachineType.PLASMA:
                        return PlasmaDrillingRotationSpeed;
                    case MachineType.GAS:
                        return OxyfuelDrillingRotationSpeed;
                    default:
                        return LaserDrillingRotationSpeed;
                }
            }
        }
        /// <summary>
        /// [*DrillingSpeed*]
        /// Vorschub beim Bohren in mm/min (Touch-Drill)
        /// </summary>
        [LISPName("*DrillingSpeed*", "")]
        public double DrillingSpeed
        {
            // Same switch as above, reading the touch-drill feed values.
            get
            {
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return AWJDrillingSpeed;
                    case MachineType.WATER:
                        return WaterDrillingSpeed;
                    case MachineType.PLASMA:
                        return PlasmaDrillingSpeed;
                    case MachineType.GAS:
                        return OxyfuelDrillingSpeed;
                    default:
                        return LaserDrillingSpeed;
                }
            }
        }
        /// <summary>
        /// [*DrillingStep*]
        /// Vorschub pro Zyklus beim Bohren in mm (Step-Drill)
        /// </summary>
        [LISPName("*DrillingStep*", "")]
        public double DrillingStep
        {
            // Step values are not set by the constructor, so they are 0 unless loaded or assigned.
            get
            {
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return AWJDrillingStep;
                    case MachineType.WATER:
                        return WaterDrillingStep;
                    case MachineType.PLASMA:
                        return PlasmaDrillingStep;
                    case MachineType.GAS:
                        return OxyfuelDrillingStep;
                    default:
                        return LaserDrillingStep;
                }
            }
        }
        /// <summary>
        /// [*Thickness*]
        /// Dicke
        /// </summary>
        [LISPName("*Thickness*", "")]
        public double Thickness { get { return SelectedThickness.Thickness; } }

        /// <summary>
        /// Pairs of cut parameter and file name. GetTVLFile and SetTVLFile treat the first item of
        /// each pair as a key.
        /// </summary>
        public List<Pair<string, string>> TVLFiles { get; set; }

        /// <summary>
        /// Linear search with exact, case-sensitive matching; the first matching pair wins. A null
        /// list or no match gives an empty string.
        /// </summary>
        public string GetTVLFile(string cutpar)
        {
            if (TVLFiles == null) return "";
            foreach (Pair<string, string> pp in TVLFiles)
            {
                if (pp.First == cutpar)
                    return pp.Second;
            }
            return "";
        }

        /// <summary>
        /// Creates the list on first use. A pair with the same key is updated in place; otherwise a
        /// new pair is added, so keys stay unique as long as they are set only through this method.
        /// </summary>
        public void SetTVLFile(string cutpar, string fname)
        {
            if (TVLFiles == null) TVLFiles = new List<Pair<string, string>>();
            foreach (Pair<string, string> pp in TVLFiles)
            {
                if (pp.First == cutpar)
                {
                    pp.Second = fname;
                    return;
                }
            }
            TVLFiles.Add(new Pair<string, string>(cutpar, fname));
        }

        /// <summary>
        /// TAC je nach Maschinentyp
        /// </summary>
        public double TAC(Machine2 mac)
        {
            // AWJ uses the rough value of the selected thickness for the given machine. PLASMA
            // returns the stored plasma value, and every other type gets 0.
            switch (SelectedMachineType)
            {
                case MachineType.AWJ:
                    return SelectedThickness.GetAWJTacRough(mac);
                case MachineType.PLASMA:
                    return SelectedThickness.PlasmaTAC;
            }
            return 0.0;
        }

        /// <summary>
        /// TAC je nach Maschinentyp
        /// </summary>
        public double TACFine(Machine2 mac)
        {
            // Same as TAC, except that AWJ uses the XFine value. PLASMA returns the same value as
            // TAC.
            switch (SelectedMachineType)
            {
                case MachineType.AWJ:
                    return SelectedThickness.GetAWJTacXFine(mac);
                case MachineType.PLASMA:
                    return SelectedThickness.PlasmaTAC;
            }
            return 0.0;
        }

        /// <summary>
        /// Dicke für die Anzeige zurückliefern
        /// </summary>

        public string DisplayThickness(Drawing drw)
        {
            // Shows the thickness with 2 decimals in metric or 3 in inch, one fewer than
            // DisplayNameQualityThickness uses.
            bool metric = drw.Variables.UnitSystem == UnitSystem.Metric;
            return Format.DistToString(drw, Thickness, metric ? 2 : 3, true, true, metric ? UnitType.Millimeter : UnitType.Inch);
        }

        /// <summary>
        /// True as soon as any thickness is enabled for the type. An empty list, or a type not
        /// listed, gives false.
        /// </summary>
        public bool AvailableForMachineType(MachineType type)
        {
            foreach (MaterialThickness t in AvailableThicknesses)
            {
                if (type == MachineType.AWJ && t.AvailableAWJ) return true;
                if (type == MachineType.WATER && t.AvailableWater) return true;
                if (type == MachineType.PLASMA && t.AvailablePlasma) return true;
                if (type == MachineType.GAS && t.AvailableOxyfuel) return true;
                if (type == MachineType.LASER && t.AvailableLaser) return true;
            }
            return false;
        }

        /// <summary>
        /// True if some thickness is enabled for the type and also lists q's name. Enabled
        /// thicknesses without the quality are skipped, and the search goes on.
        /// </summary>
        public bool QualityAvailableForMachineType(MachineType type, MaterialQuality q)
        {
            foreach (MaterialThickness t in AvailableThicknesses)
            {
                if (type == MachineType.AWJ && t.AvailableAWJ)
                {
                    if (!t.HasQuality(q.Name)) continue;
                    return true;
                }
                if (type == MachineType.WATER && t.AvailableWater)
                {
                    if (!t.HasQuality(q.Name)) continue;
                    return true;
                }
                if (type == MachineType.PLASMA && t.AvailablePlasma)
                {
                    if (!t.HasQuality(q.Name)) continue;
                    return true;
                }
                if (type == MachineType.GAS && t.AvailableOxyfuel)
                {
                    if (!t.HasQuality(q.Name)) continue;
                    return true;
                }
                if (type == MachineType.LASER && t.AvailableLaser &&
                    t.HasQuality(q.Name)) return true;
            }
            return false;
        }
        /// <summary>
        /// [SelectQuality name]
        /// Ein bestimmtes Quality auswählen
        /// </summary>
        /// <param name="name"></param>
        public void SelectQuality(string name)
        {
            // Clears the quality first. If no name matches, SelectedQuality later falls back to
            // the first quality.
            SelectedQuality = null;
            if (AvailableQualities.Count < 0)
                return;
            foreach (MaterialQuality q in AvailableQualities)
            {
                // The comparison ignores case. A null name throws here once the list has any
                // entry.
                if (q.Name.ToUpperInvariant() == name.ToUpperInvariant())
                {
                    SelectedQuality = q;
                    // automatisch die erste Dicke auswählen, die das Quality hat
                    foreach (MaterialThickness t in AvailableThicknesses)
                    {
                        // Takes the first thickness in list order that has the quality. If none
                        // has it, the earlier thickness selection is kept.
                        if (t.HasQuality(name))
                        {
                            SelectedThickness = t;
                            return;
                        }
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// [SelectThickness t]
        /// Dicke auswählen
        /// </summary>
        public bool SelectThickness(double t)
        {
            // Clears the thickness selection before searching. If nothing matches, it stays empty,
            // and SelectedThickness falls back to the first entry.
            selectedthickness = null;
            // Checks the field, not the property, so a quality that was only defaulted lazily and
            // never read does not count. In that case the method returns false.
            if (selectedquality == null)
                return false;
            foreach (MaterialThickness thickness in AvailableThicknesses)
            {
                // The thickness must carry the selected quality and match t within the tolerance
                // 0.005 passed to Calc.Equals. The unit is that of the stored thickness, mm or
                // inch.
                if (thickness.HasQuality(SelectedQuality.Name) && Calc.Equals(thickness.Thickness, t, 0.005))
                {
                    SelectedThickness = thickness;
                    return true;
                }
            }
            return false;
        }

        public bool SelectThicknessBelow(double t)
        {
            // Clears the selection first, as SelectThickness does. On failure the selection stays
            // empty.
            selectedthickness = null;
            if (selectedquality == null)
                return false;
            List<MaterialThickness> cand = new List<MaterialThickness>();
            foreach (MaterialThickness thickness in AvailableThicknesses)
            {
                // Candidates are strictly thinner than t and not equal to it. For example, with 2,
                // 5, 8 and 10 and t = 8, the candidates are 2 and 5.
                if (thickness.HasQuality(SelectedQuality.Name) && thickness.Thickness < t && !Calc.Equals(thickness.Thickness, t))
                    cand.Add(thickness);
            }
            if (cand.Count <= 0) return false;
            cand.Sort(delegate(MaterialThickness a, MaterialThickness b)
            {
                return a.Thickness.CompareTo(b.Thickness);
            });

            // After an ascending sort the last candidate is the thickest one below t; in the
            // example above that is 5.
            SelectedThickness = cand[cand.Count - 1];
            return true;
        }

        public bool SelectThicknessAbove(double t)
        {
            selectedthickness = null;
            if (selectedquality == null)
                return false;
            List<MaterialThickness> cand = new List<MaterialThickness>();
            foreach (MaterialThickness thickness in AvailableThicknesses)
            {
                // Candidates are strictly thicker than t. With 2, 5, 8 and 10 and t = 8, only 10
                // qualifies.
                if (thickness.HasQuality(SelectedQuality.Name) && thickness.Thickness > t && !Calc.Equals(thickness.Thickness, t))
                    cand.Add(thickness);
            }
            if (cand.Count <= 0) return false;
            cand.Sort(delegate (MaterialThickness a, MaterialThickness b)
            {
                return a.Thickness.CompareTo(b.Thickness);
            });

            // After an ascending sort the first candidate is the nearest thickness above t.
            SelectedThickness = cand[0];
            return true;
        }
        /// <summary>
        /// Verwende abrasive beim Markieren
        /// </summary>
        [LISPName("*AWJMarkingUseAbrasive*", "")]
        public bool AWJMarkingUseAbrasive { get; set; }
        /// <summary>
        /// [*AWJMarkingAbrasiveFlow*]
        /// Abrasive Durchflussmenge beim Markieren
        /// </summary>
        [LISPName("*AWJMarkingAbrasiveFlow*", "")]
        public double AWJMarkingAbrasiveFlow { get; set; }
        /// <summary>
        /// [*AWJMarkingAbrasiveFlowByMachine*]
        /// Abrasive Durchflussmenge beim Markieren auf Maschineneinstellung übernehmen
        /// </summary>
        [LISPName("*AWJMarkingAbrasiveFlowByMachine*", "")]
        public bool AWJMarkingAbrasiveFlowByMachine { get; set; }
        /// <summary>
        /// [*AWJMarkingPressure*]
        /// Druck beim Markieren
        /// </summary>
        [LISPName("*AWJMarkingPressure*", "")]
        public double AWJMarkingPressure { get; set; }
        /// <summary>
        /// [*AWJMarkingPressureByMachine*]
        /// Option Druck beim Markieren auf Maschineneinstellung übernehmen
        /// </summary>
        [LISPName("*AWJMarkingPressureByMachine*", "")]
        public bool AWJMarkingPressureByMachine { get; set; }
        /// <summary>
        /// Vorschub beim Markieren von Sonderzeichen in mm/min
        /// </summary>
        public double AWJSpecialMarkingSpeed { get; set; }
        /// <summary>
        /// Vorschub beim Markieren in mm/min
        /// </summary>
        public double AWJMarkingSpeed { get; set; }

        /// <summary>
        /// [*AWJPointMarkingDelay*]
        /// Verweilzeit bei Punktmarkierung in Sekunden
        /// </summary>
        [LISPName("*AWJPointMarkingDelay*", "")]
        public double AWJPointMarkingDelay { get; set; }

        /// <summary>
        /// Umdrehungen pro Minute
        /// </summary>
        public double AWJDrillingRotationSpeed { get; set; }
        /// <summary>
        /// Vorschub beim Bohren in mm/min (Touch-Drill)
        /// </summary>
        public double AWJDrillingSpeed { get; set; }
        /// <summary>
        /// Vorschub pro Zyklus beim Bohren in mm (Step-Drill)
        /// </summary>
        public double AWJDrillingStep { get; set; }
        /// <summary>
        /// These material-level values are what the marking and drilling properties above return
        /// for the other machine types.
        /// </summary>
        public double WaterMarkingSpeed { get; set; }
        public double WaterSpecialMarkingSpeed { get; set; }
        public double WaterDrillingRotationSpeed { get; set; }
        public double WaterDrillingSpeed { get; set; }
        public double WaterDrillingStep { get; set; }
        public double PlasmaMarkingSpeed { get; set; }
        public double PlasmaSpecialMarkingSpeed { get; set; }
        public double PlasmaDrillingRotationSpeed { get; set; }
        public double PlasmaDrillingSpeed { get; set; }
        public double PlasmaDrillingStep { get; set; }
        public double OxyfuelMarkingSpeed { get; set; }
        public double OxyfuelSpecialMarkingSpeed { get; set; }
        public double OxyfuelDrillingRotationSpeed { get; set; }
        public double OxyfuelDrillingSpeed { get; set; }
        public double OxyfuelDrillingStep { get; set; }
        public double LaserMarkingSpeed { get; set; }
        public double LaserSpecialMarkingSpeed { get; set; }
        public double LaserDrillingRotationSpeed { get; set; }
        public double LaserDrillingSpeed { get; set; }
        public double LaserDrillingStep { get; set; }
        // Neue Struktur für die neue Materialaufteilung. Den Rest geht es direkt in der Klasse Material

        public List<MaterialThickness> AvailableThicknesses { get; set; }
        public List<MaterialQuality> AvailableQualities { get; set; }
        /// <summary>
        /// alle Thicknesses welche ein bestimmtes Quality haben
        /// </summary>
        public List<MaterialThickness> FindThickness(MaterialQuality q)
        {
            // Returns the thicknesses whose quality names include q's name, in list order. An
            // empty result is possible.
            List<MaterialThickness> res = new List<MaterialThickness>();
            foreach (MaterialThickness t in AvailableThicknesses)
            {
                if (t.HasQuality(q.Name))
                    res.Add(t);
            }
            return res;
        }
        /// <summary>
        /// ausgewählte Dicke
        /// </summary>
        public MaterialThickness SelectedThickness
        {
            // Never returns null while the list holds no null entries. With no selection it takes
            // the first entry, and adds a default entry first if the list is empty. This getter
            // can therefore change AvailableThicknesses.
            get
            {
                if (selectedthickness != null)
                    return selectedthickness;
                if (AvailableThicknesses.Count <= 0)
                    AvailableThicknesses.Add(new MaterialThickness());
                selectedthickness = AvailableThicknesses[0];
                return selectedthickness;
            }
            set
            {
                // Assigning null brings back the lazy fallback to the first entry.
                selectedthickness = value;
            }
        }
        MaterialThickness selectedthickness;

        public MaterialQuality SelectedQuality
        {
            get
            {
                // With no selection it takes the first quality, adding a default one if the list
                // is empty. It then adds that quality's name to the selected thickness if missing,
                // so reading this property can change the saved thickness data.
                if (selectedquality != null)
                    return selectedquality;
                if (AvailableQualities.Count <= 0)
                    AvailableQualities.Add(new MaterialQuality());
                selectedquality = AvailableQualities[0];
                if (!SelectedThickness.HasQuality(selectedquality.Name))
                    SelectedThickness.AvailableQualities.Add(selectedquality.Name);
                return selectedquality;
            }
            set { selectedquality = value; }
        }
        MaterialQuality selectedquality;


        /// <summary>
        /// Chooses which machine-specific value each switch-based property returns.
        /// </summary>
        public MachineType SelectedMachineType { get; set; }

        /// <summary>
        /// [*LinearPiercing*]
        /// Linear Piercing in mm
        /// </summary>
        [LISPName("*LinearPiercing*", "")]
        public double LinearPiercing
        {
            get
            {
                // Only AWJ and LASER have a linear piercing distance; every other type gives 0.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return SelectedThickness.AWJLinearPiercingDistance;
                    case MachineType.LASER:
                        return SelectedThickness.LaserLinearPiercingDistance;
                }
                return 0;
            }
        }
        /// <summary>
        /// [*OvercutDistance*]
        /// Überfahrt nach dem Schließen der Kontur in mm
        /// </summary>
        [LISPName("*OvercutDistance*", "")]
        public double OvercutDistance
        {
            get
            {
                // Only AWJ and WATER carry an overcut distance; other types give 0.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return SelectedThickness.AWJOvercutDistance;
                    case MachineType.WATER:
                        return SelectedThickness.WaterPiercingOvercutDistance;
                }
                return 0;
            }
        }
        /// <summary>
        /// [*PiercingDiameter*]
        /// Durchmesser für Circular Piercing in mm
        /// </summary>
        [LISPName("*PiercingDiameter*", "")]
        public double PiercingDiameter
        {
            get
            {
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        // With automatic AWJ piercing, the diameter is fixed at 1.4, whatever
                        // diameter is stored.
                        if (SelectedThickness.AWJAutomaticPiercing)
                            return 1.4;
                        return SelectedThickness.AWJCircularPiercingDiameter;
                    case MachineType.WATER:
                        return SelectedThickness.WaterPiercingDiameter;
                    case MachineType.PLASMA:
                        return SelectedThickness.PlasmaPiercingDiameter;
                    case MachineType.GAS:
                        return SelectedThickness.OxyfuelPiercingDiameter;
                    default:
                        return SelectedThickness.LaserPiercingDiameter;
                }
            }
        }
        /// <summary>
        /// [*LeadGap*]
        /// Abstand von Anfangsverbrückung zum ersten Vorschnitt in mm
        /// </summary>
        [LISPName("*LeadGap*", "")]
        public double LeadGap
        {
            get
            {
                // The lead gap is stored once per thickness and shared by all machine types.
                return SelectedThickness.LeadGap;
            }
            set
            {
                SelectedThickness.LeadGap = value;
            }
        }
        /// <summary>
        /// [*PartDistance*]
        /// Schnittfuge zwischen den Teilen in mm
        /// </summary>
        [LISPName("*PartDistance*", "")]
        public double PartDistance
        {
            get
            {
                // Each machine type has its own part distance on the selected thickness; LASER and
                // unknown types take the default branch.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return SelectedThickness.AWJPartDistance;
                    case MachineType.WATER:
                        return SelectedThickness.WaterPartDistance;
                    case MachineType.PLASMA:
                        return SelectedThickness.PlasmaPartDistance;
                    case MachineType.GAS:
                        return SelectedThickness.OxyfuelPartDistance;
                    default:
                        return SelectedThickness.LaserPartDistance;
                }
            }
        }
        /// <summary>
        /// [*CollarWidth*]
        /// Kragen um das Teil in mm (Punchnest)
        /// </summary>
        [LISPName("*CollarWidth*", "")]
        public double CollarWidth
        {
            get
            {
                // Works like PartDistance, reading the collar width fields.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return SelectedThickness.AWJCollarWidth;
                    case MachineType.WATER:
                        return SelectedThickness.WaterCollarWidth;
                    case MachineType.PLASMA:
                        return SelectedThickness.PlasmaCollarWidth;
                    case MachineType.GAS:
                        return SelectedThickness.OxyfuelCollarWidth;
                    default:
                        return SelectedThickness.LaserCollarWidth;
                }

            }
        }
        /// <summary>
        /// [*CostPiercing*]
        /// </summary>
        [LISPName("*CostPiercing*", "")]
        public double CostPiercing
        {
            get
            {
                // AWJ has no piercing cost here: reading gives 0, and the setter below ignores the
                // value for AWJ.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return 0;
                    case MachineType.WATER:
                        return SelectedThickness.WaterPiercingCost;
                    case MachineType.PLASMA:
                        return SelectedThickness.PlasmaPiercingCost;
                    case MachineType.GAS:
                        return SelectedThickness.OxyfuelPiercingCost;
                    default:
                        return SelectedThickness.LaserPiercingCost;
                }
            }
            set
            {
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        break;
                    case MachineType.WATER:
                        SelectedThickness.WaterPiercingCost = value;
                        break;
                    case MachineType.PLASMA:
                        SelectedThickness.PlasmaPiercingCost = value;
                        break;
                    case MachineType.GAS:
                        SelectedThickness.OxyfuelPiercingCost = value;
                        break;
                    default:
                        SelectedThickness.LaserPiercingCost = value;
                        break;
                }
            }
        }
        /// <summary>
        /// [*CostDist*]
        /// </summary>
        [LISPName("*CostDist*", "")]
        public double CostDist
        {
            get
            {
                // Same rule as CostPiercing: for AWJ the cutting cost reads as 0 and setting it
                // does nothing.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return 0;
                    case MachineType.WATER:
                        return SelectedThickness.WaterCuttingCost;
                    case MachineType.PLASMA:
                        return SelectedThickness.PlasmaCuttingCost;
                    case MachineType.GAS:
                        return SelectedThickness.OxyfuelCuttingCost;
                    default:
                        return SelectedThickness.LaserCuttingCost;
                }
            }
            set
            {
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        break;
                    case MachineType.WATER:
                        SelectedThickness.WaterCuttingCost = value;
                        break;
                    case MachineType.PLASMA:
                        SelectedThickness.PlasmaCuttingCost = value;
                        break;
                    case MachineType.GAS:
                        SelectedThickness.OxyfuelCuttingCost = value;
                        break;
                    default:
                        SelectedThickness.LaserCuttingCost = value;
                        break;
                }
            }
        }
        /// <summary>
        /// [*Technology*]
        /// zusätzlicher Parameter für die Varianten der einzelnen Maschinen. AWJ: Ergbi (0, 1 oder 2)
        /// </summary>
        [LISPName("*Technology*", "")]
        public string Technology
        {
            get
            {
                // Returns the technology string of the selected thickness for the current machine
                // type.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return SelectedThickness.AWJTechnology;
                    case MachineType.WATER:
                        return SelectedThickness.WaterTechnology;
                    case MachineType.PLASMA:
                        return SelectedThickness.PlasmaTechnology;
                    case MachineType.GAS:
                        return SelectedThickness.OxyfuelTechnology;
                    default:
                        return SelectedThickness.LaserTechnology;
                }
            }
            set
            {
                SelectedThickness.AWJTechnology = value;
            }
        }
        /// <summary>
        /// [*Options*]
        /// zusätzliche Einstellungen für die einzelnen Maschinen
        /// </summary>
        [LISPName("*Options*", "")]
        public string Options
        {
            get
            {
                // Read-only; returns the options string of the current machine type from the
                // selected thickness.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return SelectedThickness.AWJOptions;
                    case MachineType.WATER:
                        return SelectedThickness.WaterOptions;
                    case MachineType.PLASMA:
                        return SelectedThickness.PlasmaOptions;
                    case MachineType.GAS:
                        return SelectedThickness.OxyfuelOptions;
                    default:
                        return SelectedThickness.LaserOptions;
                }
            }
        }
        /// <summary>
        /// [*User*]
        /// zusätzlicher Anwendervariable
        /// </summary>
        [LISPName("*User*", "")]
        public string User
        {
            get
            {
                // Read-only; returns the user string of the current machine type from the selected
                // thickness.
                switch (SelectedMachineType)
                {
                    case MachineType.AWJ:
                        return SelectedThickness.AWJUser;
                    case MachineType.WATER:
                        return SelectedThickness.WaterUser;
                    case MachineType.PLASMA:
                        return SelectedThickness.PlasmaUser;
                    case MachineType.GAS:
                        return SelectedThickness.OxyfuelUser;
                    default:
                        return SelectedThickness.LaserUser;
                }
            }
        }
        /// <summary>
        /// Techawotest
        /// </summary>
        public int[] Steps
        {
            get
            {
                // Each call builds a new five-element array from the AWJ fields 0 to 4, whatever
                // the machine type. Changes to the array are not written back.
                return new int[] { SelectedThickness.AWJSteps0, SelectedThickness.AWJSteps1, SelectedThickness.AWJSteps2, SelectedThickness.AWJSteps3, SelectedThickness.AWJSteps4 };
            }
        }
        /// <summary>
        /// Techacctest
        /// </summary>
        public double[] AccDist
        {
            // New five-element array from the AWJ acceleration distances; it is a copy, not a live
            // view.
            get { return new double[] { SelectedThickness.AWJAccDist0, SelectedThickness.AWJAccDist1, SelectedThickness.AWJAccDist2, SelectedThickness.AWJAccDist3, SelectedThickness.AWJAccDist4 }; }
        }
        /// <summary>
        /// Techdecctest
        /// </summary>
        public double[] DecDist
        {
            // New five-element array from the AWJ deceleration distances, indexed 0 to 4.
            get { return new double[] { SelectedThickness.AWJDecDist0, SelectedThickness.AWJDecDist1, SelectedThickness.AWJDecDist2, SelectedThickness.AWJDecDist3, SelectedThickness.AWJDecDist4 }; }
        }
        /// <summary>
        /// Techhighfactorchange
        /// </summary>
        public double[] HighFac
        {
            // New five-element array of the AWJ high factors 0 to 4.
            get { return new double[] { SelectedThickness.AWJHighFac0, SelectedThickness.AWJHighFac1, SelectedThickness.AWJHighFac2, SelectedThickness.AWJHighFac3, SelectedThickness.AWJHighFac4 }; }
        }
        /// <summary>
        /// Techlowfactorchange
        /// </summary>
        public double[] LowFac
        {
            // New five-element array of the AWJ low factors 0 to 4.
            get { return new double[] { SelectedThickness.AWJLowFac0, SelectedThickness.AWJLowFac1, SelectedThickness.AWJLowFac2, SelectedThickness.AWJLowFac3, SelectedThickness.AWJLowFac4 }; }
        }
        /// <summary>
        /// Passes straight through to the selected thickness, which it selects by default if none
        /// is selected.
        /// </summary>
        public double ArcFac
        {
            get { return SelectedThickness.ArcFac; }
            set { SelectedThickness.ArcFac = value; }
        }

        public void Report2(DORROTRA.Report2.DORROTRAReport2 report)
        {
            // Adds name, quality, thickness and density. Thickness is given in mm or inch with 3
            // or 4 decimals. Reading SelectedQuality may create a default quality.
            report.AddString("Name", DisplayName, "");
            report.AddString("Quality", SelectedQuality.Name, "");
            report.AddDouble("Dicke", Thickness, UnitType.Millimeter, UnitType.Inch, 3, 4, true, true, "");
            report.AddDouble("Dichte", Density, UnitType.KiloGram, UnitType.SquareMeter, UnitType.USPound, UnitType.SquareFoot, 2, 2, true, true, "");
        }

        /// <summary>
        /// Orders by display name, then quality name, then thickness. Passing anything other than a
        /// Material2 leaves m2 null and throws. Equality is checked with ==, but the order of two
        /// different strings comes from String.CompareTo, which depends on the culture.
        /// </summary>
        public int CompareTo(object obj)
        {
            Material2 m2 = obj as Material2;
            if (m2.DisplayName == DisplayName)
            {
                if (m2.SelectedQuality.Name == this.SelectedQuality.Name)
                    return Thickness.CompareTo(m2.Thickness);
                return SelectedQuality.Name.CompareTo(m2.SelectedQuality.Name);
            }
            return DisplayName.CompareTo(m2.DisplayName);
        }
    }
	}
