using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The drawings of the program: the current one, the open ones, and their files.
    /// </summary>
    public static partial class CoreAPI
    {
        public delegate void EntityTraverseDelegate(LinkListNode<Entity> ent);

        /// <summary>
        /// The drawing of the active tab; null when no drawing is open.
        /// </summary>
        public static Drawing CurrentDrawing
        {
            get { return Program.MainForm == null ? null : Program.MainForm.CurrentDrawing; }
            set { Program.MainForm.CurrentDrawing = value; }
        }

        /// <summary>
        /// The open drawings, in tab order.
        /// </summary>
        public static List<Drawing> Drawings
        {
            get { return Program.MainForm == null ? new List<Drawing>() : Program.MainForm.GetAllDrawings(); }
        }

        public static Drawing GetDrawingOrExcept()
        {
            Drawing drw = CurrentDrawing;
            if (drw == null)
                throw new Exception("No current drawing");
            return drw;
        }

        /// <summary>
        /// Makes an open drawing the current one; false when it is not open.
        /// </summary>
        public static bool ActivateDrawing(Drawing drw)
        {
            if (!Drawings.Contains(drw))
                return false;
            CurrentDrawing = drw;
            UpdateDisplayName();
            UpdateGFX(UpdateGFXMode.Redraw);
            return true;
        }

        public static void CloseDrawing(Drawing drw)
        {
            Program.MainForm.CloseDrawing(drw);
        }

        /// <summary>
        /// Shows the current drawing's file name in the title of the main window.
        /// </summary>
        public static void UpdateDisplayName()
        {
            if (Program.MainForm == null)
                return;
            Drawing drw = CurrentDrawing;
            string name = VersionString.Substring(1);
            if (drw != null && !string.IsNullOrEmpty(drw.FileName))
                name += " - [" + drw.FileName + "]";
            Program.MainForm.SetDisplayName(name);
        }

        public static void UpdateGFX(UpdateGFXMode mode)
        {
            if (Program.MainForm != null)
                Program.MainForm.UpdateGFX(mode);
        }

        public static void Redraw()
        {
            UpdateGFX(UpdateGFXMode.Redraw);
        }

        public static GFX GFX
        {
            get { return Program.MainForm.GFX; }
        }

        /// <summary>
        /// Adds an entity to the model space of the drawing.
        /// </summary>
        public static LinkListNode<Entity> AddEntity(Drawing drw, Entity ent)
        {
            return drw.AddEntity(ent);
        }

        /// <summary>
        /// Puts newent in the place of oldent (same node, undoable) and returns the node.
        /// </summary>
        public static LinkListNode<Entity> ReplaceEntity(Drawing drw, LinkListNode<Entity> oldent, Entity newent)
        {
            oldent.Data.Block.Data.ReplaceEntity(oldent, newent);
            return oldent;
        }

        public static void UnselectAll()
        {
            Drawing drw = CurrentDrawing;
            if (drw != null && drw.UnselectAll())
                UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        /// <summary>
        /// Calls back for each entity of a block; the nodes are collected first, so the callback
        /// may erase or replace them.
        /// </summary>
        public static void TraverseEntities(BlockDefinition block, EntityTraverseDelegate callback)
        {
            List<LinkListNode<Entity>> nodes = new List<LinkListNode<Entity>>();
            for (LinkListNode<Entity> n = block.Entities.First; n != null; n = n.Next)
                nodes.Add(n);
            foreach (LinkListNode<Entity> n in nodes)
                callback(n);
        }

        /// <summary>
        /// Each entity of the current drawing's model space.
        /// </summary>
        public static void TraverseEntities(EntityTraverseDelegate callback)
        {
            TraverseEntities(GetDrawingOrExcept().ModelSpace.Data, callback);
        }

        /// <summary>
        /// Each entity of the model space of a drawing file, read without opening it.
        /// </summary>
        public static void TraverseEntities(string filename, EntityTraverseDelegate callback)
        {
            Extents2d ext = new Extents2d();
            Drawing drw = LoadDrawingFile(filename, ref ext);
            if (drw != null)
                TraverseEntities(drw.ModelSpace.Data, callback);
        }

        /// <summary>
        /// The extensions named in a format's extension or filter text, upper case, without dot.
        /// </summary>
        static List<string> FormatExtensions(DrawingFormat format)
        {
            List<string> exts = new List<string>();
            foreach (Match m in Regex.Matches(format.Extension ?? "", @"\.([A-Za-z0-9_]+)"))
                exts.Add(m.Groups[1].Value.ToUpperInvariant());
            return exts;
        }

        static DrawingFormat FindFormat(List<DrawingFormat> formats, string filename)
        {
            string ext = Path.GetExtension(filename).TrimStart('.').ToUpperInvariant();
            foreach (DrawingFormat format in formats)
            {
                if (FormatExtensions(format).Contains(ext))
                    return format;
            }
            return null;
        }

        /// <summary>
        /// A reader for the file's format, or null; unless quiet, a missing reader is told on
        /// the command line.
        /// </summary>
        public static IFileReader FindFileReaderForFile(string filename, bool quiet)
        {
            DrawingFormat format = FindFormat(Program.MainForm.FileReaderFormats, filename);
            if (format == null)
            {
                if (!quiet)
                    EchoLine("No file reader for " + filename);
                return null;
            }
            return Activator.CreateInstance(format.Type) as IFileReader;
        }

        public static IFileWriter FindFileWriterForFile(string filename)
        {
            DrawingFormat format = FindFormat(Program.MainForm.FileWriterFormats, filename);
            if (format == null)
                return null;
            return Activator.CreateInstance(format.Type) as IFileWriter;
        }

        /// <summary>
        /// Reads a drawing file into a new drawing; extents gets the view stored in the file, if
        /// any. Throws when no reader handles the file.
        /// </summary>
        public static Drawing LoadDrawingFile(string filename, ref Extents2d extents)
        {
            IFileReader reader = FindFileReaderForFile(filename, true);
            if (reader == null)
                throw new Exception("No file reader for " + filename);
            Drawing drw = new Drawing();
            Point2d insbase;
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                reader.ReadStream(fs, drw, drw.ModelSpace, ref extents, out insbase, true);
            }
            return drw;
        }

        /// <summary>
        /// Writes the current drawing to a file in the format of its extension.
        /// </summary>
        public static void SaveCurrentDrawing(string filename)
        {
            Drawing drw = GetDrawingOrExcept();
            IFileWriter writer = FindFileWriterForFile(filename);
            if (writer == null)
                throw new Exception("No file writer for " + filename);
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                writer.WriteStream(fs, drw, drw.ModelSpace.Data, null);
            }
        }
    }
}
