/*
 * A property editor with modal style that opens CommonCutForm and then returns the incoming value
 * unchanged, whatever the dialog result.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace NestCNSMelbelia
{
    internal class CommonCutEditor : UITypeEditor
    {
        public CommonCutEditor()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Without the editor service, null is returned instead of the value.
            if (service == null)
                return null;

            using (CommonCutForm frm = new CommonCutForm())
            {
                frm.ShowDialog();
            }

            return value;
        }
    }
}
