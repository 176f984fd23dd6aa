/*
 * Keeps one CAMToolsVariables object per drawing and saves it with the drawing. Each object is
 * stored in the drawing's object table under the key from ajm.ffn(). ModuleBoot.Load subscribes
 * the handlers: a new drawing gets a fresh object, writing stores it as an XML node named by
 * ajm.ffo(), and reading fills it back from that node. CTApi.Variables is the lookup the commands
 * use to read and update remembered values such as joint widths and tolerances.
 */
namespace DORROTRA.CAMTools
{
    using System;
    using ad;
    using DALVEREX.DORROTRA;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA.CAD;

    public static class CTApi
    {
        /// <summary>
        /// Returns null when no drawing is open, or when the drawing holds nothing of this type
        /// under the key, because the lookup uses as. The commands here dereference it directly, so
        /// they rely on the object added when the drawing was created.
        /// </summary>
        public static CAMToolsVariables Variables
        {
            get
            {
                Drawing d = CoreAPI.CurrentDrawing;

                if (d == null)
                    return null;

                CAMToolsVariables v = d.DrawingObjects[ajm.ffn()] as CAMToolsVariables;
                return v;
            }
        }
    }

    public class ModuleBoot
    {
        public   static void Load()
        {
            SystemEvents.OnNewDrawing += new EventHandler<NewDrawingEventArgs>(SystemEvents_OnNewDrawing);
            SystemEvents.OnWriteDIGVariables += new EventHandler<WriteDIGVariablesEventArgs>(SystemEvents_OnWriteDIGVariables);
            SystemEvents.OnReadDIGVariables += new EventHandler<ReadDIGVariablesEventArgs>(SystemEvents_OnReadDIGVariables);
        }

        #region ---- Drawing object variables ----

        static void SystemEvents_OnReadDIGVariables(object sender, ReadDIGVariablesEventArgs e)
        {
            CAMToolsVariables ucvars = e.Drawing.DrawingObjects[ajm.ffn()] as CAMToolsVariables;
            // A drawing without the object, or a file without the matching XML element, is left as
            // it is, so the values keep whatever they held before reading.
            if (ucvars != null)
            {
                System.Xml.XmlNode nd = e.ReaderData.Document.DocumentElement[ajm.ffo()];
                if (nd != null)
                {
                    ucvars.ReadFromXml(e.ReaderData, nd);
                }
            }
        }

        static void SystemEvents_OnWriteDIGVariables(object sender, WriteDIGVariablesEventArgs e)
        {
            CAMToolsVariables ucvars = e.Drawing.DrawingObjects[ajm.ffn()] as CAMToolsVariables;
            if (ucvars != null)
            {
                System.Xml.XmlNode nd;
                ucvars.WriteToXml(e.WriterData, out nd,ajm.ffo());
            }
        }

        /// <summary>
        /// Each new drawing gets its own object under the ajm.ffn() key, which is the key both
        /// CTApi.Variables and the read and write handlers look up.
        /// </summary>
        static void SystemEvents_OnNewDrawing(object sender, NewDrawingEventArgs e)
        {
            CAMToolsVariables vars = new CAMToolsVariables(e.Drawing);
            e.Drawing.AddDrawingObject(ajm.ffn(), vars);
        }
        #endregion
    }
}
