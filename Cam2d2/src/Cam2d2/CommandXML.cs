/*
 * Exports the selected drawing entities to a UTF-8 XML report. Execute asks the user to select
 * entities and then for a file name, and passes both to Apply. Apply sorts the entities into
 * parts, sheets, cut orders and other entities, and runs the post-processor once per cut order to
 * get simulated times and lengths. It then writes the sections in a fixed order: source drawing,
 * material, machine, simulated cut orders, distinct part definitions, placed parts, sheets with
 * the parts on them, cut orders, and other entities. Length, Area and Weight turn millimetre-based
 * values into metric or imperial strings according to the drawing's unit system.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Cam2d2
{
    internal class CommandXML : IUserCommand
    {
        /// <summary>
        /// The shortkey argument is left unchanged, and the unique id is passed to
        /// CommandCustom.Add every time this info is requested.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ExportXML;
            unique_id = "{DA7EC447-09E7-419c-A215-34CE94C771E4}";
            CommandCustom.Add(unique_id, true);
        }

        public void Execute()
        {
            // select objects
            InputSelect fin = new InputSelect(LTF.SelectObjects, DALVEREX.IGHelper.IGT.EmptyString, InputSelectStyle.UseExisting);
            // Any result other than OK ends the command before the save dialog opens.
            if (fin.Activate() != InputResult.OK)
            {
                // stop immediately
                return;
            }

            // get file name
            using (System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog())
            {
                // set filters
                dlg.Filter = "XML UTF-8 (*.xml)|*.xml";
                dlg.DefaultExt = "xml";
                // If the chosen file already exists, the user must confirm the overwrite, because
                // Apply replaces the whole file.
                dlg.OverwritePrompt = true;
                dlg.AddExtension = true;

                // Cancelling the dialog writes nothing, even though a selection was made.
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // apply
                Apply(fin.SelectedEntites, dlg.FileName);
            }
        }

        /// <summary>
        /// Apply the command for the specified entities (parts and sheets)
        /// </summary>
        public void Apply(List<LinkListNode<Entity>> ents, string fname)
        {
            // current data
            Material2 mat;
            Machine2 mac;
            // The same material and machine feed every simulation below and the material and
            // machine header sections.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            Drawing dr = CoreAPI.CurrentDrawing;

            // Weight per square millimetre, assuming density in kg/m³ and thickness in mm: 7850 ×
            // 2 × 1E-9 = 1.57E-5, so a 100000 mm² part weighs 1.57 kg.
            double kgm2 = mat.Density * mat.Thickness * 1E-9;

            // parse entities
            List<LinkListNode<Entity>> eparts = new List<LinkListNode<Entity>>();
            List<EntitySheet> esheets = new List<EntitySheet>();
            List<Entity> entsother = new List<Entity>();
            List<EntityCutOrder> ecutorders = new List<EntityCutOrder>();

            // counted parts
            Dictionary<Guid, int> cntparts = new Dictionary<Guid, int>();
            Dictionary<Guid, PartDef> prtparts = new Dictionary<Guid, PartDef>();

            // Type checks run in a fixed order (part, sheet, cut order), and anything else falls
            // into entsother. eparts keeps the nodes in selection order.
            foreach (LinkListNode<Entity> node in ents)
            {
                if (node.Data is EntityPart)
                {
                    EntityPart prt = node.Data as EntityPart;
                    eparts.Add(node);

                    if (!cntparts.ContainsKey(prt.Part.Part.guid))
                    {
                        // The count starts at 0 on the first sighting of a guid, so the += below
                        // always finds the key. prtparts keeps the first PartDef seen for each
                        // guid.
                        cntparts.Add(prt.Part.Part.guid, 0);
                        prtparts.Add(prt.Part.Part.guid, prt.Part.Part);
                    }
                    // add tools
                    cntparts[prt.Part.Part.guid] += prt.Tools.Count;
                }
                else if (node.Data is EntitySheet)
                {
                    esheets.Add(node.Data as EntitySheet);
                }
                else if (node.Data is EntityCutOrder)
                {
                    ecutorders.Add(node.Data as EntityCutOrder);
                }
                else
                {
                    entsother.Add(node.Data);
                }
            }

            // simulation
            List<SimNodeInfo> lstsim = new List<SimNodeInfo>();
            // One simulation runs per cut order. lstsim stays index-aligned with ecutorders
            // because a failed run adds null instead of being skipped.
            foreach (EntityCutOrder cut in ecutorders)
            {
                using (ProcessForm2 form = new ProcessForm2(mac, mat, cut, null, null, true))
                {
                    ProcessResult res;
                    if (form.RunPostProcessor(out res, 0, DALVEREX.IGHelper.IGT.EmptyString))
                    {
                        lstsim.Add(new SimNodeInfo(res.SimNodes, 0));
                    }
                    else
                    {
                        lstsim.Add(null);
                    }
                }
            }

            // write XML file
            XmlTextWriter writer = new XmlTextWriter(fname, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 3;
            // false writes standalone="no" in the XML declaration.
            writer.WriteStartDocument(false);
            writer.WriteStartElement(DALVEREX.IGHelper.IGT.XmlDocRootTag);

            writer.WriteStartElement(DALVEREX.IGHelper.IGT.XmlDocSourceTag);
            writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, CoreAPI.CurrentDrawing.FileName);
            writer.WriteEndElement();

            writer.WriteStartElement(DALVEREX.IGHelper.IGT.StyMaterial);
            writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, mat.DisplayName);
            writer.WriteElementString(DALVEREX.IGHelper.IGT.matThickness, Length(mat.Thickness));
            writer.WriteElementString(DALVEREX.IGHelper.IGT.matQuality, mat.SelectedQuality.Name);
            writer.WriteEndElement();

            writer.WriteStartElement(DALVEREX.IGHelper.IGT.StyMachine);
            writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, mac.Name);
            writer.WriteElementString(DALVEREX.IGHelper.IGT.Type, mac.Type.ToString());
            writer.WriteElementString(DALVEREX.IGHelper.IGT.macPostName, mac.PPName);
            writer.WriteEndElement();

            writer.WriteStartElement(DALVEREX.IGHelper.IGT.SimCutOrders);
            // Each cut order gets exactly one element. A null entry (failed simulation) writes
            // time and length as 0 and an empty parts list.
            for (int i = 0; i < lstsim.Count; i++)
            {
                SimNodeInfo sim = lstsim[i];

                writer.WriteStartElement(DALVEREX.IGHelper.IGT.SimCutOrder);
                double tiempo = 0;
                double longitud = 0;

                if (sim != null)
                {
                    // The total cutting time is scaled by 1/1000 before formatting with two
                    // decimals, for example 12345 becomes 12.345. Per-part time uses the same
                    // scale (1E-3).
                    tiempo = sim.Total.CuttingTime / 1000;
                    longitud = sim.Total.CuttingLength;
                }

                writer.WriteElementString(DALVEREX.IGHelper.IGT.time, Format.RealToString(tiempo, 2, false));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Length, Length(longitud));

                writer.WriteStartElement(DALVEREX.IGHelper.IGT.PartsLst);
                if (sim != null)
                {
                    foreach (SimNodePartInfo prt in sim.Parts.Values)
                    {
                        writer.WriteStartElement(DALVEREX.IGHelper.IGT.Part);
                        writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, prt.Part.Part.Part.Name);
                        writer.WriteElementString(DALVEREX.IGHelper.IGT.idxpart, prt.Part.Part.Part.guid.ToString());
                        writer.WriteElementString(DALVEREX.IGHelper.IGT.NumberCopies, prt.Copies.ToString());
                        // Per-part time comes from TotalTime, whereas CalcCutData reports
                        // CuttingTime.
                        writer.WriteElementString(DALVEREX.IGHelper.IGT.time, Format.RealToString(prt.TotalTime * 1E-3, 2, false));
                        writer.WriteElementString(DALVEREX.IGHelper.IGT.Length, Length(prt.CuttingLength));
                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // parts data (unique)
            writer.WriteStartElement(DALVEREX.IGHelper.IGT.PartsList);
            // Writes one element per distinct part definition. NumberCopies here is the summed
            // tool count gathered above.
            foreach (KeyValuePair<Guid, int> kvp in cntparts)
            {
                PartDef prt = prtparts[kvp.Key];

                writer.WriteStartElement(DALVEREX.IGHelper.IGT.Part);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, prt.Name);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.TipoPieza, prt.VoidPart ? DALVEREX.IGHelper.IGT.vtVoid : DALVEREX.IGHelper.IGT.vtSolid);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Customer, prt.Customer);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Date, prt.Date.ToShortDateString());
                writer.WriteElementString(DALVEREX.IGHelper.IGT.idxpart, prt.guid.ToString());
                writer.WriteElementString(DALVEREX.IGHelper.IGT.NumberCopies, kvp.Value.ToString());
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Quantity, prt.Quantity.ToString());
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Perimeter, Length(prt.Original.Length));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.width, Length(prt.Original.Extents.Width));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.height, Length(prt.Original.Extents.Height));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Area, Area(prt.Original.Area));
                // Weight is the definition's original area times the kg-per-mm² factor, converted
                // by Weight.
                writer.WriteElementString(DALVEREX.IGHelper.IGT.WeightSheet, Weight(prt.Original.Area * kgm2));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.NameCount, prt.NameCount.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // parts
            writer.WriteStartElement(DALVEREX.IGHelper.IGT.PartsLst);
            // Writes one element per selected part instance, in selection order. Definition data
            // repeats for instances that share a definition, and NumberTools is this instance's
            // own tool count.
            foreach (LinkListNode<Entity> node in eparts)
            {
                EntityPart prt = node.Data as EntityPart;
                PartDef p = prt.Part.Part;

                writer.WriteStartElement(DALVEREX.IGHelper.IGT.Part);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, p.Name);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.TipoPieza, p.VoidPart ? DALVEREX.IGHelper.IGT.vtVoid : DALVEREX.IGHelper.IGT.vtSolid);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Customer, p.Customer);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Date, p.Date.ToShortDateString());
                writer.WriteElementString(DALVEREX.IGHelper.IGT.idxpart, p.guid.ToString());
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Quantity, p.Quantity.ToString());
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Perimeter, Length(p.Original.Length));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Area, Area(p.Original.Area));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.WeightSheet, Weight(p.Original.Area * kgm2));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.NumberTools, prt.Tools.Count.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // sheets
            writer.WriteStartElement(DALVEREX.IGHelper.IGT.SheetLst);
            foreach (EntitySheet sht in esheets)
            {
                writer.WriteStartElement(DALVEREX.IGHelper.IGT.Sheet);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, sht.Name);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Perimeter, Length(sht.Geometry.Length));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.width, Length(sht.Geometry.Extents.Width));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.height, Length(sht.Geometry.Extents.Height));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Area, Area(sht.Geometry.Area));
                writer.WriteElementString(DALVEREX.IGHelper.IGT.WeightSheet, Weight(sht.Geometry.Area * kgm2));

                // sheet list of parts
                writer.WriteStartElement(DALVEREX.IGHelper.IGT.PartsLst);
                // The sheet's bounding box and its exact geometry are both passed to OnSheet, and
                // a part must pass both tests.
                Extents2d extbb = sht.Extents;
                // Every selected part is tested against every sheet, so the work grows as parts ×
                // sheets. A part whose test point lies inside two sheets is listed under both.
                foreach (LinkListNode<Entity> node in eparts)
                {
                    EntityPart prt = node.Data as EntityPart;

                    if (OnSheet(extbb, sht.Geometry, prt))
                    {
                        writer.WriteStartElement(DALVEREX.IGHelper.IGT.Part);
                        writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, prt.Part.Part.Name);
                        writer.WriteElementString(DALVEREX.IGHelper.IGT.idxpart, prt.Part.Part.guid.ToString());
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // cut orders
            writer.WriteStartElement(DALVEREX.IGHelper.IGT.cutorders);
            foreach (EntityCutOrder cut in ecutorders)
            {
                writer.WriteStartElement(DALVEREX.IGHelper.IGT.cutorder);
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Name, cut.Name);

                // NCPath holds the full stored path, while NCFile below holds only its file name,
                // or the empty string when there is no NC file.
                writer.WriteElementString(DALVEREX.IGHelper.IGT.NCPath, cut.NCFile);

                if (cut.NCFile != DALVEREX.IGHelper.IGT.EmptyString)
                {
                    writer.WriteElementString(DALVEREX.IGHelper.IGT.NCFile, System.IO.Path.GetFileName(cut.NCFile));
                }
                else
                {
                    writer.WriteElementString(DALVEREX.IGHelper.IGT.NCFile, DALVEREX.IGHelper.IGT.EmptyString);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // other entities
            writer.WriteStartElement(DALVEREX.IGHelper.IGT.OtherEntities);
            foreach (Entity et in entsother)
            {
                writer.WriteStartElement(DALVEREX.IGHelper.IGT.Entity);
                // Only the runtime type name of each unrecognised entity is recorded.
                writer.WriteElementString(DALVEREX.IGHelper.IGT.Type, et.GetType().Name);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // Closes the root element opened at the start.
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
        }

        /// <summary>
        /// Simulates a single part node by wrapping it in a new cut order and running the
        /// post-processor. Both l and t stay 0 when the part has no operations, the run fails, or
        /// the result has no entry for the part's guid. n.Data must be an EntityPart, otherwise the
        /// as cast yields null and ep.Part throws.
        /// </summary>
        public static void CalcCutData(LinkListNode<Entity> n, Machine2 mac, Material2 mat, out double l, out double t)
        {
            l = 0;
            t = 0;

            EntityCutOrder cut = new EntityCutOrder();
            cut.Add(n);

            EntityPart ep = n.Data as EntityPart;
            // The node is already added to the temporary cut order before this check, but a part
            // with no operations returns without running the post-processor.
            if (ep.Part.OperationsCount <= 0)
            {
                return;
            }
            PartDef p = ep.Part.Part;

            using (ProcessForm2 form = new ProcessForm2(mac, mat, cut, null, null, true))
            {
                ProcessResult res;
                if (form.RunPostProcessor(out res, 0, DALVEREX.IGHelper.IGT.EmptyString))
                {
                    SimNodeInfo sim = new SimNodeInfo(res.SimNodes, 0);

                    if (sim.Parts.ContainsKey(p.guid))
                    {
                        l = sim.Parts[p.guid].CuttingLength;
                        t = sim.Parts[p.guid].CuttingTime;
                    }
                }
            }
        }

        /// <summary>
        /// Tests whether a placed part lies on a sheet by checking a single sample point. The
        /// part's full region is moved into drawing coordinates by its placement matrix. The result
        /// is true only if that point is inside both the sheet's bounding box and its region, and a
        /// part with an empty region is never on any sheet.
        /// </summary>
        private bool OnSheet(DALVEREX.Genamo.Extents2d bb, Region2d sht, EntityPart prt)
        {
            // part globalized region
            Region2d prtReg = prt.Part.Part.ToRegionAll();
            prtReg.Transform(prt.Matrix);

            if (prtReg.Count <= 0)
            {
                return false;
            }

            // The fallback point is the first point of the first contour, used when that contour
            // has no edges.
            Point2d one = prtReg[0].Points[0];
            if (prtReg[0].EdgeCount > 0)
            {
                // Uses the midpoint of an offset (−0.001) of the first edge, which moves the test
                // point off the contour line itself.
                one = prtReg[0].Arc(0).Offset(-0.001).MidPoint;
            }

            // is contained in sheet
            if (bb.Contains(one) && sht.Contains(one))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts millimetres to metres (×1E-3) and, for a non-metric drawing, metres to feet,
        /// then formats with 6 decimals. For example, 2500 mm gives 2.5 m, or about 8.202100 ft.
        /// The unit system is read again on every call.
        /// </summary>
        private string Length(double mm)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            double res = mm * 1E-3;
            if (!metric)
            {
                res = UnitConverter.Convert(res, UnitType.Meter, UnitType.Foot);
            }

            return Format.RealToString(res, 6, false);
        }

        /// <summary>
        /// Converts mm² to m² (×1E-6) and, for a non-metric drawing, to square feet. For example,
        /// 1000000 mm² gives 1 m², or about 10.763910 ft².
        /// </summary>
        private string Area(double mm2)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            double res = mm2 * 1E-6;
            if (!metric)
            {
                res = UnitConverter.Convert(res, UnitType.SquareMeter, UnitType.SquareFoot);
            }

            return Format.RealToString(res, 6, false);
        }

        /// <summary>
        /// The input is already in kilograms, so a metric drawing gets it unchanged. Otherwise it
        /// becomes US pounds, for example 1 kg gives about 2.204623 lb.
        /// </summary>
        private string Weight(double kg)
        {
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

            double w = kg;
            if (!metric)
            {
                w = UnitConverter.Convert(w, UnitType.KiloGram, UnitType.USPound);
            }

            return Format.RealToString(w, 6, false);
        }
    }
}
