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
        /// Shows the current drawing's file name in the title of the main window and on its tab.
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
            if (drw != null && Program.MainForm.toolbar != null)
                Program.MainForm.toolbar.TabControl.UpdateDrawingName(Path.GetFileName(drw.FileName), drw.FileName);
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

        public static bool UnselectAll()
        {
            Drawing drw = CurrentDrawing;
            if (drw == null || !drw.UnselectAll())
                return false;
            UpdateGFX(UpdateGFXMode.SoftRedraw);
            return true;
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
            return System.Activator.CreateInstance(format.Type) as IFileReader;
        }

        public static IFileWriter FindFileWriterForFile(string filename)
        {
            DrawingFormat format = FindFormat(Program.MainForm.FileWriterFormats, filename);
            if (format == null)
                return null;
            return System.Activator.CreateInstance(format.Type) as IFileWriter;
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

        /// <summary>
        /// Reads a drawing file into a new block named blockname (made unique) and places it:
        /// at insertpoint, or, when that is null, at a point picked in the view (with autoscale;
        /// the default key takes the origin) or at the origin. With ignorecolors the entities
        /// take the colour of their layer and come into model space as loose entities (the
        /// importers look for the file's lines, parts and sheets there); without, the file stays
        /// one insert of the block with its own colours (a machine's template). Unless
        /// ignoreextents, the view zooms to the file's stored view. With setlastfile the file
        /// goes into the recent files. False when the file could not be read or the placing was
        /// cancelled.
        /// </summary>
        public static bool InsertFile(string filename, string blockname, Point2d insertpoint, bool autoscale,
            bool ignorecolors, bool ignoreextents = true, bool setlastfile = false)
        {
            Drawing drw = GetDrawingOrExcept();
            IFileReader reader = FindFileReaderForFile(filename, false);
            if (reader == null)
                return false;
            LinkListNode<BlockDefinition> block = drw.AddBlock(new BlockDefinition(GenerateBlockName(drw, blockname)));
            Extents2d ext = new Extents2d();
            Point2d origo;
            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    reader.ReadStream(fs, drw, block, ref ext, out origo, false);
                }
            }
            catch (Exception ex)
            {
                drw.EraseBlock(block);
                EchoLine(ex.Message);
                return false;
            }
            Matrix2d t = origo != null && (origo.x != 0.0 || origo.y != 0.0) ? Matrix2d.CreateTranslation(-origo.x, -origo.y) : null;
            foreach (Entity ent in block.Data.Entities)
            {
                if (t != null)
                    ent.Transform(t);
                if (ignorecolors)
                    ent.Color = CadColor.ByLayer;
            }

            EntityInsert insert = new EntityInsert(block, Point2d.Origo, 0.0, 1.0, 1.0);
            Point2d pos = insertpoint;
            if (pos == null && autoscale)
            {
                InputInsertBlock input = new InputInsertBlock(insert);
                InputResult res = input.Activate();
                if (res == InputResult.OK)
                    pos = input.SelectedPoint;
                else if (res != InputResult.Default)
                {
                    drw.EraseBlock(block);
                    return false;
                }
            }
            if (pos != null)
                insert.Transform(Matrix2d.CreateTranslation(pos.x, pos.y));
            if (ignorecolors)
            {
                List<Entity> loose = new List<Entity>();
                insert.Explode(loose, new Matrix2d(), false);
                foreach (Entity ent in loose)
                    AddEntity(drw, ent);
                drw.EraseBlock(block);
            }
            else
                AddEntity(drw, insert);
            if (setlastfile)
                Program.MainForm.AddToMRU(filename);
            if (!ignoreextents && ext.Valid)
                DirectDrawUtil.ZoomWindow(drw, ext);
            UpdateGFX(UpdateGFXMode.Redraw);
            return true;
        }

        /// <summary>
        /// Writes entities (all of one block) to a drawing file with basept as its base point;
        /// with createdir the file's folder is made when missing.
        /// </summary>
        public static void WriteBlock(string filename, List<LinkListNode<Entity>> ents, bool writevariables, Point2d basept,
            bool createdir = false)
        {
            Drawing drw = GetDrawingOrExcept();
            if (createdir)
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            BlockDefinition root = ents.Count > 0 ? ents[0].Data.Block.Data : drw.ModelSpace.Data;
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                DIGFileIO.SaveDrawing(fs, drw, root, writevariables, ents, basept);
            }
        }

        /// <summary>
        /// Asks for a drawing file to open in the dialog that shows the chosen file's preview:
        /// only the program's own format with digonly, else any format a reader handles, or only
        /// ext when given. startpath is a folder or file the dialog starts at. Several names
        /// chosen come back joined by '|'.
        /// </summary>
        public static bool SelectOpenFileName(out string filename, bool digonly, bool multiselect, string startpath = null,
            string ext = null)
        {
            filename = null;
            using (PreviewOpenDialog dlg = new PreviewOpenDialog())
            {
                List<string> exts = new List<string>();
                if (!string.IsNullOrEmpty(ext))
                    exts.Add(ext.TrimStart('*', '.').ToUpperInvariant());
                else
                {
                    foreach (DrawingFormat format in Program.MainForm.FileReaderFormats)
                    {
                        if (!digonly || format.Type == typeof(FileReaderDIG))
                            exts.AddRange(FormatExtensions(format));
                    }
                }
                List<string> patterns = new List<string>();
                foreach (string e in exts)
                    patterns.Add("*." + e);
                dlg.Filter = string.Join(";", patterns.ToArray());
                dlg.Multiselect = multiselect;
                if (!string.IsNullOrEmpty(startpath))
                {
                    if (Directory.Exists(startpath))
                        dlg.InitialDirectory = startpath;
                    else
                    {
                        dlg.InitialDirectory = Path.GetDirectoryName(startpath);
                        dlg.FileName = Path.GetFileName(startpath);
                    }
                }
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                filename = string.Join("|", dlg.FileNames);
                return true;
            }
        }

        /// <summary>
        /// Asks for the name to save a drawing under, starting at filename: any format a writer
        /// handles, the program's own only with withdig (Export offers the others), the one
        /// whose pattern ends defaultfilter (Export's last extension, ".svg") chosen first; the
        /// writer comes from the name's extension, or from the format chosen. overwriteprompt
        /// asks before replacing a file.
        /// </summary>
        public static bool SelectSaveFileName(ref string filename, out IFileWriter writer, bool withdig,
            bool overwriteprompt, string defaultfilter)
        {
            writer = null;
            using (System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog())
            {
                List<DrawingFormat> formats = new List<DrawingFormat>();
                List<string> filters = new List<string>();
                foreach (DrawingFormat format in Program.MainForm.FileWriterFormats)
                {
                    if (!withdig && format.Type == typeof(FileWriterDIG))
                        continue;
                    List<string> patterns = FormatExtensions(format).ConvertAll(e => "*." + e);
                    if (patterns.Count == 0)
                        continue;
                    formats.Add(format);
                    filters.Add(format.Name + "|" + string.Join(";", patterns.ToArray()));
                }
                dlg.Filter = string.Join("|", filters.ToArray());
                dlg.OverwritePrompt = overwriteprompt;
                int chosen = formats.FindIndex(f => FormatExtensions(f).Exists(e => (defaultfilter ?? "").EndsWith("." + e, StringComparison.OrdinalIgnoreCase)));
                if (chosen >= 0)
                    dlg.FilterIndex = chosen + 1;
                if (!string.IsNullOrEmpty(filename))
                {
                    dlg.FileName = Path.GetFileName(filename);
                    string dir = Path.GetDirectoryName(filename);
                    if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                        dlg.InitialDirectory = dir;
                }
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                filename = dlg.FileName;
                writer = FindFileWriterForFile(filename);
                if (writer == null && dlg.FilterIndex >= 1 && dlg.FilterIndex <= formats.Count)
                    writer = System.Activator.CreateInstance(formats[dlg.FilterIndex - 1].Type) as IFileWriter;
                return writer != null;
            }
        }

        /// <summary>
        /// The image held as encoded bytes (PNG, BMP, ...); null for no bytes.
        /// </summary>
        public static System.Drawing.Image ByteArrayToImage(byte[] bytes)
        {
            if (bytes == null)
                return null;
            return System.Drawing.Image.FromStream(new System.IO.MemoryStream(bytes));
        }

        /// <summary>
        /// Redraws the view (UpdateGFXMode.Redraw).
        /// </summary>
        public static void UpdateGFX()
        {
            UpdateGFX(UpdateGFXMode.Redraw);
        }

        /// <summary>
        /// Adds an entity to a block of the block's drawing (a reader's target need not be the current one).
        /// </summary>
        public static LinkListNode<Entity> AddEntity(LinkListNode<BlockDefinition> block, Entity ent)
        {
            return block.Data.Drawing.AddEntity(block, ent);
        }

        /// <summary>
        /// As AddEntity(block, ent), the view redrawn after when redraw is set (callers adding
        /// many entities leave it off).
        /// </summary>
        public static LinkListNode<Entity> AddEntity(LinkListNode<BlockDefinition> block, Entity ent, bool redraw)
        {
            LinkListNode<Entity> n = AddEntity(block, ent);
            if (redraw)
                UpdateGFX(UpdateGFXMode.Redraw);
            return n;
        }

        /// <summary>
        /// Readies the drawing for a command that works in the space given; a drawing has only
        /// its model space, which is always the one edited, so there is nothing to switch and the
        /// command may go on (false only when no drawing is open).
        /// </summary>
        public static bool ToggleSketchToolIfNecessary(DrawingSpace space)
        {
            return CurrentDrawing != null;
        }
    }
}
