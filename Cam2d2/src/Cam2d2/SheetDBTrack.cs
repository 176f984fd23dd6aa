/*
 * Dialog that lists, for each given sheet, the groups of parts locked to it. Load groups each
 * sheet's locked parts by Guid and adds one row per group, keeping the whole group in the row's
 * Tag. Each row shows the sheet name, the first part's name, the group size, customer, date and
 * id. Clicking a column header installs a TrackComparer for that column, alternating ascending and
 * descending. Apply shows the dialog modally and disposes it afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public class SheetDBTrack : Form
    {
        private List<EntitySheet> sheets; 

        public SheetDBTrack(List<EntitySheet> sheets)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.sheets = sheets;
        }

        //============================================================================================================

        public static void Apply(List<EntitySheet> sheets)
        {
            using (SheetDBTrack frm = new SheetDBTrack(sheets))
            {
                frm.ShowDialog();
            }
        }

        //============================================================================================================
        private bool asc = true;
        private void SheetDBTrack_Load(object sender, EventArgs e)
        {
            listView1.Items.Clear();

            foreach (EntitySheet eb in sheets)
            {
                //  build list of parts locked to group
                Dictionary<Guid, List<LockedPartInfo>> groups = new Dictionary<Guid, List<LockedPartInfo>>();

                foreach (LockedPartInfo lpi in eb.GetLockedParts())
                {
                    // Parts with the same Guid form one group. The first part seen starts the
                    // list, so no group is ever empty and lpis[0] below is always valid.
                    if (groups.ContainsKey(lpi.Guid) == true)
                    {
                        groups[lpi.Guid].Add(lpi);
                    }
                    else
                    {
                        groups[lpi.Guid] = new List<LockedPartInfo>();
                        groups[lpi.Guid].Add(lpi);
                    }
                }

                foreach (List<LockedPartInfo> lpis in groups.Values)
                {

                    // Only the first entry supplies the name, customer, date and id; the count is
                    // the number of parts in the group.
                    string[] parts = new string[]
					{
						lpis[0].Name,
						lpis.Count.ToString(),
						lpis[0].Customer,
						lpis[0].Date.ToShortDateString(),
						lpis[0].DBID.ToString()						
					};

                    // The sheet name is the row's first sub-item, so sub-item indexes match column
                    // indexes: 0 sheet, 1 name, 2 count.
                    ListViewItem lvi = listView1.Items.Add(eb.Name);
                    lvi.SubItems.AddRange(parts);

                    lvi.Tag = lpis;
                }
            }
        }

        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The direction flag is shared by all columns, so it flips on every header click
            // whatever the column; the first click sorts ascending. Assigning a new sorter makes
            // the ListView re-sort at once.
            this.listView1.ListViewItemSorter = new TrackComparer(e.Column, asc);
            asc = !asc;
        }

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SheetDBTrack));
            this.panel1 = new Panel();
            this.listView1 = new ListView();
            this.Sheet = new ColumnHeader();
            this.PartName = new ColumnHeader();
            this.NumOnSheet = new ColumnHeader();
            this.Customer = new ColumnHeader();
            this.Date = new ColumnHeader();
            this.button1 = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new ColumnHeader[] {
                this.Sheet,
                this.PartName,
                this.NumOnSheet,
                this.Customer,
                this.Date});
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HideSelection = false;
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            this.listView1.ColumnClick += new ColumnClickEventHandler(this.listView1_ColumnClick);
            // 
            // Sheet
            // 
            resources.ApplyResources(this.Sheet, "Sheet");
            // 
            // PartName
            // 
            resources.ApplyResources(this.PartName, "PartName");
            // 
            // NumOnSheet
            // 
            resources.ApplyResources(this.NumOnSheet, "NumOnSheet");
            // 
            // Customer
            // 
            resources.ApplyResources(this.Customer, "Customer");
            // 
            // Date
            // 
            resources.ApplyResources(this.Date, "Date");
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = DialogResult.Cancel;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // SheetDBTrack
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.Name = "SheetDBTrack";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.SheetDBTrack_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Panel panel1;
        private ListView listView1;
        private ColumnHeader Sheet;
        private ColumnHeader PartName;
        private ColumnHeader NumOnSheet;
        private ColumnHeader Customer;
        private ColumnHeader Date;
        private Button button1;
    }

    /// <summary>
    /// Sorts ListView rows by the text of one sub-item. Column 2 holds the part count and is
    /// compared as a number, so 9 sorts before 10, unlike plain text order.
    /// </summary>
    class TrackComparer : IComparer
    {
        private int col;
        private bool asc;
        /// <summary>
        /// Sorts on the first column; asc keeps its default of false, so the order is descending.
        /// </summary>
        public TrackComparer()
        {
            col = 0;
        }

        public TrackComparer(int column, bool asc)
        {
            col = column;
            this.asc = asc;
        }

        public int Compare(object x, object y)
        {
            ListViewItem itemx = (ListViewItem)x;
            ListViewItem itemy = (ListViewItem)y;

            string mx = itemx.SubItems[col].Text;
            string my = itemy.SubItems[col].Text;

            if (asc)
            {
                if (col == 2)
                {
                    double dx = Format.ParseReal(mx);
                    double dy = Format.ParseReal(my);
                    return dx.CompareTo(dy);
                }

                return String.Compare(mx, my);
            }

            // Descending order comes from swapping the two values rather than negating the result.
            if (col == 2)
            {
                double dy = Format.ParseReal(mx);
                double dx = Format.ParseReal(my);
                return dx.CompareTo(dy);
            }

            return String.Compare(my, mx);
        }
    }
}
