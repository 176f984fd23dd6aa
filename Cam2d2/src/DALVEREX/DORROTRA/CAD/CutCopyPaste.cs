namespace DALVEREX.DORROTRA.CAD
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using DALVEREX.Genamo;

    /// <summary>
    /// The CAD part of copy and paste (ModuleBoot hooks it to the host's copy and paste events):
    /// a copy also carries the texts as plain text and, when asked, a picture of the entities.
    /// A paste places the program's own copy (the drawing file CommandCopy wrote, named under
    /// its format) at a picked point; else a picture or plain text from elsewhere becomes an
    /// image or a text entity.
    /// </summary>
    public static class CutCopyPaste
    {
        const int BitmapSize = 800;

        public static void Copy(Drawing drw, List<LinkListNode<Entity>> ents, DataObject dobj, bool copybitmap)
        {
            List<Entity> list = new List<Entity>();
            Extents2d ext = new Extents2d();
            StringBuilder text = new StringBuilder();
            foreach (LinkListNode<Entity> e in ents)
            {
                list.Add(e.Data);
                ext.Append(e.Data.Extents);
                EntityText et = e.Data as EntityText;
                if (et != null)
                    text.AppendLine(et.Text);
            }
            if (text.Length > 0)
                dobj.SetText(text.ToString());
            if (copybitmap && list.Count > 0 && ext.Width + ext.Height > 0)
            {
                double f = BitmapSize / System.Math.Max(ext.Width, ext.Height);
                int w = System.Math.Max(1, (int)(ext.Width * f)), h = System.Math.Max(1, (int)(ext.Height * f));
                Bitmap bmp = new ImageDumper2().CreateImage(drw, list, w, h, ext, 10, Color.White, true);
                if (bmp != null)
                    dobj.SetImage(bmp);
            }
        }

        public static bool Paste(IDataObject dobj)
        {
            foreach (string format in dobj.GetFormats())
            {
                string fn = format.StartsWith(ad.ajm.xgk()) ? dobj.GetData(format) as string : null;
                if (fn == null || !System.IO.File.Exists(fn))
                    continue;
                CoreAPI.Echo(LTF.SpecifyPoint + " <Return> = 0,0, <Backspace> = Exit : ");
                CoreAPI.InsertFile(fn, System.IO.Path.GetFileNameWithoutExtension(fn), null, true, true);
                CoreAPI.EchoLine("");
                return true;
            }
            Image img = dobj.GetDataPresent(DataFormats.Bitmap) ? dobj.GetData(DataFormats.Bitmap) as Image : null;
            string text = img == null && dobj.GetDataPresent(DataFormats.UnicodeText) ? dobj.GetData(DataFormats.UnicodeText) as string : null;
            if (img == null && string.IsNullOrEmpty(text))
                return false;
            Point2d p;
            if (CoreAPI.GetPoint(out p, null, LTF.SpecifyPoint) != InputResult.OK)
                return true;
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            if (img != null)
                CoreAPI.AddEntity(drw, new EntityImage(img, p.x, p.y, 0, 1, 1));
            else
                CoreAPI.AddEntity(drw, new EntityText(CadAPI.Variables.CurrentFontText, text.Replace("\r\n", "\n"), p, 0, CadAPI.Variables.TextHeight));
            CoreAPI.Redraw();
            return true;
        }
    }
}
