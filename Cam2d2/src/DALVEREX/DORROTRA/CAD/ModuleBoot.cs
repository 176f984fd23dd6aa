/*
 * Hooks static handlers onto the host's SystemEvents so this CAD module takes part in drawing
 * creation, DIG file reading and writing, system startup and shutdown, and the clipboard. Nothing
 * happens until Load runs, and each call to Load adds every handler again, so a second call would
 * make each event run twice. The CADVariables object stored on each drawing is the shared state
 * that the variable read and write handlers look up.
 */
using System;
using System.Xml;

namespace DALVEREX.DORROTRA.CAD
{
    class ModuleBoot
    {


        /// <summary>
        /// Attaches all handlers; none of them are reached unless this runs before the host raises
        /// its events.
        /// </summary>
        public static void Load()
        {
            // Each new drawing gets its CADVariables under the name CadAPI.Variables reads
            // ("CADVARIABLES"); the read and write handlers find it under the same name.
            SystemEvents.OnNewDrawing              += new EventHandler<NewDrawingEventArgs>(SystemEvents_OnNewDrawing);

            SystemEvents.OnWriteDIGVariables       += new EventHandler<WriteDIGVariablesEventArgs>(SystemEvents_OnWriteDIGVariables);
            SystemEvents.OnReadDIGVariables        += new EventHandler<ReadDIGVariablesEventArgs>(SystemEvents_OnReadDIGVariables);

            SystemEvents.OnSystemStartup           += new EventHandler<EventArgs>(SystemEvents_OnSystemStartup);
            SystemEvents.OnSystemShutdown          += new EventHandler<EventArgs>(SystemEvents_OnSystemShutdown);

            SystemEvents.OnPaste                   += new EventHandler<PasteEventArgs>(SystemEvents_OnPaste);
            SystemEvents.OnCopy                    += new EventHandler<CopyEventArgs>(SystemEvents_OnCopy);

            SystemEvents.OnReadDIGDrawingObjects   += new EventHandler<ReadDIGDrawingObjectsEventArgs>(SystemEvents_OnReadDIGDrawingObjects);
            SystemEvents.OnWriteDIGDrawingObjects  += new EventHandler<WriteDIGDrawingObjectsEventArgs>(SystemEvents_OnWriteDIGDrawingObjects);
        }

        static void SystemEvents_OnWriteDIGDrawingObjects(object sender, WriteDIGDrawingObjectsEventArgs e)
        {
        }

        static void SystemEvents_OnReadDIGDrawingObjects(object sender, ReadDIGDrawingObjectsEventArgs e)
        {
        }

        static void SystemEvents_OnSystemShutdown(object sender, EventArgs e)
        {
            // Pairs with LoadSystemVariables at startup, so settings persist from one session to
            // the next.
            CadAPI.SaveSystemVariables();
        }

        static void SystemEvents_OnSystemStartup(object sender, EventArgs e)
        {
            CadAPI.LoadSystemVariables();
        }

        static void SystemEvents_OnReadDIGVariables(object sender, ReadDIGVariablesEventArgs e)
        {
            // The as cast yields null when the entry isn't a CADVariables, and the drawing's
            // variables are then skipped.
            CADVariables cv = e.Drawing.DrawingObjects["CADVARIABLES"] as CADVariables;
            if (cv != null)
            {
                // Only the root's direct child named Cad_Variables is read; a file without it
                // leaves cv as it was.
                XmlNode node = e.ReaderData.Document.DocumentElement["Cad_Variables"];
                if (node != null)
                    cv.ReadFromXml(e.ReaderData, node);
            }
        }

        static void SystemEvents_OnWriteDIGVariables(object sender, WriteDIGVariablesEventArgs e)
        {
            CADVariables cv = e.Drawing.DrawingObjects["CADVARIABLES"] as CADVariables;
            if (cv != null)
            {
                XmlNode node;
                // Uses the same element name the read handler looks for, so written variables can
                // be read back.
                cv.WriteToXml(e.WriterData, out node,"Cad_Variables");
            }
        }

        static void SystemEvents_OnNewDrawing(object sender, NewDrawingEventArgs e)
        {
            CADVariables cv = new CADVariables(e.Drawing);
            e.Drawing.AddDrawingObject("CADVARIABLES", cv);
        }

        static void SystemEvents_OnPaste(object sender, PasteEventArgs e)
        {
            // Handled takes whatever Paste returns.
            e.Handled = CutCopyPaste.Paste(e.DataObject);
        }

        static void SystemEvents_OnCopy(object sender, CopyEventArgs e)
        {
            CutCopyPaste.Copy(e.Drawing, e.Entities, e.DataObject,e.CopyBitmap);
        }

        
    }
}
