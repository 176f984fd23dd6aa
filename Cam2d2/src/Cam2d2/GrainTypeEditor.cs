/*
 * Provides a drop-down editor for choosing a GrainType in a property grid. GrainTypeLTF wraps a
 * GrainType value and supplies its display text from DALVEREX.DORROTRA.LTF. GrainTypeEditor fills
 * a list box with wrappers for None, Bidirectional and Free, then shows it through
 * IWindowsFormsEditorService. It closes the drop-down as soon as the selection changes and returns
 * the chosen wrapper, not a bare GrainType.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Cam2d2
{
  /// <summary>
  /// Equality looks only at the wrapped GrainType.
  /// </summary>
  public class GrainTypeLTF
  {
        public GrainType GrainType;
        public GrainTypeLTF(GrainType graintype)
        {
            GrainType = graintype;
        }

        public override bool Equals(object obj)
        {
            if(obj is GrainTypeLTF)
            {
                return GrainType.Equals(((GrainTypeLTF)obj).GrainType);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Values other than the three listed fall through to the string from ad.ajm.dkb().
            switch(GrainType)
            {
                case GrainType.None:
                    return DALVEREX.DORROTRA.LTF.GrainTypeNoRotation;
                case GrainType.Bidirectional:
                    return DALVEREX.DORROTRA.LTF.GrainType180Degrees;
                case GrainType.Free:
                    return DALVEREX.DORROTRA.LTF.GrainTypeFreeRotation;
            }
            return ad.ajm.dkb();
        }
    }

    public class GrainTypeEditor : System.Drawing.Design.UITypeEditor
  {
      /// <summary>
      /// Kept as a field so bx_SelectedIndexChanged can close the drop-down. It is set again on
      /// each EditValue call.
      /// </summary>
      private IWindowsFormsEditorService editorService;
 
      public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
      {
        return UITypeEditorEditStyle.DropDown;
      }

      public override bool IsDropDownResizable
      {
        get { return false; }
      }

      /// <summary>
      /// With no selection the incoming value is returned unchanged, and likewise when the service
      /// is unavailable. Without a context or provider, the base editor handles the call.
      /// </summary>
      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
        if (context != null && provider != null)
        {
          editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
          if (editorService != null)
          {
            ListBox listbox = BuildListBox();
            editorService.DropDownControl(listbox);
            if (listbox.SelectedIndex == -1)
              return value;
            return (GrainTypeLTF)listbox.SelectedItem;
          }
          return value;
        }
        return base.EditValue(context, provider, value);
      }

        private ListBox BuildListBox()
        {
            ListBox listBox = new ListBox();
            listBox.SelectedIndexChanged += new EventHandler(bx_SelectedIndexChanged);
            listBox.Items.Add(new GrainTypeLTF(GrainType.None));
            listBox.Items.Add(new GrainTypeLTF(GrainType.Bidirectional));
            listBox.Items.Add(new GrainTypeLTF(GrainType.Free));
            listBox.BorderStyle = BorderStyle.Fixed3D;
            // Sized to one font height per item, three lines here, so every option shows without
            // scrolling.
            listBox.ClientSize = new System.Drawing.Size(listBox.ClientSize.Width, (listBox.Font.Height) * listBox.Items.Count);
            return listBox;
        }

      /// <summary>
      /// Closing on any selection change makes a single click commit. DropDownControl then returns,
      /// and EditValue reads the selection.
      /// </summary>
      private void bx_SelectedIndexChanged(object sender, EventArgs e)
      {
        editorService.CloseDropDown();
      }
    }
}
