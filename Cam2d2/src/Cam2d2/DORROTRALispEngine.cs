/*
 * Extends the core Lisp interpreter with native functions that scripts call to draw geometry,
 * build parts and cut paths, nest parts, read and change machine and material settings, run
 * post-processing and reports, and query report datasets. The constructor binds each method to a
 * symbol name taken from an ad.ajm accessor through Defun, hands this engine to the 5-axis helper,
 * and sends Lisp text output to a message box. Most bound methods take their arguments from the
 * Cons list in order with the Get*Arg helpers, call CheckArgSentinel to reject leftovers, then act
 * on the current drawing or on the current machine and material from CamAPI. They return an entity
 * node, a Lisp list, TypeT.T or null, and null reads as nil. Some functions pass state to one
 * another: the poly begin/point/end trio passes a Poly2d value through the script, the nest
 * functions share a nest object made by the create call, and the report init/run pair share the
 * report field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using DORROTRA.ILISP;
using System.IO;
using DALVEREX.DORROTRA.Organizer;
using DORROTRA.CAMTools;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Reflection;


namespace Cam2d2
{
    /// <summary>
    /// Every method bound below has the LispSharpDelegate shape: it receives the calling engine and
    /// the remaining argument list, and returns a Lisp value where null is nil and TypeT.T is true.
    /// </summary>
    public class DORROTRALispEngine : CoreLisp
    {
        /// <summary>
        /// Only LISPReportInit assigns this field, and LISPReportRun disposes it after a single
        /// run. A script therefore has to call the init function again before each run.
        /// </summary>
        DORROTRA.Report2.DORROTRAReport2 report;

        /// <summary>
        /// Two symbols bind LISPAWJPar and two bind LISPSelectMacMat, so those functions answer to
        /// both names. Re-binding a name later replaces the earlier binding for that name only.
        /// </summary>
        public DORROTRALispEngine() : base()
        {
            Defun(ad.ajm.tcd(), new LispSharpDelegate(LISPAddArc));
            Defun(ad.ajm.tcf(), new LispSharpDelegate(LISPArcQuadrants));
            Defun(ad.ajm.tcg(), new LispSharpDelegate(LISPAddLine));
            Defun(ad.ajm.tci(), new LispSharpDelegate(LISPAddCircle));
            Defun(ad.ajm.tcj(), new LispSharpDelegate(LISPAddSpline));
            Defun(ad.ajm.tck(), new LispSharpDelegate(LISPAddRectangle));
            Defun(ad.ajm.tcl(), new LispSharpDelegate(LISPAddPoint));
            Defun(ad.ajm.tcm(), new LispSharpDelegate(LISPAddText));
            Defun(ad.ajm.tcn(), new LispSharpDelegate(LISPAddHatch));
            Defun(ad.ajm.tco(), new LispSharpDelegate(LISPCadPolyBegin));
            Defun(ad.ajm.tcp(), new LispSharpDelegate(LISPCadPolyPoint));
            Defun(ad.ajm.tcq(), new LispSharpDelegate(LispCadPolyEnd));
            Defun(ad.ajm.tcr(), new LispSharpDelegate(LISPInsertImage));
            Defun(ad.ajm.tcs(), new LispSharpDelegate(LISPExportXML));
            Defun(ad.ajm.tct(), new LispSharpDelegate(LispGetPolySegment));
            Defun(ad.ajm.tcu(), new LispSharpDelegate(LISPPointSort));

            Defun(ad.ajm.tcv(), new LispSharpDelegate(LISPAWJFeed));
            Defun(ad.ajm.tcw(), new LispSharpDelegate(LISPAWJFeed2));
            Defun(ad.ajm.tcx(), new LispSharpDelegate(LISPAWJCircularPiercingTime));
            Defun(ad.ajm.tcy(), new LispSharpDelegate(LISPAWJStationaryPiercingTime));
            Defun(ad.ajm.tcz(), new LispSharpDelegate(LISPAWJLinearPiercingDistance));
            Defun(ad.ajm.tda(), new LispSharpDelegate(LISPAWJCircularPiercingDiamater));
            Defun(ad.ajm.tdb(), new LispSharpDelegate(LISPAWJCircularPiercingSpeed));
            Defun(ad.ajm.tdc(), new LispSharpDelegate(LISPAWJPar));
            Defun(ad.ajm.tdd(), new LispSharpDelegate(LISPAWJPar));

            Defun(ad.ajm.tde(), new LispSharpDelegate(LISPMaterials));
            Defun(ad.ajm.tdf(), new LispSharpDelegate(LISPMachines));
            Defun(ad.ajm.tdg(), new LispSharpDelegate(LISPSetCutPar));
            Defun(ad.ajm.tdh(), new LispSharpDelegate(LISPLoadMac));
            Defun(ad.ajm.tdi(), new LispSharpDelegate(LISPLoadMacMat));
            Defun(ad.ajm.tdj(), new LispSharpDelegate(LISPSelectMacMat));
            Defun(ad.ajm.tdk(), new LispSharpDelegate(LISPMatInfo));
            Defun(ad.ajm.tdl(), new LispSharpDelegate(LISPMacInfo));

            Defun(ad.ajm.tdm(), new LispSharpDelegate(LISPSaveMat));
            Defun(ad.ajm.tdn(), new LispSharpDelegate(LISPSaveMac));

            Defun(ad.ajm.tdo(), new LispSharpDelegate(LISPSetMatVar));
            Defun(ad.ajm.tdp(), new LispSharpDelegate(LISPSetMacVar));
            Defun(ad.ajm.tdq(), new LispSharpDelegate(LISPGetMatVar));
            Defun(ad.ajm.tdr(), new LispSharpDelegate(LISPGetMacVar));

            Defun(ad.ajm.tds(), new LispSharpDelegate(LISPCreateSheet));
            Defun(ad.ajm.tdt(), new LispSharpDelegate(LISPDisconnectToolpath));
            Defun(ad.ajm.tdu(), new LispSharpDelegate(LISPPartData));
            Defun(ad.ajm.tdv(), new LispSharpDelegate(LISPPartText));
            Defun(ad.ajm.tdw(), new LispSharpDelegate(LISPSheetData));
            Defun(ad.ajm.tdx(), new LispSharpDelegate(LISPSheetInventory));
            Defun(ad.ajm.tdy(), new LispSharpDelegate(LISPOpenSheetFile));
            Defun(ad.ajm.tdz(), new LispSharpDelegate(LISPProcess));
            Defun(ad.ajm.tea(), new LispSharpDelegate(LISPJobReport));
            Defun(ad.ajm.teb(), new LispSharpDelegate(LISPGetUniqueParts));
            Defun(ad.ajm.tec(), new LispSharpDelegate(LISPPartImage));
            Defun(ad.ajm.ted(), new LispSharpDelegate(LISPCutOrder));
            Defun(ad.ajm.tee(), new LispSharpDelegate(LISPCutOrderParts));
            Defun(ad.ajm.tef(), new LispSharpDelegate(LISPCutOrderSheets));
            Defun(ad.ajm.teg(), new LispSharpDelegate(LISPSelectMacMat));
            Defun(ad.ajm.teh(), new LispSharpDelegate(LISPSetZeroPoint));
            Defun(ad.ajm.tei(), new LispSharpDelegate(LISPCreatePart));
            Defun(ad.ajm.tej(), new LispSharpDelegate(LISPCreateDataSet));
            Defun(ad.ajm.tek(), new LispSharpDelegate(DSRowCount));
            Defun(ad.ajm.tel(), new LispSharpDelegate(DSGetCell));
            Defun(ad.ajm.tem(), new LispSharpDelegate(DSTables));
            Defun(ad.ajm.ten(), new LispSharpDelegate(DSColumns));

            Defun(ad.ajm.teo(), new LispSharpDelegate(LISPRegister));
            Defun(ad.ajm.tep(), new LispSharpDelegate(LISPCostEstimateReport));
            Defun(ad.ajm.teq(), new LispSharpDelegate(LISPPartAuto));
            Defun(ad.ajm.ter(), new LispSharpDelegate(LISPCamToolset));
            Defun(ad.ajm.tes(), new LispSharpDelegate(LISPCleanup));
            Defun(ad.ajm.tet(), new LispSharpDelegate(LISPTVL));
            Defun(ad.ajm.teu(), new LispSharpDelegate(LISPABTORA));
            Defun(ad.ajm.tev(), new LispSharpDelegate(LISPPartGeometry));
            Defun(ad.ajm.tew(), new LispSharpDelegate(LISPPartBevelGeometry));

            Defun(ad.ajm.tey(), new LispSharpDelegate(LISPSetPartQuality));

            Defun(ad.ajm.tez(), new LispSharpDelegate(LISPCam4Linear));
            Defun(ad.ajm.tfa(), new LispSharpDelegate(LISPCam4Rotate));
            Defun(ad.ajm.tfb(), new LispSharpDelegate(LISPCam4RotateMaxFeed));

            // The helper gets this engine as its only argument and is not stored in a field, so
            // anything it does happens in its constructor.
            new Cam2d2.Bev5xV2.LISP3D5X(this); // 5X

            Defun(ad.ajm.tfc(), new LispSharpDelegate(LISPCutPoly));
            Defun(ad.ajm.tfd(), new LispSharpDelegate(LISPCutOff));
            Defun(ad.ajm.tfe(), new LispSharpDelegate(LISPJoinCuts));
            Defun(ad.ajm.tff(), new LispSharpDelegate(LISPNestCircles));

            Defun(ad.ajm.tfg(), new LispSharpDelegate(LISPCutOrderRaw));

            Defun(ad.ajm.tfh(), new LispSharpDelegate(LISPRemoveOverlap));
            Defun(ad.ajm.tfi(), new LispSharpDelegate(LISPCleanMerge));

            Defun(ad.ajm.tfj(), new LispSharpDelegate(LISPBertOffset));

            Defun(ad.ajm.tfk(), new LispSharpDelegate(LISPSpecialLeadCut));


            Defun(ad.ajm.tfl(), new LispSharpDelegate(LISPConvertRapids));
            Defun(ad.ajm.tfm(), new LispSharpDelegate(LISPConvertRapidsDialog));
            Defun(ad.ajm.tfn(), new LispSharpDelegate(LISPNewFormula));
            Defun(ad.ajm.tfo(), new LispSharpDelegate(LispMarkingSpiral));
            Defun(ad.ajm.tfp(), new LispSharpDelegate(LISPOrganizeLayerAndText));
            Defun(ad.ajm.tfq(), new LispSharpDelegate(LISPInters));
            
            Defun(ad.ajm.tfr(), new LispSharpDelegate(LISPCameraSnap));

            Defun(ad.ajm.tfs(), new LispSharpDelegate(LISPReportInit));
            Defun(ad.ajm.tft(), new LispSharpDelegate(LISPReportRun));
            Defun(ad.ajm.tfu(), new LispSharpDelegate(LISPNewReport));

            Defun(ad.ajm.tfv(), new LispSharpDelegate(LISPIComp));
            Defun(ad.ajm.tfw(), new LispSharpDelegate(LISPDebugICOMP));

            Defun(ad.ajm.tfx(), new LispSharpDelegate(LISPDaysFrom1900ToNow));

            Defun(ad.ajm.tfy(), new LispSharpDelegate(LispNESTCreate));
            Defun(ad.ajm.tfz(), new LispSharpDelegate(LispNESTSet));
            Defun(ad.ajm.tga(), new LispSharpDelegate(LispNESTAddPart));
            Defun(ad.ajm.tgb(), new LispSharpDelegate(LispNESTAddSheet));
            Defun(ad.ajm.tgc(), new LispSharpDelegate(LispNESTRun));
            Defun(ad.ajm.tgd(), new LispSharpDelegate(LispNESTOpen));
            
            Defun(ad.ajm.tge(), new LispSharpDelegate(LispNestRectangles));


            // Every write to Lisp standard output opens its own modal message box (see stdout at
            // the end of the class).
            StdOutCallback = new LispTextOutDelegate(stdout);

        }

        /// <summary>
        /// Takes one entity. It returns the report DataSet built from a cut order, which
        /// DSRowCount, DSGetCell, DSTables and DSColumns can then read.
        /// </summary>
        object LISPCreateDataSet(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            L.CheckArgSentinel(args);

            // Nil and non-cut-order entities both give nil, so a script cannot tell the two cases
            // apart.
            if (n == null || !(n.Data is EntityCutOrder))
                return null;

            return CommandProcess2.CreateReportDataSet(n.Data as EntityCutOrder);
        }


        /// <summary>
        /// Arguments are the dataset, table name, column name and row index. It returns the cell
        /// value as stored, so a database null comes back as a DBNull object, not as nil.
        /// </summary>
        object DSGetCell(LispEngine l, Cons args)
        {
            string tableName = ad.ajm.dkb();
            string colname = ad.ajm.dkb();
            int rowid = 0;
            Object o = null;
            // The first argument is evaluated and may be any object. Nil, or a value that is not a
            // DataSet, returns nil before the remaining arguments are read.
            l.GetArg(ref args, ref o, true);
            if (o == null)
                return null;
            DataSet ds = o as DataSet;
            if (ds == null)
                return null;

            l.GetStringArg(ref args, ref tableName);
            l.GetStringArg(ref args, ref colname);
            l.GetIntArg(ref args, ref rowid);
            l.CheckArgSentinel(args);

            // DataSet.Tables[string] returns null for an unknown table name instead of throwing,
            // hence the null test.
            DataTable dt = ds.Tables[tableName];
            if (dt == null)
                return null;

            try
            {
                // An out-of-range row index or an unknown column name makes the indexers throw.
                // The empty catch turns both cases into nil.
                return dt.Rows[rowid][colname];
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the row count of the named table as an int, or nil when the dataset argument or
        /// the table is missing.
        /// </summary>
        object DSRowCount(LispEngine l, Cons args)
        {
            string tableName = ad.ajm.dkb();
            Object o = null;
            l.GetArg(ref args, ref o, true);
            if (o == null)
                return null;
            DataSet ds = o as DataSet;
            if (ds == null)
                return null;

            l.GetStringArg(ref args, ref tableName);
            l.CheckArgSentinel(args);

            // The table lookup is the same one used by DSGetCell, with the same handling of
            // unknown names.
            DataTable dt = ds.Tables[tableName];
            if (dt == null)
                return null;

            return dt.Rows.Count;
        }


        /// <summary>
        /// Returns the names of all tables in the dataset, in the order of its table collection.
        /// </summary>
        object DSTables(LispEngine l, Cons args)
        {
            Object o = null;
            l.GetArg(ref args, ref o, true);
            if (o == null)
                return null;
            DataSet ds = o as DataSet;
            if (ds == null)
                return null;

            l.CheckArgSentinel(args);

            List<Object> names = new List<object>();
            foreach (DataTable dt in ds.Tables)
                names.Add(dt.TableName);

            return LispEngine.ArrayToList(names);
        }

        /// <summary>
        /// Returns the column names of the named table in column order, or nil when the dataset or
        /// the table is missing.
        /// </summary>
        object DSColumns(LispEngine l, Cons args)
        {
            string tableName = ad.ajm.dkb();
            Object o = null;
            l.GetArg(ref args, ref o, true);
            if (o == null)
                return null;
            DataSet ds = o as DataSet;
            if (ds == null)
                return null;

            l.GetStringArg(ref args, ref tableName);
            l.CheckArgSentinel(args);

            DataTable dt = ds.Tables[tableName];
            if (dt == null)
                return null;

            List<Object> names = new List<object>();
            foreach (DataColumn col in dt.Columns)
                names.Add(col.ColumnName);

            return LispEngine.ArrayToList(names);
        }


        /// <summary>
        /// Takes two numbers that are passed, in order, to FormulaMaterial.TVL, and returns the
        /// list (vl ve tl).
        /// </summary>
        object LISPTVL(LispEngine L, Cons args)
        {
            double bn = 0;
            double matDens = 0;
            L.GetNumberArg(ref args, ref bn);
            L.GetNumberArg(ref args, ref matDens);
            CheckArgSentinel(args);

            FormulaMaterial ma = new FormulaMaterial();
            double vl, ve, tl;
            // TVL fills three outputs. The first two are then halved and negated, and tl is
            // returned unchanged.
            ma.TVL(bn, matDens, out vl, out ve, out tl);
            //Vertical kerf width (in millimeters)
            ve = -ve/2;
            // Same transform as for ve. For example, vl = 0.6 becomes -0.3.
            vl = -vl/2;
            return LispEngine.ArrayToList(new List<Object>() { vl, ve, tl });
        }

        /// <summary>
        /// Takes an entity and a flag. Only part entities are passed to the disconnect command,
        /// with the flag as its reconnect-only option, and then T is returned. Any other entity
        /// gives nil.
        /// </summary>
        object LISPDisconnectToolpath(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            bool onlyreconnect = GetBoolArg(L, ref args);
            L.CheckArgSentinel(args);

            if (n.Data is EntityPart)
            {
                CommandDisconnectToolpath.Apply(new List<LinkListNode<Entity>> { n }, onlyreconnect);
                return TypeT.T;
            }
            return null;
        }

        #region Images
        /// <summary>
        /// Arguments are the image path, the insertion point, the angle in degrees, then an
        /// optional width and an optional height, each an int or a double. Returns the new image
        /// entity node, or nil if the gate check or the file-existence check fails.
        /// </summary>
        object LISPInsertImage(LispEngine L, Cons args)
        {
            // CoreAPI.clu is checked with the value from ad.ajm.jyd(). A false result ends the
            // call before any argument is read.
            if (!CoreAPI.clu(ad.ajm.jyd()))
                return null;

            string path = ad.ajm.dkb();
            L.GetStringArg(ref args, ref path);
            Point2d pos = GetPointArg(L, ref args, false, true);
            double angle = 0;
            L.GetNumberArg(ref args, ref angle);
            angle = (double)angle * Calc.DegToRad;

            // The value -1 marks a size as not given. Later only values above zero count, so zero
            // or a negative number also means "not given".
            double width = -1;
            double height = -1;
            if (args != null)
            {
                Object o = null;
                L.GetArg(ref args, ref o, true);
                // Any value that is neither an int nor a double, nil included, leaves the width
                // unset. This lets a script skip the width and still give a height.
                if (o is int)
                {
                    int w = (int)o;
                    width = (double)w;
                }
                else if (o is double)
                {
                    width = (double)o;
                }
            }
            if (args != null)
            {
                Object o = null;
                L.GetArg(ref args, ref o, true);
                if (o is int)
                {
                    int h = (int)o;
                    height = (double)h;
                }
                else if (o is double)
                {
                    height = (double)o;
                }
            }


            L.CheckArgSentinel(args);

            if (!File.Exists(path))
                return null;

            Bitmap bitmap = new Bitmap(path);
            // Millimetres per pixel come from the bitmap's DPI. At 96 DPI one pixel is 25.4/96,
            // about 0.2646 mm, so a 960-pixel-wide image is about 254 mm wide.
            double pixwidth = 25.4 / (double)bitmap.HorizontalResolution;
            double pixheight = 25.4 / (double)bitmap.VerticalResolution;

            EntityImage ei = new EntityImage(bitmap, 0, 0, 0, pixwidth, pixheight);

            // The natural size is read back from the entity's extents, so the scale factors below
            // are ratios against the size the image really has.
            Extents2d ext = ei.Extents;
            pixwidth = ext.Width;
            pixheight = ext.Height;


            // With both sizes given, the image is stretched to exactly those sizes. With one size
            // given, the aspect ratio is kept: a natural 200x100 image with only width 50 gets
            // height (100/200)*50 = 25. With neither, the scale stays 1.
            if (width > 0 && height > 0)
            {
                pixwidth = width;
                pixheight = height;
            }
            else if (width > 0)
            {
                pixheight = (pixheight / pixwidth) * width;
                pixwidth = width;
            }
            else if (height > 0)
            {
                pixwidth = (pixwidth / pixheight) * height;
                pixheight = height;
            }

            // The order matters. Scaling and rotation act about the origin while the image still
            // sits at 0,0, and the translation comes last. Translating first would also scale and
            // rotate the insertion offset.
            ei.Transform(Matrix2d.CreateScaling(pixwidth / ext.Width, pixheight / ext.Height));
            if (angle != 0)
                ei.Transform(Matrix2d.CreateRotation(angle));
            ei.Transform(Matrix2d.CreateTranslation(pos.x, pos.y));

            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ei);
        }
        #endregion


        /// <summary>
        /// Saves the current material only when CamAPI.GetMatMac reports success. Arguments are
        /// ignored and nil is always returned.
        /// </summary>
        object LISPSaveMat(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 ma;
            if(CamAPI.GetMatMac(out m, out ma))
                m.Save();
            return null;
        }
        /// <summary>
        /// Same as LISPSaveMat, but saves the current machine.
        /// </summary>
        object LISPSaveMac(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 ma;
            if (CamAPI.GetMatMac(out m, out ma))
                ma.Save();
            return null;
        }

        /// <summary>
        /// Reads a machine property chosen by its LISPName attribute. The requested name is trimmed
        /// and upper-cased, and compared with the upper-cased attribute name, so case never
        /// matters.
        /// </summary>
        object LISPGetMacVar(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 ma;
            CamAPI.GetMatMacOrDefault(out m, out ma);
            string varname = ad.ajm.dkb();
            L.GetStringArg(ref args, ref varname);
            varname = varname.Trim().ToUpperInvariant();
            L.CheckArgSentinel(args);

            // GetProperties returns the public properties of the runtime type, so tagged
            // properties declared on a derived machine type are found too.
            System.Reflection.PropertyInfo[] props = ma.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo pr in props)
            {
                LISPNameAttribute lispName = (LISPNameAttribute)(pr.GetCustomAttribute(typeof(LISPNameAttribute)));
                // Only the attribute's name is matched, never the C# property name. The first
                // matching property wins.
                if (lispName != null && lispName.Name.ToUpperInvariant() == varname)
                {
                    Object o = pr.GetValue(ma);
                    // Bool properties become Lisp truth: true gives T and false gives nil. A false
                    // flag and an unknown name therefore both read as nil.
                    if (o is bool)
                    {
                        bool val = (bool)o;
                        if (!val)
                            return null;
                        return TypeT.T;
                    }
                    return pr.GetValue(ma);
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup and bool mapping as LISPGetMacVar, applied to the current material.
        /// </summary>
        object LISPGetMatVar(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 ma;
            CamAPI.GetMatMacOrDefault(out m, out ma);
            string varname = ad.ajm.dkb();
            L.GetStringArg(ref args, ref varname);
            varname = varname.Trim().ToUpperInvariant();
            L.CheckArgSentinel(args);

            System.Reflection.PropertyInfo[] props = m.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo pr in props)
            {
                LISPNameAttribute lispName = (LISPNameAttribute)(pr.GetCustomAttribute(typeof(LISPNameAttribute)));
                if (lispName != null && lispName.Name.ToUpperInvariant() == varname)
                {
                    Object o = pr.GetValue(m);
                    if (o is bool)
                    {
                        bool val = (bool)o;
                        if (!val)
                            return null;
                        return TypeT.T;
                    }
                    return pr.GetValue(m);

                }
            }
            return null;
        }

        /// <summary>
        /// Sets a material property chosen by its LISPName attribute, matched as in the getters.
        /// Bool properties take Lisp truth: any non-nil value stores true and nil stores false.
        /// Other properties receive the Lisp value unconverted, so its runtime type must be
        /// assignable to the property type, or PropertyInfo.SetValue throws ArgumentException.
        /// </summary>
        object LISPSetMatVar(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 ma;
            CamAPI.GetMatMacOrDefault(out m, out ma);
            string varname = ad.ajm.dkb();
            L.GetStringArg(ref args, ref varname);
            varname = varname.Trim().ToUpperInvariant();

            Object value = null;
            L.GetArg(ref args, ref value, true);

            System.Reflection.PropertyInfo[] props = m.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo pr in props)
            {
                LISPNameAttribute lispName = (LISPNameAttribute)(pr.GetCustomAttribute(typeof(LISPNameAttribute)));
                // The first tagged property whose name matches is written. The loop stops there.
                if (lispName != null && lispName.Name.ToUpperInvariant() == varname)
                {
                    // Special case for bools
                    if (pr.PropertyType == typeof(bool))
                        pr.SetValue(m, value != null);
                    else
                        pr.SetValue(m, value);
                    // T means the name matched and the value was stored. Nil means no property
                    // carries that name.
                    return TypeT.T;
                }
            }
            return null;
        }

        /// <summary>
        /// Same as LISPSetMatVar, including the bool rule, applied to the current machine.
        /// </summary>
        object LISPSetMacVar(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 ma;
            CamAPI.GetMatMacOrDefault(out m, out ma);
            string varname = ad.ajm.dkb();
            L.GetStringArg(ref args, ref varname);
            varname = varname.Trim().ToUpperInvariant();

            Object value = null;
            L.GetArg(ref args, ref value, true);

            System.Reflection.PropertyInfo[] props = ma.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo pr in props)
            {
                LISPNameAttribute lispName = (LISPNameAttribute)(pr.GetCustomAttribute(typeof(LISPNameAttribute)));
                if (lispName != null && lispName.Name.ToUpperInvariant() == varname)
                {
                    // Special case for bools
                    if (pr.PropertyType == typeof(bool))
                        pr.SetValue(ma, value != null);
                    else
                        pr.SetValue(ma, value);
                    return TypeT.T;
                }
            }
            return null;
        }


        /// <summary>
        /// Takes three numbers, hands them in order to Calc.AccelTime and multiplies the result by
        /// 0.001, so 2500 becomes 2.5. This is the same scaling that the rotary variants mark as
        /// seconds.
        /// </summary>
        object LISPCam4Linear(LispEngine L, Cons args)
        {
            double cutLen = 0, spaceLen = 0, acc = 0;
            L.GetNumberArg(ref args, ref cutLen);
            L.GetNumberArg(ref args, ref spaceLen);
            L.GetNumberArg(ref args, ref acc);
            L.CheckArgSentinel(args);
            return Calc.AccelTime(cutLen, spaceLen, acc) * 0.001;
        }

        /// <summary>
        /// Before the call, the first argument is converted from radians to degrees and the second
        /// is multiplied by 60. For example, π/2 enters as 90 and 3 enters as 180.
        /// </summary>
        object LISPCam4Rotate(LispEngine L, Cons args)
        {
            double cutLen = 0, spaceLen = 0, acc = 0;
            L.GetNumberArg(ref args, ref cutLen);
            L.GetNumberArg(ref args, ref spaceLen);
            L.GetNumberArg(ref args, ref acc);
            L.CheckArgSentinel(args);
            return Calc.AccelTime(cutLen * Calc.RadToDeg, spaceLen * 60, acc) * 0.001; // In seconds
        }

        /// <summary>
        /// Computes the same time as LISPCam4Rotate, then returns acc*time/2, capped at the
        /// unscaled second argument.
        /// </summary>
        object LISPCam4RotateMaxFeed(LispEngine L, Cons args)
        {
            double cutLen = 0, spaceLen = 0, acc = 0;
            L.GetNumberArg(ref args, ref cutLen);
            L.GetNumberArg(ref args, ref spaceLen);
            L.GetNumberArg(ref args, ref acc);
            L.CheckArgSentinel(args);
            double time = Calc.AccelTime(cutLen * Calc.RadToDeg, spaceLen * 60, acc) * 0.001; // In seconds
            // Example: with acc 100 and time 0.4 this is 20. If the second argument were 15, the
            // cap below would return 15.
            double max = acc * time * 0.5; 

            if (max > spaceLen) // In feed units
                max = spaceLen;
            return max;
        }



        /// <summary>
        /// Arguments are a part entity, a contour index into the part definition's geometry, and a
        /// quality number. A nil or non-part entity returns nil before the other two arguments are
        /// read.
        /// </summary>
        object LISPSetPartQuality(LispEngine L, Cons args)
        {
            int geomIndex = 0;
            int qual = 0;
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            if (n == null)
                return null;
            if (!(n.Data is EntityPart))
                return null;
            L.GetIntArg(ref args, ref geomIndex);
            L.GetIntArg(ref args, ref qual);
            L.CheckArgSentinel(args);

            foreach(PartPoint pp in (n.Data as EntityPart).Part.Part.Geometry[geomIndex])
            {
                // The cast binds before the subtraction, so this is the enum value one below qual:
                // a script value of 3 stores (Quality)2.
                pp.Quality = (Quality)qual-1;
            }
            return TypeT.T;
        }
        /// <summary>
        /// Returns one new poly entity per contour of the part definition. Each is wrapped in a new
        /// LinkListNode that is not added to any drawing.
        /// </summary>
        object LISPPartGeometry(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            if (n == null)
                return null;
            if (!(n.Data is EntityPart))
                return null;
            L.CheckArgSentinel(args);
            EntityPart ep = n.Data as EntityPart;

            List<Object> geomElems = new List<Object>();
            // The part's matrix is not applied, so these polys are in part coordinates.
            // LISPPartBevelGeometry, by contrast, transforms its points.
            foreach (PartPoly pp in ep.Part.Part.Geometry)
            {
                LinkListNode<Entity> pnode = new LinkListNode<Entity>();
                pnode.Data = new EntityPoly(pp.ToPoly());
                geomElems.Add(pnode);
            }
            return LispEngine.ArrayToList(geomElems);
        }
        /// <summary>
        /// Returns one list per contour. Each point appears as (x y bulge angle): x and y are
        /// mapped into drawing coordinates by the part matrix, the bulge is taken as stored, and
        /// the bevel angle is in degrees.
        /// </summary>
        object LISPPartBevelGeometry(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            if (n == null)
                return null;
            if (!(n.Data is EntityPart))
                return null;
            double tableHeight = 0;
            L.GetNumberArg(ref args, ref tableHeight);

            L.CheckArgSentinel(args);
            EntityPart ep = n.Data as EntityPart;

            List<Object> geomElems = new List<Object>();
            foreach (PartPoly pp in ep.Part.Part.Geometry)
            {
                List<Object> polyData = new List<Object>();
                foreach (PartPoint pt in pp)
                {
                    Point2d tpt = new Point2d(pt.X, pt.Y);
                    tpt.Transform(ep.Matrix);
                    double x = tpt.x;
                    double y = tpt.y;

                    double bulge = pt.Bulge;

                    // A bottom bevel takes precedence over a top bevel and is reported negated. A
                    // 30° bottom bevel reads -30, a 30° top bevel reads 30, and no bevel reads 0.
                    double bevAngle = 0;
                    if (pt.Chamfer.HasBottomBevel)
                        bevAngle = -pt.Chamfer.AngleBottom;
                    else if (pt.Chamfer.HasTopBevel)
                        bevAngle = pt.Chamfer.AngleTop;

                    List<Object> ptData = new List<object>();
                    ptData.Add(x);
                    ptData.Add(y);
                    ptData.Add(bulge);
                    ptData.Add(bevAngle * Calc.RadToDeg);

                    polyData.Add(ptData);
                }
                geomElems.Add(polyData);
            }
            return LispEngine.ArrayToList(geomElems);
        }
        /// <summary>
        /// Merges the selected entities into one region, offsets it by the given distance, and
        /// replaces the selection with plain lines, arcs and circles.
        /// </summary>
        object LISPBertOffset(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> nodes = GetEntitiesArg(L, ref args);
            double ofs = 0;
            L.GetNumberArg(ref args, ref ofs);

            Region2d reg = new Region2d();
            foreach (LinkListNode<Entity> n in nodes)
            {
                reg.Add(n.Data.ToRegion());
            }
            // Join2d chains the separate pieces into connected polylines, so touching lines and
            // arcs become one contour before the region is normalized and offset.
            Join2d j = new Join2d();
            foreach (Poly2d p in reg)
            {
                j.Add(p);
            }
            reg = j.Compute();
            reg.Normalize();

            reg = reg.OffsetUnion(ofs);

            List<Object> ents = new List<object>();
            foreach (Poly2d p in reg)
            {
                Circle2d ci;
                // A closed result that is circular becomes a single circle entity. Every other
                // result is emitted edge by edge as lines or arcs, so no polyline entities are
                // produced.
                if (p.Closed && p.IsCircular(out ci))
                {
                    ents.Add(CadAPI.AddCircle(ci, CadColor.Foreground));
                }
                else
                {
                    foreach (Arc2d a in p)
                    {
                        if (a.Linear)
                            ents.Add(CadAPI.AddLine(a.Start, a.End, CadColor.Foreground));
                        else
                            ents.Add(CadAPI.AddArc(a, CadColor.Foreground));
                    }
                }
            }
            // The inputs are erased only after all new entities have been added.
            CoreAPI.CurrentDrawing.EraseEntities(nodes);
            return LispEngine.ArrayToList(ents);
        }

        /// <summary>
        /// Turns a tool position into two rotary angles, returned as (C B) in degrees. Arguments
        /// are toolx, tooly and an optional reference angle toolAngle, which is used in radians
        /// when choosing the turning direction below.
        /// </summary>
        object LISPABTORA(LispEngine L, Cons args)
        {
            double toolx = 0, tooly = 0, toolAngle = 0;
            L.GetNumberArg(ref args, ref toolx);
            L.GetNumberArg(ref args, ref tooly);
            if (args != null)
                L.GetNumberArg(ref args, ref toolAngle);
            CheckArgSentinel(args);
            
            Material2 m;
            Machine2 ma;
            CamAPI.GetMatMacOrDefault(out m, out ma);

            HeadDefinition hd = ma.HeadDef;
            double rx = 0;
            // HeadPos is used only when the machine has no explicit HeadDef. Values 1, 2 and 3
            // turn the tool vector 90°, 180° and 270° about Z; any other value leaves it unturned.
            if (hd == null)
            {
                hd = ma.GetHeadDefinition();
                int pos = ma.HeadPos;
                if (pos == 1)
                    rx = 90;
                else if (pos == 2)
                    rx = 180;
                else if (pos == 3)
                    rx = 270;
            }
            Vector3d tvec = hd.GetToolVector(toolx, tooly);
            tvec.Normalize();
            tvec.RotateZ(rx*Calc.DegToRad);

            Vector2d vec2 = new Vector2d(tvec.x, tvec.y);
            // Calc B and C
            double toolB = Math.PI - Vector3d.ZAxis.Angle(tvec);
            double a = vec2.Angle;
            double toolC = a;
            // The sign of B depends on the side: a positive tooly makes it negative.
            if (tooly > 0)
                toolB = -toolB;

            // align to a;
            toolC = toolC * Calc.RadToDeg;
            // toolx is compared in degrees here. C is shifted by whole turns until it lies within
            // 180° of toolx. For example, C = -170° with toolx = 350° becomes 190°, since 350 -
            // 190 = 160.
            if (toolC < toolx)
            {
                while(Math.Abs(toolx-toolC) > 180)
                    toolC += 360;
            }
            else
            {
                while (Math.Abs(toolC- toolx) > 180)
                    toolC -= 360;
            }            
            toolC = toolC * Calc.DegToRad;

            // c1 and c2 are the counter-clockwise and clockwise angular differences from toolAngle
            // to C. The smaller one is applied to toolAngle, so the returned C is measured from
            // the reference angle.
            double c1 = Calc.AngularDifferance(toolAngle, toolC, DALVEREX.Genamo.Direction.CCW);
            double c2 = Calc.AngularDifferance(toolAngle, toolC, DALVEREX.Genamo.Direction.CW);

            if (c1 < c2)
                toolC = toolAngle + c1;
            else
                toolC = toolAngle - c2;

            return LispEngine.ArrayToList(new List<Object>() { toolC * Calc.RadToDeg, toolB * Calc.RadToDeg });
        }

        /// <summary>
        /// Returns a new nest object that the other nest functions take as their first argument. An
        /// optional number goes to its constructor, or -1 when omitted. Nil is returned if
        /// CoreAPI.clu rejects the value from ad.ajm.dvd().
        /// </summary>
        object LispNESTCreate(LispEngine L, Cons args)
        {
            if (!CoreAPI.clu(ad.ajm.dvd()))
                return null;

            double time = -1;
            if (args != null)
                L.GetNumberArg(ref args, ref time);
            L.CheckArgSentinel(args);
            

            return new NestCNSMelbelia.LISPMelbelia(time);
        }

        /// <summary>
        /// Arguments are the nest object, a key string and a value. Returns T when the nest's Set
        /// accepts the pair, and nil otherwise.
        /// </summary>
        object LispNESTSet(LispEngine L, Cons args)
        {
            string key = ad.ajm.dkb();
            Object val = null;
            Object opt = null;
            L.GetArg(ref args, ref opt, true);
            L.GetStringArg(ref args, ref key);
            L.GetArg(ref args, ref val, true);
            L.CheckArgSentinel(args);

            // A direct cast, so a non-nil first argument of another type throws
            // InvalidCastException. Nil passes the cast and returns nil.
            NestCNSMelbelia.LISPMelbelia n = (NestCNSMelbelia.LISPMelbelia)opt;
            if (n == null)
                return null;

            if (n.Set(key, val))
                return TypeT.T;
            return null;
        }

        /// <summary>
        /// Adds a part entity to the nest. Quantity, filler, rotation, mirror, priority and
        /// use-holes start from the part definition's own settings. Any trailing arguments override
        /// them in that order, so a script can give only a quantity and keep the rest.
        /// </summary>
        object LispNESTAddPart(LispEngine L, Cons args)
        {
            Object opt = null;
            L.GetArg(ref args, ref opt, true);
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            if (n == null)
                return null;
            if (!(n.Data is EntityPart))
                return null;
            NestCNSMelbelia.LISPMelbelia nest = (NestCNSMelbelia.LISPMelbelia)opt;
            if (nest == null)
                return null;

            PartDef d = (n.Data as EntityPart).Part.Part;
            int quantity = d.Quantity;
            int filler = d.Filler;
            int rot = (int)d.Rot;
            bool mirror = d.Mirror;
            int priority = (int)d.Priority;
            bool useHoles = d.UseHoles;

            // Each optional argument is read only while arguments remain, so a prefix of the list
            // can be given; there is no way to skip one in the middle.
            if (args != null)
                L.GetIntArg(ref args, ref quantity);
            if (args != null)
                L.GetIntArg(ref args, ref filler);
            if (args != null)
                L.GetIntArg(ref args, ref rot);
            if (args != null)
                mirror = GetBoolArg(L, ref args);
            if (args != null)
                L.GetIntArg(ref args, ref priority);
            if (args != null)
                useHoles = GetBoolArg(L, ref args);
            L.CheckArgSentinel(args);


            // Rotation and priority are passed as ints cast to the nest's enums, so script values
            // follow those enums' numbering.
            if (nest.AddPart(n, quantity, filler, (NestCNSMelbelia.RotSteps)rot, mirror, (NestCNSMelbelia.PriorityEnum)priority, useHoles))
                return TypeT.T;
            return null;
        }

        /// <summary>
        /// Arguments are the nest object and a sheet entity. Any other entity type returns nil.
        /// </summary>
        object LispNESTAddSheet(LispEngine L, Cons args)
        {
            Object opt = null;
            L.GetArg(ref args, ref opt, true);
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            if (n == null)
                return null;
            if (!(n.Data is EntitySheet))
                return null;
            NestCNSMelbelia.LISPMelbelia nest = (NestCNSMelbelia.LISPMelbelia)opt;
            if (nest == null)
                return null;

            L.CheckArgSentinel(args);

            if (nest.AddSheet(n))
                return TypeT.T;
            return null;
        }


        /// <summary>
        /// Arguments are the nest object, a threshold and an optional iteration count (0 when
        /// absent). Returns the nest result as a list of sublists, or nil when the run returns
        /// null.
        /// </summary>
        object LispNESTRun(LispEngine L, Cons args)
        {
            double threshold = 0;
            Object opt = null;
            L.GetArg(ref args, ref opt, true);
            L.GetNumberArg(ref args, ref threshold);
            int iters = 0;
            if (args != null)
                L.GetIntArg(ref args, ref iters);
            L.CheckArgSentinel(args);

            NestCNSMelbelia.LISPMelbelia nest = (NestCNSMelbelia.LISPMelbelia)opt;
            if (nest == null)
                return null;

            // Each inner list from the run becomes one Lisp sublist, in the order the run produced
            // them.
            List<List<Object>> p = nest.Run(threshold, iters);
            if (p == null)
                return null;

            List<Object> elems = new List<object>();
            foreach (List<object> i in p)
            {
                elems.Add(LispEngine.ArrayToList(i));
            }

            return LispEngine.ArrayToList(elems);
        }

        /// <summary>
        /// Passes the entities, an optional second entity list and an optional flag to the nest
        /// command's Apply. The choices list stays null and the flag false when they are omitted.
        /// Always returns nil.
        /// </summary>
        object LispNESTOpen(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> ents = GetEntitiesArg(L, ref args);
            List<LinkListNode<Entity>> choices = null;
            bool choice = false;
            if (args != null)
            {
                choices = GetEntitiesArg(L, ref args);
                if (args != null)
                {
                    choice = GetBoolArg(L, ref args);
                }
            }
            NestCNSMelbelia.CommandMelbelia.Apply(ents, choices, null, false, false, choice);
            return null;

        }

        /// <summary>
        /// The single argument is a nested list: a sheet header (width height offx offy, per the
        /// comment below) followed by a list of part rows. Returns the nester's three-level result
        /// as nested Lisp lists. Nil is returned if CoreAPI.clu rejects the value from
        /// ad.ajm.fnv().
        /// </summary>
        object LispNestRectangles(LispEngine L, Cons args)
        {
            if (!CoreAPI.clu(ad.ajm.fnv()))
                return null;

            // Sheet: width height offx offy
            // Parts: ((filename, qty, spacing, rot, allowMirror))

            List<Object> ar = L.GetListHirearchyArg(ref args, true);
            // The header and the part list are the first two top-level elements; anything after
            // them is not read.
            List<Object> sheetHdr = (List<Object>)ar[0];
            List<Object> partHdr = (List<Object>)ar[1];
            List<List<Object>> parts = new List<List<Object>>();
            foreach (List<Object> ph in partHdr)
            {
                // FILENAME, QTY, SPACING, ROT, ALLOWMIRROR
                List<Object> part = new List<Object>();
                // The row elements are unboxed directly, so quantity and spacing must arrive as
                // doubles and rotation as an int. A Lisp integer in the quantity slot would throw
                // InvalidCastException.
                string fileName = (string)ph[0];
                double qty = (double)ph[1];
                double spacing = (double)ph[2];
                int rot = (int)ph[3];
                // Any non-nil fifth element allows mirroring.
                bool allowMirror = (ph[4] != null);

                part.Add(fileName);
                part.Add(qty);
                part.Add(spacing);
                part.Add(rot);
                part.Add(allowMirror);

                parts.Add(part);
            }

            Fenlatra.Nest.FenlatraRectNest nest = new Fenlatra.Nest.FenlatraRectNest();
            // The four sheet values are unboxed as doubles as well, under the same type rule as
            // the part rows.
            List<List<List<Object>>> res = nest.NestLisp((double)sheetHdr[0], (double)sheetHdr[1], (double)sheetHdr[2], (double)sheetHdr[3], parts);

            List<Object> ob = new List<object>();

            // The nester's result has three levels. The innermost lists are converted here, each
            // middle group is wrapped after its loop, and the outer list last, which keeps the
            // nester's grouping.
            foreach (List<List<Object>> r in res)
            {
                List<Object> res2 = new List<object>();
                foreach (List<Object> o in r)
                {
                    res2.Add(LispEngine.ArrayToList(o));
                }
                
                ob.Add(LispEngine.ArrayToList(res2));
            }

            return LispEngine.ArrayToList(ob);
        }


        /// <summary>
        /// Returns fractional days from the fixed epoch below to now. Because DateTime.Now is used,
        /// the value is in local time and includes the part of the current day, so noon adds 0.5.
        /// </summary>
        object LISPDaysFrom1900ToNow(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            DateTime dt = new DateTime(1900, 1, 1, 0, 0, 0, 0);
            return ((DateTime.Now - dt).TotalDays);
        }

        /// <summary>
        /// Arguments are the selection, the output path, an optional report definition name and
        /// three optional flags for PDF, PNG and JPG output. Builds a report dataset from the
        /// selection and runs it, returning T.
        /// </summary>
        object LISPNewReport(LispEngine L, Cons args)
        {
            string path = ad.ajm.dkb();
            string defreport = ad.ajm.dkb();
            bool pdfOutput = false;
            bool png = false;
            bool jpg = false;
            List<LinkListNode<Entity>> sel = GetEntitiesArg(L, ref args);
            L.GetStringArg(ref args, ref path);

            if (args != null)
                L.GetStringArg(ref args, ref defreport);
            if (args != null)
                pdfOutput = GetBoolArg(L, ref args);
            if (args != null)
                png = GetBoolArg(L, ref args);
            if (args != null)
                jpg = GetBoolArg(L, ref args);
            // A path whose folder does not exist returns nil; the folder is not created.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                return null;
            // The job title is the file name without its extension: a path ending in job42.pdf
            // gives job42.
            string jobtitle = Path.GetFileNameWithoutExtension(path);

            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);

            Dictionary<string, Dictionary<string, DALVEREX.DORROTRA.Report3.MergeFieldFormat>> formats;
            // The dataset and its field formats are created first. The following calls add the
            // selection image, material, machine, parts and sheets to that same dataset, which
            // RunReport then consumes.
            DataSet ds = DALVEREX.DORROTRA.Report3.RunReport3.CreateDataset(out formats);
            // The image of the selection is rendered with a size argument of 2000 and registered
            // with the report data.
            Image img = DALVEREX.DORROTRA.Report3.RunReport3.ReportImage(sel, 2000);
            DALVEREX.DORROTRA.Report3.RunReport3.RegisterReport(ds, img);
            DALVEREX.DORROTRA.Report3.RunReport3.RegisterMaterial(ds);
            DALVEREX.DORROTRA.Report3.RunReport3.RegisterMachine(ds);
            DALVEREX.DORROTRA.Report3.RunReport3.AddParts(ds, sel);
            DALVEREX.DORROTRA.Report3.RunReport3.AddSheets(ds, sel);
            DALVEREX.DORROTRA.Report3.RunReport3.RunReport(jobtitle, path, defreport, ds, formats, pdfOutput, png, jpg, sel);

            return TypeT.T;
        }


        /// <summary>
        /// Returns edge number index of a poly entity as ((x1 y1) (x2 y2) bulge).
        /// </summary>
        object LispGetPolySegment(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            if (n == null)
                return null;
            EntityPoly ep = n.Data as EntityPoly;
            if (ep == null)
                return null;

            int index = 0;
            L.GetIntArg(ref args, ref index);
            L.CheckArgSentinel(args);

            Poly2d p = ep.Poly;
            // Valid indices run from 0 to EdgeCount-1. Anything outside that range, like a nil or
            // non-poly entity, gives nil.
            if (index < 0 || index >= p.EdgeCount)
                return null;

            Arc2d a = p.Arc(index);

            // Each point is a two-element Lisp list built from Cons cells, matching the point
            // format used by ToLispPoint.
            Cons start = new Cons(a.X1, new Cons(a.Y1));
            Cons end = new Cons(a.X2, new Cons(a.Y2));
            return new Cons(start, new Cons(end, new Cons(a.Bulge)));
        }

        /// <summary>
        /// Intersects segment a-b with segment c-d, or the infinite lines through them when the
        /// optional fifth argument is true. Returns (x y), or nil when the called routine leaves
        /// the result null.
        /// </summary>
        private object LISPInters(LispEngine L, Cons args)
        {
            Point2d a = GetPointArg(L, ref args, false, true);
            Point2d b = GetPointArg(L, ref args, false, true);
            Point2d c = GetPointArg(L, ref args, false, true);
            Point2d d = GetPointArg(L, ref args, false, true);
            bool lines = false;
            if (args != null)
                lines = GetBoolArg(L, ref args);
            L.CheckArgSentinel(args);

            Point2d res = null;
            // In line mode, crossings beyond the given endpoints are found as well.
            if (lines)
            {
                Intersect2d.LineLine(new Line2d(a, b), new Line2d(c, d), out res);
            }
            else
            {
                Intersect2d.SegmentSegment(new Line2d(a, b), new Line2d(c, d), out res);
            }
            if (res == null)
                return res;

            return new Cons(res.X, new Cons(res.Y));
        }

        /// <summary>
        /// Passes the engine and the untouched argument list straight to NCLisp2, which does all
        /// the work.
        /// </summary>
        object LISPPointSort(LispEngine L, Cons args)
        {
            return NCLisp2.LISPPointSort(L, args);
        }

        /// <summary>
        /// Opens the spiral marking routine. Arguments are ignored and nil is returned.
        /// </summary>
        object LispMarkingSpiral(LispEngine L, Cons args)
        {
            DALVEREX.DORROTRA.SpecialApp.MarkingSpiral.SpiralForm.SpiralMarking();
            return null;
        }
        /// <summary>
        /// Takes density, thickness and a third number, and returns (bn vl tl) from the cutting-lab
        /// calculation.
        /// </summary>
        object LISPNewFormula(LispEngine L, Cons args)
        {
            double density = 0;
            double thc = 0;
            double swa = 0;
            L.GetNumberArg(ref args, ref density);
            L.GetNumberArg(ref args, ref thc);
            L.GetNumberArg(ref args, ref swa);


            CommandCuttingLAB cmd = new CommandCuttingLAB();
            double bn, vl, tl;
            // The argument order changes here: the routine receives thickness, the third number,
            // then density.
            cmd.BosseData(thc, swa, density, out bn, out vl, out tl);

            return LispEngine.ArrayToList(new List<Object>() { bn, vl, tl });
        }

        /// <summary>
        /// Joins collinear lines that meet end to end, drops results shorter than the minimum
        /// length (default 0.01), draws the results as new lines and erases the whole selection.
        /// Non-line entities in the selection are erased as well, without being redrawn.
        /// </summary>
        object LISPCleanMerge(LispEngine L, Cons args)
        {
            double minlength = 0.01;
            List<LinkListNode<Entity>> entities = GetEntitiesArg(L, ref args);
            L.GetNumberArg(ref args, ref minlength);
            L.CheckArgSentinel(args);


            List<Line2d> lines = new List<Line2d>();
            int col = CadColor.CurrentColor;
            
            foreach (LinkListNode<Entity> n in entities)
            {
                if (n.Data is EntityLine)
                {
                    // Each line overwrites col, so every new line gets the colour of the last line
                    // in the selection. With no lines, the current colour is used.
                    col = n.Data.Color;
                    lines.Add((n.Data as EntityLine).Line);
                }
            }
            List<Object> ent = new List<object>();
            foreach(Line2d l in RemoveAndMerge(lines, minlength))
            {

                ent.Add(CadAPI.AddLine(l, col));
            }
            
            CoreAPI.CurrentDrawing.EraseEntities(entities);
            return LispEngine.ArrayToList(ent);
        }

        /// <summary>
        /// Consumes the input list. It repeatedly tries to merge the first line with any later
        /// line, appends a merged line to the back so it can merge again, and moves a line that
        /// merges with nothing to the result. Each merge shortens the list by one, so the loop
        /// ends. Example: (0,0)-(1,0), (1,0)-(2,0) and (5,5)-(6,5) give (5,5)-(6,5) first, then
        /// (0,0)-(2,0).
        /// </summary>
        List<Line2d> RemoveAndMerge(List<Line2d> lines, double minlength)
        {
            List<Line2d> res = new List<Line2d>();
            while(lines.Count > 0)
            {
                bool merged = false;
                for(int offset = 1; offset < lines.Count; offset ++)
                {
                    Line2d l = AppendLine(lines[0], lines[offset]);
                    if (l != null)
                    {
                        // Merge and add
                        lines.RemoveAt(offset);
                        // The later index is removed first so that index 0 still points at the
                        // first line; offset is always at least 1.
                        lines.RemoveAt(0);
                        lines.Add(l);
                        merged = true;
                        break;
                    }
                }
                // A line that merges with nothing is final, because every line still in the list
                // has already been tried against it.
                if (!merged)
                {
                    res.Add(lines[0]);
                    lines.RemoveAt(0);
                }
            }
            // The length filter runs only after all merging, so short pieces can still combine
            // into a line long enough to keep.
            List<Line2d> res2 = new List<Line2d>();
            foreach (Line2d l in res)
            {
                if (l.Length >= minlength)
                    res2.Add(l);
            }
            return res2;
        }

        /// <summary>
        /// Returns the line spanning both inputs when an endpoint of one lies within 1E-6 of an
        /// endpoint of the other and the shared point lies within 1E-4 of the spanning line.
        /// Otherwise it returns null. Example: (0,0)-(1,0) and (1,0)-(2,0.00005) span
        /// (0,0)-(2,0.00005), which passes about 2.5E-5 from (1,0), so they merge.
        /// </summary>
        Line2d AppendLine(Line2d l1, Line2d l2)
        {
            if (l1.End.Distance(l2.Start) < 1E-6)
            {
                Line2d newl = new Line2d(l1.Start, l2.End);
                // The distance test is what rejects lines that touch at an angle: a corner point
                // lies far from the line joining the two outer ends.
                if (newl.Distance(l1.End) < 1E-4)
                    return newl;
            }
            else if (l1.End.Distance(l2.End) < 1E-6)
            {
                Line2d newl = new Line2d(l1.Start, l2.Start);
                if (newl.Distance(l1.End) < 1E-4)
                    return newl;
            }
            else if (l1.Start.Distance(l2.Start) < 1E-6)
            {
                Line2d newl = new Line2d(l2.End, l1.End);
                if (newl.Distance(l1.Start) < 1E-4)
                    return newl;
            }
            else if (l1.Start.Distance(l2.End) < 1E-6)
            {
                Line2d newl = new Line2d(l2.Start, l1.End);
                if (newl.Distance(l1.Start) < 1E-4)
                    return newl;
            }
            return null;
        }



        /// <summary>
        /// Collapses overlapping collinear lines into single lines, draws the results in the colour
        /// of the last line in the selection, and erases the whole selection.
        /// </summary>
        object LISPRemoveOverlap(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> entities = GetEntitiesArg(L, ref args);
            List<Line2d> lines = new List<Line2d>();
            int col = CadColor.CurrentColor;
            foreach (LinkListNode<Entity> n in entities)
            {
                if (n.Data is EntityLine)
                {
                    col = n.Data.Color;
                    lines.Add((n.Data as EntityLine).Line);
                }
            }
            List<Object> res = new List<object>();
            foreach (Line2d l in RemoveOverlap(lines))
            {
                res.Add(CadAPI.AddLine(l, col));

            }
            
            CoreAPI.CurrentDrawing.EraseEntities(entities);
            return LispEngine.ArrayToList(res);


        }

        /// <summary>
        /// Consumes the input. It uses the same take-first, scan-the-rest loop as RemoveAndMerge,
        /// but pairs are combined by MergeTwoLines. Each success removes two lines and adds back at
        /// most one, so the list shrinks and the loop ends.
        /// </summary>
        List<Line2d> RemoveOverlap(List<Line2d> lines)
        {
            List<Line2d> result = new List<Line2d>();
            while (lines.Count > 0)
            {
                bool cont = false;
                for (int i = 1; i < lines.Count; i++)
                {
                    List<Line2d> shortened = MergeTwoLines(lines[0], lines[i]);
                    if (shortened.Count > 0)
                    {
                        lines.RemoveAt(i);
                        lines.RemoveAt(0);
                        for (int k = 0; k < shortened.Count; k++)
                        {
                            // A merged piece of length 1E-4 or less is dropped rather than put
                            // back into the list.
                            if (shortened[k].Length > 1E-4)
                                lines.Add(shortened[k]);
                        }
                        cont = true;
                        break;
                    }
                }
                if (!cont)
                {
                    result.Add(lines[0]);
                    lines.RemoveAt(0);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps l2's endpoints onto l1's parameter (0 at l1.Start, 1 at l1.End). If l2 lies within
        /// 0.05 of l1's infinite line and the two overlap or touch, it returns the one line
        /// covering both; otherwise it returns an empty list.
        /// </summary>
        List<Line2d> MergeTwoLines(Line2d l1, Line2d l2)
        {
            List<Line2d> res = new List<Line2d>();
            // Lines of length 1E-6 or less never merge.
            if (l1.Length <= 1E-6 || l2.Length <= 1E-6)
                return res;

            // 0.05 is an absolute distance in drawing units, much looser than the 1E-6 endpoint
            // tolerance in AppendLine. Both endpoints of l2 must be within it.
            double threshold = 0.05;
            if (l1.DistanceInfinite(l2.Start) > threshold || l1.DistanceInfinite(l2.End) > threshold)
                return res;

            double param1 = l1.Param(l2.Start);
            double param2 = l1.Param(l2.End);
            // Parameters equal to 0 or 1 within Calc.Equals are snapped, so endpoints that touch
            // fall into the <= and >= cases below and do not sit just outside them.
            if (Calc.Equals(param1, 0))
                param1 = 0;
            if (Calc.Equals(param1, 1))
                param1 = 1;
            if (Calc.Equals(param2, 0))
                param2 = 0;
            if (Calc.Equals(param2, 1))
                param2 = 1;
            // After this, l2.Start has the lower parameter, which the cases below assume.
            if (param2 < param1)
            {
                l2.Reverse();
                Calc.Swap(ref param1, ref param2);
            }
            // param1 <= param2
            if (param1 < 0 && param2 < 0)
                return res;
            // Together with the test above: if both ends of l2 lie before l1.Start, or both lie
            // past l1.End, the lines do not overlap and nothing is merged.
            if (param1 > 1 && param2 > 1)
                return res;

            // l2 starts before l1 and ends inside it. Example: l1 (0,0)-(10,0) and l2 (-3,0)-(4,0)
            // give parameters -0.3 and 0.4, so the result is (-3,0)-(10,0).
            if (param1 < 0 && param2 <= 1)
            {
                res.Add(new Line2d(l2.Start, l1.End));
                return res;
            }
            // l2 starts inside l1 and runs past l1.End, so the result runs from l1.Start to
            // l2.End.
            if (param1 >= 0 && param2 > 1)
            {
                res.Add(new Line2d(l1.Start, l2.End));
                return res;
            }
            // l2 lies entirely within l1, so l1 alone is kept.
            if (param1 >= 0 && param2 <= 1)
            {
                res.Add(new Line2d(l1.Start, l1.End));
                return res;
            }
            // l2 sticks out on both sides of l1, so l2 alone is kept.
            if (param1 <= 0 && param2 >= 1)
            {
                res.Add(new Line2d(l2.Start, l2.End));
                return res;
            }
            return res;
        }

        /// <summary>
        /// Builds a cut order from the entities with CreateCutorderRaw and returns its node after
        /// calling Uncache on the new entity. Returns nil if no cut order was created.
        /// </summary>
        object LISPCutOrderRaw(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);

            List<LinkListNode<Entity>> n= GetEntitiesArg(L, ref args);
            L.CheckArgSentinel(args);

            LinkListNode<Entity> co = CommandCutorder.CreateCutorderRaw(n);
            if (co == null)
                return null;
            
            	
            co.Data.Uncache();

            return co;
        }

        /// <summary>
        /// Builds a new EntityPart from the old one with a new PartInstance made from the old
        /// instance, clears that instance's operations and re-adds Copy() of each original
        /// operation. It then swaps the node in the current drawing and returns the replacement
        /// node. ConvertRapids edits operations only through this replacement.
        /// </summary>
        static LinkListNode<Entity> ReplacePart(LinkListNode<Entity> n)
        {
            EntityPart e = (n.Data as EntityPart);
            EntityPart ep = new EntityPart(e);
            ep.Part = new PartInstance(e.Part, true);
            ep.Part.OperationsClear();
            foreach(Object p in e.Part.Operations)
            {
                PrepBase pb = (p as PrepBase).Copy();
                ep.Part.OperationsAddRaw(pb);
                // The copied operation is pointed at the new instance's part definition after it
                // has been added.
                pb.Part = ep.Part.Part;
            }
            ep.Part.Uncache();
            return CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, n, ep);
        }

        /// <summary>
        /// Opens the rapid conversion form. Returns nil.
        /// </summary>
        object LISPConvertRapidsDialog(LispEngine L, Cons args)
        {
            ConvertRapidsForm.Apply();
            return null;
        }

        /// <summary>
        /// Arguments are parts, cut feed, rapid feed and the maximum joining distance. Applies
        /// ConvertRapids to each part with crossing checks off and returns nil.
        /// </summary>
        object LISPConvertRapids(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> nodes = GetParts(L, ref args);
            double cutfeed = 0, rapidfeed = 0, maxdist = 0;
            L.GetNumberArg(ref args, ref cutfeed);
            L.GetNumberArg(ref args, ref rapidfeed);
            L.GetNumberArg(ref args, ref maxdist);
            CheckArgSentinel(args);
            foreach(LinkListNode<Entity> n in nodes)
            {
                ConvertRapids(n, cutfeed, rapidfeed, maxdist);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds a part's cut and point operations into chains. Cut segments keep the cut feed,
        /// and each jump to the next cut becomes a straight segment at the rapid feed. A chain
        /// breaks when a jump is longer than maxdist or, with crossings set, when it would cross an
        /// earlier cut. Each chain is stored in OtherObjects and becomes one cut operation, or a
        /// point operation for a single node.
        /// </summary>
        public static void ConvertRapids(LinkListNode<Entity> n, double cutfeed, double rapidfeed, double maxdist, bool crossings = false)
        {
            // Nil nodes and non-part entities are left untouched.
            if (n == null || !(n.Data is EntityPart))
                return;
            EntityPart ep = n.Data as EntityPart;

            if (ep.Part.OperationsCount <= 0)
                return;
            // Only parts whose first operation is a cut or a point are converted.
            if (!(ep.Part.OperationsGet(0) is PrepCut) && !(ep.Part.OperationsGet(0) is PrepPoint))
                return;
            // The part is replaced by a copy first, and ep is read again from the new node so that
            // all edits below land on the copy.
            n = ReplacePart(n);
            ep = n.Data as EntityPart;
            
            List<PartPoly> polys = new List<PartPoly>();

            // The extents of every cut and point size the 20x20 grid used by the crossing test.
            Extents2d ext = new Extents2d();
            for (int i = 0; i < ep.Part.OperationsCount; i++)
            {
                PrepCut cut = ep.Part.OperationsGet(i) as PrepCut;
                if (cut != null)
                {
                    ext.Append(cut.GetPoly().Extents);
                    continue;

                }
                PrepPoint point = ep.Part.OperationsGet(i)  as PrepPoint;
                if (point != null)
                {
                    ext.Append(point.Pos.Extents);
                    continue;
                }
                    
            }
            GeometryGrid2d<Poly2d> grid = new GeometryGrid2d<Poly2d>(ext, 20, 20);
            // lastCutPoly delays adding each cut to the grid by one step. When the jump into cut i
            // is tested, the grid holds cuts 0 to i-2, so the jump is never tested against the cut
            // it leaves from, which it always touches.
            Poly2d lastCutPoly = null;

            PartPoly poly = new PartPoly();
            for (int i = 0; i < ep.Part.OperationsCount; i++)
            {
                // A point operation always starts a new chain holding just that point. A following
                // cut within maxdist is appended to it through a rapid.
                if (ep.Part.OperationsGet(i) is PrepPoint)
                {
                    if (poly.NodeCount > 0)
                        polys.Add(poly);
                    poly = new PartPoly();
                    poly.Add(new PartPoint((ep.Part.OperationsGet(i) as PrepPoint).Pos));
                    continue;
                }
                
                PrepCut cut = ep.Part.OperationsGet(i) as PrepCut;

                PartPoly cutpoly = new PartPoly(cut.GetPoly(), true);
                // A negative parametric length means the cut runs backward, so the copy is
                // reversed to follow the actual cutting direction.
                if (cut.ParametricLength < 0)
                    cutpoly.Reverse();

                // comparisons.
                if (poly.NodeCount > 0 && poly.End.Distance(cutpoly.Start) > maxdist)
                {
                    // Break
                    polys.Add(poly);
                    // Example with maxdist 5: a cut ending at (0,0) followed by one starting at
                    // (3,4) is 5 away and stays in the chain; one starting at (3,5) is about 5.83
                    // away and starts a new chain.
                    poly = new PartPoly();
                }
                else if (crossings && poly.NodeCount > 0 && IntersectsCut(poly.End, cutpoly.Start, grid))
                {
                    // Break
                    polys.Add(poly);
                    poly = new PartPoly();
                }
                

                // The previous cut enters the grid only after the crossing test for this cut, as
                // described at lastCutPoly.
                if (lastCutPoly != null)
                    grid.Add(lastCutPoly);
                lastCutPoly = cutpoly.ToPoly();
                // The last node of the chain so far gets the rapid feed and a zero bulge, so the
                // segment leaving it toward this cut's start is a straight rapid. For the very
                // first operation, i > 0 skips this.
                if (i > 0 && poly.NodeCount > 0)
                {
                    poly[poly.NodeCount - 1].Feed = poly[poly.NodeCount - 1].Feed2 = rapidfeed;
                    poly[poly.NodeCount - 1].Bulge = 0;
                }

                foreach (PartPoint p in cutpoly)
                {
                    p.Feed = p.Feed2 = cutfeed;
                    poly.Add(p);
                }
                // A closed cut repeats its first point at the end, so the chain returns to where
                // that cut began before the next rapid.
                if (cutpoly.Closed)
                {
                    PartPoint p = new PartPoint(cutpoly[0]);
                    p.Feed = p.Feed2 = cutfeed;
                    poly.Add(p);
                }

            }
            // The last chain is still open when the loop ends, so it is added here.
            if (poly.NodeCount > 0)
                polys.Add(poly);
            // The lead is read from the first cut operation before the operations are cleared.
            Lead ld = default(Lead);
            for (int i = 0; i < ep.Part.OperationsCount; i++)
            {
                PrepCut firstCut = ep.Part.OperationsGet(i) as PrepCut;
                if (firstCut != null)
                {
                    ld = firstCut.Lead;
                    break;
                }
            }
            // Operations are cleared only after the lead was read from them. The new cuts refer to
            // OtherObjects by index.
            ep.Part.OperationsClear();
            foreach (PartPoly p in polys)
            {
                ep.Part.Part.OtherObjects.Add(p);
                // A one-node chain is a point that no cut followed within range, so it becomes a
                // point operation again.
                if (p.NodeCount == 1)
                {
                    PrepPoint pt = new PrepPoint(ep.Part.Part);
                    pt.Pos = p[0];
                    pt.Name = ad.ajm.tgf();
                    pt.Attribute = ad.ajm.fla();
                    ep.Part.OperationsAdd(pt);
                    continue;
                }
                // Count-1 is the chain poly just added to OtherObjects. The range 0 to 1 covers
                // the whole chain, compensation is off, and the lead is the one read above, or
                // default(Lead) if the part had only points.
                PrepCut cut = new PrepCut(ep.Part.Part, CuttingSource.OtherObject, ep.Part.Part.OtherObjects.Count - 1,
                    0, 1, ld, Compensation.Off, ad.ajm.ryd());
                cut.AWJRamping = false;
                ep.Part.OperationsAdd(cut);
            }

            

            ep.Part.Uncache();
        }

        /// <summary>
        /// Tests the straight jump p1-p2 against the cuts stored in grid cells near its extents.
        /// Returns true at the first poly with any intersection point.
        /// </summary>
        static bool IntersectsCut(Point2d p1, Point2d p2, GeometryGrid2d<Poly2d> grid)
        {
            Line2d l = new Line2d(p1, p2);
            foreach (Poly2d p in grid.Collect(l.Extents))
            {
                List<Point2d> pts = new List<Point2d>();
                if (Intersect2d.PolySegment(p, l, pts) > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Arguments are the circle diameter, the width, the height and a layout code. Returns the
        /// circle-nest positions as (x y) pairs, or nil when the list is empty.
        /// </summary>
        object LISPNestCircles(LispEngine L, Cons args)
        {
            double diameter = 0;
            double width = 0;
            double height = 0;
            int layout = 0;
            L.GetNumberArg(ref args, ref diameter);
            L.GetNumberArg(ref args, ref width);
            L.GetNumberArg(ref args, ref height);
            L.GetIntArg(ref args, ref layout);
            L.CheckArgSentinel(args);

            List<Point2d> list = DALVEREX.Nest.CircleNest.CalculateFromLISP(width, height, diameter, layout);

            return ToPointList(list);
        }

        /// <summary>
        /// Lays out each layer's entities side by side along y = 0. The non-text entities of each
        /// layer move so their bounding box's bottom-left corner sits at the right edge of
        /// everything placed so far, plus a 10-unit gap. The layer's text entities are then centred
        /// on a point inside that layer's joined geometry. Returns nil.
        /// </summary>
        object LISPOrganizeLayerAndText(LispEngine L, Cons args)
        {
            // Groups all model-space entities by layer node. Layers are laid out in dictionary
            // enumeration order.
            Dictionary<LinkListNode<Layer>, List<Entity>> ents = new Dictionary<LinkListNode<Layer>, List<DALVEREX.DORROTRA.Entity>>();
            CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data,
                delegate(LinkListNode<Entity> ent)
                {
                    LinkListNode<Layer> l = ent.Data.Layer;
                    if (!ents.ContainsKey(l))
                        ents[l] = new List<DALVEREX.DORROTRA.Entity>();
                    ents[l].Add(ent.Data);
                });
            // pos starts as a zero box at the origin, so the first layer's bottom-left corner
            // lands at (0,0) and every layer's bottom edge stays on y = 0.
            Extents2d pos = new Extents2d(0, 0, 0, 0);
            foreach (KeyValuePair<LinkListNode<Layer>, List<Entity>> p in ents)
            {
                Extents2d ext = new Extents2d();
                List<Entity> nonText = new List<Entity>();
                List<Entity> txt = new List<Entity>();
                foreach (Entity e in p.Value)
                {
                    if (e is EntityText)
                        txt.Add(e);
                    else
                    {
                        nonText.Add(e);
                        ext.Append(e.Extents);
                    }
                }
                // Align extents on bottom left corner
                Vector2d moveTo = new Vector2d(ext.BottomLeft, pos.BottomRight);
                // Example: a first layer spanning (5,5)-(15,10) moves by (-5,-5) to (0,0)-(10,5).
                // pos then grows to right edge 10 and the gap makes it 20, so the next layer's
                // bottom-left corner goes to (20,0).
                Matrix2d mat = Matrix2d.CreateTranslation(moveTo.x, moveTo.y);
                foreach (Entity e in nonText)
                {
                    e.Transform(mat);
                }
                ext.Translate(moveTo);

                // The moved geometry is joined into a region that FindInsidePoint searches.
                Join2d j = new Join2d();
                foreach (Entity e in nonText)
                    j.Add(e.ToPoly());
                Region2d r = j.Compute();
                r.Normalize();
                
                // Text stays where it is when the layer has no other geometry, because there would
                // be no region to place it in.
                if (nonText.Count > 0)
                foreach (Entity e in txt)
                {
                    Point2d center = e.SelectionExtents.Center;
                    // The region does not change between texts, so every text of a layer is
                    // centred on the same point.
                    Point2d insPt = FindInsidePoint(r);
                    Vector2d m = new Vector2d(center, insPt);
                    e.Transform(Matrix2d.CreateTranslation(m.x, m.y));
                    
                }

                pos.Append(ext);
                // The gap is added after the append, so the next layer starts 10 units to the
                // right of this one.
                pos.Right += 10;
            }

            return null;
        }

        /// <summary>
        /// Returns a point for label placement. If the first contour is open, that is its start
        /// point. Otherwise it is the centre of the region's extents if the region contains it,
        /// else the first contained point of a 40x40 grid, else the first contour's start.
        /// </summary>
        Point2d FindInsidePoint(Region2d r)
        {
            Extents2d ext = r.Extents;
            if (!r[0].Closed)
                return r[0].Start;
            int steps = 40;

            if (r.Contains(ext.Center))
                return ext.Center;

            Point2d p = new Point2d();
            for (int i = 0; i < steps; i++)
            {
                // Grid columns run from Left to Right inclusive: i/39 is 0 at the left edge and 1
                // at the right. Each column is scanned bottom to top before moving right.
                p.x = ext.Left + (double)i / (double) (steps - 1) * ext.Width;
                for (int k = 0; k < steps; k++)
                {
                    p.y = ext.Bottom + (double)k / (double)(steps - 1) * ext.Height;
                    if (r.Contains(p))
                        return p;
                }
            }
            return r[0].Start;
        }

        /// <summary>
        /// Returns nil for an empty list, otherwise a list of (x y) pairs in input order.
        /// </summary>
        Cons ToPointList(List<Point2d> pts)
        {
            if (pts.Count <= 0)
                return null;
            List<Object> cp = new List<object>();
            foreach (Point2d pt in pts)
                cp.Add(ToLispPoint(pt));
            return LispEngine.ArrayToList(cp);
        }
        Cons ToLispPoint(Point2d pt)
        {
            return new Cons(pt.x, new Cons(pt.y));
        }

        /// <summary>
        /// Combines the selected parts into one new part. Contours, original polys, other objects
        /// and attached objects are copied with each part's matrix applied. Operations are copied
        /// with their indices shifted past the items already added. The whole selection is then
        /// erased, including entities that are not parts.
        /// </summary>
        object LISPJoinCuts(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> sel = GetEntitiesArg(L, ref args);
            List<EntityPart> parts = new List<EntityPart>();
            foreach (LinkListNode<Entity> n in sel)
            {
                Entity e = n.Data;
                if (e is EntityPart)
                    parts.Add(e as EntityPart);
            }
            if (parts.Count <= 0)
                return null;
            // The overall extents of all transformed contours give the shift that puts the
            // combined geometry's lower-left corner at the origin.
            Extents2d ext = new Extents2d();
            foreach (EntityPart e in parts)
            {
                foreach (PartPoly p in e.Part.Part.Geometry)
                {
                    PartPoly pp = new PartPoly(p, true);
                    pp.Transform(e.Matrix);
                    ext.Append(pp.Extents);
                }
            }
            EntityPart newEp = new EntityPart(new PartInstance(new PartDef()), new Matrix2d());
            Matrix2d transMat = Matrix2d.CreateTranslation(-ext.Left, -ext.Bottom);
            foreach(EntityPart e in parts)
            {
                // The counts before this part's items are added become offsets for its operation
                // indices. If two contours are already present, this part's contour 0 becomes
                // contour 2.
                int geomLen = newEp.Part.Part.Geometry.Count;
                int attachedCount = newEp.Part.Part.AttachedObjects.Count;
                int otherCount = newEp.Part.Part.OtherObjects.Count;
                // Each copied item gets the part's own matrix combined with the shift to the
                // origin.
                Matrix2d m = e.Matrix * transMat;
                foreach(PartPoly p in e.Part.Part.Geometry)
                {
                    PartPoly np = new PartPoly(p, true);
                    np.Transform(m);
                    newEp.Part.Part.Geometry.Add(np);
                    ext.Append(p.Extents);
                }
                foreach(Poly2d p in e.Part.Part.Original)
                {
                    Poly2d np = new Poly2d(p);
                    np.Transform(m);
                    newEp.Part.Part.Original.Add(np);
                }
                foreach(PartPoly p in e.Part.Part.OtherObjects)
                {
                    PartPoly np = new PartPoly(p, true);
                    np.Transform(m);
                    newEp.Part.Part.OtherObjects.Add(np);
                }
                foreach(Entity ent in e.Part.Part.AttachedObjects)
                {
                    Entity nent = ent.Copy();
                    nent.Transform(m);
                    newEp.Part.Part.AttachedObjects.Add(nent);
                }
                foreach(PrepBase prep in e.Part.Operations)
                {
                    PrepBase newp = prep.Copy();
                    newp.Part = newEp.Part.Part;
                    if (newp is PrepCut)
                        (newp as PrepCut).InvalidateCache();
                    // Only these three sources are re-indexed; an operation with any other source
                    // keeps its index.
                    switch(newp.Source)
                    {
                        case CuttingSource.AttachedObject:
                            newp.Index += attachedCount;
                            break;
                        case CuttingSource.Contour:
                            newp.Index += geomLen;
                            break;
                        case CuttingSource.OtherObject:
                            newp.Index += otherCount;
                            break;
                    }
                    newEp.Part.OperationsAdd(newp);
                }
                
            }

            // The entity matrix undoes the shift, so the combined part appears where the originals
            // were.
            newEp.Matrix = transMat.Inverse;

            newEp.Part.Part.VoidPart = parts[0].Part.Part.VoidPart;
            // The zero point is the centre of the new entity's extents, mapped back into part
            // coordinates by the inverse matrix.
            newEp.Part.Part.ZeroPoint = newEp.Extents.Center;
            newEp.Part.Part.ZeroPoint.Transform(newEp.Matrix.Inverse);


            LinkListNode<Entity> ret = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newEp);
            CoreAPI.CurrentDrawing.EraseEntities(sel);
            return ret;

        }

        /// <summary>
        /// Arguments are entities, a quality code and a piercing code. Chains all selected entities
        /// into one polyline, erases them, and adds a void part whose single contour is that
        /// polyline with the quality on every point. The part gets one cut with a zero-size lead
        /// using the piercing type. Returns the new node.
        /// </summary>
        object LISPCutOff(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> sel = GetEntitiesArg(L, ref args);
            int qual = 0;
            int piercing = 0;
            L.GetIntArg(ref args, ref qual);
            L.GetIntArg(ref args, ref piercing);
            Poly2d p = new Poly2d();
            foreach (LinkListNode<Entity> n in sel)
            {
                p.Add(n.Data.ToPoly(), false); // Force adding no matter the geometry
            }
            CoreAPI.CurrentDrawing.EraseEntities(sel);

            Point2d st = p.Start;

            EntityPart ep = new EntityPart(new PartInstance(new PartDef()), Matrix2d.CreateTranslation(st.X, st.Y));
            ep.Part.Part.Name = ad.ajm.jdi();
            ep.Part.Part.VoidPart = true;
            // The geometry is stored relative to the chain's start point, and the part matrix
            // translates it back, so the cut sits where the entities were.
            p.Translate(-st.x, -st.y);
            PartPoly pp = new PartPoly(p, null);
            for (int i = 0; i < pp.NodeCount; i++)
                pp[i].Quality = (Quality)qual;
            ep.Part.Part.Geometry.Add(new PartPoly(pp, true));
            double makeup = 0;
            double advance = 1;
            // Every lead dimension is zero; only the name and the piercing type vary.
            Lead l = new Lead(ad.ajm.sny(), 0, 0, 0, 0, 0, 0, 0, (PiercingType)piercing);

            PrepCut cut = new PrepCut(ep.Part.Part, CuttingSource.Contour, ep.Part.Part.Geometry.Count - 1,
                makeup, advance, l, Compensation.Off, ad.ajm.jdi());
            ep.Part.OperationsAdd(cut);

            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);

        }

        /// <summary>
        /// Arguments are a radius and a quality number. Asks the user for a start point, then
        /// further points until Default ends input or Cancel aborts, previewing the path with its
        /// lead hook. The finished path becomes a void part with one cut, returned as a new node.
        /// </summary>
        object LISPSpecialLeadCut(LispEngine L, Cons args)
        {
            double Radius = 0;
            int geomIndex = 1;

            L.GetNumberArg(ref args, ref Radius);
            L.GetIntArg(ref args, ref geomIndex);
            CheckArgSentinel(args);

            Point2d pos;
            if (CoreAPI.GetPoint(out pos, null, LTF.SpecifyStartPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return null;

            Poly2d lp = new Poly2d();
            lp.Add(pos);

            // Each accepted point extends lp. The preview draws the path committed so far with its
            // hook, plus a dash-dot rubber band with a hook from the last point to the cursor.
            while (true)
            {
                Point2d npos;
                InputResult res = CoreAPI.GetPoint(out npos, null, LTF.SpecifyEndPoint,
                    delegate(XORDrawer xs)
                    {
                        Turtle.Painter ppainter = xs.GetPainter();
                        Point2d mpos = xs.TrackingPoint;
                        if (lp.EdgeCount > 0)
                        {
                            ppainter.DrawPathT(DirectDrawUtil.ToPath(SpecialLead(lp, Radius)));
                        }

                        ppainter.LineStyle = Turtle.LineStyle.DashDot;
                        Poly2d tmpp = new Poly2d();
                        tmpp.Add(lp.End);
                        tmpp.Add(mpos);
                        ppainter.DrawPathT(DirectDrawUtil.ToPath(SpecialLead(tmpp, Radius)));
                    }, null, GetPointFlags.SetLastPoint);
                if (res == InputResult.Cancel)
                    return null;
                // Default ends the point input and keeps the points collected so far; Cancel
                // returns nil without adding anything.
                if (res == InputResult.Default)
                    break;
                lp.Add(npos);


            }

            // Ending before a second point gives a path with no edges, which returns nil.
            if (lp.EdgeCount <= 0)
                return null;

            PartDef p = new PartDef(new PartPoly(SpecialLead(lp, Radius), null), ad.ajm.jgc(), 1);
            p.VoidPart= true;
            PartInstance pi = new PartInstance(p);
            Lead l = new Lead(ad.ajm.jdp(), 0, 0, 0, 0, 0, 0, 0, PiercingType.AirStart);
            PrepCut cut = new PrepCut(p, CuttingSource.Contour, 0, 0, 1, l, Compensation.Off, ad.ajm.tgg());
            // The quality number is 1-based in the script: 1 becomes (Quality)0.
            cut.QualityOverride = (Quality)(geomIndex - 1);
            pi.OperationsAdd(cut);
            EntityPart ep = new EntityPart(pi, new Matrix2d());
            ep.Part.Part.ZeroPoint = ep.Extents.Center;

            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);
        }

        /// <summary>
        /// Replaces the last segment of the path with a hook around its final point. The path now
        /// stops at distance radius from that point, on the side of the previous point, then runs
        /// two half-circle arcs about the final point and a short clockwise arc. Example: final
        /// point (0,0), previous (10,0), radius 2: the path stops at (2,0), circles through (-2,0)
        /// back to (2,0), then bends around (3,0).
        /// </summary>
        Poly2d SpecialLead(Poly2d l, double radius)
        {
            Poly2d nl = new Poly2d(l);
            // The copy loses its last point; the original l still supplies that point as last.
            nl.Pop();
            PolyPoint2d last = l.End;
            PolyPoint2d next = nl.End;
            Circle2d ci = new Circle2d(last, radius);
            // st is the point on the circle around the final point that is nearest the previous
            // point, that is, radius away toward it.
            Point2d st = ci.ClosestPoint(next);
            // Two π CCW arcs from st about the final point make one full turn and end back at st.
            Arc2d leadarc = Arc2d.CreateCSA(last, st, Math.PI, DALVEREX.Genamo.Direction.CCW);
            Arc2d leadarc2 = Arc2d.CreateCSA(last, leadarc.End, Math.PI, DALVEREX.Genamo.Direction.CCW);
            // The closing arc is centred half a radius beyond st toward the previous point and
            // sweeps π/5 clockwise from st.
            Arc2d leadarc3 = Arc2d.CreateCSA(st.Polar(last.Angle(next), radius * 0.5), st, Math.PI / 5, DALVEREX.Genamo.Direction.CW);
            nl.Add(st);
            nl.Add(leadarc);
            nl.Add(leadarc2);
            nl.Add(leadarc3);

            return nl;

        }

        /// <summary>
        /// Arguments are the entity, dynamic lead length, dynamic lead radius, advance, makeup,
        /// then compensation, quality and piercing codes, and an inverse flag. Turns a curve entity
        /// into a void part with one contour cut and returns the new node.
        /// </summary>
        object LISPCutPoly(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            if (n == null)
                return null;
            double makeup = 0;
            double advance = 0;
            double dynleadlen = 0;
            double dynleadradius = 0;
            int comp = 0;
            int qual = 0;
            int piercing = 0;
            L.GetNumberArg(ref args, ref dynleadlen);
            L.GetNumberArg(ref args, ref dynleadradius);
            L.GetNumberArg(ref args, ref advance);
            L.GetNumberArg(ref args, ref makeup);
            L.GetIntArg(ref args, ref comp);
            L.GetIntArg(ref args, ref qual);
            L.GetIntArg(ref args, ref piercing);
            bool inverse = GetBoolArg(L, ref args);

            CheckArgSentinel(args);

            Compensation cmp = (Compensation)comp;
            Quality qua = (Quality)qual;
            PiercingType piercingTyp = (PiercingType)piercing;

            Lead pdyn = new Lead(ad.ajm.tgh(), dynleadlen, 0, 0, 0, 0, 0, 0, piercingTyp);
            Lead ncdyn = new Lead(ad.ajm.tgi(), dynleadradius, advance, makeup, 0, 0, 0, 0, piercingTyp);

            Entity e = n.Data;
            // Only curve entity types are accepted. Any other type returns nil after all arguments
            // have been read.
            if (!(e is EntityArc || e is EntityCircle || e is EntityPoly || e is EntityLine || e is EntityEllipse || e is EntitySpline))
                return null;
            Poly2d p = e.ToPoly();
            p.Clean();


            Lead dyn = ncdyn;

            double lineLeadFac = 1;
            // With compensation off, the cut gets a zero-size lead and the contour keeps its
            // direction.
            if (cmp == Compensation.Off)
                dyn = new Lead(ad.ajm.fmo(), 0, 0, 0, 0, 0, 0, 0, piercingTyp);
            else
            {
                // Closed contours are turned CCW by default, or CW with inverse. lineLeadFac
                // becomes -1 whenever the contour is reversed, and it goes in the slot where the
                // other cut builders in this class pass 1.
                if (inverse && p.Closed && p.Direction == DALVEREX.Genamo.Direction.CCW)
                {
                    p.Reverse();
                    lineLeadFac = -1;
                }
                if (!inverse && p.Closed && p.Direction == DALVEREX.Genamo.Direction.CW)
                {
                    p.Reverse();
                    lineLeadFac = -1;
                }

                // If vertex 0, where the cut starts, is an outer corner, the length-based lead is
                // used. Otherwise the radius-based lead with advance and makeup stays.
                if (p.IsOuterCorner(0))
                    dyn = pdyn;
            }


            PartDef geomPoly = new PartDef(new PartPoly(p, null), ad.ajm.jgc(), 1);
            // The same quality goes into all three settings of the definition.
            geomPoly.SetQuality(qua, qua, qua);
            geomPoly.VoidPart = true;
            PartInstance pi = new PartInstance(geomPoly);
            PrepCut cut = new PrepCut(geomPoly, CuttingSource.Contour, 0, 0, lineLeadFac, dyn, cmp, ad.ajm.dlt());
            pi.OperationsAdd(cut);
            EntityPart ep = new EntityPart(pi, new Matrix2d());
            ep.Part.Part.ZeroPoint = ep.Extents.Center;

            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);
        }

        /// <summary>
        /// Runs the automatic contour-cut algorithm on the selection. A ContourCutForm is created
        /// and loaded without being shown, its settings are saved, and the command is initialised
        /// and run with that form. Returns nil.
        /// </summary>
        object LISPPartAuto(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> sel = GetEntitiesArg(L, ref args);
            L.CheckArgSentinel(args);
            CommandContourCut cmd = new CommandContourCut();
            ContourCutForm frm = new ContourCutForm(false);
            frm.AutoForm_Load(null, null);
            frm.SaveSettings();
            cmd.Init();
            cmd.PerformAutoAlgorithm(frm, sel, null);


            return null;
        }




        
        /// <summary>
        /// Arguments are a part entity, a tool number (default 1) and a tool vector (default 100).
        /// Replaces the part with a copy carrying a new ToolConfig in the machine's tool direction
        /// and returns the new node.
        /// </summary>
        object LISPCamToolset(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            int toolNum = 1;
            L.GetIntArg(ref args, ref toolNum);
            // Only the low 8 bits are kept: 257 becomes 1 and 256 becomes 0. A result of 0, like a
            // vector below 0.0001, goes to Errors.Error.
            toolNum &= 0xFF;
            double toolVector = 100;
            L.GetNumberArg(ref args, ref toolVector);
            L.CheckArgSentinel(args);
            if(toolNum == 0 || toolVector < 0.0001)
            {
                Errors.Error(L, ad.ajm.tgj());
            }
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            
            EntityPart e = new EntityPart(n.Data as EntityPart);
            e.Tools = new ToolConfig(toolNum, toolVector, mac.ToolDirection);
            
            
            return CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, n, e);
        }

        /// <summary>
        /// Arguments are entities, a choices list, name, quantity, order date, order number,
        /// rotation, mirror and filler codes, and two flags (allow mirror, dimension parts). Curve
        /// entities are joined into one region and passed with these settings to
        /// CreatePartForm.Apply.
        /// </summary>
        object LISPCreatePart(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> ents = GetEntitiesArg(L, ref args);
            List<LinkListNode<Entity>> choices = GetEntitiesArg(L, ref args);
            List<Entity> ents2 = new List<Entity>();
            foreach (LinkListNode<Entity> n in ents)
            {
                Entity e = n.Data;
                if (e is EntityArc || e is EntityCircle || e is EntityPoly || e is EntityLine || e is EntityEllipse || e is EntitySpline)
                    ents2.Add(e);
            }
            CommandCreatePart.JoinEntities joiner = new CommandCreatePart.JoinEntities();
            Set<Entity> info = new Set<Entity>();
            // info receives entity data from the joiner but is not passed on.
            Region2d geom = joiner.Compute(ents2, info);

            string name = ad.ajm.dkb();
            int qty = 1;
            DateTime orderDate= new DateTime();
            string orderNo = ad.ajm.dkb();
            int rot = 0;
            int mirror = 0;
            int filler = 0;
            bool allowMirror = false;
            bool dimParts = false;

            L.GetStringArg(ref args, ref name);
            L.GetIntArg(ref args, ref qty);
            orderDate = GetDateArg(L, ref args);
            L.GetStringArg(ref args, ref orderNo);
            L.GetIntArg(ref args, ref rot);
            L.GetIntArg(ref args, ref mirror);
            L.GetIntArg(ref args, ref filler);
            allowMirror = GetBoolArg(L, ref args);
            dimParts = GetBoolArg(L, ref args);
            L.CheckArgSentinel(args);

            // The three codes are 1-based in the script. They are shifted down by one and passed
            // as Quality values, so 1 becomes (Quality)0.
            rot -= 1;
            mirror -= 1;
            filler -= 1;

            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            
            List<LinkListNode<Entity>> res = CreatePartForm.Apply(name, geom, false, mac, qty, allowMirror,
                orderNo, orderDate, dimParts, choices, (Quality)rot, (Quality)mirror, (Quality)filler, false, false, false);
            Cons r = null;
            // Building by prepending returns the created nodes in reverse order.
            foreach (LinkListNode<Entity> n in res)
            {
                r = new Cons(n, r);
            }
            return r;
            


        }

        /// <summary>
        /// Arguments are parts and an output file. Builds a temporary cut order, runs the post
        /// processor on it and, on success, writes the cost estimate report to the file. Returns T
        /// unless no cut order could be built.
        /// </summary>
        object LISPCostEstimateReport(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            string file = ad.ajm.dkb();
            List<LinkListNode<Entity>> parts = GetParts(L, ref args);
            L.GetStringArg(ref args, ref file);

            CheckArgSentinel(args);

            LinkListNode<Entity> cutorder = CommandCutorder.CreateCutorder(parts);
            if (cutorder == null)
                return null;
            EntityCutOrder coe = (cutorder.Data as EntityCutOrder);
            coe.Uncache();
            // The process form is disposed by the using block; its post-processor result feeds the
            // report.
            using (ProcessForm2 f = new ProcessForm2(mac, m, coe, null, null, true))
            {
                ProcessResult res;
                if (f.RunPostProcessor(out res, 0, ad.ajm.dkb()))
                {
                    CostEstimateForm.RunReport(res.SimNodes, coe, file, ad.ajm.dkb(), coe.NCFile, false);
                }
            }
            // The temporary cut order is erased whether or not post-processing succeeded.
            CoreAPI.CurrentDrawing.EraseEntity(cutorder);
            return TypeT.T;

        }

        /// <summary>
        /// Arguments are parts and an optional flag passed to RegisterForm as time. Returns the
        /// part numbers it assigns as a list, or nil when there are no parts.
        /// </summary>
        object LISPRegister(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> parts = GetParts(L, ref args);
            bool time = false;
            if (args != null)
                time = GetBoolArg(L, ref args);
            CheckArgSentinel(args);

            if (parts.Count > 0)
            {
                List<int> partNumbers = RegisterForm.RegisterParts(parts, time);
                List<Object> res = new List<object>();

                foreach (int i in partNumbers)
                {
                    res.Add(i);
                }
                return LispEngine.ArrayToList(res);
            }
            return null;
        }

        /// <summary>
        /// Arguments are an angle, a mode and optional parts; without parts, every part in the
        /// drawing is used. Each part definition is processed once, even when several entities
        /// share it.
        /// </summary>
        object LISPPartText(LispEngine L, Cons args)
        {
            double angle = 0;
            int mode = 0;
            L.GetNumberArg(ref args, ref angle);
            L.GetIntArg(ref args, ref mode);
            // The list of all parts is fetched first and replaced when parts are given.
            List<LinkListNode<Entity>> parts = CamAPI.FindAllParts(false);
            if (args != null)
                parts = GetParts(L, ref args);
            L.CheckArgSentinel(args);

            // The set gives quick membership tests, and the list keeps definitions in first-seen
            // order for the command.
            Set<PartDef> defs = new Set<PartDef>();
            List<PartDef> dl = new List<PartDef>();
            foreach (LinkListNode<Entity> n in parts)
            {
                EntityPart ent = n.Data as EntityPart;
                if (!defs.Contains(ent.Part.Part))
                {
                    defs.Add(ent.Part.Part);
                    dl.Add(ent.Part.Part);
                }
            }
            if (dl.Count <= 0)
                return null;

            // Mode 1 turns the boolean option on, and any other mode leaves it off. 40 is passed
            // as a fixed value. Returns nil whether or not any definitions were found.
            CommandPartText.Apply(dl, angle, mode == 1, 40, false);
            return null;

        }

        /// <summary>
        /// Arguments are a selection and a tolerance (default 0.1). Only curve entities go to the
        /// cleanup command. Returns nil in every case.
        /// </summary>
        object LISPCleanup(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> sel = GetEntitiesArg(L, ref args);
            double tol = 0.1;
            L.GetNumberArg(ref args, ref tol);
            L.CheckArgSentinel(args);

            List<LinkListNode<Entity>> eligible = new List<LinkListNode<Entity>>();
            foreach (LinkListNode<Entity> n in sel)
            {
                Entity ent = n.Data;
                if (ent is EntityArc || ent is EntityPoly || ent is EntityCircle || ent is EntityLine || ent is EntitySpline || ent is EntityEllipse)
                    eligible.Add(n);
            }
            if (eligible.Count <= 0)
                return null;

            CommandCleanUp.Apply(CoreAPI.CurrentDrawing, tol, eligible, true);
            return null;

        }

        /// <summary>
        /// Arguments are a timeout, an optional position (or nil) and an optional alternative
        /// title. Returns the snapshot entity node from the camera command, or nil.
        /// </summary>
        object LISPCameraSnap(LispEngine L, Cons args)
        {
            double timeout = 0;
            string altTitle = null;
            L.GetNumberArg(ref args, ref timeout);
            Point2d pos = new Point2d(0, 0);
            if (args != null)
            {
                Object o = null;
                // Looking at args.Car lets an explicit nil be consumed as a plain argument, which
                // keeps the position at (0,0) so a title can still follow.
                if (args.Car == null)
                    L.GetArg(ref args, ref o, true);
                else
                    pos = GetPointArg(L, ref args, false, true);
            }
            if (args != null)
                L.GetStringArg(ref args, ref altTitle);
            L.CheckArgSentinel(args);
            LinkListNode<Entity> n = CommandICAMSnap.TakeSnapshot(altTitle, pos, timeout, true);

            if (n != null)
            {
                // A fresh snapshot is tagged with a fixed attribute pair before it is returned.
                n.Data.SetAttribute(ad.ajm.ryc(), ad.ajm.jyb());
            }

            return n;

        }

        /// <summary>
        /// Creates a fresh report object bound to this engine, replacing any earlier one, and
        /// returns nil.
        /// </summary>
        object LISPReportInit(LispEngine L, Cons args)
        {
            report = new DORROTRA.Report2.DORROTRAReport2(this);
            return null;
        }

        /// <summary>
        /// Arguments are a report definition, an optional path and an optional type (0 for HTML,
        /// any other value for PDF). Runs the report made by LISPReportInit once, then disposes it.
        /// </summary>
        object LISPReportRun(LispEngine L, Cons args)
        {
            string def = ad.ajm.dkb();
            string path = ad.ajm.dkb();
            int type = 0; // 0=html,1=pdf

            L.GetStringArg(ref args, ref def);
            if (args != null)
            {
                L.GetStringArg(ref args, ref path);
                if (args != null)
                    L.GetIntArg(ref args, ref type);
            }
            L.CheckArgSentinel(args);


            report.Run(def, path, false, type != 0, ad.ajm.dkb());
            report.Dispose();
            return null;

        }




        /// <summary>
        /// Reads one argument as a list of three numbers (x y z). Nil returns null only when
        /// allownil is set; any other value that is not a list throws.
        /// </summary>
        protected Vector3d GetVector3dArg(LispEngine L, ref Cons args, bool allownil = false, bool evalPtObj = true)
        {
            Object a = null;
            L.GetArg(ref args, ref a, evalPtObj);
            if (a == null && allownil)
                return null;

            Cons p = a as Cons;
            if (p == null)
                throw new Exception(ad.ajm.tgk());
            double x = 0, y = 0, z = 0;
            L.GetNumberArg(ref p, ref x);
            L.GetNumberArg(ref p, ref y);
            L.GetNumberArg(ref p, ref z);
            return new Vector3d(x, y, z);
        }

        /// <summary>
        /// Returns the XY offset (x y) for a tilted tool from the machine's eight RTCPIH values,
        /// one per 45° direction. It returns (0 0) when RTCP use is off or the tilt is under 0.0001
        /// rad. Example: RTCPIH 3,1,1,1,1,1,1,1 has mean 1.25. A 45° tilt toward 0° gives der 1.75
        /// and offsetfac 1, so the result is (1.75 0).
        /// </summary>
        object LISPIComp(LispEngine L, Cons args)
        {
            Machine2 mac;
            Material2 m;
            CamAPI.GetMatMac(out m, out mac);
            if (!mac.RTCPUse)
                return new Cons(0.0, new Cons(0.0));
            
            // The argument is negated, so the tilt is measured on the reversed vector.
            Vector3d dir = -GetVector3dArg(L, ref args);
            double angle = dir.Angle(Vector3d.ZAxis); // angle against the z-axis.
            if (angle < 0.0001) // 0 Degrees
                return new Cons(0.0, new Cons(0.0));
            
            
            double tiltAngle = (new Vector2d(dir.x, dir.y)).Angle; // angle of where the tilt angle is
            
            
            // The segment is the 45° sector index kept in 0..7 by Calc.Mod, and alpha is the
            // fraction through it. A direction of 100° gives 100/45 = 2.22, so segment 2 and alpha
            // about 0.22.
            int tiltSeg = Calc.Mod((int)(tiltAngle / (Calc.PI / 4.0)), 8);
            double tiltAlpha = Calc.NormalizeAngle(tiltAngle) / (Calc.PI / 4.0) % 1;

            // Calculate how far we should tilt the machine
            double maxoffset = 0;
            // The mean of the eight values is subtracted, so only each direction's deviation from
            // the mean is applied.
            for (int i = 0; i < 8; i++)
                maxoffset += mac.RTCPIH[i];
            maxoffset /= 8.0;

            double os1 = mac.RTCPIH[tiltSeg] - maxoffset;
            double os2 = mac.RTCPIH[(tiltSeg + 1) % 8] - maxoffset;
            // Linear interpolation between the two neighbouring directions, wrapping from index 7
            // back to 0.
            double der = os1 + (os2 - os1) * tiltAlpha;

            
            // Angle is just the the 0 -> 90-angle. 0->1 mapped.
            double offsetfac = angle / (Calc.PI / 4.0);

            // The offset points along the tilt direction with length der times offsetfac. A 22.5°
            // tilt applies half the interpolated deviation.
            double newx = Math.Cos(tiltAngle) * der * offsetfac;
            double newy = Math.Sin(tiltAngle) * der * offsetfac;

            return new Cons(newx, new Cons(newy, null));
        }
        /// <summary>
        /// Draws a 100-unit circle and a closed yellow octagon whose vertex i lies in direction
        /// i×45° at radius 100 + RTCPIH[i]. Positive values push vertices outside the circle.
        /// </summary>
        object LISPDebugICOMP(LispEngine L, Cons args)
        {
            Machine2 mac;
            Material2 m;
            if (!CamAPI.GetMatMac(out m, out mac))
                return null;

            CadAPI.AddCircle(new Circle2d(0, 0, 100), CadColor.Foreground);
           
            Poly2d p = new Poly2d();
            for (int i = 0; i < 8; i++)
            {
                double x = Math.Cos(i*Calc.PI/4.0) * 100 + Math.Cos(i*Calc.PI/4.0) * mac.RTCPIH[i];
                double y = Math.Sin(i*Calc.PI/4.0) * 100 + Math.Sin(i*Calc.PI/4.0) * mac.RTCPIH[i];
                p.Add(x,y);
            }
            p.Closed = true;
            CadAPI.AddPoly(p, CadColor.Yellow);


            return null;
        }


        /// <summary>
        /// With no arguments, re-applies the current machine and material. With arguments (machine
        /// name, material name, quality name, thickness), it loads both and returns nil if either
        /// load fails or the material is not available for the machine type. It then makes them
        /// current, updates CAM entities, exports the Lisp variables and redraws.
        /// </summary>
        object LISPLoadMacMat(LispEngine L, Cons args)
        {
            Material2 m = null;
            Machine2 mac = null;
            if (args == null)
            {
                if (!CamAPI.GetMatMac(out m, out mac))
                    return null;
            }
            else
            {
                string mat = ad.ajm.dkb();
                string qual = ad.ajm.dkb();
                double thick = 0;
                string macn = ad.ajm.dkb();
                L.GetStringArg(ref args, ref macn);
                L.GetStringArg(ref args, ref mat);
                L.GetStringArg(ref args, ref qual);
                L.GetNumberArg(ref args, ref thick);
                L.CheckArgSentinel(args);

                mac = Machine2.Load(macn);
                if (mac == null)
                    return null;


                m = Material2.Load(mat, thick, qual);
                if (m == null)
                    return null;
                if(m != null)
                    m = Material2.Load(m.Name, thick, m.SelectedQuality.Name, CoreAPI.CurrentDrawing);

                if (!m.AvailableForMachineType(mac.Type))
                    return null;
            }

            // -1 tells UpdateCAMEnts that no material was current before.
            double oldThickness = -1;
            if (CamAPI.Variables.Mat2 != null)
                oldThickness = CamAPI.Variables.Mat2.Thickness;
            CamAPI.Variables.Mac2 = mac;
            CamAPI.Variables.Mat2 = m;
            // The previous thickness is handed over so entities can react to a thickness change.
            CamAPI.UpdateCAMEnts(oldThickness);
            LISPSelectMacMat(L, args);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);

            return TypeT.T;
        }

        /// <summary>
        /// Builds Lisp source from the named values of the current machine, material, selected
        /// thickness and selected quality, each group after its own header line, and evaluates it
        /// in the engine. Its arguments are ignored, so the other loaders can call it directly.
        /// Returns nil when no machine or material is current.
        /// </summary>
        object LISPSelectMacMat(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 ma;
            if (!CamAPI.GetMatMac(out m, out ma))
                return null;
            double toolradius = ma.ToolDiameter;
            
                System.IO.StringWriter sw = new System.IO.StringWriter();
                sw.WriteLine(ad.ajm.tgl());
                ProcessForm2.TransferLispNames(ma, sw, false);
                sw.WriteLine(ad.ajm.tgm());
                ProcessForm2.TransferLispNames(m, sw, false);
                sw.WriteLine(ad.ajm.tgn());
                ProcessForm2.TransferLispNames(m.SelectedThickness, sw, false);
                sw.WriteLine(ad.ajm.tgo());
                ProcessForm2.TransferLispNames(m.SelectedQuality, sw, false);
                // The whole text is evaluated in one DoString call.
                L.DoString(sw.ToString(), ad.ajm.tgp());

            return TypeT.T;
        }

        /// <summary>
        /// Sets a cut order's zero point to the given point and returns the previous one as (x y).
        /// A non-cut-order argument is passed to Errors.BadArgumentType.
        /// </summary>
        object LISPSetZeroPoint(LispEngine L, Cons args)
        {

            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            EntityCutOrder co = n.Data as EntityCutOrder;
            if (co == null)
                Errors.BadArgumentType(L, ad.ajm.tgq(), co);

            Point2d np = GetPointArg(L, ref args, false, true);
            L.CheckArgSentinel(args);

            // The old value is captured before the assignment so that it can be returned.
            Point2d zr = co.ZeroPoint.As2dPoint();
            co.ZeroPoint = new ZeroPoint(np);

            return LispEngine.ArrayToList(new List<Object> { zr.x, zr.y });
        }

        /// <summary>
        /// Arguments are the centre, start point, end point and a direction flag. Returns, in that
        /// order, whichever of the angles 0, π/2, π and 3π/2 (in radians) have their circle points
        /// on the arc. A CCW arc from (1,0) to (-1,0) about the origin passes (0,1), so π/2 is
        /// among them.
        /// </summary>
        object LISPArcQuadrants(LispEngine L, Cons args)
        {
            // Center,Entry,Exit,Rotation
            Point2d pptCenter = GetPointArg(L, ref args, false, true);
            Direction dir;
            Point2d pptSt = GetPointArg(L, ref args, false, true);
            Point2d pptEn = GetPointArg(L, ref args, false, true);
            Object o = null;
            L.GetArg(ref args, ref o, true);
            // Nil means clockwise, and any other value means counter-clockwise.
            if (o == null)
                dir = Direction.CW;
            else
                dir = Direction.CCW;
            L.CheckArgSentinel(args);

            Arc2d a = Arc2d.CreateCSE(pptCenter, pptSt, pptEn, dir);


            List<Object> res = new List<object>();
            if (a.IsCirclePointOnArc(a.Center.Polar(0, a.Radius)))
                res.Add(0);
            if (a.IsCirclePointOnArc(a.Center.Polar(Calc.PI / 2, a.Radius)))
                res.Add(Calc.PI / 2);
            if (a.IsCirclePointOnArc(a.Center.Polar(Calc.PI, a.Radius)))
                res.Add(Calc.PI);
            if (a.IsCirclePointOnArc(a.Center.Polar(3 * Calc.PI / 2, a.Radius)))
                res.Add(3 * Calc.PI / 2);
            return LispEngine.ArrayToList(res);
        }


        /// <summary>
        /// Takes the same centre, start, end and direction arguments as LISPArcQuadrants, plus an
        /// optional colour. Adds the arc and returns its node.
        /// </summary>
        object LISPAddArc(LispEngine L, Cons args)
        {
            int color = CadColor.CurrentColor;

            // Center,Entry,Exit,Rotation
            Point2d pptCenter = GetPointArg(L, ref args, false, true);
            Direction dir;
            Point2d pptSt = GetPointArg(L, ref args, false, true);
            Point2d pptEn = GetPointArg(L, ref args, false, true);
            Object o = null;
            L.GetArg(ref args, ref o, true);
            if (o == null)
                dir = Direction.CW;
            else
                dir = Direction.CCW;
            if (args != null)
                L.GetIntArg(ref args, ref color);
            L.CheckArgSentinel(args);

            return CadAPI.AddArc(Arc2d.CreateCSE(pptCenter, pptSt, pptEn, dir), color);
        }

        /// <summary>
        /// Adds a line between two points in the optional colour, or the current colour, and
        /// returns its node.
        /// </summary>
        object LISPAddLine(LispEngine L, Cons args)
        {
            int color = CadColor.CurrentColor;

            Point2d pptSt = GetPointArg(L, ref args, false, true);
            Point2d pptEn = GetPointArg(L, ref args, false, true);
            if (args != null)
                L.GetIntArg(ref args, ref color);
            L.CheckArgSentinel(args);

            return CadAPI.AddLine(new Line2d(pptSt, pptEn), color);
        }

        /// <summary>
        /// Arguments are entities and a path. Exports them with CommandXML and returns nil.
        /// </summary>
        object LISPExportXML(LispEngine L, Cons args)
        {
            string p = ad.ajm.dkb();
            List<LinkListNode<Entity>> n = GetEntitiesArg(L, ref args);
            L.GetStringArg(ref args, ref p);

            L.CheckArgSentinel(args);


            CommandXML xml = new CommandXML();

            xml.Apply(n, p);
            return null;
        }

        /// <summary>
        /// Arguments are entities, path, width and height, then an optional dpi (default 3) and an
        /// optional colour code. For rendering, each part's tools are set to one left-to-right tool
        /// and its operations are emptied. Afterwards the saved tools and operation lists are put
        /// back. Returns nil.
        /// </summary>
        object LISPPartImage(LispEngine L, Cons args)
        {
            int width = 100;
            int height = 100;
            int dpi = 3;
            System.Drawing.Color backcolor = System.Drawing.Color.Transparent;
            string path = ad.ajm.dkb();
            List<LinkListNode<Entity>> parts = GetEntitiesArg(L, ref args);
            L.GetStringArg(ref args, ref path);
            L.GetIntArg(ref args, ref width);
            L.GetIntArg(ref args, ref height);
            if(args != null)
                L.GetIntArg(ref args, ref dpi);

            if(args != null)
            {
                int back = 0;
                L.GetIntArg(ref args, ref back);
                // 0 keeps the transparent background; any other code is converted to a colour.
                if (back != 0)
                    backcolor = ColorUtil.DORROTRAIntToColor(back);
                    
            }

            List<Entity> ents = new List<Entity>();
            Dictionary<EntityPart, ToolConfig> oldTools = new Dictionary<EntityPart, ToolConfig>();
            Dictionary<EntityPart, List<PrepBase>> oldOperations = new Dictionary<EntityPart, List<PrepBase>>();
            foreach (LinkListNode<Entity> n in parts)
            {
                EntityPart ent = (n.Data as EntityPart);

                if (ent != null)
                {
                    // The tool config is copied, and the operations are gathered into a new list
                    // before being replaced, so the restore puts back the same operation objects.
                    oldTools[ent] = new ToolConfig(ent.Tools);
                    List<PrepBase> old1 = new List<PrepBase>();
                    foreach (PrepBase p in ent.Part.Operations)
                        old1.Add(p);
                    oldOperations[ent] = old1;
                    ent.Tools = ToolConfig.CreateFromTools(1, 0, ToolDirection.LeftToRight);
                    ent.Part.OperationsSet(new List<PrepBase>());

                }
                ents.Add(n.Data);

            }
            // Any exception from SaveImage is swallowed, so the restore loop below always runs.
            try
            {
                SaveImage(width, height, dpi, backcolor, path, ents);
            }
            catch
            {
            }
            // The restore walks the same list, so every part changed above gets its saved state
            // back.
            foreach (LinkListNode<Entity> n in parts)
            {
                EntityPart ent = (n.Data as EntityPart);

                if (ent != null)
                {
                    ent.Tools = oldTools[ent];
                    ent.Part.OperationsSet(oldOperations[ent]);

                }
            }


            return null;
        }


        object LISPVoc(LispEngine L, Cons args)
        {
            double thickmm = 0;
            double matdens = 0;
            L.GetNumberArg(ref args, ref thickmm);
            L.GetNumberArg(ref args, ref matdens);
            CheckArgSentinel(args);

            FormulaMaterial ma = new FormulaMaterial();
            double vl, ve, tl;
            ma.TVL(thickmm, matdens, out vl, out ve, out tl);
            //Vertical kerf width (in millimeters)
            ve = -ve / 2;
            return ve;
        }



        /// <summary>
        /// Returns an association list of material name, quality, thickness and density, each under
        /// a current key and a legacy key. Pairs are prepended, so the last pair pushed comes first
        /// in the list.
        /// </summary>
        object LISPMatInfo(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            Material2 m;
            Machine2 ma;
            CamAPI.GetMatMacOrDefault(out m, out ma);
            Cons nc = null;

            nc = new Cons(new Cons(ad.ajm.tgr(), m.Name), nc);
            nc = new Cons(new Cons(ad.ajm.qrp(), m.SelectedQuality.Name), nc);
            nc = new Cons(new Cons(ad.ajm.qrq(), m.Thickness), nc);
            nc = new Cons(new Cons(ad.ajm.tgs(), m.Density), nc);

            // Dock legacy
            nc = new Cons(new Cons(ad.ajm.eju(), m.Name), nc);
            nc = new Cons(new Cons(ad.ajm.gbj(), m.SelectedQuality.Name), nc);
            nc = new Cons(new Cons(ad.ajm.fym(), m.Thickness), nc);
            nc = new Cons(new Cons(ad.ajm.mpo(), m.Density), nc);
            return nc;
        }

        /// <summary>
        /// Returns machine name and type under current and legacy keys, built by prepending as in
        /// LISPMatInfo.
        /// </summary>
        object LISPMacInfo(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            Material2 m;
            Machine2 ma;
            CamAPI.GetMatMacOrDefault(out m, out ma);
            Cons nc = null;

            nc = new Cons(new Cons(ad.ajm.tgr(), ma.Name), nc);
            nc = new Cons(new Cons(ad.ajm.tgt(), ma.Type), nc);

            // Dock legacy
            nc = new Cons(new Cons(ad.ajm.eju(), ma.Name), nc);
            nc = new Cons(new Cons(ad.ajm.jmk(), ma.Type), nc);
            return nc;
        }

        /// <summary>
        /// Keeps the first entity found for each part-definition guid and returns those entities as
        /// a list. Dictionary order is not guaranteed, and prepending reverses it, so the order
        /// carries no meaning.
        /// </summary>
        object LISPGetUniqueParts(LispEngine L, Cons args)
        {
            List<LinkListNode<Entity>> n = GetEntitiesArg(L, ref args);
            L.CheckArgSentinel(args);

            Dictionary<Guid, LinkListNode<Entity>> dict = new Dictionary<Guid, LinkListNode<Entity>>();
            foreach (LinkListNode<Entity> ent in n)
            {
                if (ent.Data is EntityPart)
                {
                    EntityPart ep = ent.Data as EntityPart;
                    if (!dict.ContainsKey(ep.Part.Part.guid))
                        dict[ep.Part.Part.guid] = ent;

                }
            }
            Cons res = null;
            foreach (LinkListNode<Entity> ent in dict.Values)
            {
                res = new Cons(ent, res);
            }

            return res;
        }

        /// <summary>
        /// Arguments are a cut order, a script, an optional display code (default 6) and an
        /// optional report flag. Runs the post processor and, on success, returns the output file
        /// path; on failure it returns the ad.ajm.dkb() value.
        /// </summary>
        object LISPProcess(LispEngine L, Cons args)
        {
            // In trial mode a message is shown and nothing is processed.
            if (CoreAPI.TrialLicense)
            {
                MessageBox.Show(LTF.CantDoThisInTrialMode);
                return ad.ajm.dkb();
            }
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            string script = ad.ajm.dkb();
            L.GetStringArg(ref args, ref script);
            int disp = 6;

            bool report = false;
            if (args != null)
            {
                L.GetIntArg(ref args, ref disp);
                if (args != null)
                    report = GetBoolArg(L, ref args);
            }
            L.CheckArgSentinel(args);

            // Run process
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMac(out m, out mac);
            EntityCutOrder co = n.Data as EntityCutOrder;
            ProcessForm2 proc = new ProcessForm2(mac, m, co, null, null, true);
            ProcessResult res;
            bool pp = proc.RunPostProcessor(out res, disp, script);
            if (pp)
            {
                if (co != null)
                {
                    co.NCFile = res.GeneratedOutFile;

                    if (report)
                    {
                        // The report path is the NC output path with its extension swapped, chosen
                        // by the machine's PDF setting: a file named part.nc keeps part as its
                        // name.
                        string repFile = Path.ChangeExtension(res.GeneratedOutFile, ad.ajm.kuf());
                        if (mac.ReportCreatePDF)
                            repFile = Path.ChangeExtension(res.GeneratedOutFile, ad.ajm.rwt());
                        
                        // Output report
                        CommandProcess2.RunReportNew(res.SimNodes, co, repFile, res.GeneratedOutFile, false);
                    }
                }
                // The output path is returned even when the entity is not a cut order, in which
                // case nothing is stored and no report is written.
                return res.GeneratedOutFile;
            }
            return ad.ajm.dkb();

        }

        /// <summary>
        /// Runs the post processor with display code 1 and, if that succeeds and the entity is a
        /// cut order, writes the report for the cut order's NC file. Returns nil.
        /// </summary>
        object LISPJobReport(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            L.CheckArgSentinel(args);

            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMac(out m, out mac);
            EntityCutOrder co = n.Data as EntityCutOrder;

            // Run process
            ProcessForm2 proc = new ProcessForm2(mac, m, co, null, null, true);
            ProcessSettings ps = new ProcessSettings(mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5);
            ProcessResult res;
            if (!proc.RunPostProcessor(out res, 1, ad.ajm.dkb()) || co == null)
                return null;

            // Output report
            CommandProcess2.RunReportNew(res.SimNodes, co, ad.ajm.dkb(), co.NCFile, false);
            return null;
        }



        /// <summary>
        /// Opens the sheet-file command and returns nil.
        /// </summary>
        object LISPOpenSheetFile(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            CommandOpenSheet.OpenSheet();
            return null;
        }

        /// <summary>
        /// Returns two pairs: lead length and cut length, each divided by 1000, so 2500 becomes
        /// 2.5.
        /// </summary>
        object LISPPartData(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            L.CheckArgSentinel(args);

            double len;
            double leadLen;
            CommandXML.CalcCutData(n, mac, m, out len, out leadLen);

            Cons nc = null;

            // Prepending puts the cut-length pair first in the returned list.
            nc = new Cons(new Cons(ad.ajm.ewb(), leadLen / 1000), nc);
            nc = new Cons(new Cons(ad.ajm.idv(), len * 0.001), nc);

            return nc;
        }

        /// <summary>
        /// For each sheet in the drawing, the parts still unassigned that lie inside it form one
        /// cut order. A part goes to the first sheet that contains it and leaves the pool, so no
        /// part ends up in two cut orders. Parts inside no sheet get none. The cut orders are
        /// returned in reverse sheet order.
        /// </summary>
        object LISPCutOrderSheets(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);

            List<LinkListNode<Entity>> parts = GetEntitiesArg(L, ref args);
            L.CheckArgSentinel(args);

            // Only the part entities of the argument list enter the pool; the sheets come from the
            // whole drawing.
            List<EntitySheet> sheets = CamAPI.FindAllSheets();
            List<LinkListNode<Entity>> rem = new List<LinkListNode<Entity>>();
            foreach (LinkListNode<Entity> n in parts)
            {
                if (n.Data is EntityPart)
                    rem.Add(n);
            }

            List<LinkListNode<Entity>> outCutParts = new List<LinkListNode<Entity>>();
            foreach (EntitySheet s in sheets)
            {
                // Find all parts that has ofs inside s.
                List<Pair<EntitySheet, Extents2d>> ss = new List<Pair<EntitySheet, Extents2d>>();
                ss.Add(new Pair<EntitySheet, Extents2d>(s, s.Extents));

                List<LinkListNode<Entity>> next = new List<LinkListNode<Entity>>();
                List<LinkListNode<Entity>> inside = new List<LinkListNode<Entity>>();

                // Parts not inside this sheet carry over to the next sheet.
                foreach (LinkListNode<Entity> n in rem)
                {
                    if (CamAPI.IsPartInsideSheets(n.Data as EntityPart, ss))
                        inside.Add(n);
                    else
                        next.Add(n);
                }
                if (inside.Count > 0)
                {
                    LinkListNode<Entity> nco = CommandCutorder.CreateCutorder(inside);
                    if (nco != null)
                        outCutParts.Add(nco);
                }
                rem = next;
            }
            Cons resultcos = null;
            foreach (LinkListNode<Entity> n in outCutParts)
                resultcos = new Cons(n, resultcos);
            return resultcos;

        }

        /// <summary>
        /// Arguments are a cut order and an optional voidtype. Lists the part nodes of the cut
        /// order in node order, skipping void parts unless voidtype is non-zero.
        /// </summary>
        object LISPCutOrderParts(LispEngine L, Cons args)
        {
            LinkListNode<Entity> n = GetEntityArg(L, ref args);

            int voidtype = 0;
            if (args != null)
                L.GetIntArg(ref args, ref voidtype);

            L.CheckArgSentinel(args);

            EntityCutOrder co = n.Data as EntityCutOrder;
            if (co == null)
                return null;
            List<Object> nc = new List<Object>();
            foreach (CutOrderNode cn in co.Nodes)
            {
                if (cn.PartNode != null)
                {
                    // Nodes without a part are always skipped.
                    if ((voidtype != 0) || (!(cn.PartNode.Data as EntityPart).Part.Part.VoidPart))
                        nc.Add(cn.PartNode);
                }
            }
            return LispEngine.ArrayToList(nc);

        }

        /// <summary>
        /// Builds a cut order from the entities with CreateCutorder, calls Uncache on it and
        /// returns its node, or nil.
        /// </summary>
        object LISPCutOrder(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            List<LinkListNode<Entity>> n = GetEntitiesArg(L, ref args);
            L.CheckArgSentinel(args);

            LinkListNode<Entity> res = CommandCutorder.CreateCutorder(n);
            if (res == null)
                return null;
            res.Data.Uncache();

            return res;

        }


        /// <summary>
        /// Returns name, info, the area of the whole sheet region, the area of its first contour,
        /// and locked parts, as an association list built by prepending.
        /// </summary>
        object LISPSheetData(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            LinkListNode<Entity> n = GetEntityArg(L, ref args);
            L.CheckArgSentinel(args);

            EntitySheet es = n.Data as EntitySheet;
            if (es == null)
                return null;
            // Square Meters of sheet and usage
            double sheetM2 = (es.Geometry.Area * 0.000001);
            // Areas go from square millimetres to square metres by 1E-6: a 3000 by 1500 contour
            // gives 4.5.
            double sheetOfsM2 = (es.Geometry[0].Area * 0.000001);

            Cons nc = null;

            nc = new Cons(new Cons(ad.ajm.eju(), es.Name), nc);
            nc = new Cons(new Cons(ad.ajm.gcy(), es.Info), nc);
            nc = new Cons(new Cons(ad.ajm.tgu(), sheetM2), nc);
            nc = new Cons(new Cons(ad.ajm.tgv(), sheetOfsM2), nc);
            nc = new Cons(new Cons(ad.ajm.duz(), es.LockedParts), nc);

            return nc;
        }

        /// <summary>
        /// Arguments are a sheet entity and optional small, medium and large lengths, which default
        /// to system variables and can only be given all together. Sorts the rectangles that
        /// SheetInventoryForm.Calc reports into three size groups and returns the summed weight of
        /// each as (small medium large).
        /// </summary>
        object LISPSheetInventory(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            LinkListNode<Entity> sheetNode = GetEntityArg(L, ref args);
            EntitySheet sheet = sheetNode.Data as EntitySheet;
            if (sheet == null)
                return null;
            // Default values
            double smallLen = CamAPI.SystemVariables.SheetInventorySmall;
            double mediumLen = CamAPI.SystemVariables.SheetInventoryMedium;
            double largeLen = CamAPI.SystemVariables.SheetInventoryLarge;
            // The three lengths are read together once any argument follows the sheet.
            if (args != null)
            {
                L.GetNumberArg(ref args, ref smallLen);
                L.GetNumberArg(ref args, ref mediumLen);
                L.GetNumberArg(ref args, ref largeLen);
            }
            L.CheckArgSentinel(args);

            List<Extents2d> cuts = new List<Extents2d>();
            SheetInventoryForm.Calc(sheet, cuts, smallLen, mediumLen, largeLen);

            double w1 = 0, w2 = 0, w3 = 0;
            foreach (Extents2d ext in cuts)
            {
                // 0  = small, 1 = medium, 2 = large
                int r = SheetInventoryForm.CalcGroup(ext, smallLen, mediumLen, largeLen);
                // Weight is area × thickness × density × 1E-9. For example, 1,000,000 mm² × 10 mm
                // × 7850 gives 78.5. Group codes other than 0, 1 and 2 add to no total.
                if (r == 0)
                    w1 += ext.Area * m.Thickness * m.Density * 0.000000001; // In kg
                if (r == 1)
                    w2 += ext.Area * m.Thickness * m.Density * 0.000000001;
                if (r == 2)
                    w3 += ext.Area * m.Thickness * m.Density * 0.000000001;
            }
            // script: weight small, weight medium, weight large
            return LispEngine.ArrayToList(new List<Object>() { w1, w2, w3 });
        }


        /// <summary>
        /// Creates a sheet whose region is the rectangle from (0,0) to (width,height), with the
        /// given name and thickness and text settings from system variables. Returns the new node.
        /// </summary>
        object LISPCreateSheet(LispEngine L, Cons args)
        {
            string name = ad.ajm.dkb();
            double width = 0;
            double height = 0;
            double thickness = 0;
            L.GetStringArg(ref args, ref name);
            L.GetNumberArg(ref args, ref width);
            L.GetNumberArg(ref args, ref height);
            L.GetNumberArg(ref args, ref thickness);
            L.CheckArgSentinel(args);

            Extents2d ex = new Extents2d(0, 0, width, height);
            Region2d reg = new Region2d(ex.ToPoly());
            EntitySheet es = new EntitySheet(name, reg, thickness);
            es.ShowText = CamAPI.SystemVariables.DefaultSheetUseText;
            es.TextHeight = CamAPI.SystemVariables.DefaultSheetTextHeight;
            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, es);
        }

        /// <summary>
        /// Circular piercing time for the current machine and material, at the material's thickness
        /// unless a thickness argument is given.
        /// </summary>
        object LISPAWJCircularPiercingTime(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            double thickness = m.Thickness;
            if (args != null)
                L.GetNumberArg(ref args, ref thickness);
            L.CheckArgSentinel(args);

            return Abrasive2.CircularPiercingTime(mac, m, false, thickness);
        }
        /// <summary>
        /// Stationary piercing time, with the same thickness rule as the circular version.
        /// </summary>
        object LISPAWJStationaryPiercingTime(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            double thickness = m.Thickness;
            if (args != null)
                L.GetNumberArg(ref args, ref thickness);
            L.CheckArgSentinel(args);

            return Abrasive2.StationaryPiercingTime(mac, m, false, thickness);
        }
        /// <summary>
        /// Circular piercing diameter for the current machine and material; it takes no arguments.
        /// </summary>
        object LISPAWJCircularPiercingDiamater(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            L.CheckArgSentinel(args);
            return Abrasive2.CircularPiercingDiamater(mac, m, false);
        }
        /// <summary>
        /// Circular piercing speed for the current machine and material; it takes no arguments.
        /// </summary>
        object LISPAWJCircularPiercingSpeed(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            L.CheckArgSentinel(args);
            return Abrasive2.CircularPiercingSpeed(mac, m, false);
        }
        /// <summary>
        /// Linear piercing distance, with the optional thickness override.
        /// </summary>
        object LISPAWJLinearPiercingDistance(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            double thickness = m.Thickness;
            if (args != null)
                L.GetNumberArg(ref args, ref thickness);
            L.CheckArgSentinel(args);
            return Abrasive2.LinearPiercingDistance(mac, m, false, thickness);
        }

        

        /// <summary>
        /// Returns the feed for a 0-based quality. Qualities above 4 call a FeedRate routine with
        /// the quality number itself and scale it by the machine speed factor. Qualities 0 to 4
        /// take the high or low feed from speed data, which Abrasive2 supplies when the selected
        /// thickness is automatic and the Abrasive class supplies otherwise.
        /// </summary>
        public static double GetAWJFeed(Machine2 mac, Material2 mat, double thickness, int qual, bool lowFeed = false)
        {
            if (mat.SelectedThickness.AWJAutomatic)
            {
                // With automatic thickness, FeedRate is used for values above 4; the non-automatic
                // branch uses FeedRateOld for the same range.
                if(qual > 4)
                {
                    return Abrasive2.FeedRate(mac, mat, qual, thickness) * mac.GetAWJSpeedFactor();
                }
                double high, low, acc, dec;
                int steps;
                // SpeedInfo fills high and low feed for the quality; lowFeed picks which one is
                // returned.
                Abrasive2.SpeedInfo(mat, mac, (Quality)qual, out high, out low, out steps, out acc, out dec);
                if (lowFeed)
                    return low;
                return high;
            }

            if (qual > 4)
            {
                return Abrasive2.FeedRateOld(mac, mat, qual, thickness) * mac.GetAWJSpeedFactor();
            }
            // The non-automatic table lookup uses the thickness argument and returns both feeds in
            // an AbrQual.
            Abrasive a = new Abrasive(mat, mac);
            AbrQual q = a.GetFeed((Quality)qual, thickness, true);
            if (lowFeed)
                return q.Low;
            return q.High;


        }

        /// <summary>
        /// Arguments are a 1-based quality, a thickness and an optional low-feed flag. Returns
        /// GetAWJFeed for the current machine and material.
        /// </summary>
        object LISPAWJFeed(LispEngine L, Cons args)
        {
            
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);

            int qual = 2;
            double thickness = 10;

            L.GetIntArg(ref args, ref qual);
            // The conversion to 0-based clamps below: 3 becomes 2, and 0 or negative values become
            // 0. Values above 5 stay above 4 and take the FeedRate path.
            qual--;
            if (qual < 0)
                qual = 0;
            L.GetNumberArg(ref args, ref thickness);
            bool lowfeed = false;

            if (args != null)
            {
                lowfeed = GetBoolArg(L, ref args);
                
            }
            
            L.CheckArgSentinel(args);
            return GetAWJFeed(mac, m, thickness, qual, lowfeed);
        }

        /// <summary>
        /// Arguments are two numbers. The first goes into the slot where GetAWJFeed passes the
        /// quality, and the result is scaled by the machine speed factor.
        /// </summary>
        object LISPAWJFeed2(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);

            double inches = 0;
            double thickness = 10;
            L.GetNumberArg(ref args, ref inches);
            L.GetNumberArg(ref args, ref thickness);
            
            L.CheckArgSentinel(args);
            
            return Abrasive2.FeedRate(mac, m, inches, thickness) * mac.GetAWJSpeedFactor();
        }
         /// <summary>
         /// Number of feed steps between high and low feed: (hf-lf)/(hf×fac), clamped to 1..50.
         /// Example: hf 200, lf 100, fac 0.1 gives 100/20 = 5.
         /// </summary>
         double CalcSteps(double hf, double lf, double fac)
         {
             // A low feed that is not below the high feed is forced just under it, and a
             // non-positive factor becomes 0.1, so the division always has a positive divisor when
             // hf is positive.
             if (hf <= lf)
                 lf = hf - 0.01;

             if (fac <= 0)
                 fac = 0.1;

             double diff = hf - lf;
             double rDiff = hf * fac;



             // Very close feeds clamp up to 1 step, and very wide spreads clamp down to 50.
             return Calc.Clamp(diff / rDiff, 1, 50);
         }
        /// <summary>
        /// Arguments are a 1-based quality and a selector. Selectors 0 to 5 return values from
        /// FormulaMaterial for the current material thickness: high feed, low feed, outer and inner
        /// low feeds, acceleration, and step count. Any other selector results in 0.
        /// </summary>
        object LISPAWJPar(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            double thickness = m.Thickness;

            int qual = 2;
            int part = 0;

            L.GetIntArg(ref args, ref qual);
            L.GetIntArg(ref args, ref part);
            L.CheckArgSentinel(args);
            // The quality is converted to 0-based and clamped to 0..4, so script values 1 to 5 map
            // to the five qualities and anything else is pinned to the nearest end.
            qual--;
            if (qual < 0)
                qual = 0;
            if (qual > 4)
                qual = 4;

            double feedHigh = 0, feedLow = 0, acc = 0, dec = 0;
            int steps = 0;
            
            Quality q = (Quality)qual;

            FormulaMaterial fm = new FormulaMaterial();
            fm.CalcFeeds(thickness, q, out feedHigh, out feedLow);
            List<double> accFac = Material2.AccDecFactors();
            switch (part)
            {
                case 0:
                    return feedHigh;
                case 1:
                    return feedLow;
                case 2:
                    return feedLow * fm.LowFeedOuter(thickness, q);
                case 3:
                    return feedLow * fm.LowFeedInner(thickness, q);
                case 4:
                    // The acceleration is thickness × the quality's factor from AccDecFactors ×
                    // AccOut. The factor list is indexed by the clamped quality.
                    return thickness * accFac[qual] * fm.AccOut(thickness, q);
                case 5:
                    // The step count comes from CalcSteps and is rounded to an int.
                    return (int)Math.Round(CalcSteps(feedHigh, feedLow, fm.StepFactor(thickness, q)));
            }

            if (m.SelectedThickness.AWJAutomatic)
            {
                Abrasive2.SpeedInfo(m, mac, (Quality)qual, out feedHigh, out feedLow, out steps, out acc, out dec);
            }
            else
            {
                Abrasive a = new Abrasive(m, mac);
                AbrQual q2 = a.GetFeed((Quality)qual, thickness, true);
                feedHigh = q2.High;
                feedLow = q2.Low;
                steps = q2.Steps;
                acc = q2.Acc * steps;
                dec = q2.Dec * steps;
            }
            
                switch (part)
                {
                    case 0:
                        return feedHigh;
                    case 1:
                        return feedLow;
                    case 2:
                        return steps;
                    case 3:
                        return acc;
                    case 4:
                        return dec;
                    default:
                        return 0;
                }
        }

        /// <summary>
        /// Scans the shared materials folder, loads each file by name, sorts them, and returns one
        /// entry for each thickness and quality pair a material supports. Each entry has name,
        /// quality and thickness, followed by a list of high and low feeds for the five qualities
        /// from XRough to XFine on the current machine.
        /// </summary>
        object LISPMaterials(LispEngine L, Cons args)
        {
            List<Material2> mats = new List<Material2>();
            string searchPath = CoreAPI.PathShared + ad.ajm.fzj();
            // Creating the folder first lets an empty installation return nil without throwing.
            Directory.CreateDirectory(searchPath);
            foreach (string file in Directory.GetFiles(searchPath, ad.ajm.fzi()))
            {
                Material2 m = Material2.Load(Path.GetFileNameWithoutExtension(file), 0, ad.ajm.dkb());
                if (m != null)
                    mats.Add(m);
            }
            mats.Sort();
            Material2 m2;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m2, out mac);
            

            Cons list = null;
            Cons nextcons = null;

            foreach (Material2 log in mats)
            {

                foreach (MaterialThickness bn in log.AvailableThicknesses)
                {
                    foreach (MaterialQuality qu in log.AvailableQualities)
                    {
                        // Only pairs where the thickness lists the quality produce an entry.
                        if (bn.HasQuality(qu.Name))
                        {
                            // Selecting the quality and thickness changes the loaded material, so
                            // Thickness and the feed calls below describe this pair.
                            log.SelectQuality(qu.Name);
                            log.SelectThickness(bn.Thickness);
                            Cons cln = null;
                            Cons ccln = null;
                            LispEngine.GrowList(ref ccln, ref cln, log.Name);
                            LispEngine.GrowList(ref ccln, ref cln, qu.Name);
                            LispEngine.GrowList(ref ccln, ref cln, log.Thickness);


                            Cons cln2 = null;
                            Cons ccln2 = null;
                            LispEngine.GrowList(ref ccln2, ref cln2, log.HighFeed(mac, Quality.XRough));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.LowFeed(mac, Quality.XRough));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.HighFeed(mac, Quality.Rough));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.LowFeed(mac, Quality.Rough));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.HighFeed(mac, Quality.Medium));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.LowFeed(mac, Quality.Medium));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.HighFeed(mac, Quality.Fine));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.LowFeed(mac, Quality.Fine));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.HighFeed(mac, Quality.XFine));
                            LispEngine.GrowList(ref ccln2, ref cln2, log.LowFeed(mac, Quality.XFine));

                            LispEngine.GrowList(ref ccln, ref cln, cln2);

                            LispEngine.GrowList(ref list, ref nextcons, cln);

                        }
                    }
                }

            }

            return list;
        }

        /// <summary>
        /// Returns (name (parameter names…)) for each machine file in the shared machines folder,
        /// after sorting.
        /// </summary>
        object LISPMachines(LispEngine L, Cons args)
        {
            List<Machine2> mats = new List<Machine2>();
            string searchPath = CoreAPI.PathShared + ad.ajm.fzh();
            Directory.CreateDirectory(searchPath);
            foreach (string file in Directory.GetFiles(searchPath, ad.ajm.fzi()))
            {
                Machine2 m = Machine2.Load(Path.GetFileNameWithoutExtension(file));
                if (m != null)
                    mats.Add(m);
            }
            mats.Sort();

            Cons list = null;
            Cons nextcons = null;

            foreach (Machine2 log in mats)
            {

                Cons cln = null;
                Cons ccln = null;
                LispEngine.GrowList(ref ccln, ref cln, log.Name);
                Cons cln2 = null;
                Cons ccln2 = null;
                foreach (CuttingParameters par in log.CutPars)
                {
                    LispEngine.GrowList(ref ccln2, ref cln2, par.Name);
                }
                LispEngine.GrowList(ref ccln, ref cln, cln2);
                LispEngine.GrowList(ref list, ref nextcons, cln);


            }

            return list;
        }

        /// <summary>
        /// Asks the current machine to switch to the named cutting-parameter set and returns T if
        /// it accepts.
        /// </summary>
        object LISPSetCutPar(LispEngine L, Cons args)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            string par = ad.ajm.dkb();
            L.GetStringArg(ref args, ref par);
            L.CheckArgSentinel(args);

            if(mac.SetPar(par))
                return TypeT.T;
            return null;

        }

        /// <summary>
        /// Loads a machine by path and keeps the current material. Returns nil if the load fails,
        /// no material is current, or the material is not available for the machine's type.
        /// </summary>
        object LISPLoadMac(LispEngine L, Cons args)
        {

            string path = ad.ajm.dkb();
            L.GetStringArg(ref args, ref path);
            L.CheckArgSentinel(args);

            Machine2 mac = Machine2.Load(path);
            if (mac == null)
                return null;
            Material2 m = CamAPI.Variables.Mat2;
            if (m == null)
                return null;
            if (!m.AvailableForMachineType(mac.Type))
                return null;


            CamAPI.Variables.Mac2 = mac;
            // -1 is passed as the previous thickness, and the Lisp variables are exported again
            // for the new machine.
            CamAPI.UpdateCAMEnts(-1);
            LISPSelectMacMat(L, args);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);

            return TypeT.T;
        }


        /// <summary>
        /// Adds a point entity in the optional colour and returns its node.
        /// </summary>
        object LISPAddPoint(LispEngine L, Cons args)
        {
            int color = CadColor.CurrentColor;
            Point2d p = GetPointArg(L, ref args, false, true);
            if (args != null)
                L.GetIntArg(ref args, ref color);
            CheckArgSentinel(args);
            return CadAPI.AddPoint(p, color);
        }


        /// <summary>
        /// Returns the next argument as an int, or null for nil. Any other type, a double included,
        /// goes to Errors.BadArgumentType.
        /// </summary>
        internal static int? GetIntOrNil(LispEngine L, ref Cons args)
        {
            object nc = (double)0;
            L.GetArg(ref args, ref nc, true);
            if (nc == null)
                return null;
            if (nc is int)
                return (int)nc;
            Errors.BadArgumentType(L, ad.ajm.tgw(), nc);
            //NOTREACHED
            return null;
        }

        /// <summary>
        /// Arguments are the text, position, size and angle in degrees, then an optional colour,
        /// alignment code (default 9) and font. Returns the new text node.
        /// </summary>
        object LISPAddText(LispEngine L, Cons args)
        {
            int color = CadColor.CurrentColor;
            double size = 1;
            double angle = 0;
            string txt = ad.ajm.dkb();
            int align = 9; // align = top-left
            L.GetStringArg(ref args, ref txt);
            Point2d pos = GetPointArg(L, ref args, false, true);
            L.GetNumberArg(ref args, ref size);
            L.GetNumberArg(ref args, ref angle);
            if (args != null)
            {
                // A nil colour keeps the current colour, which lets a script skip the colour and
                // still give an alignment.
                int? ln = GetIntOrNil(L, ref args);
                if (ln != null)
                    color = ln.Value;
            }
            if (args != null)
                L.GetIntArg(ref args, ref align);

            string font = ad.ajm.edn();
            if (args != null)
                L.GetStringArg(ref args, ref font);
            L.CheckArgSentinel(args);

            EntityText ent = new EntityText(font, txt, pos, angle, size, AlignToJustifyX(align), AlignToJustifyY(align), 0);
            ent.Color = color;

            return CoreAPI.CurrentDrawing.AddEntity(ent);
        }

        /// <summary>
        /// Returns an empty Poly2d as an opaque Lisp value. Scripts pass it to the point function
        /// and finally to the end function, which adds it to the drawing.
        /// </summary>
        object LISPCadPolyBegin(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            return new Poly2d();
        }

        /// <summary>
        /// Arguments are the poly value, x and y, then optionally a centre (cx cy) and a direction
        /// flag. Adds a straight vertex, or an arc from the poly's current end to (x,y) around the
        /// centre, counter-clockwise when the flag is true. Returns nil.
        /// </summary>
        object LISPCadPolyPoint(LispEngine L, Cons args)
        {
            double x = 0;
            double y = 0;
            double cx = 0;
            double cy = 0;
            object ds = null;
            bool inc = true;
            bool hasclock = false;
            L.GetArg(ref args, ref ds, true);
            Poly2d p = ds as Poly2d;
            if(p == null)
                Errors.BadArgumentType(L, ad.ajm.tgx(), args);
            L.GetNumberArg(ref args, ref x);
            L.GetNumberArg(ref args, ref y);
            if (args != null)
            {
                hasclock = true;
                // The centre coordinates are read through this engine's own GetNumberArg rather
                // than through L.
                GetNumberArg(ref args, ref cx);
                GetNumberArg(ref args, ref cy);
                inc = GetBoolArg(L, ref args);
            }
            
            L.CheckArgSentinel(args);
            
            // The arc form needs an existing end point, so on an empty poly the point is added
            // straight even when a centre is given.
            if(hasclock && p.NodeCount > 0)
            {
                Arc2d a = Arc2d.CreateCSE(new Point2d(cx, cy), p.End, new Point2d(x, y), inc ? Direction.CCW : Direction.CW);
                p.Add(a);
            }
            else
                p.Add(x, y);

            return null;
        }

        /// <summary>
        /// Arguments are the poly value, an optional colour and an optional close flag (any non-nil
        /// value closes). Adds the poly as an entity and returns its node.
        /// </summary>
        object LispCadPolyEnd(LispEngine L, Cons args)
        {
            int color = CadColor.CurrentColor;
            object ds = null;
            L.GetArg(ref args, ref ds, true);
            Poly2d p = ds as Poly2d;
            if (p == null)
                Errors.BadArgumentType(L, ad.ajm.tgx(), args);
            // A poly with fewer than two points returns nil before the colour and flag are read,
            // and nothing is added.
            if (p.NodeCount < 2)
                return null;
            if (args != null)
                L.GetIntArg(ref args, ref color);
            if (args != null)
            {
                object cs = null;
                L.GetArg(ref args, ref cs, true);
                if (cs != null)
                    p.Closed = true;
            }
            L.CheckArgSentinel(args);

            return CadAPI.AddPoly(p, color);
        }

        /// <summary>
        /// Arguments are entities, then optional spacing, angle (default π/4), crosshatch flag,
        /// seed point (nil allowed) and colour. Unites the entities' regions and adds a hatch over
        /// them, returning its node, or nil when the list is empty.
        /// </summary>
        object LISPAddHatch(LispEngine L, Cons args)
        {
            int color = CadColor.CurrentColor;
            Point2d pos = null;
            double angle = Calc.PI / 4;
            double spacing = 0;
            bool crosshatch = false;

            List<LinkListNode<Entity>> endata = GetEntitiesArg(L, ref args);
            if (endata == null)
                return null;
            if (args != null)
                L.GetNumberArg(ref args, ref spacing);
            if (args != null)
                L.GetNumberArg(ref args, ref angle);
            if (args != null)
                crosshatch = GetBoolArg(L, ref args);
            if (args != null)
                pos = GetPointArg(L, ref args, true, true);
            if (args != null)
                L.GetIntArg(ref args, ref color);

            Region2d reg = new Region2d();
            bool found = false;
            foreach (LinkListNode<Entity> n in endata)
            {
                Region2d reg2 = n.Data.ToRegion();
                reg.Add(reg2);
                found = true;
            }

            if (!found)
                return null;

            // Without a seed point, the region's centroid is used.
            if (pos == null)
                pos = reg.Centroid;

            HatchStyle hs = crosshatch ? HatchStyle.Cross : HatchStyle.Diagonal;
            // The spacing's sign is ignored. A spacing under 0.001, including the default 0, turns
            // the hatch into a solid fill.
            spacing = System.Math.Abs(spacing);
            if (spacing < 0.001)
                hs = HatchStyle.Solid;

            EntityHatch ent = new EntityHatch(reg, hs, angle, spacing, pos);
            ent.Color = color;

            return CoreAPI.CurrentDrawing.AddEntity(ent);

        }



        /// <summary>
        /// The two low bits pick horizontal justification: 1 is left, 2 is right, and 0 or 3 is
        /// centre. The default 9 (binary 1001) gives left.
        /// </summary>
        TextJustify AlignToJustifyX(int align)
        {
            int alignx = align & 3;
            if (alignx == 1)
                return TextJustify.Left;
            if (alignx == 2)
                return TextJustify.Right;
            return TextJustify.Center;
        }

        /// <summary>
        /// Bits 2 and 3 pick the vertical setting through TextJustify values: 4 gives Right, 8
        /// gives Left, and any other value gives Center. The default 9 gives 8, that is Left.
        /// </summary>
        TextJustify AlignToJustifyY(int align)
        {
            int aligny = align & 12;
            if (aligny == 4)
                return TextJustify.Right;
            if (aligny == 8)
                return TextJustify.Left;
            return TextJustify.Center;
        }

        /// <summary>
        /// The second argument is a diameter, so the radius is half of it: 10 gives radius 5.
        /// </summary>
        object LISPAddCircle(LispEngine L, Cons args)
        {
            int color = CadColor.CurrentColor;
            Point2d pos = GetPointArg(L, ref args, false, true);
            double dia = 1;
            L.GetNumberArg(ref args, ref dia);
            if (args != null)
                L.GetIntArg(ref args, ref color);

            L.CheckArgSentinel(args);
            return CadAPI.AddCircle(new Circle2d(pos, dia / 2), color);
        }

        /// <summary>
        /// The first argument is a list of points and at least two are needed; otherwise
        /// Errors.Error is raised. An optional colour and closed flag follow. Returns the new
        /// spline node.
        /// </summary>
        object LISPAddSpline(LispEngine L, Cons args)
        {
            Object ptlst = null;
            GetArg(ref args, ref ptlst, true);
            Cons c = ptlst as Cons;
            if (c == null)
            {
                Errors.Error(L, ad.ajm.tgy());
                return null; // Not reached
            }

            // The point list is a value already, so its elements are read without evaluation.
            List<Point2d> pl = ExtractpointList(L, c);
            if (pl.Count < 2)
            {
                Errors.Error(L, ad.ajm.tgz());
                return null;
            }
            int col = CadColor.CurrentColor;
            bool closed = false;
            if (args != null)
                L.GetIntArg(ref args, ref col);
            if (args != null)
                closed = GetBoolArg(L, ref args);

            L.CheckArgSentinel(args);


            EntitySpline e = new EntitySpline(pl);
            e.Color = col;
            e.Closed = closed;
            return CoreAPI.CurrentDrawing.AddEntity(e);
        }

        /// <summary>
        /// Consumes the list one point at a time, each read with evaluation off, until the list is
        /// exhausted.
        /// </summary>
        List<Point2d> ExtractpointList(LispEngine L, Cons ptlst)
        {
            List<Point2d> lst = new List<Point2d>();

            while(ptlst != null)
            {
                Point2d p = GetPointArg(L, ref ptlst, false, false);
                lst.Add(p);
            }

            return lst;
        }

        /// <summary>
        /// Adds the axis-aligned rectangle between two corner points in the optional colour and
        /// returns its node.
        /// </summary>
        object LISPAddRectangle(LispEngine L, Cons args)
        {
            int color = CadColor.CurrentColor;
            Point2d p0 = GetPointArg(L, ref args, false, true);
            Point2d p1 = GetPointArg(L, ref args, false, true);

            if (args != null)
                L.GetIntArg(ref args, ref color);
            L.CheckArgSentinel(args);

            // The corners can be given in any order; the extents sort them into left, right,
            // bottom and top.
            Extents2d ext = new Extents2d(p0, p1);
            Poly2d p = ext.ToPoly();


            return CadAPI.AddPoly(p, color);
        }







        /// <summary>
        /// Each call opens a modal message box, so script output waits for the user to close it.
        /// </summary>
        void stdout(string str)
        {
            MessageBox.Show(str);
        }
    }
}
