/*
 * Exports a drawing as DXF text to a stream. WriteStream sets the unit scale, writes the header,
 * the layer table, the block definitions and the filtered entities of the root block, then closes
 * the writer. WriteEntityList dispatches each entity by type to writers for lines, polylines,
 * arcs, circles, points, inserts and text; anything else is exploded or turned into polylines.
 * Layer and block names pass through FixDXFName, and SafeBlockName caches each block's exported
 * name so that definitions and inserts agree. Coordinates and lengths go through scaleFactor,
 * which WriteStream must set before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange
{
    public class FileWriterDXF : IFileWriter
    {
        /// <summary>
        /// Counts WriteStream calls; together with signmager_error_counter it lets
        /// WriteDefaultEntity tell the first font check of a call from later ones.
        /// </summary>
        int command_invocation_counter = 0;
        int signmager_error_counter = 0;
        /// <summary>
        /// Running number for generated anonymous block names, reset to 1 at the start of every
        /// WriteStream.
        /// </summary>
        int annonblkindex = 1;

        #region IFileWriter Members

        public void WriteStream(System.IO.Stream stream, Drawing source, BlockDefinition rootblock, 
            Set<LinkListNode<Entity>> filter)
        {
            command_invocation_counter++;
            annonblkindex = 1;
            // The writer uses the encoding named by a fixed string; closing it at the end also
            // closes the stream passed in.
            Encoding encodingformat = Encoding.GetEncoding(ad.ajm.ydu());
            System.IO.StreamWriter sw = new System.IO.StreamWriter(stream, encodingformat);
            // Values are multiplied by 1/25.4 for USInch, so 25.4 drawing units become 1 in the
            // file; otherwise they are written unchanged. This must happen before any section is
            // written, because every writer reads scaleFactor.
            if (source.Variables.UnitSystem == UnitSystem.USInch)
            {
                scaleFactor = 1.0 / 25.4;
            }
            else
            {
                scaleFactor = 1.0;
            }

            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.ydv());

            sw.WriteLine(ad.ajm.fmp());
            sw.WriteLine(ad.ajm.ydw());

            // Sections are written in a fixed order: layers, then block definitions, then the root
            // block's entities.
            WriteLayerTable(sw, source);

            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.ydx());

            WriteBlockTable(sw, source);
            WriteEntityTable(sw, source, rootblock, filter);

            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.ydy());
            sw.Close();
        }
        /// <summary>
        /// Maps from original to exported block names. As fields, they keep their entries across
        /// WriteStream calls on the same instance, while annonblkindex is reset.
        /// </summary>
        Dictionary<string, string> anon_block_names = new Dictionary<string, string>();
        Dictionary<string, string> regular_block_names = new Dictionary<string, string>();
        double scaleFactor = 1.0;
        /// <summary>
        /// Names starting with a fixed prefix get a generated name. The rest are fixed with
        /// FixDXFName and made unique among regular names with a numeric suffix. Every result is
        /// cached, so repeated calls for one block, such as its definition and each insert of it,
        /// return the same name.
        /// </summary>
        private string SafeBlockName(string oldname, Drawing drawing)
        {

            if (oldname.StartsWith(ad.ajm.ffg()))
            {
                string nname;
                if (anon_block_names.TryGetValue(oldname, out nname))
                {
                    return nname;
                }
                // Anonymous blocks get a generated prefix plus a running index. The loop skips any
                // index whose name a real block or an earlier anonymous block already has.
                nname = ad.ajm.yah() + annonblkindex.ToString();
                annonblkindex++;
                while (drawing.BlockByName(nname) != null || anon_block_names.ContainsValue(nname))
                {
                    nname = ad.ajm.yah() + annonblkindex.ToString();
                    annonblkindex++;
                }
                anon_block_names[oldname] = nname;
                return nname;
            }
            else
            {
                string nname;
                if(regular_block_names.TryGetValue(oldname, out nname))
                {
                    return nname;
                }
                string base_name = FixDXFName(oldname);
                nname = base_name;
                int cnt = 0;
                // Only names already given to other regular blocks count as clashes. Example: if
                // "A B" and "A.B" both fix to the same base, the second becomes that base with 0
                // appended, and a third becomes the base with 1 appended.
                while (regular_block_names.ContainsValue(nname))
                {
                    nname = base_name + cnt.ToString(CultureInfo.InvariantCulture);
                    cnt++;
                }

                regular_block_names[oldname] = nname;
                return nname;
            }
           

        }
        private bool IsValidNameCharacter(char ch)
        {
            if (ch <= 32 && ch >= 127)
            {
                return false;
            }
            string _invalid_chars = ad.ajm.ydz();
            // A character is accepted when it does not appear in the fixed list of invalid
            // characters.
            return (_invalid_chars.IndexOf(ch) < 0); 
        }

        /// <summary>
        /// Replaces each rejected character with '_'. An empty name gets a fixed fallback, and a
        /// result starting with a digit gets a fixed prefix.
        /// </summary>
        private string MakeNameCLike(string name)
        {
            StringBuilder newname = new StringBuilder();
            foreach(char ch in name)
            {
                if(IsValidNameCharacter(ch))
                {
                    newname.Append(ch);
                }
                else
                {
                    newname.Append('_');
                }
            }
            if(newname.Length == 0)
            {
                newname.Append(ad.ajm.fyc());
            }
            string resname = newname.ToString();
            if (Char.IsDigit(resname[0]))
            {
                resname = ad.ajm.efy() + resname;
            }
            return resname;
        }

        /// <summary>
        /// Every block except the one named by a fixed string is written as a definition. It
        /// consists of a header with its exported name, a run of fixed lines, the name again, its
        /// entities and a closing record.
        /// </summary>
        private void WriteBlockTable(System.IO.StreamWriter sw, Drawing source)
        {
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.ydv());

            sw.WriteLine(ad.ajm.fmp());
            sw.WriteLine(ad.ajm.mdv());
            
            for (LinkListNode<BlockDefinition> curbref = source.Blocks.First; curbref != null; curbref = curbref.Next)
            {
                BlockDefinition bdef = curbref.Data;
                if (bdef.Name == ad.ajm.mea())
                {
                    continue;
                }
                sw.WriteLine(ad.ajm.dmw());
                sw.WriteLine(ad.ajm.yea());
                sw.WriteLine(ad.ajm.fmv());
                sw.WriteLine(ad.ajm.dmw());
                
                sw.WriteLine(ad.ajm.fmp());
                sw.WriteLine(SafeBlockName(bdef.Name, source));
                sw.WriteLine(ad.ajm.yeb());
                sw.WriteLine(ad.ajm.dmw());
                
                sw.WriteLine(ad.ajm.fmx());
                sw.WriteLine(ad.ajm.dmw());
                
                sw.WriteLine(ad.ajm.fnh());
                sw.WriteLine(ad.ajm.dmw());

                
                sw.WriteLine(ad.ajm.thz());
                sw.WriteLine(ad.ajm.dmw());

                
                sw.WriteLine(ad.ajm.fla());
                // SafeBlockName returns the cached name here, so both name lines match.
                sw.WriteLine(SafeBlockName(bdef.Name, source));
                
                // Block contents are always written in full; the export filter applies only to the
                // root block.
                WriteEntityList(sw, bdef.Entities, source, null);
                
                sw.WriteLine(ad.ajm.dmw());
                sw.WriteLine(ad.ajm.yec());
                sw.WriteLine(ad.ajm.fmv());
                sw.WriteLine(ad.ajm.dmw());

            }

            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.ydx());
        }

        /// <summary>
        /// Walks the list from First, skipping nodes absent from a non-null filter; a null filter
        /// writes every node. Types are tested in the order line, polyline, arc, circle, point,
        /// insert, text. A subclass goes to the first base it matches, and everything else reaches
        /// WriteDefaultEntity.
        /// </summary>
        private void WriteEntityList(System.IO.StreamWriter sw, LinkList<Entity> lst, Drawing source, 
            Set<LinkListNode<Entity>> filter)
        {
            LinkListNode<Entity> curappend = lst.First;
            while (curappend != null)
            {
                if (filter != null && !filter.Contains(curappend))
                {
                    curappend = curappend.Next; //Do not render
                    continue;
                }
                Entity pent = curappend.Data;
                EntityLine eline;
                EntityArc earc;
                EntityPoly epol;
                if ((eline = pent as EntityLine) != null)
                {
                    WriteLine(sw, eline);
                }
                else if ((epol = pent as EntityPoly) != null)
                {
                    WritePoly(sw, epol);
                }
                else if ((earc = pent as EntityArc) != null)
                {
                    WriteArc(sw, earc);
                }
                else
                {
                    EntityCircle ecirc;
                    if((ecirc = pent as EntityCircle) != null)
                    {
                        WriteCircle(sw, ecirc);
                    }
                    else
                    {
                        EntityPoint epoint;
                        if ((epoint = pent as EntityPoint) != null)
                        {
                            WritePoint(sw, epoint);
                        }
                        else
                        {
                            EntityInsert einsert;
                            if ((einsert = pent as EntityInsert) != null)
                            {
                                WriteInsert(sw, einsert);
                            }
                            else
                            {
                                EntityText etext;
                                if ((etext = pent as EntityText) != null)
                                {
                                    WriteText(sw, etext, null);
                                }
                                else
                                {
                                    WriteDefaultEntity(sw, pent, source);
                                }
                            }
                        }
                    }
                }
                curappend = curappend.Next;
            }
        }

        /// <summary>
        /// The insert matrix is applied to the unit X and Y axes and to the origin. The transformed
        /// origin is the insertion point, the axis lengths are the X and Y scales, and the X axis
        /// angle in degrees is the rotation. When the referenced block has attribute definitions, a
        /// flag is set and the insert is followed by one attribute record per definition and a
        /// closing record.
        /// </summary>
        private void WriteInsert(System.IO.StreamWriter sw, EntityInsert einsert)
        {
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.xqm());
            List<EntityAttDef> attdefs = new List<EntityAttDef>();
            bool has_attributes = false;
            foreach (Entity ent in einsert.ReferencedBlock.Data.Entities)
            {
                if (ent is EntityAttDef)
                {
                    attdefs.Add((EntityAttDef)ent);
                    has_attributes = true;
                }
            }
            Vector2d xaxis = new Vector2d(Vector2d.XAxis);
            Vector2d yaxis = new Vector2d(Vector2d.YAxis);
            Point2d op = Point2d.Origo;
            xaxis.Transform(einsert.Matrix);
            yaxis.Transform(einsert.Matrix);
            op.Transform(einsert.Matrix);

            WriteEntityLayer(sw, einsert);
            int mirror = 1;
            // A negative perpendicular dot product (x1*y2 − y1*x2) of the transformed axes marks a
            // mirroring transform, written as a negative Y scale. Example: axes (1,0) and (0,−1)
            // give −1, so the Y scale is −1 and the rotation is 0.
            if (xaxis.PerpendicularDotProduct(yaxis) < 0)
            {
                mirror = -mirror;
            }


            // The flag line is written only when attributes follow, matching the closing record
            // written after them.
            if (has_attributes)
            {
                sw.WriteLine(ad.ajm.yed());
                sw.WriteLine("1");
            }
            sw.WriteLine(ad.ajm.fmp());
            sw.WriteLine( SafeBlockName(einsert.ReferencedBlock.Data.Name, einsert.Drawing));

            WriteIndexedPoint(sw, op, 0);

            sw.WriteLine(ad.ajm.yee());
            sw.WriteLine(Format.RealToStringExact(xaxis.Length));

            sw.WriteLine(ad.ajm.yef());
            sw.WriteLine(Format.RealToStringExact(yaxis.Length * mirror));

            sw.WriteLine(ad.ajm.tie());
            sw.WriteLine(Format.RealToStringExact(xaxis.Angle * 180 / Math.PI));
            if (has_attributes)
            {
                foreach (EntityAttDef attdef in attdefs)
                {
                    List<Entity> res = new List<Entity>();
                    // Each definition is moved into the insert's space; only the first result is
                    // used, and only if it is still an EntityAttDef.
                    attdef.TransformConvert(einsert.Matrix, res);
                    
                    EntityAttDef txtres = res[0] as EntityAttDef;
                    if(txtres != null)
                    {
                        // Takes the insert's value for this definition's key, with a fixed string
                        // as the second argument.
                        string attributetext = einsert.GetBlkAttribute(attdef.Key, ad.ajm.yeg());
                        WriteText(sw, txtres, attributetext);
                    }
                }

                sw.WriteLine(ad.ajm.dmw());
                sw.WriteLine(ad.ajm.yeh());
            }
        }

        /// <summary>
        /// Offsets from the left point to the justified point: 0 for Left, half the extents width
        /// or height for Center, and the full width or height otherwise. Extents is read at most
        /// once. Example: width 10 with Center gives dx 5.
        /// </summary>
        private void FigureTextAlignDXDY(EntityText text, out double dx, out double dy)
        {
            Extents2d txtextents = null;
            if (text.XJustify == DALVEREX.DORROTRA.CAD.TextJustify.Left)
            {
                dx = 0.0;
            }
            else
            {
                txtextents = text.Extents;
                if (text.XJustify == DALVEREX.DORROTRA.CAD.TextJustify.Center)
                {
                    dx = txtextents.Width/2.0;
                }                
                else
                {
                    dx = txtextents.Width;
                }
            }
            if (text.YJustify == DALVEREX.DORROTRA.CAD.TextJustify.Left)
            {
                dy = 0.0;
            }
            else
            {
                if (txtextents == null)
                {
                    txtextents = text.Extents;
                }
                if (text.YJustify == DALVEREX.DORROTRA.CAD.TextJustify.Center)
                {
                    dy = txtextents.Height/2.0;
                }
                else
                {
                    dy = txtextents.Height;
                }
            }
        }
        /// <summary>
        /// Writes a text, attribute or attribute definition record. For an EntityAttDef, a non-null
        /// attribDef is written as an insert's attribute value; with attribDef null it is written
        /// as a definition, including its prompt.
        /// </summary>
        private void WriteText(System.IO.StreamWriter sw, EntityText etext, string attribDef)
        {
            EntityAttDef aatt = etext as EntityAttDef;
            bool isdef = attribDef != null;
            string txt = (isdef) ? attribDef : etext.Text;

            // Multi-line text gets two fixed substitutions applied to etext.Text, and the result
            // replaces txt, including any attribute value passed in.
            if(etext.Text.IndexOf('\n') >= 0)
            {
                txt = etext.Text.Replace(ad.ajm.gcn(), ad.ajm.yei());
                txt = txt.Replace(ad.ajm.iic(), ad.ajm.dkb());
            }
            sw.WriteLine(ad.ajm.dmw());
            if (aatt != null)
            {
                if (isdef)
                {
                    sw.WriteLine(ad.ajm.yej());
                }
                else
                {
                    sw.WriteLine(ad.ajm.yek());
                }
            }
            else
            {
                sw.WriteLine(ad.ajm.jbx());
            }

            double dx = 0.0;
            double dy = 0.0;
            // The position written is the one the text has under left/left justification; the
            // change is made on a new EntityText built from etext.
            EntityText txtcopy = new EntityText(etext);
            txtcopy.ChangeJustification(DALVEREX.DORROTRA.CAD.TextJustify.Left, DALVEREX.DORROTRA.CAD.TextJustify.Left);
            WriteEntityLayer(sw, etext);
            WriteEntityColor(sw, etext);
            // Text positions carry an explicit Z of 0.
            WriteIndexedPoint(sw, new Point2d(txtcopy.Position.x - dx, txtcopy.Position.y - dy), 0, true);
            
            sw.WriteLine(ad.ajm.yel());
            // Height is a length and is scaled; the angle is only converted from radians to
            // degrees.
            sw.WriteLine(Format.RealToStringExact(etext.Height * scaleFactor));

            sw.WriteLine(ad.ajm.dmx());
            sw.WriteLine(txt);

            sw.WriteLine(ad.ajm.tie());
            sw.WriteLine(Format.RealToStringExact(etext.Angle * 180 / Math.PI));
            
            if (aatt != null)
            {
                // Only a definition gets its prompt; both definitions and attributes get the key.
                if (!isdef)
                {
                    sw.WriteLine(ad.ajm.fla());
                    sw.WriteLine(aatt.Prompt);
                }

                sw.WriteLine(ad.ajm.fmp());
                sw.WriteLine(aatt.Key);
            }

            if (aatt != null)
            {
                // Bit 1 of the flags marks the attribute invisible; no other bit is set.
                int mask = 0;
                if (aatt.Invisible)
                {
                    mask = mask | 1;
                }

                sw.WriteLine(ad.ajm.yeb());
                sw.WriteLine(mask);
            }

        }


        /// <summary>
        /// The root block's entities are written with the caller's filter, between fixed opening
        /// and closing lines.
        /// </summary>
        private void WriteEntityTable(
            System.IO.StreamWriter sw,
            Drawing source,
            BlockDefinition rootblock,
            Set<LinkListNode<Entity>> filter)
        {
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.ydv());

            sw.WriteLine(ad.ajm.fmp());
            sw.WriteLine(ad.ajm.taw());

            WriteEntityList(sw, rootblock.Entities, source, filter);

            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.ydx());
        }

        private void WritePoint(System.IO.StreamWriter sw, DALVEREX.DORROTRA.CAD.EntityPoint epoint)
        {
            Point2d pt = epoint.Point;
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.yem());
            WriteEntityLayer(sw, epoint);
            WriteEntityColor(sw, epoint);
            WriteIndexedPoint(sw, pt, 0);
        }

        private void WriteArc(System.IO.StreamWriter sw, DALVEREX.DORROTRA.CAD.EntityArc earc)
        {
            Arc2d arc = new Arc2d(earc.Arc);
            // An arc that Arc2d reports as Linear is written as a line between its ends.
            if (arc.Linear)
            {
                WriteLine(sw, new EntityLine(Line2d.CreateFromArc(arc)));
                return;
            }

            // DXF arcs run counterclockwise from start angle to end angle, so a clockwise arc is
            // reversed first to cover the same span.
            if (arc.Direction == Direction.CW)
            {
                arc.Reverse();
            }
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.rxc());
            WriteEntityLayer(sw, earc);
            WriteEntityColor(sw, earc);
            WriteIndexedPoint(sw, arc.Center, 0);
            sw.WriteLine(ad.ajm.yel());
            // Radius is scaled; angles are converted from radians to degrees.
            sw.WriteLine(Format.RealToStringExact(arc.Radius * scaleFactor));

            sw.WriteLine(ad.ajm.tie());
            sw.WriteLine(Format.RealToStringExact(arc.StartAngle * 180 / Math.PI));

            sw.WriteLine(ad.ajm.yen());
            sw.WriteLine(Format.RealToStringExact(arc.EndAngle * 180 / Math.PI));
        }

        private void WriteCircle(System.IO.StreamWriter sw, DALVEREX.DORROTRA.CAD.EntityCircle ecirc)
        {   
            Circle2d circ = ecirc.Circle;
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.wkt());
            WriteEntityLayer(sw, ecirc);
            WriteEntityColor(sw, ecirc);
            WriteIndexedPoint(sw, circ.Center, 0);
            sw.WriteLine(ad.ajm.yel());
            sw.WriteLine(Format.RealToStringExact(circ.Radius * scaleFactor));
            
        }
        private void WriteEntityColor(System.IO.StreamWriter sw, Entity ent)
        {
            int col = DIGColorToDXFColor(ent.Color);
            sw.WriteLine(ad.ajm.yeo());
            sw.WriteLine(col);
        }

        /// <summary>
        /// Handles types that WriteEntityList has no writer for. If text uses a font other than a
        /// fixed one, a fixed font is checked with CoreAPI.UseFont; when that fails, a copy using
        /// the fixed name is written instead. Entities of one named type are exploded and written
        /// through WriteEntityList; all others become polylines.
        /// </summary>
        private void WriteDefaultEntity(System.IO.StreamWriter sw, Entity ent, Drawing drw)
        {
            EntityText etxt = ent as EntityText;
            if (etxt != null)
            {
                if (etxt.FontName != ad.ajm.edn())
                {
                    bool has_font;
                    // The counters differ only for the first such text in a WriteStream call,
                    // which uses the one-argument UseFont; later ones in the same call use the
                    // four-argument form.
                    if(command_invocation_counter != signmager_error_counter)
                    {
                        has_font = CoreAPI.UseFont(ad.ajm.jyd());
                    }
                    else
                    {
                        has_font = CoreAPI.UseFont(ad.ajm.jyd(), true, false, true);
                    }
                    signmager_error_counter = command_invocation_counter;
                    if (!has_font)
                    {
                        if (etxt.FontName != ad.ajm.edn())
                        {
                            ent = new EntityText(etxt) { FontName = ad.ajm.edn() };
                        }
                    }
                }
            }
            if(ent.GetType().Name == ad.ajm.yep())
            {
                IExplodable iep = ent as IExplodable;
                List<Entity> exploded = new List<Entity>();
                // Exploded parts are written unfiltered and pass through the same type dispatch as
                // any other entity.
                iep.Explode(exploded, new Matrix2d(),false);
                LinkList<Entity> ent_list = new LinkList<Entity>();
                foreach(var ebase in exploded)
                {
                    ent_list.AddLast(ebase);
                }     
                WriteEntityList(sw, ent_list, drw, null);
                return;
            }
            // ToRegion is called with tolerance 0.001; each resulting polyline is written as its
            // own polyline record carrying the entity's base properties.
            foreach (DALVEREX.Genamo.Poly2d pol in ent.ToRegion(0.001).Polys)
            {
                EntityPoly npol = new EntityPoly(pol);
                ent.CopyBasePropertiesTo(npol);
                WritePoly(sw, npol);
            }
        }

        /// <summary>
        /// Writes a polyline header with layer and colour and a run of fixed lines. The closed flag
        /// is added only for closed polylines, then come one vertex record per point and a closing
        /// record.
        /// </summary>
        private void WritePoly(System.IO.StreamWriter sw,DALVEREX.DORROTRA.CAD.EntityPoly epol)
        {
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.yeq());
            WriteEntityLayer(sw, epol);
            sw.WriteLine(ad.ajm.yeo());
            sw.WriteLine(DIGColorToDXFColor(epol.Color));

            sw.WriteLine(ad.ajm.yed());
            sw.WriteLine(ad.ajm.dmx());
            
            sw.WriteLine(ad.ajm.fmx());
            sw.WriteLine(ad.ajm.dmw());
            
            sw.WriteLine(ad.ajm.fnh());
            sw.WriteLine(ad.ajm.dmw());
            
            sw.WriteLine(ad.ajm.thz());
            sw.WriteLine(ad.ajm.dmw());

            
            if (epol.Poly.Closed)
            {
                sw.WriteLine(ad.ajm.yeb());
                sw.WriteLine(ad.ajm.dmx());
            }
           

            // Each vertex repeats the polyline's layer; X and Y are scaled and Z is always 0.
            foreach (Genamo.PolyPoint2d plpt in epol.Poly.Points)
            {
                sw.WriteLine(ad.ajm.dmw());
                sw.WriteLine(ad.ajm.yer());
                WriteEntityLayer(sw, epol);

                sw.WriteLine(ad.ajm.fmx());
                sw.WriteLine(Format.RealToStringExact(plpt.x * scaleFactor));

                sw.WriteLine(ad.ajm.fnh());
                sw.WriteLine(Format.RealToStringExact(plpt.y * scaleFactor));

                sw.WriteLine(ad.ajm.thz());
                sw.WriteLine(Format.RealToStringExact((0.0) * scaleFactor));
               
                double bulge = plpt.Bulge;
                // Bulge is the tangent of a quarter of the segment's sweep angle, a ratio, so it
                // is not scaled; values within 1e-6 of zero are left out, which means a straight
                // segment.
                if (Math.Abs(bulge) > 1e-6)
                {
                    sw.WriteLine(ad.ajm.yef());
                    sw.WriteLine(Format.RealToStringExact(bulge));
                }
            }
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.yeh());
        }

        /// <summary>
        /// The start point is written with index 0 (codes 10/20) and the end point with index 1
        /// (codes 11/21).
        /// </summary>
        private void WriteLine(System.IO.StreamWriter sw,DALVEREX.DORROTRA.CAD.EntityLine eline)
        {
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.rlc());
            WriteEntityLayer(sw, eline);
            sw.WriteLine(ad.ajm.yes());
            sw.WriteLine(DIGColorToDXFColor(eline.Color));
            WriteIndexedPoint(sw, eline.Line.Start, 0);
            WriteIndexedPoint(sw, eline.Line.End, 1);
        }

        private void WriteEntityLayer(System.IO.StreamWriter sw, Entity eline)
        {
            // An entity with no layer, or whose layer node holds no data, gets a fixed layer line.
            // Otherwise the name goes through FixDXFName, the same mapping WriteLayerTable uses,
            // so references match the table.
            if (eline.Layer == null || eline.Layer.Data == null)
            {
                sw.WriteLine(ad.ajm.fmv());
                sw.WriteLine(ad.ajm.dmw());
                return;
            }
            string layername = eline.Layer.Data.Name;
            sw.WriteLine(ad.ajm.fmv());
            sw.WriteLine(FixDXFName(layername));
        }

        /// <summary>
        /// Writes group codes 10+index and 20+index with scaled X and Y, plus 30+index with 0 when
        /// writeZ is set; for example, index 1 gives codes 11, 21 and 31.
        /// </summary>
        private void WriteIndexedPoint(System.IO.StreamWriter sw, Point2d pt, int index, bool writeZ = false)
        {
            sw.WriteLine(10 + index);
            sw.WriteLine(
               Format.RealToStringExact(pt.x * scaleFactor));

            sw.WriteLine(20 + index);
            sw.WriteLine(
                Format.RealToStringExact(pt.y * scaleFactor));
            if(writeZ)
            {
                sw.WriteLine(30 + index);
                sw.WriteLine(
                    Format.RealToStringExact(0.0));
            }
        }

        /// <summary>
        /// Writes the layer count, then one record per layer with its fixed-up name, mapped colour
        /// and a fixed pair of lines, then closes the table.
        /// </summary>
        private void WriteLayerTable(System.IO.StreamWriter sw, Drawing source)
        {
            sw.WriteLine(ad.ajm.dmw());
            sw.WriteLine(ad.ajm.xrr());
            
            sw.WriteLine(ad.ajm.fmp());
            sw.WriteLine(ad.ajm.xlj());
            
            sw.WriteLine(ad.ajm.yeb());
            sw.WriteLine(source.Layers.Count);
            for (LinkListNode<Layer> layer = source.Layers.First; layer != null; layer = layer.Next)
            {
                Layer curlayer = layer.Data;
                sw.WriteLine(ad.ajm.dmw());
                sw.WriteLine(ad.ajm.xlj());
                
                sw.WriteLine(ad.ajm.fmp());
                sw.WriteLine(FixDXFName(curlayer.Name));

                sw.WriteLine(ad.ajm.yeb());
                sw.WriteLine(ad.ajm.dmw());

                // Layer colours use the same mapping as entity colours.
                int col = DIGColorToDXFColor(curlayer.ColorIndex);
              
                sw.WriteLine(ad.ajm.yeo());
                sw.WriteLine(col);

                sw.WriteLine(ad.ajm.fms());
                sw.WriteLine(ad.ajm.med());
            }

            sw.WriteLine(ad.ajm.yet());
            sw.WriteLine(ad.ajm.yeu());
        }

        /// <summary>
        /// Maps colour numbers to DXF colour indices: 1–255 pass through, 256 stays 256 (DXF
        /// BYLAYER) and 257 becomes 0 (DXF BYBLOCK). Anything else becomes 7, including 0 and the
        /// negative RGB values from the PostScript import.
        /// </summary>
        private int DIGColorToDXFColor(int dig)
        {
            if(dig > 0 && dig < 256)
            {
                return dig;
            }
            if(dig == 257)
            {
                return 0;
            }
            if(dig == 256)
            {
                return 256;
            }
            return 7; //Default color
        }

        /// <summary>
        /// Keeps ASCII letters, digits, '*', '$' and '-', and replaces any other character with a
        /// fixed string. The result is cut to 28 characters and uppercased. Replacement text counts
        /// toward the 28, so names that differ only after that point map to the same result.
        /// </summary>
        private string FixDXFName(string p)
        {
            StringBuilder retstr = new StringBuilder();
            foreach(char c in p)
            {
                if(Char.IsDigit(c) || IsASCIIChar(c) || c == '*' || c == '$' || c == '-')
                {
                    retstr.Append(c);
                }
                else
                {
                    retstr.Append(ad.ajm.efy());
                }
            }
            if(retstr.Length > 28)
            {
                retstr.Length = 28;
            }
            return retstr.ToString().ToUpper();
        }

        private bool IsASCIIChar(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'); 
        }

        #endregion

        #region IFileWriter Members

        /// <summary>
        /// Registers this writer type for DXF files under a fixed format name.
        /// </summary>
        public void GetSupportedFormats(List<DrawingFormat> datas)
        {
            datas.Add(new DrawingFormat(LTF.DXFFiles, ad.ajm.xgs(), typeof(FileWriterDXF)));
        }

        #endregion
    }
}
