/*
 * Offers a drop-down list of customer names for a property grid, filled from a semicolon-separated
 * string in user configuration. All editor instances share one static list. The static constructor
 * and Reset load it, and AddCustomer appends names that are not already present. EditValue shows
 * the list in a drop-down, and picking an entry closes it through the selection handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public class CustomerEditor : UITypeEditor
    {
        /// <summary>
        /// Split keeps empty entries, so an empty stored string gives one empty name and "a;;b"
        /// gives three entries.
        /// </summary>
        public static List<string> Customers;
        /// <summary>
        /// Set by each EditValue call so bx_SelectedIndexChanged can close the drop-down it opened.
        /// </summary>
        private IWindowsFormsEditorService editorService = null;

        static CustomerEditor()
        {
            Customers = new List<string>();
            using (UserConfig uc = new UserConfig(ad.ajm.flo(), false, false))
            {
                string[] cs = uc.String(ad.ajm.htw(), ad.ajm.dkb()).Split(';');
                Customers.AddRange(cs);
            }
        }
        public static void Reset()
        {
            // Assigns a new list rather than clearing, so references taken earlier keep the old
            // contents.
            Customers = new List<string>();
            using (UserConfig uc = new UserConfig(ad.ajm.flo(), false, false))
            {
                string[] cs = uc.String(ad.ajm.htw(), ad.ajm.dkb()).Split(';');
                Customers.AddRange(cs);
            }
        }
        /// <summary>
        /// Uses ordinal == comparison, so "Acme" and "acme" are both kept; this method does not
        /// write the configuration.
        /// </summary>
        public static void AddCustomer(string c)
        {
            foreach(string cc in Customers)
            {
                if(cc==c)
                {
                    return;
                }
            }
            Customers.Add(c);
        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        public override bool IsDropDownResizable
        {
            get
            {
                return false;
            }
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (editorService != null)
                {
                    ListBox bx = new ListBox();
                    bx.SelectedIndexChanged += new EventHandler(bx_SelectedIndexChanged);
                    foreach (string s in Customers)
                    {
                        bx.Items.Add(s);
                    }

                    bx.BorderStyle = BorderStyle.Fixed3D;
                    // Height is font height times item count, e.g. 5 items at font height 13 give
                    // 65 pixels; an empty list gives zero height.
                    bx.ClientSize = new System.Drawing.Size(bx.ClientSize.Width, bx.Font.Height * bx.Items.Count);

                    // Blocks until the drop-down closes, either from the selection handler or when
                    // the user clicks away.
                    editorService.DropDownControl(bx);

                    // Null when the user dismissed the list without choosing, so the old value
                    // stays.
                    if (bx.SelectedItem == null)
                    {
                        return value;
                    }

                    return bx.SelectedItem.ToString();
                }

                return value;
            }
            return base.EditValue(context, provider, value);
        }

        private void bx_SelectedIndexChanged(object sender, EventArgs e)
        {
            editorService.CloseDropDown();
        }
    }
}
