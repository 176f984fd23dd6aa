using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Reads and writes drawings in the program's own .dig format: an XML document with the
    /// drawing's line types, layers, blocks and entities as FID objects, the drawing variables,
    /// the view, and what the modules add through the DIG events of SystemEvents.
    /// </summary>
    public static class DIGFileIO
    {
        /// <summary>
        /// Writes the drawing; rootblock is the block whose entities are the drawing's own (its
        /// model space). With a filter, only those entities of the root block are written.
        /// </summary>
        public static void SaveDrawing(Stream stream, Drawing source, BlockDefinition rootblock, bool writevariables,
            List<LinkListNode<Entity>> filter, Point2d insbase)
        {
            DIGWriterData wd = new DIGWriterData();
            int fid;

            foreach (LinkListNode<LineType> n in Nodes(source.LineTypes))
            {
                wd.FindObjectOrCreateIt(n.Data, out fid);
                wd.ObjectCache[n] = fid;
            }
            foreach (LinkListNode<Layer> n in Nodes(source.Layers))
            {
                wd.FindObjectOrCreateIt(n.Data, out fid);
                wd.ObjectCache[n] = fid;
            }
            wd.FindObjectOrCreateIt(rootblock, out fid);
            wd.Root.SetAttribute(dig.ROOTBLOCK, fid.ToString());

            List<LinkListNode<Entity>> ents = filter ?? Nodes(rootblock.Entities);
            foreach (LinkListNode<Entity> e in ents)
                wd.FindObjectOrCreateIt(e.Data, out fid);
            // Blocks referred to by the entities (inserts) are written by them; their entities
            // follow so that an insert is whole.
            foreach (LinkListNode<BlockDefinition> b in Nodes(source.Blocks))
            {
                if (b.Data == rootblock || !wd.ObjectCache.ContainsKey(b.Data))
                    continue;
                wd.ObjectCache[b] = wd.ObjectCache[b.Data];
                foreach (LinkListNode<Entity> e in Nodes(b.Data.Entities))
                    wd.FindObjectOrCreateIt(e.Data, out fid);
            }

            wd.WriteRealArray(wd.Root, dig.INSBASE, new double[] { insbase.x, insbase.y });
            // The view is that of the main window; a drawing saved without one has no view.
            if (Program.MainForm != null)
            {
                Extents2d view = DirectDrawUtil.VisibleWorldRect(source);
                if (view != null && view.Valid)
                    wd.WriteRealArray(wd.Root, dig.VIEW, new double[] { view.Left, view.Bottom, view.Right, view.Top });
            }

            if (writevariables)
            {
                XmlNode varnode;
                source.Variables.WriteToXml(wd, out varnode, dig.VARIABLES);
                SystemEvents.TriggerOnWriteDIGVariables(wd, source);
            }
            SystemEvents.TriggerOnWriteDIGDrawingObjects(wd, source, filter);
            SystemEvents.TriggerOnWriteDIGUserData(wd, source);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CheckCharacters = false;
            settings.CloseOutput = false;
            using (XmlWriter w = XmlWriter.Create(stream, settings))
            {
                wd.Document.Save(w);
            }
        }

        /// <summary>
        /// Reads a drawing into target: its blocks, layers and line types are added (those of
        /// the same name are shared), its model-space entities go into rootblock. viewextents
        /// gets the stored view (left invalid when there is none).
        /// </summary>
        public static void LoadDrawing(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock,
            ref Extents2d viewextents, out Point2d insbase, bool readvariables)
        {
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;
            using (XmlReader r = XmlReader.Create(stream, settings))
            {
                doc.Load(r);
            }
            XmlElement root = doc.DocumentElement;
            DIGReaderData rd = new DIGReaderData(doc, target);

            foreach (XmlElement e in Children(root[dig.LINETYPES]))
            {
                LineType lt = new LineType("", "", null);
                lt.ReadFromXml(rd, e);
                LinkListNode<LineType> node = target.LinetypeByName(lt.Name) ?? target.AddLineType(lt);
                rd.ObjectCache[Fid(e)] = node;
            }
            foreach (XmlElement e in Children(root[dig.LAYERS]))
            {
                Layer layer = new Layer("", CadColor.Foreground);
                layer.ReadFromXml(rd, e);
                rd.ObjectCache[Fid(e)] = target.AddLayer(layer, true);
            }
            int rootfid = 0;
            int.TryParse(root.GetAttribute(dig.ROOTBLOCK), out rootfid);
            foreach (XmlElement e in Children(root[dig.BLOCKS]))
            {
                int fid = Fid(e);
                if (fid == rootfid)
                {
                    rd.ObjectCache[fid] = rootblock;
                    continue;
                }
                BlockDefinition bd = new BlockDefinition("");
                bd.ReadFromXml(rd, e);
                rd.ObjectCache[fid] = target.AddBlock(bd);
            }

            foreach (XmlElement e in Children(root[dig.ENTITIES]))
            {
                string classname = rd.ReadString(e, "ClassName", "");
                Entity ent = CreateEntityByName(classname, e);
                if (ent == null)
                {
                    rd.ErrorLog.Add("Unknown entity class " + classname);
                    continue;
                }
                ent.ReadFromXml(rd, e);
                LinkListNode<BlockDefinition> block = rd.GetCachedObject(rd.ReadInteger(e, "BlockFID", rootfid)) as LinkListNode<BlockDefinition>;
                rd.ObjectCache[Fid(e)] = target.AddEntity(block ?? rootblock, ent);
            }

            double[] ib = rd.ReadRealArray(root, dig.INSBASE);
            insbase = (ib != null && ib.Length == 2) ? new Point2d(ib[0], ib[1]) : new Point2d(0, 0);
            double[] view = rd.ReadRealArray(root, dig.VIEW);
            if (view != null && view.Length == 4)
                viewextents = new Extents2d(view[0], view[1], view[2], view[3]);

            if (readvariables)
            {
                target.Variables.ReadFromXml(rd, root[dig.VARIABLES]);
                SystemEvents.TriggerOnReadDIGVariables(rd, target);
            }
            SystemEvents.TriggerOnReadDIGDrawingObjects(rd, target);
            SystemEvents.TriggerOnReadDIGUserData(rd, target);

            foreach (string err in rd.ErrorLog)
                target.Log(err);
        }

        /// <summary>
        /// A new entity of the class of that name (a subclass of Entity in the program), or null.
        /// </summary>
        public static Entity CreateEntityByName(string classname, XmlNode where)
        {
            Type t;
            if (!EntityTypes().TryGetValue(classname ?? "", out t))
                return null;
            return System.Activator.CreateInstance(t, true) as Entity;
        }

        static Dictionary<string, Type> entitytypes;

        static Dictionary<string, Type> EntityTypes()
        {
            if (entitytypes == null)
            {
                Dictionary<string, Type> res = new Dictionary<string, Type>();
                foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
                {
                    if (t.IsSubclassOf(typeof(Entity)) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        res[t.Name] = t;
                }
                entitytypes = res;
            }
            return entitytypes;
        }

        /// <summary>
        /// A preview of a file that holds none: the file read by its reader into a drawing of its
        /// own, drawn as a 200x150 picture on the view's background colour.
        /// </summary>
        public static Image DefaultForcePreviewImage(string filename)
        {
            Extents2d view = new Extents2d();
            Drawing drw = CoreAPI.LoadDrawingFile(filename, ref view);
            return new ImageDumper2().CreateImage(drw, new List<Entity>(drw.ModelSpace.Data.Entities), 200, 150, null, 5,
                ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop), true);
        }

        static int Fid(XmlElement e)
        {
            int fid;
            int.TryParse(e.GetAttribute(dig.FID), out fid);
            return fid;
        }

        static IEnumerable<XmlElement> Children(XmlNode table)
        {
            if (table == null)
                yield break;
            foreach (XmlNode n in table.ChildNodes)
            {
                if (n is XmlElement)
                    yield return (XmlElement)n;
            }
        }

        static List<LinkListNode<T>> Nodes<T>(LinkList<T> list)
        {
            List<LinkListNode<T>> res = new List<LinkListNode<T>>();
            for (LinkListNode<T> n = list.First; n != null; n = n.Next)
                res.Add(n);
            return res;
        }
    }
}
