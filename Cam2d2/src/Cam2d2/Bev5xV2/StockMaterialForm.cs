/*
 * Shows a translucent stock box that encloses the model, with extra height on top set by the user.
 * The model extents are captured once, at construction. When the form is shown, the height editor
 * is loaded from the viewport's StockDZ and the box is built. Each validated edit writes the value
 * back and rebuilds the box, and closing the form removes it from the scene.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Control;
using MySqlConnector;
using System.Management;
using Ionic.Zip;

using Microsoft.VisualBasic;
using System.Security.Principal;
using DALVEREX.DORROTRA;
using Newtonsoft.Json;
using Microsoft.Win32;
using static System.Resources.ResXFileRef;
using System.Runtime;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    public class StockMaterialForm : NonModalForm, IHelpIDOverride
    {
        Solid stock;
        Extents3d bb;
        public string HelpID { get { return @"Material"; } }
        public StockMaterialForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);

            // Places the form at the viewport's top-left corner on screen.
            Location = BevAPI.Viewport.PointToScreen(Point.Empty);
            // Taken once, so model changes made while the form is open do not resize the box.
            bb = BevAPI.ModelExtents;
        }

        private void StockMaterialForm_Shown(object sender, EventArgs e)
        {
            uniEdit1.Value = BevAPI.Viewport.StockDZ;
            CreateStock();
        }

         void CreateStock()
        {
            // The previous box is removed first so that only one stock entity is ever in the
            // scene.
            if (stock != null)
            {
                BevAPI.Viewport.Entities.Remove(stock);
            }
            // Only the top is raised: model Z from 0 to 10 with a value of 5 gives a box Z from 0
            // to 15.
            var bb1 = new Extents3d(bb.MinPoint.X, bb.MinPoint.Y, bb.MinPoint.Z,
            bb.MaxPoint.X, bb.MaxPoint.Y, bb.MaxPoint.Z + uniEdit1.Value);
            // CreateBox builds the box at the origin, and the translate then moves its min corner
            // onto the extents' min corner.
            stock = Solid.CreateBox(bb1.DX, bb1.DY, bb1.DZ);
            stock.Selectable = false;
            stock.Translate(bb1.MinPoint.X, bb1.MinPoint.Y, bb1.MinPoint.Z);

            // An alpha of 30 out of 255 keeps the stock see-through over the model.
            BevAPI.Viewport.Entities.Add(stock, 0, Color.FromArgb(30, Color.Yellow));

            BevAPI.Invalidate();
        }

        private void StockMaterialForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (stock!=null)
            {
                BevAPI.Viewport.Entities.Remove(stock);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void uniEdit1_Validated(object sender, EventArgs e)
        {
            BevAPI.Viewport.StockDZ = uniEdit1.Value;
            CreateStock();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button2;
        private DALVEREX.DORROTRA.UniEdit uniEdit1;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StockMaterialForm));
            this.button2 = new System.Windows.Forms.Button();
            this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // uniEdit1
            // 
            this.uniEdit1.DecimalPlaces = 2;
            this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit1.EditValue = 0D;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit1.USDecimalPlaces = 3;
            this.uniEdit1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.uniEdit1.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit1.Validated += new System.EventHandler(this.uniEdit1_Validated);
            // 
            // StockMaterialForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uniEdit1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StockMaterialForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.StockMaterialForm_FormClosed);
            this.Shown += new System.EventHandler(this.StockMaterialForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
