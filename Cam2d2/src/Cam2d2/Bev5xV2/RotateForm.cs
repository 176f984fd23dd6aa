/*
 * Previews and applies a rotation of a list of entities about an axis line. The constructor stores
 * each entity's original color and color method, hooks an overlay that draws the axis and rotation
 * arrow, and builds a preview. UpdateCopies rebuilds transformed preview copies whenever the
 * angle, direction or check box changes; the originals show as faint yellow unless the check box
 * is set. OK restores the colors and rotates either fresh copies (check box set) or the originals.
 * Closing saves the settings, unhooks the overlay and removes the preview copies.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using ad;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;
using devDept.Eyeshot;

namespace Cam2d2.Bev5xV2
{
    public partial class RotateForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// Flips the sign of the angle in both the preview and the final rotation, and sets which
        /// way the arrow points.
        /// </summary>
        public bool ReverseDirection = false;
        Line Axis;
        Line RefAngle;
        List<Entity> ents;
        
        List<Entity> copies;
        /// <summary>
        /// These two maps hold each entity's colors from construction, so every later restore uses
        /// the stored values.
        /// </summary>
        Dictionary<Entity, Color> colors = new Dictionary<Entity, Color>();
        Dictionary<Entity, colorMethodType> colmet = new Dictionary<Entity, colorMethodType>();

        public string HelpID
        {
            get { return ad.ajm.waf(); }
        }

        public RotateForm(List<Entity> ents, Line Axis)
        {
            InitializeComponent();
            this.Axis = Axis;
            this.ents = ents;
            foreach (Entity e in ents)
            {
                colors[e] = e.Color;
                colmet[e] = e.ColorMethod;
            }
            // Must be matched by the removal on close; delegate equality lets the new instance
            // there remove this one.
            BevAPI.Viewport.OverlayEventFull += new Action<DrawSceneParams>(DrawOverlay);
            using (UserConfig uc = new UserConfig(ajm.jfm(), false, false))
            {
                uniEdit1.Value = uc.Real(ajm.wag(), 0);
                checkBox1.Checked= uc.Bool(ajm.wah(), false);
            }
            uniEdit1.Value = 0;
            UpdateCopies();
            uniEdit1.SelectAll();
        }

        private void DrawOverlay(DrawSceneParams obj)
        {
            BevAPI.Viewport.DrawScreenAxis(Axis, Color.Blue);
            BevAPI.Viewport.DrawScreenRotArrow(Axis, ReverseDirection, System.Drawing.Color.Blue);
            if (RefAngle != null)
                BevAPI.Viewport.Draw(RefAngle, 2f, Color.Green, true);
        }

        private void UpdateCopies()
        {
            devDept.Geometry.Transformation tr = new devDept.Geometry.Transformation();
            double ang = uniEdit1.Value * BevAPI.DegToRad;
            tr.Rotation(ReverseDirection ? -ang : ang, Axis.StartPoint, Axis.EndPoint);
            // When a reference line exists and the angle is nonzero, the rotation is replaced by
            // one that turns the reference direction onto its rotated direction about the axis
            // start point.
            if (RefAngle != null && ang!=0)
            {
                Line ln = (Line)RefAngle.Clone();
                ln.TransformBy(tr);
                tr.Rotation(RefAngle.Direction, ln.Direction, Axis.StartPoint);
            }
            // Old preview copies are removed first so each call leaves only one set in the
            // viewport.
            if (copies != null)
                foreach (Entity e in copies)
                {
                    BevAPI.Viewport.Remove(e);
                }
            // Colors are restored before copying, so the copies carry the original colors, not the
            // dimmed yellow.
            foreach (Entity en in ents)
            {
                en.ColorMethod = colmet[en];
                en.Color = colors[en];
            }
            // The copies are rebuilt from the originals each time, so the rotation is never
            // applied twice; for example, 90 degrees gives ang = π/2, or -π/2 when reversed.
            copies = BevAPI.Copy(ents);
            
            foreach (Entity en in copies)
            {
                en.TransformBy(tr);
            }
            foreach (Entity en in ents)
            {
                // Unchecked means the originals will move, so they are dimmed to alpha 10 yellow;
                // checked means they stay, so they keep their colors.
                if (!checkBox1.Checked)
                {
                    en.ColorMethod = colorMethodType.byLayer;
                    en.Color = Color.FromArgb(10, Color.Yellow);
                }
                else
                {
                    en.ColorMethod = colmet[en];
                    en.Color = colors[en];
                }
            }
            BevAPI.Viewport.Entities.AddRange(copies);
            BevAPI.Invalidate();
        }

        private void KerfSwitch_Click(object sender, EventArgs e)
        {
            ReverseDirection = !ReverseDirection;
            UpdateCopies();
        }

        private void RotateForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            using (UserConfig uc = new UserConfig(ajm.jfm(), false, false))
            {
                uc[ajm.wag()]=uniEdit1.Value;
                uc[ajm.wah()]= checkBox1.Checked;
            }
            // Unhooking stops the viewport from calling DrawOverlay after the form is gone.
            BevAPI.Viewport.OverlayEventFull -= new Action<DrawSceneParams>(DrawOverlay);
            if(copies!=null)
                foreach (Entity en in copies)
                {
                    BevAPI.Viewport.Remove(en);
                }
            // OK and Cancel set DialogResult and restore the colors themselves; None means the
            // form was closed another way, so the colors are restored here.
            if (DialogResult == System.Windows.Forms.DialogResult.None)
            {
                foreach (Entity en in ents)
                {
                    en.Color = colors[en];
                    en.ColorMethod = colmet[en];

                }
            }
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            devDept.Geometry.Transformation tr = new devDept.Geometry.Transformation();
            double ang = uniEdit1.Value * BevAPI.DegToRad;
            tr.Rotation(ReverseDirection ? -ang : ang, Axis.StartPoint, Axis.EndPoint);
            foreach (Entity en in ents)
            {
                en.Color = colors[en];
                en.ColorMethod = colmet[en];
            }
            // Checked rotates new copies and leaves the originals in place; unchecked moves the
            // originals.
            if (checkBox1.Checked)
                BevAPI.Transform(tr, BevAPI.Copy(ents));
            else BevAPI.Transform(tr, ents);
            Close();
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            foreach (Entity en in ents)
            {
                en.Color = colors[en];
                en.ColorMethod = colmet[en];
            }
            Close();
        }

        private void uniEdit1_Validated(object sender, EventArgs e)
        {
            UpdateCopies();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            UpdateCopies();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The form is hidden while points are picked in the viewport and shown again in
            // finally, even if picking throws.
            Visible = false;
            devDept.Geometry.Plane oldsketch = BevAPI.Viewport.SketchPlane;
            RefAngle = null;
            try
            {
                // The sketch plane is set perpendicular to the axis through its start point, so
                // the picked points lie in the plane of rotation.
                BevAPI.SetSketchPlane(B3D5XV2Form.SetSketchPlane(new Plane(Axis.StartPoint, Axis.Direction)));
                devDept.Geometry.Point3D pt0 = BevAPI.GetPoint(LTF.SpecifyBasePoint, null, null, GetPointAccept.None, true, ajm.dkb());
                devDept.Geometry.Point3D pt1 = BevAPI.GetPoint(LTF.SpecifyAngle, pt0, null, GetPointAccept.None, true, ajm.dkb());
                RefAngle = new Line(pt0, pt1);
                devDept.Geometry.Point3D pt2 = BevAPI.GetPoint(LTF.SpecifyAngle, pt0, null, GetPointAccept.None, true, ajm.dkb());
                devDept.Geometry.Vector3D v1 = new devDept.Geometry.Vector3D(pt0, pt1);
                devDept.Geometry.Vector3D v2 = new devDept.Geometry.Vector3D(pt0, pt2);
                v1.Normalize();
                v2.Normalize();
                // Both vectors start at the base point; AngleBetween returns radians, so picks at
                // right angles give 90 degrees.
                this.uniEdit1.Value = devDept.Geometry.Vector3D.AngleBetween(v1, v2) * BevAPI.RadToDeg;
                RefAngle = null;
            }
            catch { }
            finally
            {
                // The previous sketch plane is put back only if one was set.
                if(oldsketch!=null)
                    BevAPI.SetSketchPlane(B3D5XV2Form.SetSketchPlane(oldsketch));
                Visible = true;
                UpdateCopies();
            }
        }
    }
}
