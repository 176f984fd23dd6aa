/*
 * Shows one PartPanel per part definition in the active drawing, in a flow panel sorted by name.
 * Panels are keyed by the definition's guid, and each one's quantity is the summed tool count of
 * that definition's part entities. Static events let other code push part additions, deletions,
 * replacements and redraws; each browser subscribes in its constructor and must call End before
 * disposal. ChangeDrawing rebuilds every panel from the model, and CountParts fills in each
 * panel's on-sheet count from CamAPI. Model edits mark those counts stale by enabling the update
 * button and tinting it red until it is pressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public partial class DockedBrowser : UserControl
    {
        /// <summary>
        /// These events are static, so every subscribed browser instance receives each trigger, and
        /// the sender is passed as null.
        /// </summary>
        public static event EventHandler<DockedBrowserEventArgs> OnPartChange;
        internal static void TriggerOnPartChange(PartDef pdef)
        {
            OnPartChange?.Invoke(null, new DockedBrowserEventArgs(pdef));
        }
        public static event EventHandler<DockedBrowserPdefEventArgs> OnRedrawPanel;
        internal static void TriggerOnRedrawPanel(PartDef pdef)
        {
            OnRedrawPanel?.Invoke(null, new DockedBrowserPdefEventArgs(pdef));
        }


        public static event EventHandler<DockedBrowserOnSheetModified> OnSheetModified;
        internal static void TriggerOnSheetModified()
        {
            OnSheetModified?.Invoke(null, new DockedBrowserOnSheetModified());
        }


        public static event EventHandler<DockedBrowserPartReplaceArgs> OnPartReplace;
        internal static void TriggerOnPartReplace(Cam2d2.EntityPart oldp, Cam2d2.EntityPart newp)
        {
            OnPartReplace?.Invoke(null, new DockedBrowserPartReplaceArgs(oldp, newp));
        }


        public static event EventHandler<DockedBrowserAddPartArgs> OnPartAdd;
        internal static void TriggerOnPartAdd(Cam2d2.EntityPart newp)
        {
            OnPartAdd?.Invoke(null, new DockedBrowserAddPartArgs(newp));
        }


        public static event EventHandler<DockedBrowserDelPartArgs> OnPartDel;
        internal static void TriggerOnPartDel(Cam2d2.EntityPart oldp)
        {
            OnPartDel?.Invoke(null, new DockedBrowserDelPartArgs(oldp));
        }

        /// <summary>
        /// Assigned to button2 in ChangeDrawing; red and enabled means the on-sheet counts are
        /// stale, grey and disabled means CountParts has just refreshed them.
        /// </summary>
        Button UpdateBtn;

        /// <summary>
        /// Maps a definition guid to its panel; the same panels are children of flowLayoutPanel1,
        /// so additions and removals must update both.
        /// </summary>
        Dictionary<Guid, PartPanel> Panels = new Dictionary<Guid, PartPanel>();

        public DockedBrowser()
        {
            InitializeComponent();
            Translator.TranslateControl(this);
            // Static events hold a reference to this control until End removes these handlers.
            SystemEvents.OnActivateDrawing += SystemEvents_OnActivateDrawing;
            OnPartChange += DockedBrowser_OnPartChange;
            OnRedrawPanel += DockedBrowser_OnRedrawPanel;
            OnPartAdd += DockedBrowser_OnPartAdd;
            OnPartDel += DockedBrowser_OnPartDel;
            OnPartReplace += DockedBrowser_OnPartReplace;
            OnSheetModified += DockedBrowser_OnSheetModified;
        }

        private void DockedBrowser_OnSheetModified(object sender, DockedBrowserOnSheetModified e)
        {
            UpdateBtn.Enabled = true;
            UpdateBtn.BackColor = Color.FromArgb(255, 128, 128);
        }

        private void DockedBrowser_OnPartReplace(object sender, DockedBrowserPartReplaceArgs e)
        {
            // A replace is a delete followed by an add; e.g. a panel at 5 whose old part has 2
            // tools drops to 3, then a new part with 3 tools under the same guid brings it to 6,
            // keeping the same panel.
            DockedBrowser_OnPartDel(sender, new DockedBrowserDelPartArgs(e.oldpart));
            DockedBrowser_OnPartAdd(sender, new DockedBrowserAddPartArgs(e.newpart));
            UpdateBtn.Enabled = true;
            UpdateBtn.BackColor = Color.FromArgb(255, 128, 128);
        }

        private void DockedBrowser_OnPartDel(object sender, DockedBrowserDelPartArgs e)
        {
            var guid = e.oldpart.Part.Part.guid;
            if (Panels.ContainsKey(guid))
            {
                // The quantity falls by the removed part's tool count; e.g. a panel at 4 losing a
                // part with 3 tools shows 1, while losing 4 tools removes the panel.
                Panels[guid].Qty -= e.oldpart.Tools.Count;
                if (Panels[guid].Qty <= 0)
                {
                    flowLayoutPanel1.Controls.Remove(Panels[guid]);
                    Panels.Remove(guid);
                }
                else
                {
                    Panels[guid].Refresh();
                }
            }
            UpdateBtn.Enabled = true;
            UpdateBtn.BackColor = Color.FromArgb(255, 128, 128);
        }

        private void DockedBrowser_OnPartAdd(object sender, DockedBrowserAddPartArgs e)
        {
            // Void parts get no panel, as in FindAllParts (the sheet count has none for them).
            if (e.newpart.Part.Part.VoidPart)
                return;
            var guid = e.newpart.Part.Part.guid;
            // An existing panel is updated through Replace with the summed quantity, so the
            // control stays where it is in the layout.
            if (Panels.ContainsKey(guid))
            {
                var old = Panels[guid];
                var p = new PartPanel(e.newpart.Part.Part, old.Qty + e.newpart.Tools.Count, this.Width - 23, this.Width - 23);
                old.Replace(p);
                old.Refresh();
            }
            else
            {
                var p = new PartPanel(e.newpart.Part.Part, e.newpart.Tools.Count, this.Width - 23, this.Width - 23);
                Panels[guid] = p;
                flowLayoutPanel1.Controls.Add(p);
                // Moves the new panel in front of the first panel whose name sorts after it; the
                // new panel compares equal to itself and is skipped, and if nothing sorts after
                // it, it stays last where Add put it.
                for (int i = 0; i < flowLayoutPanel1.Controls.Count; ++i)
                {
                    if (flowLayoutPanel1.Controls[i] is PartPanel x && string.Compare(p.pname, x.pname) < 0)
                    {
                        // inserting before `x`
                        flowLayoutPanel1.Controls.SetChildIndex(p, i);
                        break;
                    }
                }
                flowLayoutPanel1.ScrollControlIntoView(p);
            }
            UpdateBtn.Enabled = true;
            UpdateBtn.BackColor = Color.FromArgb(255, 128, 128);
        }

        private void DockedBrowser_OnRedrawPanel(object sender, DockedBrowserPdefEventArgs e)
        {
            // Redraw requests for definitions without a panel are ignored.
            if (Panels.ContainsKey(e.pdef.guid))
            {
                Panels[e.pdef.guid].Refresh();
            }
        }

        private void DockedBrowser_OnPartChange(object sender, DockedBrowserEventArgs e)
        {
            UpdateAllParts(e.pdef);
        }

        public void End()
        {
            SystemEvents.OnActivateDrawing -= SystemEvents_OnActivateDrawing;
            OnPartChange -= DockedBrowser_OnPartChange;
            OnRedrawPanel -= DockedBrowser_OnRedrawPanel;
            OnPartAdd -= DockedBrowser_OnPartAdd;
            OnPartDel -= DockedBrowser_OnPartDel;
            OnPartReplace -= DockedBrowser_OnPartReplace;
            OnSheetModified -= DockedBrowser_OnSheetModified;
        }

        private void SystemEvents_OnActivateDrawing(object sender, ActivateDrawingEventArgs e)
        {
            ChangeDrawing();
        }

        /// <summary>
        /// Rebuilds outline and name data from the updated definition while keeping the panel's
        /// quantity; definitions without a panel are ignored.
        /// </summary>
        public void UpdatePart(PartDef pdef)
        {
            if (Panels.ContainsKey(pdef.guid))
            {
                var old = Panels[pdef.guid];
                var p = new PartPanel(pdef, old.Qty, this.Width - 23, this.Width - 23);
                old.Replace(p);
                old.Refresh();
            }
        }
        /// <summary>
        /// Given a definition, only that panel is updated. Without one, the model is recounted and
        /// panels are reconciled: kept panels take the new data in place, vanished ones are
        /// removed, and new ones are appended at the end rather than placed by name.
        /// </summary>
        public void UpdateAllParts(PartDef pd = null)
        {
            if (pd != null)
            {
                UpdatePart(pd);
                return;
            }

            Dictionary<PartDef, int> counted_parts = FindAllParts();

            Dictionary<Guid, PartPanel> new_panels = new Dictionary<Guid, PartPanel>();
            foreach (var kv in counted_parts)
            {
                var part_def = kv.Key;
                new_panels[part_def.guid] = new PartPanel(part_def, kv.Value, this.Width - 23, this.Width - 23);
            }
            // Existing panels whose part still exists are updated in place to keep their order;
            // others are removed from the layout and the list.
            foreach (var kv in new List<KeyValuePair<Guid, PartPanel>>(Panels))
            {
                // The loop walks a copy of Panels so that removing entries here does not
                // invalidate the enumerator.
                Guid key = kv.Key;
                if (new_panels.ContainsKey(key))
                {
                    kv.Value.Replace(new_panels[key]);
                }
                else
                {
                    flowLayoutPanel1.Controls.Remove(kv.Value);
                    Panels.Remove(key);
                }
            }
            foreach (var kv in new_panels)
            {
                Guid key = kv.Key;
                if (!Panels.ContainsKey(key))
                {
                    Panels[key] = new_panels[key];
                    flowLayoutPanel1.Controls.Add(Panels[key]);
                }
            }

            flowLayoutPanel1.Refresh();
        }

        /// <summary>
        /// Disposes every panel, then empties both the flow layout and the guid map.
        /// </summary>
        void ClearPanels()
        {
            foreach (Control panel in flowLayoutPanel1.Controls)
            {
                panel.Dispose();
            }
            flowLayoutPanel1.Controls.Clear();
            Panels.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Full rebuild for the active drawing: count parts, clear panels, reset the update button,
        /// add new panels in name order, then refresh on-sheet counts.
        /// </summary>
        public void ChangeDrawing()
        {
            //Count the new parts.
            var new_panels = FindAllParts();
            flowLayoutPanel1.SuspendLayout();
            ClearPanels();
            // SetStyle is protected on Control, so the call below reaches it through reflection.
            UpdateBtn = this.button2;
            UpdateBtn.FlatStyle = FlatStyle.Flat;
            UpdateBtn.BackColor = Color.FromArgb(255, 128, 128);
            UpdateBtn.Enabled = true;
            //Stop taking focus
            UpdateBtn.GetType().GetMethod("SetStyle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(UpdateBtn, new object[] { ControlStyles.Selectable, false });

            // Panels are collected and sorted by name first, so they enter the flow layout in
            // alphabetical order.
            List<PartPanel> buff = new List<PartPanel>();
            foreach (var part in new_panels)
            {
                var pdef = part.Key;
                var qty = part.Value;
                var panel = new PartPanel(pdef, qty, this.Width - 23, this.Width - 23);
                buff.Add(panel);
                Panels[pdef.guid] = panel;
            }
            buff.Sort((a, b) => a.pname.CompareTo(b.pname));
            foreach (var part in buff)
            {
                flowLayoutPanel1.Controls.Add(part);
            }

            flowLayoutPanel1.ResumeLayout();
            // Leaves the on-sheet counts current and the update button grey after a rebuild.
            CountParts();
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            CountParts();
        }

        /// <summary>
        /// Copies each panel's on-sheet count from CamAPI. Every guid in Panels must appear in the
        /// returned dictionary, because the indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        private void CountParts()
        {
            flowLayoutPanel1.SuspendLayout();

            Dictionary<Guid, int> onsheet = CamAPI.CountPartsOnSheets();
            foreach (var kv in Panels)
            {
                kv.Value.onsheet = onsheet[kv.Key];
                kv.Value.Invalidate();
            }
            UpdateBtn.Enabled = false;
            UpdateBtn.BackColor = Color.WhiteSmoke;

            flowLayoutPanel1.ResumeLayout();
        }

        int FindPart(PartDef pdef)
        {
            int cnt = 0;
            // Sums the tool counts of non-void part entities in model space whose definition guid
            // matches; e.g. two matching parts with 2 and 3 tools return 5.
            CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (ent) =>
            {
                var p = ent.Data as EntityPart;
                if (p != null)
                    if (!p.Part.Part.VoidPart)
                        if (p.Part.Part.guid == pdef.guid)
                            cnt += p.Tools.Count;
            });
            return cnt;
        }

        /// <summary>
        /// Groups by guid rather than by PartDef reference, so entities with separate definition
        /// objects that share a guid form one entry keyed by the first definition seen, e.g. tool
        /// counts 2 and 3 give 5.
        /// </summary>
        Dictionary<PartDef, int> FindAllParts()
        {
            Dictionary<Guid, PartDef> guid2pdef = new Dictionary<Guid, PartDef>();
            Dictionary<Guid, int> guid2qty = new Dictionary<Guid, int>();

            foreach (var node in CamAPI.FindAllParts(false))
            {
                var part = node.Data as EntityPart;
                var pdef = part.Part.Part;
                if (!pdef.VoidPart)
                {
                    if (!guid2qty.ContainsKey(pdef.guid))
                    {
                        guid2pdef[pdef.guid] = pdef;
                        guid2qty[pdef.guid] = 0;
                    }
                    guid2qty[pdef.guid] += part.Tools.Count;
                }
            }
            var result = new Dictionary<PartDef, int>();
            foreach (var kv in guid2qty)
                result[guid2pdef[kv.Key]] = kv.Value;

            return result;
        }

        /// <summary>
        /// Each tuple is passed to PartPanel as definition, quantity from Third and copies from
        /// Second. The caller's list is sorted in place by name, and entries sharing a guid merge
        /// into the first panel by adding quantity and copies.
        /// </summary>
        internal void LoadParts(List<Tripple<PartDef, int, int>> parts)
        {
            ClearPanels();
            parts.Sort((a, b) => a.First.Name.CompareTo(b.First.Name));
            foreach (var part in parts)
            {
                Guid key = part.First.guid;
                PartPanel p = new PartPanel(part.First, part.Third, part.Second, this.Width - 23, this.Width - 23);
                if (Panels.ContainsKey(key))
                {
                    var pp = Panels[key];
                    pp.Qty += p.Qty;
                    pp.copies += p.copies;
                }
                else
                {
                    Panels.Add(key, p);
                    flowLayoutPanel1.Controls.Add(p);
                }
            }

            flowLayoutPanel1.Refresh();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            CoreAPI.RunUserCommand("guppy");
        }
    }

    public class DockedBrowserAddPartArgs : EventArgs
    {
        public EntityPart newpart;
        public DockedBrowserAddPartArgs(EntityPart newpart)
        {
            this.newpart = newpart;
        }
    }
    public class DockedBrowserDelPartArgs : EventArgs
    {
        public EntityPart oldpart;
        public DockedBrowserDelPartArgs(EntityPart oldpart)
        {
            this.oldpart = oldpart;
        }
    }
    public class DockedBrowserPartReplaceArgs : EventArgs
    {
        public EntityPart oldpart, newpart;
        public DockedBrowserPartReplaceArgs(EntityPart oldpart, EntityPart newpart)
        {
            this.oldpart = oldpart;
            this.newpart = newpart;
        }
    }
    public class DockedBrowserEventArgs : EventArgs
    {
        public PartDef pdef;
        public DockedBrowserEventArgs(PartDef pdef)
        {
            this.pdef = pdef;
        }
    }

    /// <summary>
    /// Carries no data; the event alone tells browsers that the sheet counts are stale.
    /// </summary>
    public class DockedBrowserOnSheetModified : EventArgs
    {
        public DockedBrowserOnSheetModified()
        {
        }
    }

    public class DockedBrowserPdefEventArgs : EventArgs
    {
        public PartDef pdef;
        public DockedBrowserPdefEventArgs(PartDef pdef)
        {
            this.pdef = pdef;
        }
    }
}
