/*
 * Lists every Surface entity in the viewport in a list box when the form is shown, and keeps the
 * viewport selection in step with the list's selected item. Pressing Delete removes the selected
 * surface from both the list and the viewport. InspectEvent opens this form without blocking,
 * owned by the main window, and ends the event when the form closes. InspectCommand sets the
 * current command caption and then runs the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using DALVEREX.DORROTRA;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    public class InspectForm : NonModalForm
    {
        private System.ComponentModel.IContainer components;
        private ListBox listBox1;

        public InspectForm()
        {
            InitializeComponent();
        }
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first leaves at most one entity selected: the list's current item. The
            // viewport refreshes only when an item is selected.
            BevAPI.Viewport.Entities.ClearSelection();
            if (listBox1.SelectedItem != null)
            {
                (listBox1.SelectedItem as Entity).Selected = true;
                BevAPI.Viewport.Refresh();
            }
        }

        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && listBox1.SelectedItem!=null)
            {
                int p= listBox1.SelectedIndex;
                Surface s = listBox1.SelectedItem as Surface;
                // The item is removed from the list before the viewport, so the index is read
                // first.
                listBox1.Items.RemoveAt(p);
                BevAPI.Viewport.Remove(s);
                // Clamps the index to the shortened list. With 3 items and index 2 deleted, Count
                // becomes 2 and p becomes 1. Deleting the last remaining item gives -1, which
                // leaves nothing selected.
                if (p >= listBox1.Items.Count)
                    p = listBox1.Items.Count - 1;
                // Setting the index raises SelectedIndexChanged, which moves the viewport
                // selection to the new item.
                listBox1.SelectedIndex = p;
            }

        }

        private void InspectForm_Shown(object sender, EventArgs e)
        {
            // Runs on each Shown. Startup creates a new form every time, so the list begins empty.
            foreach (var ent in BevAPI.Viewport.Entities)
                if (ent is Surface)
                {
                    listBox1.Items.Add(ent);
                }


        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listBox1 = new ListBox();
            this.SuspendLayout();
            this.listBox1.Dock = DockStyle.Fill;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(209, 548);
            this.listBox1.TabIndex = 0;
            this.listBox1.SelectedIndexChanged += new EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.KeyDown += new KeyEventHandler(this.listBox1_KeyDown);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(209, 548);
            this.Controls.Add(this.listBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InspectForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = DALVEREX.DORROTRA.ADF.Inspect;
            this.Shown += new EventHandler(this.InspectForm_Shown);
            this.ResumeLayout(false);
        }
    }

    public class InspectEvent : Event3d5x
    {
        public InspectEvent(string Caption) : base(Caption)
        {
        }

        protected override void Startup()
        {
            var p=new InspectForm();
            p.Owner = BevAPI.MainForm;
            // Ties the event's lifetime to the window, so closing the form ends the event.
            p.FormClosed += Frm_FormClosed;
            p.Show();
        }
        private void Frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
        [Command("Inspect")]
        public static void InspectCommand()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.ADF.Inspect);
            InspectEvent ev = new InspectEvent(DALVEREX.DORROTRA.ADF.Inspect);
            ev.Run();
        }
    }
}
