/*
 * Hooks the module into host system events so CAM data follows the life of each drawing. Startup
 * loads system variables and script files, shutdown saves the variables, and every new drawing
 * gets its own CAMVariables object. When a DIG file is written or read, the handlers store the CAM
 * variables with machine and material names, plus the part IDs, part definitions and part
 * instances. On read, those part objects go into the reader's object cache by file ID, and
 * cut-order nodes are then linked back to part entities through those IDs. Erase and replace
 * events collect the instances and definitions of removed parts; when a command finishes, the ones
 * no longer referenced are uncached.
 */
namespace Cam2d2
{
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// All state is static; Load must run before any handler fires, and each call adds another
    /// subscription to every event.
    /// </summary>
    internal class ModuleBoot
    {
        /// <summary>
        /// Maps a part definition whose part entity was erased to the drawing it was erased from;
        /// filled by SystemEvents_EraseEntity and emptied in SystemEvents_OnCommandFinished.
        /// </summary>
        private static Dictionary<PartDef, Drawing> PotentiallyUncachablePartDefs = new Dictionary<PartDef, Drawing>();
        private static Dictionary<PartInstance, Drawing> PotentiallyUncachablePartInstances = new Dictionary<PartInstance, Drawing>();

        public static void Load()
        {
            SystemEvents.OnSystemStartup += new EventHandler<EventArgs>(ModuleBoot.SystemEvents_OnSystemStartup);
            SystemEvents.OnSystemShutdown += new EventHandler<EventArgs>(ModuleBoot.SystemEvents_OnSystemShutdown);
            SystemEvents.OnNewDrawing += new EventHandler<NewDrawingEventArgs>(ModuleBoot.SystemEvents_OnNewDrawing);
            SystemEvents.OnWriteDIGVariables += new EventHandler<WriteDIGVariablesEventArgs>(ModuleBoot.SystemEvents_OnWriteDIGVariables);
            SystemEvents.OnReadDIGVariables += new EventHandler<ReadDIGVariablesEventArgs>(ModuleBoot.SystemEvents_OnReadDIGVariables);
            SystemEvents.OnWriteDIGDrawingObjects += new EventHandler<WriteDIGDrawingObjectsEventArgs>(ModuleBoot.SystemEvents_OnWriteDIGDrawingObjects);
            SystemEvents.OnReadDIGDrawingObjects += new EventHandler<ReadDIGDrawingObjectsEventArgs>(ModuleBoot.SystemEvents_OnReadDIGDrawingObjects);
            SystemEvents.OnWriteDIGUserData += new EventHandler<WriteDIGUserDataEventArgs>(ModuleBoot.SystemEvents_OnWriteDIGUserData);
            SystemEvents.OnReadDIGUserData += new EventHandler<ReadDIGUserDataEventArgs>(ModuleBoot.SystemEvents_OnReadDIGUserData);
            SystemEvents.OnUnitSystemChanged += new EventHandler<EventArgs>(ModuleBoot.SystemEvents_OnUnitSystemChanged);
            SystemEvents.OnEraseEntity += new EventHandler<EraseEntityEventArgs>(ModuleBoot.SystemEvents_EraseEntity);
            SystemEvents.OnReplaceEntity += new EventHandler<ReplaceEntityEventArgs>(ModuleBoot.SystemEvents_ReplaceEntity);
            SystemEvents.OnCommandFinished += new EventHandler<EventArgs>(ModuleBoot.SystemEvents_OnCommandFinished);
        }

        /// <summary>
        /// Gathers each distinct drawing that has pending entries and scans every entity in all of
        /// its blocks. Any instance or definition still used by a live EntityPart is dropped from
        /// the pending maps, and what remains is uncached. Example: instances A and B share
        /// definition D, and A is erased, so A and D are pending; the scan finds B still using D,
        /// so D is kept and only A is uncached.
        /// </summary>
        private static void SystemEvents_OnCommandFinished(object sender, EventArgs e)
        {
            Set<Drawing> set = new Set<Drawing>();
            foreach (KeyValuePair<PartDef, Drawing> pair in PotentiallyUncachablePartDefs)
            {
                set.Add(pair.Value);
            }
            foreach (KeyValuePair<PartInstance, Drawing> pair2 in PotentiallyUncachablePartInstances)
            {
                set.Add(pair2.Value);
            }
            foreach (Drawing drawing in set)
            {
                foreach (BlockDefinition definition in drawing.Blocks)
                {
                    foreach (Entity entity in definition.Entities)
                    {
                        EntityPart part = entity as EntityPart;
                        if ((part != null) && (part.Part != null))
                        {
                            if (PotentiallyUncachablePartInstances.ContainsKey(part.Part))
                            {
                                PotentiallyUncachablePartInstances.Remove(part.Part);
                            }
                            if ((part.Part.Part != null) && PotentiallyUncachablePartDefs.ContainsKey(part.Part.Part))
                            {
                                PotentiallyUncachablePartDefs.Remove(part.Part.Part);
                            }
                        }
                    }
                }
            }
            // Both maps are cleared only here, so the next command starts with empty pending
            // lists.
            if ((PotentiallyUncachablePartDefs.Count != 0) || (PotentiallyUncachablePartInstances.Count != 0))
            {
                foreach (PartDef def in PotentiallyUncachablePartDefs.Keys)
                {
                    def.Uncache();
                }
                foreach (PartInstance instance in PotentiallyUncachablePartInstances.Keys)
                {
                    instance.Uncache();
                }
                PotentiallyUncachablePartDefs.Clear();
                PotentiallyUncachablePartInstances.Clear();
            }
        }

        /// <summary>
        /// Uses indexer assignment, so erasing the same part again just overwrites the stored
        /// drawing and never throws on a duplicate key; a null definition is not recorded.
        /// </summary>
        private static void SystemEvents_EraseEntity(object sender, EraseEntityEventArgs e)
        {
            EntityPart data = e.Deleted.Data as EntityPart;
            if ((data != null) && (data.Part != null))
            {
                PotentiallyUncachablePartInstances[data.Part] = e.Drawing;
                if (data.Part.Part != null)
                {
                    PotentiallyUncachablePartDefs[data.Part.Part] = e.Drawing;
                }
            }
        }

        /// <summary>
        /// A replacement is handled as an erase of the old entity, with the drawing taken from the
        /// sender.
        /// </summary>
        private static void SystemEvents_ReplaceEntity(object sender, ReplaceEntityEventArgs e)
        {
            SystemEvents_EraseEntity(sender, new EraseEntityEventArgs(sender as Drawing, e.OldEntity));
        }

        private static void SystemEvents_OnUnitSystemChanged(object sender, EventArgs e)
        {
            if ((sender == CoreAPI.CurrentDrawing) && (sender != null))
            {
                object drawingObject = CoreAPI.CurrentDrawing.DrawingObjects[CAMVariables.static_name];
            }
        }

        /// <summary>
        /// Runs cut-order mapping once for each block definition in the loaded drawing.
        /// </summary>
        private static void SystemEvents_OnReadDIGUserData(object sender, ReadDIGUserDataEventArgs e)
        {
            for (LinkListNode<BlockDefinition> node = e.Drawing.Blocks.First; node != null; node = node.Next)
            {
                MapCutOrderWithParts(e, node);
            }
        }

        /// <summary>
        /// The entity-to-node lookup is built lazily, on the first cut order found in the block,
        /// and covers every entity in that block. Each node whose FileID resolves in the reader
        /// cache must resolve to an EntityPart, or an exception is thrown. The node is linked only
        /// if that part lives in the same block; otherwise it counts as an error, and a block with
        /// any error shows a message with both counts.
        /// </summary>
        private static void MapCutOrderWithParts(ReadDIGUserDataEventArgs e, LinkListNode<BlockDefinition> blockdef)
        {
            int error_map_count = 0;
            int correct_map_count = 0;
            Dictionary<Entity, LinkListNode<Entity>> entlut = null;
            CoreAPI.TraverseEntities(blockdef.Data, delegate (LinkListNode<Entity> ent)
            {
                EntityCutOrder order = ent.Data as EntityCutOrder;
                if (order != null)
                {
                    if (entlut == null)
                    {
                        entlut = new Dictionary<Entity, LinkListNode<Entity>>();
                        CoreAPI.TraverseEntities(blockdef.Data, delegate (LinkListNode<Entity> et)
                        {
                            entlut[et.Data] = et;
                        });
                    }
                    foreach (CutOrderNode node in order.Nodes)
                    {
                        object cached;
                        // A negative FileID means there is nothing to resolve, including nodes
                        // that were already processed.
                        if ((node.FileID >= 0) && e.ReaderData.ObjectCache.TryGetValue(node.FileID, out cached))
                        {
                            EntityPart part = cached as EntityPart;
                            if (part == null)
                            {
                                throw new Exception(SCG.uvb);
                            }
                            if (entlut.ContainsKey(part))
                            {
                                node.PartNode = entlut[part];
                                correct_map_count++;
                            }
                            else
                            {
                                error_map_count++;
                            }
                        }
                        // Reset whether or not the mapping worked, so the same node is never
                        // resolved twice.
                        node.FileID = -1;
                    }
                }
            });
            if (error_map_count > 0)
            {
                MessageBox.Show(SCG.irb + error_map_count.ToString() + SCG.irc + correct_map_count.ToString());
            }
        }

        private static void SystemEvents_OnWriteDIGUserData(object sender, WriteDIGUserDataEventArgs e)
        {
        }

        /// <summary>
        /// Restores CAMVariables from its XML element, then loads the machine by name and the
        /// material by name, thickness and quality; if missing, these default to empty strings and
        /// -1.0. The material's machine type is synced only when both loads succeed. A material
        /// load failure shows the stack trace and then rethrows.
        /// </summary>
        private static void SystemEvents_OnReadDIGVariables(object sender, ReadDIGVariablesEventArgs e)
        {
            CAMVariables drawingObject = e.Drawing.DrawingObjects[CAMVariables.static_name] as CAMVariables;
            if (drawingObject != null)
            {
                XmlNode node = e.ReaderData.Document.DocumentElement[SCG.ird];
                if (node != null)
                {
                    drawingObject.ReadFromXml(e.ReaderData, node);
                    string machName = e.ReaderData.ReadString(node, SCG.ire, "");
                    drawingObject.Mac2 = Machine2.Load(machName);
                    string matName = e.ReaderData.ReadString(node, SCG.irf, "");
                    double matthickneess = e.ReaderData.ReadReal(node, SCG.irg, -1.0);
                    string matQuality = e.ReaderData.ReadString(node, SCG.irh, "");
                    try
                    {
                        drawingObject.Mat2 = Material2.Load(matName, matthickneess, matQuality, e.Drawing);
                        if ((drawingObject.Mac2 != null) && (drawingObject.Mat2 != null))
                        {
                            drawingObject.Mat2.SelectedMachineType = drawingObject.Mac2.Type;
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.StackTrace);
                        throw exception;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the read handler with the same element and attribute keys; machine and material
        /// attributes are written only when those objects exist, so reading falls back to its
        /// defaults.
        /// </summary>
        private static void SystemEvents_OnWriteDIGVariables(object sender, WriteDIGVariablesEventArgs e)
        {
            CAMVariables drawingObject = e.Drawing.DrawingObjects[CAMVariables.static_name] as CAMVariables;
            if (drawingObject != null)
            {
                XmlNode node;
                drawingObject.WriteToXml(e.WriterData, out node, SCG.ird);
                if (drawingObject.Mac2 != null)
                {
                    e.WriterData.WriteString(node, SCG.ire, drawingObject.Mac2.Name);
                }
                if (drawingObject.Mat2 != null)
                {
                    e.WriterData.WriteString(node, SCG.irf, drawingObject.Mat2.Name);
                    e.WriterData.WriteReal(node, SCG.irg, drawingObject.Mat2.Thickness);
                    e.WriterData.WriteString(node, SCG.irh, drawingObject.Mat2.SelectedQuality.Name);
                }
            }
        }

        /// <summary>
        /// Every new drawing gets a fresh CAMVariables under static_name, which the DIG read and
        /// write handlers look up later.
        /// </summary>
        private static void SystemEvents_OnNewDrawing(object sender, NewDrawingEventArgs e)
        {
            CAMVariables cAMVariables = new CAMVariables(e.Drawing);
            e.Drawing.AddDrawingObject(CAMVariables.static_name, cAMVariables);
        }

        private static void SystemEvents_OnSystemShutdown(object sender, EventArgs e)
        {
            CamAPI.SaveSystemVariables();
        }

        /// <summary>
        /// System variables load first; then every file in PathLSP that matches the pattern is
        /// loaded into one engine. A failing file is reported and skipped, so the other files still
        /// load.
        /// </summary>
        private static void SystemEvents_OnSystemStartup(object sender, EventArgs e)
        {
            CamAPI.LoadSystemVariables();
            DORROTRALispEngine engine = new DORROTRALispEngine();
            foreach (string fileName in Directory.GetFiles(CoreAPI.PathLSP, SCG.iri))
            {
                try
                {
                    engine.Load(fileName);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(SCG.irj + fileName + SCG.gcn + exception.Message);
                }
            }
        }

        /// <summary>
        /// Reads three child lists: part IDs, definitions and instances. Each element with the ID
        /// attribute is parsed to an int and cached under that key, and elements without it are
        /// ignored. int.Parse throws on a non-numeric value.
        /// </summary>
        private static void SystemEvents_OnReadDIGDrawingObjects(object sender, ReadDIGDrawingObjectsEventArgs e)
        {
            DIGReaderData readerData = e.ReaderData;
            XmlNode node = readerData.Document.DocumentElement[SCG.irk];
            if ((readerData != null) && (node != null))
            {
                XmlNode node2 = node[SCG.irl];
                if (node2 != null)
                {
                    foreach (XmlNode node3 in node2)
                    {
                        XmlAttribute attribute = node3.Attributes[SCG.irm];
                        if (attribute != null)
                        {
                            int key = int.Parse(attribute.Value);
                            PartID partid = new PartID();
                            partid.ReadFromXml(readerData, node3);
                            readerData.ObjectCache[key] = partid;
                        }
                    }
                }
                XmlNode node5 = node[SCG.irn];
                if (node5 != null)
                {
                    foreach (XmlNode node6 in node5)
                    {
                        XmlAttribute attribute2 = node6.Attributes[SCG.irm];
                        if (attribute2 != null)
                        {
                            int defId = int.Parse(attribute2.Value);
                            PartDef def = new PartDef();
                            def.ReadFromXml(readerData, node6);
                            readerData.ObjectCache[defId] = def;
                        }
                    }
                    {
                        XmlNode node7 = node[SCG.iro];
                        if (node7 != null)
                        {
                            foreach (XmlNode node8 in node7)
                            {
                                XmlAttribute attribute3 = node8.Attributes[SCG.irm];
                                if (attribute3 != null)
                                {
                                    int instanceId = int.Parse(attribute3.Value);
                                    PartInstance instance = new PartInstance();
                                    instance.ReadFromXml(readerData, node8);
                                    readerData.ObjectCache[instanceId] = instance;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// By default every entity in every block is a candidate. When LimitEnts is given, only the
        /// part entities in it and the parts referenced by its cut orders are kept. limitObjects
        /// then lists the instances, definitions and part IDs allowed through. Part IDs and
        /// definitions not yet in the writer cache are written once each; instances go into a set
        /// first, so a shared instance is written only once, under its own element.
        /// </summary>
        private static void SystemEvents_OnWriteDIGDrawingObjects(object sender, WriteDIGDrawingObjectsEventArgs e)
        {
            DIGWriterData writerData = e.WriterData;
            Set<Entity> set = new Set<Entity>();
            foreach (BlockDefinition definition in e.Drawing.Blocks)
            {
                foreach (Entity entity in definition.Entities)
                {
                    set.Add(entity);
                }
            }
            Set<object> limitObjects = null;
            bool limited = false;
            if (e.LimitEnts != null)
            {
                limited = true;
                set = new Set<Entity>();
                limitObjects = new Set<object>();
                foreach (LinkListNode<Entity> node2 in e.LimitEnts)
                {
                    EntityPart data = node2.Data as EntityPart;
                    if (data != null)
                    {
                        set.Add(data);
                        PartInstance part = data.Part;
                        PartDef def = part.Part;
                        PartID partid = def.Partid;
                        limitObjects.Add(part);
                        limitObjects.Add(def);
                        limitObjects.Add(partid);
                    }
                    EntityCutOrder order = node2.Data as EntityCutOrder;
                    if (order != null)
                    {
                        foreach (CutOrderNode node3 in order.Nodes)
                        {
                            if (node3.Part != null)
                            {
                                EntityPart part2 = node3.Part;
                                PartInstance instance2 = part2.Part;
                                PartDef def2 = instance2.Part;
                                PartID item = def2.Partid;
                                limitObjects.Add(part2);
                                limitObjects.Add(instance2);
                                limitObjects.Add(def2);
                                limitObjects.Add(item);
                                set.Add(node3.Part);
                            }
                        }
                    }
                }
            }
            // Child elements are found by name on read, so the definition list coming before the
            // part ID list here does not matter to the reader.
            XmlNode newChild = writerData.Document.CreateElement(SCG.irk);
            writerData.Root.AppendChild(newChild);
            XmlNode node5 = writerData.Document.CreateElement(SCG.irn);
            newChild.AppendChild(node5);
            XmlNode node6 = writerData.Document.CreateElement(SCG.irl);
            newChild.AppendChild(node6);
            Set<PartInstance> instances = new Set<PartInstance>();
            foreach (Entity entity2 in set)
            {
                EntityPart part3 = entity2 as EntityPart;
                if (part3 != null)
                {
                    int partidFid;
                    if (!writerData.ObjectCache.ContainsKey(part3.Part.Part.Partid) && (!limited || limitObjects.Contains(part3.Part.Part.Partid)))
                    {
                        XmlNode parentNode = writerData.CreateFIDObject(node6, SCG.irp, part3.Part.Part.Partid, out partidFid);
                        part3.Part.Part.Partid.WriteToXml(writerData, ref parentNode);
                    }
                    if (!writerData.ObjectCache.ContainsKey(part3.Part.Part) && (!limited || limitObjects.Contains(part3.Part.Part)))
                    {
                        int defFid;
                        XmlNode node8 = writerData.CreateFIDObject(node5, SCG.irq, part3.Part.Part, out defFid);
                        part3.Part.Part.WriteToXml(writerData, ref node8);
                    }
                    // In limited mode an instance is written only if it came from LimitEnts or
                    // from one of its cut orders.
                    if (!limited || limitObjects.Contains(part3.Part))
                    {
                        instances.Add(part3.Part);
                    }
                }
            }
            XmlNode node9 = writerData.Document.CreateElement(SCG.iro);
            newChild.AppendChild(node9);
            foreach (PartInstance instance3 in instances)
            {
                int instanceFid;
                XmlNode node10 = writerData.CreateFIDObject(node9, SCG.irr, instance3, out instanceFid);
                instance3.WriteToXml(writerData, ref node10);
            }
        }
    }
}
