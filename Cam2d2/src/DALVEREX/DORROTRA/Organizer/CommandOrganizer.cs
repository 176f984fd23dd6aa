/*
 * Opens the parts organizer dialog and brings the parts the user picks in it into the CAD session.
 * Both entry points first check that CAM is allowed and that a material and machine are set, then
 * refresh the organizer database, show OrganizerForm and read the ids in its SelectedParts.
 * SelectParts passes those ids to CreateParts, which loads each part beside the existing geometry
 * and returns its entity nodes. Apply may first run the machine's start script, then passes the
 * ids to InsertParts, which chooses or creates a matching drawing for each part, inserts it and
 * sets the active machine and material. Newly inserted entities are found by recording every
 * entity before the insert and keeping the ones that appear after it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.DB;
using Cam2d2;

namespace DALVEREX.DORROTRA.Organizer {
    public class CommandOrganizer: IUserCommand {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) {
            name = LTF.Organizer;
            unique_id = Strings.OrganizerCommand;
        }

        public void Execute() {
            // CommandRegister calls Apply with the registration id chosen in its dialog. This
            // entry point passes -1 instead.
            Apply(-1);
        }

        /// <summary>
        /// Returns null when CAM is not allowed, when no material or machine is set, or when the
        /// dialog returns no ids. Otherwise it returns a list, which may be empty.
        /// </summary>
        public static List<LinkListNode<Entity>> SelectParts() {
            if (!CoreAPI.CheckCamAllowed(Strings.PartsOrganizer))
                return null;

            Machine2 mac2;
            Material2 mat2;
            if (!CamAPI.GetMatMac(out mat2, out mac2))
                return null;

            OrganizerForm.UpdateDatabase();
            OrganizerForm form = new OrganizerForm();

            form.ShowDialog();
            return CreateParts(form.SelectedParts);
        }

        public void Apply(int regid) {
            if (!CoreAPI.CheckCamAllowed(Strings.PartsOrganizer))
                return;

            Machine2 mac2;
            Material2 mat2;
            if (!CamAPI.GetMatMac(out mat2, out mac2))
                return;

            OrganizerForm.UpdateDatabase();

            // A machine may name a start script, which is run through CoreLisp before the dialog
            // opens. If the file does not exist, the step is skipped without notice.
            String organizer_start_file = mac2.OrganizerStartFile;
            if (File.Exists(organizer_start_file)) {
                String text = File.ReadAllText(organizer_start_file);
                CoreLisp core_lisp = new CoreLisp();
                core_lisp.DoString(text, "");
            }

            OrganizerForm form = new OrganizerForm();
            form.regid = regid;
            form.ShowDialog();
            InsertParts(form.SelectedParts);
        }

        /// <summary>
        /// An id with no database row is skipped. When MySQL is enabled, the SQL part is used
        /// first, and the Part file and then the ActiveCad file are tried only if it yields
        /// nothing. Only EntityPart nodes go into the result. Other entities loaded from a file
        /// stay in the drawing but are not returned.
        /// </summary>
        private static List<LinkListNode<Entity>> CreateParts(List<int> ids) {
            if (ids.Count <= 0)
                return null;

            string filepath = CoreAPI.PathShared + FilePaths.OrganizerFiles;
            DBSQLite3 database = DBSQLite3.Create(CoreAPI.PathShared + FilePaths.OrganizerDatabase);

            List<LinkListNode<Entity>> results = new List<LinkListNode<Entity>>();
            
            foreach (int id in ids) {
                // The query is built by appending the id to Strings.idString, and only the first
                // row returned is used.
                List<Row> rows = database.Select(Strings.idString + id.ToString());
                if (rows.Count > 0) {
                    String mat = rows[0].AsString(Strings.Material);
                    String mac = rows[0].AsString(Strings.Machine);
                    String qua = rows[0].AsString(Strings.Quality);
                    double thick = rows[0].AsDouble(Strings.Thickness);
                    int type = rows[0].AsInt(Strings.Type);

                    string organizerfilename1 = filepath + id.ToString() + Strings.Part;
                    string organizerfilename2 = filepath + id.ToString() + Strings.ActiveCad;

                    List<LinkListNode<Entity>> ents_in_file = new List<LinkListNode<Entity>>();

                    if (CoreAPI.SystemVariables.OrganizerUseMySQL) {
                        Cam2d2.EntityPart epart_sql = OrganizerForm.GetSQLPart(id);
                        if (epart_sql != null) {
                            LinkListNode<Entity> node = new LinkListNode<Entity>();
                            node.Data = epart_sql;
                            ents_in_file.Add(node);
                        }
                    }

                    if (ents_in_file.Count <= 0) {
                        if (File.Exists(organizerfilename1)) {
                            ents_in_file = GetFile(organizerfilename1);
                        } else if (File.Exists(organizerfilename2)) {
                            ents_in_file = GetFile(organizerfilename2);
                        }
                    }
                    
                    foreach (LinkListNode<Entity> e in ents_in_file) {
                        if (e.Data is Cam2d2.EntityPart) {
                            Cam2d2.EntityPart epart = e.Data as Cam2d2.EntityPart;
                            // Each part is stamped with the database id, quantity, name, customer
                            // and date from the row. The tool configuration is rebuilt with 1 as
                            // its first argument, keeping its distance and direction.
                            epart.Part.Part.DBID = rows[0].AsInt(Strings.PartDBID);
                            epart.Part.Part.Quantity = rows[0].AsInt(Strings.Quantity);
                            epart.Part.Part.Name = rows[0].AsString(Strings.PartName);
                            epart.Part.Part.Customer = rows[0].AsString(Strings.Customer);
                            epart.Part.Part.Date = OrganizerForm.FromBorlandDate(rows[0].AsDouble(Strings.Date));
                            epart.Tools = ToolConfig.CreateFromTools(1, epart.Tools.Distance, epart.Tools.Dir);
                            results.Add(e);
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Records every current entity, inserts the file under a fresh GUID at the bottom-right
        /// corner of the extents of all entities, and returns the entities that were not in the
        /// record.
        /// </summary>
        private static List<LinkListNode<Entity>> GetFile(String fname) {
            Set<LinkListNode<Entity>> ents = new Set<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e) {
                ents.Add(e);
            });

            Extents2d ext = DirectDrawUtil.ExtentsAll(false, false);
            CoreAPI.InsertFile(fname, Guid.NewGuid().ToString(), ext.BottomRight, false, true, true, false);

            List<LinkListNode<Entity>> res = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e) {
                if (!ents.Contains(e))
                    res.Add(e);
            });
            return res;
        }

        /// <summary>
        /// For each id with a row, the part goes either into a matching open drawing or into a new
        /// drawing. The row's machine and material become the active CAM settings, and every
        /// inserted EntityPart receives the row's fields.
        /// </summary>
        private void InsertParts(List<int> ids) {
            if (ids.Count <= 0)
                return;

            string filepath = CoreAPI.PathShared + FilePaths.OrganizerFiles;
            DBSQLite3 database = DBSQLite3.Create(CoreAPI.PathShared + FilePaths.OrganizerDatabase);

            foreach (int id in ids) {
                List<Row> rows = database.Select(Strings.idString + id.ToString());
                if (rows.Count > 0) {
                    String mat = rows[0].AsString(Strings.Material);
                    String mac = rows[0].AsString(Strings.Machine);
                    String qua = rows[0].AsString(Strings.Quality);
                    // A quality equal to Strings.NoValue is replaced by AutomaticQuality before it
                    // is used to match a drawing or to load the material.
                    if (qua == Strings.NoValue)
                        qua = Strings.AutomaticQuality;
                    double thick = rows[0].AsDouble(Strings.Thickness);
                    MachineType type = (MachineType)rows[0].AsInt(Strings.Type);

                    // True means that no open drawing matched and a new one must be created. False
                    // means that SelectDrawing has already activated a drawing that matches.
                    bool new_drawing = SelectDrawing(CoreAPI.Drawings, type, mat, qua, thick, mac);

                    string organizerfilename1 = filepath + id.ToString() + Strings.Part;
                    string organizerfilename2 = filepath + id.ToString() + Strings.ActiveCad;

                    List<LinkListNode<Entity>> ents_in_file = new List<LinkListNode<Entity>>();

                    if (CoreAPI.SystemVariables.OrganizerUseMySQL) {
                        Cam2d2.EntityPart epart_sql = OrganizerForm.GetSQLPart(id);
                        if (epart_sql != null) {
                            // The part is moved so that its ZeroPoint sits at the origin. A later
                            // translation by the picked point then puts the zero point exactly on
                            // that point.
                            epart_sql.Transform(Matrix2d.CreateTranslation(-epart_sql.ZeroPoint.X,
                                -epart_sql.ZeroPoint.Y));

                            // In a new drawing, the part stays at the origin and the view zooms to
                            // fit it. In an existing drawing, the user picks a position. If the
                            // pick is cancelled, the part is still added, at the origin.
                            if (new_drawing) {
                                CommandNew.Apply();
                                ents_in_file.Add(CoreAPI.CurrentDrawing.AddEntity(epart_sql));
                                DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
                            } else {
                                InputInsertEntity input_ins = new InputInsertEntity(epart_sql);

                                if (input_ins.Activate() == InputResult.OK) {
                                    epart_sql.Transform(Matrix2d.CreateTranslation(input_ins.SelectedPoint.x,
                                        input_ins.SelectedPoint.y));
                                }

                                ents_in_file.Add(CoreAPI.CurrentDrawing.AddEntity(epart_sql));
                            }
                        }
                    }

                    if (ents_in_file.Count <= 0) {
                        if (File.Exists(organizerfilename1)) {
                            ents_in_file = InsertFile(organizerfilename1, new_drawing);
                        } else if (File.Exists(organizerfilename2)) {
                            ents_in_file = InsertFile(organizerfilename2, new_drawing);
                        }
                    }

                    // A non-metric drawing treats the stored thickness as inches. For example,
                    // 0.25 becomes 6.35 before the material is loaded.
                    if (CoreAPI.CurrentDrawing.Variables.UnitSystem != UnitSystem.Metric)
                        thick = UnitConverter.Convert(thick, UnitType.Inch, UnitType.Millimeter);
                    
                    // If the machine or material fails to load, the fallback to the current
                    // settings or the defaults applies only to a new drawing.
                    CamAPI.Variables.Mac2 = Machine2.Load(mac);
                    CamAPI.Variables.Mat2 = Material2.Load(mat, thick, qua);
                    if (new_drawing) {
                        CoreAPI.UpdateDisplayName();
                        if (CamAPI.Variables.Mac2 == null || CamAPI.Variables.Mat2 == null) {
                            Material2 mat2;
                            Machine2 mac2;
                            if (!CamAPI.GetMatMac(out mat2, out mac2))
                                CamAPI.GetMatMacOrDefault(out mat2, out mac2);

                            CamAPI.Variables.Mac2 = mac2;
                            CamAPI.Variables.Mat2 = mat2;
                        }
                    }
                    
                    foreach (LinkListNode<Entity> e in ents_in_file) {
                        if (e.Data is Cam2d2.EntityPart) {
                            Cam2d2.EntityPart epart = e.Data as Cam2d2.EntityPart;
                            epart.Part.Part.DBID = rows[0].AsInt(Strings.PartDBID);
                            epart.Part.Part.Quantity = rows[0].AsInt(Strings.Quantity);
                            epart.Part.Part.Name = rows[0].AsString(Strings.PartName);
                            epart.Part.Part.Customer = rows[0].AsString(Strings.Customer);
                            epart.Part.Part.Date = OrganizerForm.FromBorlandDate(rows[0].AsDouble(Strings.Date));
                            epart.Tools = ToolConfig.CreateFromTools(1, epart.Tools.Distance, epart.Tools.Dir);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With newdrawing set, the file is opened as its own drawing and given a generated default
        /// name in place of the organizer file path. Otherwise it is inserted into the current
        /// drawing under a fresh GUID. Any entity that was not there before the step is returned as
        /// new.
        /// </summary>
        private List<LinkListNode<Entity>> InsertFile(String fname, bool newdrawing) {
            Set<LinkListNode<Entity>> ents = new Set<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e) {
                ents.Add(e);
            });

            if (newdrawing) {
                CommandOpen.Apply(fname,
                    false, false, true, false);

                CoreAPI.CurrentDrawing.FileName = CommandNew.GenerateDefaultDrawingName();
            } else {
                CoreAPI.InsertFile(fname, Guid.NewGuid().ToString(), null, true, true, true, false);
            }

            List<LinkListNode<Entity>> res = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e) {
                if (!ents.Contains(e))
                    res.Add(e);
            });
            return res;
        }

        /// <summary>
        /// The current drawing is checked first, then every listed drawing. A drawing matches when
        /// it has a material and a machine, the same machine type and material name, a thickness
        /// within 0.005, and either the same selected quality or a requested quality of
        /// Strings.NoValue.
        /// </summary>
        private bool SelectDrawing(List<Drawing> drws, MachineType type, String mat, String quality, double thick, String mac) {
            List<Drawing> drawings = new List<Drawing>() { CoreAPI.CurrentDrawing };
            drawings.AddRange(drws);

            foreach (Drawing drw in drawings) {
                CAMVariables camvar = drw.DrawingObjects[Strings.CAMVariables] as CAMVariables;
                Material2 mat2 = camvar.Mat2;
                Machine2 mac2 = camvar.Mac2;
                if (mat2 != null && mac2 != null) {
                    // The requested thickness is converted from inches to millimetres only for a
                    // non-metric drawing. For example, 0.125 becomes 3.175, so 3.175 or 3.179
                    // would match but 3.19 would not.
                    bool metric = drw.Variables.UnitSystem == UnitSystem.Metric;
                    double thickness = thick;
                    if (!metric)
                        thickness = UnitConverter.Convert(thick, UnitType.Inch, UnitType.Millimeter);

                    if (mac2.Type == type && mat2.Name == mat && Calc.Equals(mat2.Thickness, thickness, 0.005)) {
                        if (mat2.SelectedQuality.Name == quality || quality == Strings.NoValue) {
                            CoreAPI.ActivateDrawing(drw);
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Point input that draws the entity at the cursor's tracking point while the user picks where
    /// to place it. The entity itself is not moved here; the caller applies the picked point.
    /// </summary>
    public class InputInsertEntity : InputPoint {
        Entity insert;
        public InputInsertEntity(Entity ins)
            : base(null, GetPointFlags.None, null) {
            insert = ins;
        }
        protected override void OnPaintTempGraphics(XORDrawer s) {
            Turtle.Painter painter = s.GetPainter();
            // The translation is applied only inside the DirectSketch scope, so the entity is
            // drawn offset to the cursor and its stored geometry is left unchanged.
            using (DirectSketch ds = new DirectSketch(painter, Matrix2d.CreateTranslation(s.TrackingPoint.x, s.TrackingPoint.y))) {
                insert.DirectDraw(painter, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            }
            base.OnPaintTempGraphics(s);
        }
    }
}
