using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Class that implements the 'Properties' command.
    /// </summary>
    class EventProperties : Event3d5x
    {
        /// <summary>
        /// Form stays open without blocking; closing it ends the event.
        /// </summary>
        PropertyForm frm;
        public EventProperties(string Caption) : base(Caption) { }

        /// <summary>
        /// Translucent highlight box of the model extents; Cleanup must remove it, because it is
        /// added to the scene.
        /// </summary>
        devDept.Eyeshot.Entities.Solid box;

        /// <summary>
        /// Remove temporary objects from the Entities collection.
        /// </summary>
        public override void Cleanup()
        {
            if (box != null)
                BevAPI.Viewport.Entities.Remove(box);

            base.Cleanup();
        }

        /// <summary>
        /// All initializations happen here.
        /// </summary>
        protected override void Startup()
        {
            // Fills the property grid with the model size and loaded files, and draws the extents
            // box.
            Props props = new Props();
            Extents3d ext = BevAPI.ModelExtents;
            props.Files = BevAPI.Viewport.filenames;
            // With no files loaded, File keeps its initialiser value.
            if (props.Files.Count > 0)
                props.File = props.Files[0];

            props.DX = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, ext.DX, false, true);
            props.DY = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, ext.DY, false, true);
            props.DZ = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, ext.DZ, false, true);

            props.Version = BevAPI.Viewport.ProductVersion;

            // CreateBox builds the box at the origin, so it is moved to the extents minimum; a box
            // 10 x 5 x 2 with its minimum at (3,4,0) spans (3,4,0) to (13,9,2).
            box = devDept.Eyeshot.Entities.Solid.CreateBox(ext.DX, ext.DY, ext.DZ);
            box.Translate(ext.MinPoint.X, ext.MinPoint.Y, ext.MinPoint.Z);
            // Not selectable, so picks made while the form is open cannot land on the highlight.
            box.Selectable = false;

            // Alpha 20 of 255 keeps the box nearly see-through so the model stays visible.
            BevAPI.Viewport.Entities.Add(box, 0, System.Drawing.Color.FromArgb(20, System.Drawing.Color.Yellow));
            BevAPI.Invalidate();


            frm = new PropertyForm(props, DALVEREX.DORROTRA.LTF.Properties);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
            frm.Show();
        }

        /// <summary>
        /// Closing the form is the only path shown that ends the event.
        /// </summary>
        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
    }

    /// <summary>
    /// Object shown in the property grid; the DX, DY and DZ values are already formatted strings.
    /// </summary>
    class Props
    {
        [Browsable(true),
                    ReadOnly(false),
                    System.ComponentModel.Description("DX"),
                    DisplayName("DX")]
        public string DX { get; set; }

        [Browsable(true),
                    ReadOnly(false),
                    System.ComponentModel.Description("DY"),
                    DisplayName("DY")]
        public string DY { get; set; }

        [Browsable(true),
                    ReadOnly(false),
                    System.ComponentModel.Description("DZ"),
                    DisplayName("DZ")]
        public string DZ { get; set; }

        [Browsable(true),
                    ReadOnly(false),
                    System.ComponentModel.Description("Eyeshot version"),
                    DisplayName("Eyeshot version")]
        public string Version { get; set; }

        /// <summary>
        /// The converter turns File into a drop-down filled from Files.
        /// </summary>
        [Browsable(true),
                    ReadOnly(false),
             System.ComponentModel.Description("File"),
             DisplayName("File"),
          TypeConverter(typeof(FormatStringConverter)),
          RefreshProperties(RefreshProperties.All)]
        public string File { get; set; } = ad.ajm.dkb();

        /// <summary>
        /// Hidden from the grid; it only feeds the File drop-down.
        /// </summary>
        [Browsable(false)]
        public List<string> Files { get; set; } = new List<string>();
    }

    /// <summary>
    /// Create a class that implements an example of a string converter.
    /// </summary>
    public class FormatStringConverter : StringConverter
    {
        /// <summary>
        /// Sets the value indicating whether this object supports a standard set of values that can be picked from a list
        /// by returning true.
        /// </summary>
        /// <param name="context">Receives the execution context for the type conversion. Can be null and can return null
        /// for the context properties or even the container. Can also be tested from within this method before each usage.</param>
        /// <returns>A value indicating whether this object supports a standard set of values that can be picked from a list</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Sets the exclusivety of the standard set of values returned by the object
        /// </summary>
        /// <param name="context">Receives the execution context for the type conversion. Can be null and can return null
        /// for the context properties or even the container. Can also be tested from within this method before each usage.</param>
        /// <returns>A value indicating whether this object is an exclusive list of standard values</returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // An exclusive list means File can only be set to one of the loaded files.
            return true; //we want a list supplied and it is exclusive so no-one can pick their own
        }

        /// <summary>
        /// Returns a standard set of values to choose from. 
        /// </summary>
        /// <param name="context">Receives the execution context for the type conversion. Can be null and can return null
        /// for the context properties or even the container. Can also be tested from within this method before each usage.</param>
        /// <returns>Returns a standard set of values to choose from. </returns>

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            Props question = (Props)context.Instance; //get the parent object from the context,
            List<string> values = new List<string>();

            // An instance that is not a Props gives an empty list.
            if (question != null)
            {
                values = question.Files;
            }
            return new StandardValuesCollection(values);
        }
    }




}
