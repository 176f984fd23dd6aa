using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Members the callers reach under these names. The licence gates each ask the program's
    /// licence through clu (see CoreAPI.License.cs): a call with one key is clu(key), a call
    /// with three flags passes them on as (enable_trial_version, edit_mode, showmessage).
    /// </summary>
    public static partial class CoreAPI
    {
        static bool Gate(object feature)
        {
            return clu(feature == null ? "" : feature.ToString());
        }

        static bool Gate(object feature, bool enable_trial_version, bool edit_mode, bool showmessage)
        {
            return clu(feature == null ? "" : feature.ToString(), enable_trial_version, edit_mode, showmessage);
        }

        /// <summary>
        /// Whether the program runs with a valid licence.
        /// </summary>
        static bool LicenceValid()
        {
            return DALVEREXLicense != null && DALVEREXLicense.GetIsValid();
        }

        public static bool CanExecuteCommand(object feature) { return Gate(feature); }
        public static bool CheckAppFileToRun(object feature) { return Gate(feature); }
        public static bool CheckCAMPermission(object feature) { return Gate(feature); }
        public static bool CheckDorrotraFeatures(object feature) { return Gate(feature); }
        public static bool CheckDrawing(object feature) { return Gate(feature); }
        public static bool CheckForLicenseError(object feature) { return Gate(feature); }
        public static bool CheckInput(object feature) { return Gate(feature); }
        public static bool CheckLicenseLicensedValue(object feature) { return Gate(feature, false, false, true); }
        public static bool CheckLicenseTrialValue(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }
        public static bool CheckNamedSemaphore(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }
        public static bool CheckOption(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }
        public static bool CheckPaidUserFeature(object feature) { return Gate(feature); }
        public static bool CheckUnits(object feature) { return Gate(feature); }
        public static bool ConfirmOverwriteTools(object feature) { return Gate(feature); }
        public static bool GetUserYesNoCancel(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }
        public static bool HasSubcription(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }
        public static bool IgnoreSystemLocks(object feature) { return Gate(feature); }
        public static bool InitializeLicense(object feature) { return Gate(feature); }
        public static bool IsModuleRegistered(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }
        public static bool IsRegistered(object feature) { return Gate(feature); }
        public static bool IsValidOrWarn(object feature) { return Gate(feature); }
        public static bool License(object feature) { return Gate(feature); }
        public static bool LicenseManager(object feature) { return Gate(feature); }
        public static bool LicensedTo(object feature) { return Gate(feature); }
        public static bool LockUnitType(object feature) { return Gate(feature); }
        public static bool SaveToolpath(object feature) { return Gate(feature); }
        public static bool SelectCAD(object feature) { return Gate(feature); }
        public static bool SelectPart(object feature) { return Gate(feature); }
        public static bool SelectPart(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }
        public static bool UseFont(object feature) { return Gate(feature); }
        public static bool UseFont(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }

        public static bool ForcePassword(object feature, bool enable_trial_version, bool edit_mode, bool showmessage) { return Gate(feature, enable_trial_version, edit_mode, showmessage); }
        public static void ForcePassword(bool load) { clu(load); }

        public static bool IsReady() { return LicenceValid(); }

        /// <summary>
        /// Whether a writing (full, non-trial) licence is there; says so when it isn't and showmessage.
        /// </summary>
        public static bool CanWriteFile(bool showmessage)
        {
            bool ok = LicenceValid() && !TrialLicense;
            if (!ok && showmessage)
                System.Windows.Forms.MessageBox.Show(LTF.MissingLicenseFor + " " + ProductName(false), ProductName(false));
            return ok;
        }

        /// <summary>
        /// The id of the protection key the licence is bound to (-1 without a key).
        /// </summary>
        public static string LockID()
        {
            return ae.ProtectedKeyLicenseManager.GetFirstUSBKeyID().ToString();
        }

        /// <summary>
        /// The key that unlocks a launching order of the nesting engine; the program holds none.
        /// </summary>
        public static int GetNestCode()
        {
            return 0;
        }

        /// <summary>
        /// Where the program keeps its user settings file.
        /// </summary>
        public static string DICadPath
        {
            get { return Path.Combine(PathData, ProductName(false) + ".cfg"); }
        }


        /// <summary>
        /// A line break in texts shown in message boxes and the info panel.
        /// </summary>
        public static string BreakLine()
        {
            return Environment.NewLine;
        }

        /// <summary>
        /// A boolean system variable by name; false when there is no such variable.
        /// </summary>
        public static bool GetBoolean(string name)
        {
            System.Reflection.PropertyInfo pi = typeof(SystemVariables).GetProperty(name);
            if (pi == null || pi.PropertyType != typeof(bool))
                return false;
            return (bool)pi.GetValue(SystemVariables, null);
        }

        public static readonly string UID_COMMAND_BIARC = "UID_COMMAND_BIARC";
        public static readonly string UID_COMMAND_FILLET = "UID_COMMAND_FILLET";
        public static readonly string UID_COMMAND_FILLETZERO = "UID_COMMAND_FILLETZERO";
        public static readonly string UID_COMMAND_GROUP = "UID_COMMAND_GROUP";

        /// <summary>
        /// The scale that brings a file without units to millimetres, as the user set it
        /// (FileScaleMode); asks when the mode says so.
        /// </summary>
        public static double CalcUnitlessFileScaleNew(string filename)
        {
            switch (SystemVariables.FileScaleMode)
            {
                case UnitlessDrawingUnits.ScaleToInch:
                    return 25.4;
                case UnitlessDrawingUnits.Ask:
                    return System.Windows.Forms.MessageBox.Show(LTF.UnitsAreNotKnown + " " + Path.GetFileName(filename) + "\n" + UnitConverter.GetLogic(UnitType.Inch).Symbol + "?",
                        ProductName(false), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes ? 25.4 : 1.0;
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// Whether the view's background is dark (drawn colours then are light).
        /// </summary>
        public static bool IsDarkBackground()
        {
            Color top = Color.FromArgb(SystemVariables.RGBGradientTop);
            Color bottom = Color.FromArgb(SystemVariables.RGBGradientBottom);
            return (top.GetBrightness() + bottom.GetBrightness()) / 2 < 0.5f;
        }


        /// <summary>
        /// The child elements of a node by name (the first of each name).
        /// </summary>
        public static Dictionary<string, XmlNode> GetChildNodes(XmlNode where)
        {
            Dictionary<string, XmlNode> res = new Dictionary<string, XmlNode>();
            foreach (XmlNode n in where.ChildNodes)
                if (!res.ContainsKey(n.Name))
                    res.Add(n.Name, n);
            return res;
        }

        /// <summary>
        /// Something must be selected in the current drawing; says the prompt when nothing is.
        /// </summary>
        public static bool SelectionRequired(string prompt)
        {
            Drawing drw = CurrentDrawing;
            bool any = false;
            if (drw != null)
                foreach (Entity ent in drw.ModelSpace.Data.Entities)
                    if (ent.Selected) { any = true; break; }
            if (!any)
                EchoLine(NotifyString(prompt));
            return any;
        }

        /// <summary>
        /// The unit small widths (pens, line weights) are shown in: millimetres for metric
        /// drawings, inches for imperial ones.
        /// </summary>
        public static UnitType SmallLinearUnit(UnitType linear)
        {
            switch (linear)
            {
                case UnitType.Inch:
                case UnitType.Foot:
                case UnitType.MilliInch:
                    return UnitType.Inch;
                default:
                    return UnitType.Millimeter;
            }
        }


        /// <summary>
        /// The parametric shapes of the program's modules (found at start up by
        /// DORROTRA.ParamShape.ModuleBoot), each with its current and default parameters.
        /// </summary>
        public static void LoadParamParts()
        {
            foreach (KeyValuePair<string, List<Type>> kv in global::DORROTRA.ParamShape.ModuleBoot.AvailableShapes)
                foreach (Type t in kv.Value)
                    ParametricShapes.Add(NewParamShape(kv.Key, t, ""));
        }

        /// <summary>
        /// The parametric shapes of a library file; each remembers the file it came from.
        /// </summary>
        public static void LoadDLLParamParts(string path)
        {
            foreach (Type t in System.Reflection.Assembly.LoadFrom(path).GetTypes())
            {
                if (!t.IsSubclassOf(typeof(global::DORROTRA.ParamShape.ParametricShape)) || t.IsAbstract)
                    continue;
                foreach (object o in t.GetCustomAttributes(typeof(global::DORROTRA.ParamShape.ParametricIDAttribute), false))
                    ParametricShapes.Add(NewParamShape(((global::DORROTRA.ParamShape.ParametricIDAttribute)o).Category, t, path));
            }
        }

        static ParamShape NewParamShape(string group, Type t, string dllfile)
        {
            var id = (global::DORROTRA.ParamShape.ParametricIDAttribute)t.GetCustomAttributes(typeof(global::DORROTRA.ParamShape.ParametricIDAttribute), false)[0];
            var shape = (global::DORROTRA.ParamShape.ParametricShape)System.Activator.CreateInstance(t);
            ParamShape ps = new ParamShape();
            ps.dllfile = dllfile;
            ps.Group = group;
            ps.Name = id.Name;
            ps.Shape = shape;
            ps.Params = new Dictionary<string, double>();
            ps.Types = new Dictionary<string, string>();
            foreach (System.Reflection.PropertyInfo pi in t.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (!pi.CanWrite || (pi.PropertyType != typeof(double) && pi.PropertyType != typeof(int)))
                    continue;
                double v = Convert.ToDouble(pi.GetValue(shape, null));
                ps.Params[pi.Name] = v;
                ps.DefaultParams[pi.Name] = v;
                ps.Types[pi.Name] = pi.PropertyType.Name;
            }
            return ps;
        }

        /// <summary>
        /// The drawing is worked on in its model space (the only space it has); false without a drawing.
        /// </summary>
        public static bool ActivateModelSpace()
        {
            return CurrentDrawing != null;
        }

        /// <summary>
        /// Whether the licence runs to the given version (year and quarter).
        /// </summary>
        public static bool HasRead(LIC_VER version)
        {
            return clu((int)version / 100, (int)version % 100);
        }


        public enum NodeProgressEnum { NodeProgress2Done }

        public static bool ValidateCommandProgress(NodeProgressEnum feature) { return Gate(feature); }

        public static bool SetBusyCode(object feature) { return Gate(feature); }
        public static bool IsCursorAllowed(object feature) { return Gate(feature); }
        public static bool CheckEvaluationMode(object feature) { return Gate(feature); }

        /// <summary>
        /// Loads an add-on library (.API): its classes' public static Init() run, and register
        /// their commands through SELRATEC.API.RegisterCommand (DllCallbacks). False when the file
        /// cannot be loaded as a library. Loaded again (each reload of the app list), its
        /// parametric parts replace those it registered before.
        /// </summary>
        public static bool LoadAPILibrary(string path)
        {
            System.Reflection.Assembly asm;
            try
            {
                asm = System.Reflection.Assembly.LoadFrom(path);
                ParametricShapes.RemoveAll(s => s.dllfile == asm.Location);
                foreach (Type t in asm.GetExportedTypes())
                {
                    System.Reflection.MethodInfo init = t.GetMethod("Init", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, null, Type.EmptyTypes, null);
                    if (init != null)
                        init.Invoke(null, null);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A command an add-on library offers (SELRATEC.API.RegisterCommand), kept with its file.
        /// </summary>
        public static void RegisterDllCommand(string uniqueid, string name, Image img, Action callback, System.Reflection.Assembly caller)
        {
            DllAPIInfo info = new DllAPIInfo();
            info.File = caller.Location;
            info.Name = name;
            info.UniqueId = uniqueid;
            info.Img = img;
            info.Callback = callback;
            DllCallbacks.Add(info);
        }

        /// <summary>
        /// Whether the licence enables the feature; a refusal is told in a message.
        /// </summary>
        public static bool CheckLicenseWithErrorMessage(object feature) { return Gate(feature); }

        /// <summary>
        /// A parametric part an add-on library offers (SELRATEC.PAR.RegisterParametricPart): its
        /// entities come from the callback, given the parameters; kept with its file.
        /// </summary>
        public static void RegisterParametricPart(string group, string name, Image img, Func<Dictionary<string, double>, List<object>> callback, Dictionary<string, double> parameters, Dictionary<string, string> types, System.Reflection.Assembly caller)
        {
            ParamShape ps = new ParamShape();
            ps.dllfile = caller.Location;
            ps.Group = group;
            ps.Name = name;
            ps.DefaultImage = img;
            ps.Callback = callback;
            ps.Params = new Dictionary<string, double>(parameters);
            ps.DefaultParams = new Dictionary<string, double>(parameters);
            ps.Types = types;
            ParametricShapes.Add(ps);
        }

    }
}
