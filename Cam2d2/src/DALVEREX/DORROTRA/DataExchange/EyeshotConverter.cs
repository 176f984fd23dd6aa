/*
 * Converts Eyeshot entities, layers and block definitions into a DORROTRA Drawing.
 * InsertEyeshotObjects first adds any missing layers, then creates block definitions and records
 * each Eyeshot block key's target name in blockNameMap, then converts the top-level entities into
 * rootblock, then fills each block definition, and last lets MapAttributes place attribute values
 * on the inserts gathered in insertMap. InsertEntity sends each entity by type to a converter, and
 * every converter ends in CommitEntity, which offsets, scales, filters, sets layer and color, and
 * adds the result. 3D input is reduced to XY, and curves that cannot be mapped exactly are
 * flattened to arc-fitted polylines using FlattenTol, which each public call resets from its
 * globalScale. Block references only resolve once blockNameMap holds their block, so definitions
 * must be registered before entities are read, and the map persists on the instance between calls.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.DataExchange
{
    /// <summary>
    /// Converts from EyeShot native to DORROTRA native
    /// </summary>
    public class EyeshotConverter
    {
        /// <summary>
        /// Pattern definitions used by GetHatchStyle for named hatch patterns that
        /// HatchPattern.Patterns does not know; while null, such hatches fall back to a diagonal
        /// style with no extra angle.
        /// </summary>
        public HatchPatternKeyedCollection hatches;

        /// <summary>
        /// Chord tolerance in source units for flattening and Regen, reset by each public insert
        /// call to FlattenTolOrig / globalScale so the error after scaling stays near
        /// FlattenTolOrig; GetFlattened uses fractions of it.
        /// </summary>
        double FlattenTol = 0.01;
        /// <summary>
        /// Base tolerance in target units; nothing here changes it, and it is the numerator for
        /// every FlattenTol reset.
        /// </summary>
        double FlattenTolOrig = 0.01;

        /// <summary>
        /// globalScale divides FlattenTolOrig, so a scale of 0 gives an infinite double tolerance,
        /// and it scales only the top-level entities. uniqueBlockNames decides whether a block
        /// whose name already exists in target is created anew under a suffixed name (true) or
        /// merged into the existing definition (false).
        /// </summary>
        public void InsertEyeshotObjects(Drawing target, LinkListNode<BlockDefinition> rootblock, IEnumerable<devDept.Eyeshot.Entities.Entity> entities, LayerKeyedCollection layers, BlockKeyedCollection blocks, double globalScale, bool uniqueBlockNames = true)
        {
            // Example: globalScale 10 gives FlattenTol 0.001, which after scaling by 10 is again a
            // 0.01 deviation in the drawing.
            FlattenTol = FlattenTolOrig/globalScale;
            // Type names of entities that could not be converted are gathered here across
            // top-level and block contents and reported together at the end.
            Set<string> unsupported = new Set<string>();
            // Pairs each EntityInsert created during this call with its source BlockReference, so
            // attribute values can be applied after all block definitions have their attribute
            // definitions.
            Dictionary<EntityInsert, devDept.Eyeshot.Entities.BlockReference> insertMap = new Dictionary<EntityInsert, BlockReference>();

            if (layers != null)
            {
                foreach (devDept.Eyeshot.Layer eyelayer in layers)
                {
                    // A layer already present in target is left as it is; its color, visibility
                    // and lock state are not overwritten by the incoming layer.
                    if (target.LayerByName(eyelayer.Name) == null)
                    {
                        Layer igemslayer = new Layer(eyelayer.Name, ColorUtil.ColorToDORROTRAInt(eyelayer.Color));
                        igemslayer.Visible = eyelayer.Visible;
                        igemslayer.Locked = eyelayer.Locked;
                        target.AddLayer(igemslayer);
                    }
                }
            }

            if (blocks != null)
            {
                foreach (devDept.Eyeshot.Block eyeblock in blocks)
                {
                    // The block key is the name used by block references and the key into
                    // blockNameMap.
                    string blockName = eyeblock.GetKey();
                    bool exists = target.BlockByName(blockName) != null;
                    if (exists)
                    {
                        // With unique names on, a clash yields a suffixed name from
                        // MakeUniqueBlockname; with it off, the existing definition is reused
                        // under the same name.
                        if (uniqueBlockNames)
                        {
                            blockName = MakeUniqueBlockname(target, blockName);
                        }
                    }
                    // The mapping is recorded even when the name is unchanged, because
                    // InsertBlockReference drops any reference whose block name has no entry here.
                    blockNameMap[eyeblock.GetKey()] = blockName;
                    // Non-short-circuit OR on two bools, same result as ||. A new definition is
                    // made unless the name exists and unique names are off; in that case the later
                    // loop appends the incoming block's entities to the existing definition.
                    if (!exists | uniqueBlockNames)
                    {
                        BlockDefinition blockDef = new BlockDefinition(blockName);
                        target.AddBlock(blockDef);
                    }
                }
            }

            // Top-level entities are read before the block definitions are filled, so inserts
            // created here point at definitions that are still empty; attribute placement waits
            // for MapAttributes.
            if (entities != null)
            {
                // No base point is passed, so top-level entities are only scaled by globalScale
                // and not translated.
                ReadBlock(target, rootblock, entities, layers, unsupported, null, insertMap, globalScale);
            }


            if (blocks != null)
            {
                foreach (devDept.Eyeshot.Block eyeblock in blocks)
                {
                    // The target name chosen in the first block loop, possibly with a numeric
                    // suffix.
                    string blockName = blockNameMap[eyeblock.Name];
                    LinkListNode<BlockDefinition> blockDef = target.BlockByName(blockName);
                    Point3D basePoint = blocks[eyeblock.Name].BasePoint;
                    // A base point within 1e-6 of the origin is treated as none, so CommitEntity
                    // skips the translation step for this block's entities.
                    if (basePoint.DistanceTo(devDept.Geometry.Point3D.Origin) < 1e-6)
                    {
                        basePoint = null;
                    }
                    // Block contents are read at scale 1 and shifted by minus the base point, so
                    // the base point becomes the origin of the definition.
                    ReadBlock(target, blockDef, blocks[eyeblock.Name].Entities, layers, unsupported, basePoint, insertMap, 1);
                }
            }

            // unmapped attributes were not inserted... do it now
            MapAttributes(target, insertMap);
            

            // The modal WinForms dialog appears only when at least one type was collected, with
            // one type name per line, and blocks until it is closed.
            if (unsupported.Count > 0)
            {
                MessageBox.Show("Following DXF entity types are not supported in DORROTRA import:\n" + string.Join("\n", unsupported));
            }
        }

        /// <summary>
        /// Converts only the given entities into rootblock; no layers or block definitions are
        /// created, so layers are assigned only where target already has a layer of that name, and
        /// references resolve only through blockNameMap entries left by an earlier
        /// InsertEyeshotObjects call on this instance.
        /// </summary>
        public void InsertSheet(Drawing target, LinkListNode<BlockDefinition> rootblock, IEnumerable<devDept.Eyeshot.Entities.Entity> entities, LayerKeyedCollection layers, BlockKeyedCollection blocks, double globalScale)
        {
            // Same tolerance reset as in InsertEyeshotObjects, so flattening here follows this
            // call's scale.
            FlattenTol = FlattenTolOrig/globalScale;
            Set<string> unsupported = new Set<string>();
            Dictionary<EntityInsert, devDept.Eyeshot.Entities.BlockReference> insertMap = new Dictionary<EntityInsert, BlockReference>();

            // Insert model entities not contained in blocks (on client sheet)
            if (entities != null)
            {
                ReadBlock(target, rootblock, entities, layers, unsupported, null, insertMap, globalScale);
            }
            // Attribute values are placed at once, which relies on the referenced definitions
            // already holding their attribute definitions.
            MapAttributes(target, insertMap);
        }



        /// <summary>
        /// Appends "_2", "_3" and so on until target has no block with that name. Example: with
        /// "DOOR" and "DOOR_2" taken, it returns "DOOR_3". Numbering starts at 2, so a plain "_1"
        /// is never produced.
        /// </summary>
        string MakeUniqueBlockname(Drawing target, string baseName)
        {
            int cnt = 2;
            // Invariant culture keeps the digits of the suffix independent of the user's regional
            // settings.
            string candidate = baseName + "_" + cnt.ToString(CultureInfo.InvariantCulture);
            while (target.BlockByName(candidate) != null)
            {
                cnt++;
                candidate = baseName + "_" + cnt.ToString(CultureInfo.InvariantCulture);
            }
            return candidate;
        }

        /// <summary>
        /// Entities with Visible false are skipped entirely; they are neither converted nor listed
        /// as unsupported.
        /// </summary>
        void ReadBlock(Drawing target, LinkListNode<BlockDefinition> rootblock, IEnumerable<devDept.Eyeshot.Entities.Entity> entities, LayerKeyedCollection layers, Set<string> unsupported, Point3D blockBasePoint, Dictionary<EntityInsert, devDept.Eyeshot.Entities.BlockReference> insertMap, double globalScale)
        {
            foreach (devDept.Eyeshot.Entities.Entity ent in entities)
            {
                if (ent.Visible)
                {
                    InsertEntity(target, rootblock, ent, unsupported, blockBasePoint, layers, insertMap, globalScale);
                }
            }
        }

        /// <summary>
        /// Static counter shared by all instances and never reset here; GetFlattened increments it
        /// for each Curve entity it flattens.
        /// </summary>
        static public int nurbscnt = 0;
        /// <summary>
        /// Dispatches one entity to its converter by type. Within curves, EllipticalArc is tested
        /// before Ellipse (it is accepted as an Ellipse by InsertEllipse) and Arc before Circle, so
        /// the more specific converters win; any other curve is flattened. Surface and Brep get the
        /// original layer collection because they recurse into this method, while the other
        /// converters take the copied list.
        /// </summary>
        void InsertEntity(Drawing target, LinkListNode<BlockDefinition> rootblock, devDept.Eyeshot.Entities.Entity eyent, Set<string> unsupported, Point3D blockBasePoint, LayerKeyedCollection layersin, Dictionary<EntityInsert, devDept.Eyeshot.Entities.BlockReference> insertMap, double globalScale)
        {
            // The layer collection is copied into a list on every call; a null collection leaves
            // the list empty.
            List<devDept.Eyeshot.Layer> layers = new List<devDept.Eyeshot.Layer>();
            if (layersin != null)
            {
                foreach (devDept.Eyeshot.Layer layer in layersin)
                {
                    layers.Add(layer);
                }
            }


            if (eyent is ICurve)
            {
                if (eyent is Line)
                {
                    InsertLine(target, rootblock, eyent as Line, blockBasePoint, layers, globalScale);
                }
                else if (eyent is LinearPath)
                {
                    InsertLinearPath(target, rootblock, eyent as LinearPath, blockBasePoint, layers, globalScale);
                }
                else if (eyent is CompositeCurve)
                {
                    InsertCompositeCurve(target, rootblock, eyent as CompositeCurve, blockBasePoint, layers, globalScale);
                }
                else if (eyent is EllipticalArc)
                {
                    InsertEllipseArc(target, rootblock, eyent as EllipticalArc, blockBasePoint, layers, globalScale);
                }
                else if (eyent is Ellipse)
                {
                    InsertEllipse(target, rootblock, eyent as Ellipse, blockBasePoint, layers, globalScale);
                }
                else if (eyent is Arc)
                {
                    InsertArc(target, rootblock, eyent as Arc, blockBasePoint, layers, globalScale);
                }
                else if (eyent is Circle)
                {
                    InsertCircle(target, rootblock, eyent as Circle, blockBasePoint, layers, globalScale);
                }
                else if (eyent is devDept.Eyeshot.Entities.Point)
                {
                    InsertPoint(target, rootblock, eyent as devDept.Eyeshot.Entities.Point, blockBasePoint, layers, globalScale);
                }
                else
                {
                    InsertFlattened(target, rootblock, eyent, blockBasePoint, layers, globalScale);
                }
            }
            else if (eyent is BlockReference)
            {
                InsertBlockReference(target, rootblock, eyent as BlockReference, blockBasePoint, layers, insertMap, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Dimension)
            {
                // Dimensions are not converted; only their type name is reported.
                unsupported.Add(eyent.GetType().UnderlyingSystemType.Name);
            }
            else if (eyent is devDept.Eyeshot.Entities.Attribute)
            {
                InsertAttribute(target, rootblock, eyent as devDept.Eyeshot.Entities.Attribute, blockBasePoint, layers, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Text)
            {
                InsertText(target, rootblock, eyent as devDept.Eyeshot.Entities.Text, blockBasePoint, layers, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Region)
            {
                InsertHatchRegion(target, rootblock, eyent as devDept.Eyeshot.Entities.Region, blockBasePoint, layers, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Surface)
            {
                // A surface contributes only its edge curves, each converted as a separate entity.
                InsertSurface(target, rootblock, eyent as devDept.Eyeshot.Entities.Surface, unsupported, blockBasePoint, layersin, insertMap, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Solid)
            {
                unsupported.Add(eyent.GetType().UnderlyingSystemType.Name);
            }
            else if (eyent is devDept.Eyeshot.Entities.Brep)
            {
                // A Brep is split into surfaces, which are then reduced to edges through the
                // surface path.
                InsertSolid3D(target, rootblock, eyent as devDept.Eyeshot.Entities.Brep, unsupported, blockBasePoint, layersin, insertMap, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Mesh)
            {
                InsertMesh(target, rootblock, eyent as devDept.Eyeshot.Entities.Mesh, unsupported, blockBasePoint, layers, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Triangle)
            {
                // The triangle becomes a mesh so it can use InsertMesh; CopyAttributes carries
                // layer and color over, since CommitEntity reads them from the entity it is given.
                Mesh mesh = (eyent as devDept.Eyeshot.Entities.Triangle).ConvertToMesh(0.1, 0.0, Mesh.natureType.Smooth, true);
                mesh.CopyAttributes(eyent);
                InsertMesh(target, rootblock, mesh, unsupported, blockBasePoint, layers, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Quad)
            {
                Quad quad = eyent as Quad;
                // The four vertices plus the first again give a closed four-sided outline, so the
                // quad is drawn as a polyline rather than filled.
                LinearPath path = new LinearPath(new Point3D[] { quad.Vertices[0], quad.Vertices[1], quad.Vertices[2], quad.Vertices[3], quad.Vertices[0] });
                path.CopyAttributes(eyent);
                InsertLinearPath(target, rootblock, path, blockBasePoint, layers, globalScale);
            }
            else if (eyent is devDept.Eyeshot.Entities.Hatch)
            {
                Hatch hatch = eyent as Hatch;
                // An exact, case-sensitive "SOLID" name becomes a filled region through
                // InsertHatchRegion.
                if (hatch.PatternName == "SOLID")
                {
                    Region reg = new Region(hatch.ContourList);
                    reg.CopyAttributes(eyent);
                    InsertHatchRegion(target, rootblock, reg, blockBasePoint, layers, globalScale);
                }
                else
                {
                    double patternAngle;
                    HatchStyle style;
                    // For a user-defined pattern a double pattern becomes Cross and a single one
                    // Diagonal; patternAngle is 0, so the hatch's own angle is used unchanged and
                    // PatternScale becomes the line distance.
                    if (hatch.IsUserDefinedPattern)
                    {
                        style = hatch.PatternDouble ? HatchStyle.Cross : HatchStyle.Diagonal;
                        patternAngle = 0;
                        Region reg = new Region(hatch.ContourList);
                        reg.CopyAttributes(eyent);
                        InsertHatch(target, rootblock, reg, blockBasePoint, layers, globalScale, hatch.PatternScale, hatch.PatternAngle + patternAngle, style);
                    }
                    else
                    {
                        // Patterns known to DORROTRA keep their name, angle and scale through
                        // InsertPatternHatch.
                        if (DALVEREX.DORROTRA.CAD.HatchPattern.Patterns.ContainsKey(hatch.PatternName))
                        {
                            InsertPatternHatch(target,rootblock, hatch, blockBasePoint, layers, globalScale);
                        }
                        else
                        {
                            // Unknown named patterns are approximated by a style taken from the
                            // hatches collection, with the first pattern line's angle added to the
                            // hatch angle.
                            style = GetHatchStyle(hatch.PatternName, hatches, out patternAngle);
                            Region reg = new Region(hatch.ContourList);
                            reg.CopyAttributes(eyent);
                            InsertHatch(target, rootblock, reg, blockBasePoint, layers, globalScale, hatch.PatternScale, hatch.PatternAngle + patternAngle, style);
                        }
                    }
                }
            }
            else if (eyent is devDept.Eyeshot.Entities.Picture)
            {
                Picture pic = eyent as Picture;
                // Pictures without image data are skipped without being reported.
                if (pic != null && pic.Image != null)
                {
                    InsertImage(target, rootblock, pic, blockBasePoint, layers, globalScale);
                }
            }
            else
            {
                // Every type not matched above is listed in the unsupported report.
                unsupported.Add(eyent.GetType().UnderlyingSystemType.Name);
            }
        }

        /// <summary>
        /// Finds the first pattern in hatches with exactly this name. No lines gives Solid, one
        /// line gives Diagonal, more lines give Cross, and ang is the first line's angle. Example:
        /// a pattern with two line families, the first at 45, returns Cross with ang 45 in the
        /// pattern's own angle units. A null collection or no match returns Diagonal with ang 0.
        /// </summary>
        private HatchStyle GetHatchStyle(string patternName, HatchPatternKeyedCollection hatches, out double ang)
        {
            ang = 0;
            if (hatches == null) return HatchStyle.Diagonal;
            foreach (var hip in hatches)
            {
                if (hip.Name == patternName)
                {
                    if (hip.Lines == null || hip.Lines.Length < 1)
                    {
                        return HatchStyle.Solid;
                    }
                    else
                    {
                        ang = hip.Lines[0].Angle;
                        if (hip.Lines.Length > 1)
                        {
                            return HatchStyle.Cross;
                        }
                        else
                        {
                            return HatchStyle.Diagonal;
                        }
                    }
                }
            }
            return HatchStyle.Diagonal;
        }

        /// <summary>
        /// Maps Eyeshot block keys to target block names. It lives on the instance, so entries
        /// survive between calls, later calls overwrite keys seen before, and InsertSheet depends
        /// on it.
        /// </summary>
        Dictionary<string, string> blockNameMap = new Dictionary<string, string>();

        /// <summary>
        /// The attribute definition is built at the origin with size 1, and all placement comes
        /// from its matrix: the height scaling is combined with the plane projection, which also
        /// carries the translation to the insertion point. TextString is stored as the default
        /// value.
        /// </summary>
        void InsertAttribute(Drawing target, LinkListNode<BlockDefinition> rootblock, devDept.Eyeshot.Entities.Attribute attribute, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            string tag = attribute.Tag;
            string value = attribute.Value;
            string defaultValue = attribute.TextString;
            string prompt = attribute.Prompt;
            EntityAttDef att = new EntityAttDef("STANDARD", tag, prompt, defaultValue, new Point2d(0,0), 1.0, attribute.Invisible);
            TextJustify xj, yj;
            ExtractTextAlignment(attribute.Alignment, out xj, out yj);
            att.XJustify = xj;
            att.YJustify = yj;
            Matrix2d mat = EllipseProjectionMatrix(attribute.InsertionPoint, attribute.Plane);
            att.Matrix = Matrix2d.CreateScaling(attribute.Height) * mat;
            CommitEntity(target, rootblock, att, attribute, blockBasePoint, layers, globalScale);
        }

        /// <summary>
        /// Only X and Y of the position are kept; Z is dropped.
        /// </summary>
        void InsertPoint(Drawing target, LinkListNode<BlockDefinition> rootblock, devDept.Eyeshot.Entities.Point point, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            EntityPoint pt = new EntityPoint(point.Position.X, point.Position.Y);
            CommitEntity(target, rootblock, pt, point, blockBasePoint, layers, globalScale);
        }

        /// <summary>
        /// Each mesh triangle becomes its own closed three-point polyline on XY, so one mesh yields
        /// one entity per kept triangle, all with the mesh's layer and color. Example: vertices
        /// (0,0), (1,0) and (0,1) give an outline length of about 3.41 and are kept; triangles
        /// collapsed to a point are dropped.
        /// </summary>
        void InsertMesh(Drawing target, LinkListNode<BlockDefinition> rootblock, Mesh mesh, Set<string> unsupported, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            foreach (IndexTriangle it in mesh.Triangles)
            {
                Point3D p1 = mesh.Vertices[it.V1];
                Point3D p2 = mesh.Vertices[it.V2];
                Point3D p3 = mesh.Vertices[it.V3];
                Poly2d poly = new Poly2d(new Point2d(p1.X,p1.Y), new Point2d(p2.X, p2.Y), new Point2d(p3.X, p3.Y));
                poly.Closed = true;
                // The length test removes triangles whose projected outline is 1e-6 or shorter.
                if (poly.Length > 1e-6)
                {
                    CommitEntity(target, rootblock, new EntityPoly(poly), mesh, blockBasePoint, layers, globalScale);
                }
            }
        }

        /// <summary>
        /// The Brep is split into surfaces at the current FlattenTol, and each surface goes back
        /// through InsertEntity, which reduces it to edge curves.
        /// </summary>
        void InsertSolid3D(Drawing target, LinkListNode<BlockDefinition> rootblock, Brep solid, Set<string> unsupported, Point3D blockBasePoint, LayerKeyedCollection layers, Dictionary<EntityInsert, devDept.Eyeshot.Entities.BlockReference> insertMap, double globalScale)
        {
            var surfaces = solid.ConvertToSurfaces(FlattenTol);
            foreach (devDept.Eyeshot.Entities.Entity surface in surfaces)
            {
                InsertEntity(target, rootblock, surface, unsupported, blockBasePoint, layers, insertMap, globalScale);
            }
        }

        void InsertSolid(Drawing target, LinkListNode<BlockDefinition> rootblock, Solid solid, Set<string> unsupported, Point3D blockBasePoint, double globalScale)
        {
        }

        /// <summary>
        /// Edges that are not Entity instances are skipped. The rest go through InsertEntity, so
        /// lines, arcs and other curves get their dedicated converters.
        /// </summary>
        void InsertSurface(Drawing target, LinkListNode<BlockDefinition> rootblock, devDept.Eyeshot.Entities.Surface surface, Set<string> unsupported, Point3D blockBasePoint, LayerKeyedCollection layers, Dictionary<EntityInsert, devDept.Eyeshot.Entities.BlockReference> insertMap, double globalScale)
        {
            IEnumerable<devDept.Eyeshot.Entities.ICurve> edges = surface.ExtractEdges();
            foreach (var edge in edges)
            {
                devDept.Eyeshot.Entities.Entity ent = edge as devDept.Eyeshot.Entities.Entity;
                if (ent != null)
                {
                    InsertEntity(target, rootblock, ent, unsupported, blockBasePoint, layers, insertMap, globalScale);
                }
            }
        }

        /// <summary>
        /// The segment is projected onto XY by dropping both Z values.
        /// </summary>
        void InsertLine(Drawing target, LinkListNode<BlockDefinition> rootblock, Line line, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            EntityLine el = new EntityLine(line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y);
            CommitEntity(target, rootblock, el, line, blockBasePoint, layers, globalScale);
        }

        /// <summary>
        /// Only the X and Y of the picture plane's origin are taken from the picture; the remaining
        /// placement arguments are fixed values.
        /// </summary>
        void InsertImage(Drawing target, LinkListNode<BlockDefinition> rootblock, Picture pic, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            EntityImage img = new EntityImage(CoreAPI.ByteArrayToImage(pic.Image),pic.Plane.Origin.X, pic.Plane.Origin.Y, 0, 1,1);
            CommitEntity(target, rootblock, img, pic, blockBasePoint, layers, globalScale);
        }

        /// <summary>
        /// Each contour becomes a polyline: composite curves through ConvertCompositeCurveToPoly,
        /// elliptical arcs after wrapping in a one-member composite, and any other entity by
        /// regenerating it at FlattenTol and copying its vertices. Contours whose length is 1e-6 or
        /// less are dropped; if none remain nothing is committed. The hatch is solid with fixed
        /// angle 0 and distance 10, anchored at the region plane's origin.
        /// </summary>
        void InsertHatchRegion(Drawing target, LinkListNode<BlockDefinition> rootblock, Region hatchRegion, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            var contours = hatchRegion.ContourList;
            Region2d reg = new Region2d();
            foreach (var contour in contours)
            {
                // Computed before the composite test so the elliptical-arc branch can use it;
                // circles and plain arcs are not EllipticalArc and take the regenerate path.
                EllipticalArc ell = contour as EllipticalArc;
                if (contour is devDept.Eyeshot.Entities.CompositeCurve)
                {
                    var poly = ConvertCompositeCurveToPoly(contour as devDept.Eyeshot.Entities.CompositeCurve);
                    if (poly.IsLongerThan(1e-6))
                    {
                        reg.AddRaw(poly);
                    }
                }
                else if (ell != null)
                {
                    var cc = new devDept.Eyeshot.Entities.CompositeCurve(ell);
                    var poly = ConvertCompositeCurveToPoly(cc);
                    if (poly.IsLongerThan(1e-6))
                    {
                        reg.AddRaw(poly);
                    }
                }
                else
                {
                    devDept.Eyeshot.Entities.Entity ent = contour as devDept.Eyeshot.Entities.Entity;
                    if (ent != null)
                    {
                        // Regen rebuilds Vertices at the current tolerance, so the copy below
                        // reads the refreshed points.
                        ent.Regen(FlattenTol);
                        Poly2d poly = new Poly2d();
                        foreach (var p in ent.Vertices)
                        {
                            poly.AddRaw(new PolyPoint2d(p.X, p.Y, 0));
                        }
                        if (poly.IsLongerThan(1e-6))
                        {
                            reg.Add(poly);
                        }
                    }
                }
            }
            // Normalize and commit run only when at least one contour passed the length test.
            if (reg.Polys.Count > 0)
            {
                reg.Normalize();
                double x = hatchRegion.Plane.Origin.X;
                double y = hatchRegion.Plane.Origin.Y;
                EntityHatch gh = new EntityHatch(reg, HatchStyle.Solid, 0, 10, new Point2d(x, y));
                CommitEntity(target, rootblock, gh, hatchRegion, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// Uses the same contour conversion as InsertHatchRegion but keeps the source pattern's
        /// name, angle and scale. The contours come from a Region built from the hatch, and its
        /// plane origin anchors the pattern.
        /// </summary>
        void InsertPatternHatch(Drawing target, LinkListNode<BlockDefinition> rootblock, Hatch hatch, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            Region newreg = new Region(hatch.ContourList);
            var contours = newreg.ContourList;
            Region2d reg = new Region2d();
            foreach (var contour in contours)
            {
                EllipticalArc ell = contour as EllipticalArc;
                if (contour is devDept.Eyeshot.Entities.CompositeCurve)
                {
                    var poly = ConvertCompositeCurveToPoly(contour as devDept.Eyeshot.Entities.CompositeCurve);
                    if (poly.IsLongerThan(1e-6))
                    {
                        reg.AddRaw(poly);
                    }
                }
                else if (ell != null)
                {
                    var cc = new devDept.Eyeshot.Entities.CompositeCurve(ell);
                    var poly = ConvertCompositeCurveToPoly(cc);
                    if (poly.IsLongerThan(1e-6))
                    {
                        reg.AddRaw(poly);
                    }
                }
                else
                {
                    devDept.Eyeshot.Entities.Entity ent = contour as devDept.Eyeshot.Entities.Entity;
                    if (ent != null)
                    {
                        ent.Regen(FlattenTol);
                        Poly2d poly = new Poly2d();
                        foreach (var p in ent.Vertices)
                        {
                            poly.AddRaw(new PolyPoint2d(p.X, p.Y, 0));
                        }
                        if (poly.IsLongerThan(1e-6))
                        {
                            reg.Add(poly);
                        }
                    }
                }
            }
            if (reg.Polys.Count > 0)
            {
                reg.Normalize();
                double x = newreg.Plane.Origin.X;
                double y = newreg.Plane.Origin.Y;
                EntityHatch gh = new EntityHatch(reg, hatch.PatternName, hatch.PatternAngle, hatch.PatternScale, new Point2d(x, y));
                // The new region gets the hatch's layer and color before the commit, because
                // CommitEntity reads them from the entity it is given.
                newreg.CopyAttributes(hatch);
                CommitEntity(target, rootblock, gh, newreg, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// Same contour conversion as InsertHatchRegion, except that the region is sorted and
        /// oriented by Eyeshot first. dist and angle come from the caller: PatternScale and the
        /// hatch angle plus any pattern line angle.
        /// </summary>
        void InsertHatch(Drawing target, LinkListNode<BlockDefinition> rootblock, Region hatchRegion, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale, double dist, double angle, HatchStyle style)
        {
            // This runs before ContourList is read, so the loop sees the reordered contours.
            hatchRegion.SortAndOrient();
            var contours = hatchRegion.ContourList;
            Region2d reg = new Region2d();
            foreach (var contour in contours)
            {
                EllipticalArc ell = contour as EllipticalArc;
                if (contour is devDept.Eyeshot.Entities.CompositeCurve)
                {
                    var poly = ConvertCompositeCurveToPoly(contour as devDept.Eyeshot.Entities.CompositeCurve);
                    if (poly.IsLongerThan(1e-6))
                    {
                        reg.AddRaw(poly);
                    }
                }
                else if (ell != null)
                {
                    var cc = new devDept.Eyeshot.Entities.CompositeCurve(ell);
                    var poly = ConvertCompositeCurveToPoly(cc);
                    if (poly.IsLongerThan(1e-6))
                    {
                        reg.AddRaw(poly);
                    }
                }
                else
                {
                    devDept.Eyeshot.Entities.Entity ent = contour as devDept.Eyeshot.Entities.Entity;
                    if (ent != null)
                    {
                        ent.Regen(FlattenTol);
                        Poly2d poly = new Poly2d();
                        foreach (var p in ent.Vertices)
                        {
                            poly.AddRaw(new PolyPoint2d(p.X, p.Y, 0));
                        }
                        if (poly.IsLongerThan(1e-6))
                        {
                            reg.Add(poly);
                        }
                    }
                }
            }
            if (reg.Polys.Count > 0)
            {
                reg.Normalize();
                double x = hatchRegion.Plane.Origin.X;
                double y = hatchRegion.Plane.Origin.Y;
                EntityHatch gh = new EntityHatch(reg, style, angle, dist, new Point2d(x,y));
                CommitEntity(target, rootblock, gh, hatchRegion, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// Same contour conversion as InsertHatchRegion, but the result uses the Contour style with
        /// fixed angle 0 and distance 10.
        /// </summary>
        void InsertRegion(Drawing target, LinkListNode<BlockDefinition> rootblock, Region hatchRegion, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            var contours = hatchRegion.ContourList;
            Region2d reg = new Region2d();
            foreach (var contour in contours)
            {
                EllipticalArc ell = contour as EllipticalArc;
                if (contour is devDept.Eyeshot.Entities.CompositeCurve)
                {
                    var poly = ConvertCompositeCurveToPoly(contour as devDept.Eyeshot.Entities.CompositeCurve);
                    if (poly.IsLongerThan(1e-6))
                    {
                        reg.AddRaw(poly);
                    }
                }
                else if (ell != null)
                {
                    var cc = new devDept.Eyeshot.Entities.CompositeCurve(ell);
                    var poly = ConvertCompositeCurveToPoly(cc);
                    if (poly.IsLongerThan(1e-6))
                    {
                        reg.AddRaw(poly);
                    }
                }
                else
                {
                    devDept.Eyeshot.Entities.Entity ent = contour as devDept.Eyeshot.Entities.Entity;
                    if (ent != null)
                    {
                        ent.Regen(FlattenTol);
                        Poly2d poly = new Poly2d();
                        foreach (var p in ent.Vertices)
                        {
                            poly.AddRaw(new PolyPoint2d(p.X, p.Y, 0));
                        }
                        if (poly.IsLongerThan(1e-6))
                        {
                            reg.Add(poly);
                        }
                    }
                }
            }
            if (reg.Polys.Count > 0)
            {
                reg.Normalize();
                double x = hatchRegion.Plane.Origin.X;
                double y = hatchRegion.Plane.Origin.Y;
                EntityHatch gh = new EntityHatch(reg, HatchStyle.Contour, 0, 10, new Point2d(x, y));
                CommitEntity(target, rootblock, gh, hatchRegion, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// Multiline text is passed through MTextParser.ParseString instead of using TextString.
        /// Text that is null, empty or only whitespace is skipped. The entity is built at the
        /// origin with height 1, and height, orientation and insertion point all come from the
        /// matrix, as for attributes.
        /// </summary>
        void InsertText(Drawing target, LinkListNode<BlockDefinition> rootblock, devDept.Eyeshot.Entities.Text text, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            string str = text.TextString;
            MultilineText mtext = text as MultilineText;
            if (mtext != null)
            {
                str = MTextParser.ParseString(mtext.Contents);
            }
            if (string.IsNullOrWhiteSpace(str)) return;
            EntityText etx = new EntityText("STANDARD", str, new Point2d(0,0), 0.0, 1.0);
            TextJustify xj, yj;
            ExtractTextAlignment(text.Alignment, out xj, out yj);
            etx.XJustify = xj;
            etx.YJustify = yj;
            Matrix2d mat = EllipseProjectionMatrix(text.InsertionPoint, text.Plane);
            etx.Matrix = Matrix2d.CreateScaling(text.Height) * mat;
            CommitEntity(target, rootblock, etx, text, blockBasePoint, layers, globalScale);
        }

        /// <summary>
        /// Maps an Eyeshot alignment to a horizontal and a vertical justification. Baseline and
        /// Middle rows share one result with vertical Left, the Bottom row gives vertical Center,
        /// and the Top row gives vertical Right. Example: TopCenter gives (Center, Right). Any
        /// value not listed falls back to (Left, Left).
        /// </summary>
        void ExtractTextAlignment(devDept.Eyeshot.Entities.Text.alignmentType alignment, out TextJustify xj, out TextJustify yj)
        {
            switch (alignment)
            {
                case Text.alignmentType.BaselineLeft:
                case Text.alignmentType.MiddleLeft:
                    xj = TextJustify.Left;
                    yj = TextJustify.Left;
                    break;
                case Text.alignmentType.BaselineCenter:
                case Text.alignmentType.MiddleCenter:
                    xj = TextJustify.Center;
                    yj = TextJustify.Left;
                    break;
                case Text.alignmentType.BaselineRight:
                case Text.alignmentType.MiddleRight:
                    xj = TextJustify.Right;
                    yj = TextJustify.Left;
                    break;

                case Text.alignmentType.BottomLeft:
                    xj = TextJustify.Left;
                    yj = TextJustify.Center;
                    break;
                case Text.alignmentType.BottomCenter:
                    xj = TextJustify.Center;
                    yj = TextJustify.Center;
                    break;
                case Text.alignmentType.BottomRight:
                    xj = TextJustify.Right;
                    yj = TextJustify.Center;
                    break;
                case Text.alignmentType.TopLeft:
                    xj = TextJustify.Left;
                    yj = TextJustify.Right;
                    break;
                case Text.alignmentType.TopCenter:
                    xj = TextJustify.Center;
                    yj = TextJustify.Right;
                    break;
                case Text.alignmentType.TopRight:
                    xj = TextJustify.Right;
                    yj = TextJustify.Right;
                    break;
                default:
                    xj = TextJustify.Left;
                    yj = TextJustify.Left;
                    break;
            }
        }

        /// <summary>
        /// A full-circle arc becomes a Circle with copied attributes. Otherwise the plane
        /// projection decides: an edge-on plane (determinant near 0) is flattened, a matrix that
        /// IsUniform accepts keeps a true arc, and any other matrix turns the arc into an
        /// elliptical arc. Example: a plane tilted 60 degrees about X has AxisY projecting to (0,
        /// 0.5), giving determinant 0.5 and an ellipse with radii r and r/2.
        /// </summary>
        void InsertArc(Drawing target, LinkListNode<BlockDefinition> rootblock, Arc arc, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            if (arc.IsCircle)
            {
                Circle cir = new Circle(arc.Plane, arc.Radius);
                cir.CopyAttributes(arc);
                InsertCircle(target, rootblock, cir, blockBasePoint, layers, globalScale);
            }
            else
            {
                Matrix2d projmat = EllipseProjectionMatrix(arc.Center, arc.Plane);
                if (Math.Abs(projmat.Determinant) < 1e-6)
                {
                    InsertFlattened(target, rootblock, arc, blockBasePoint, layers, globalScale);
                }
                else if (projmat.IsUniform())
                {
                    // The arc is built about the origin from its radius and parameter domain; the
                    // projection matrix supplies both the orientation and the move to the centre.
                    Arc2d arc2d = Arc2d.CreateCRAA(new Point2d(0, 0), arc.Radius, arc.Domain.Low, arc.Domain.High);
                    arc2d.Transform(projmat);
                    EntityArc earc = new EntityArc(arc2d);
                    CommitEntity(target, rootblock, earc, arc, blockBasePoint, layers, globalScale);
                }
                else
                {
                    // not uniform => ellipse and not parallel to xy plane
                    Ellipse2d el2d = new Ellipse2d(new Point2d(0, 0), arc.Radius, arc.Radius, 0.0, arc.Domain.Low, arc.Domain.High);
                    el2d.Transform(projmat);
                    EntityEllipse eel = new EntityEllipse(el2d);
                    CommitEntity(target, rootblock, eel, arc, blockBasePoint, layers, globalScale);
                }
            }
        }

        /// <summary>
        /// A reference whose block name has no blockNameMap entry is dropped silently. The 4x4
        /// transform becomes a 2D affine matrix from its upper-left 2x2 part and the X and Y
        /// translations; every Z row and column is ignored. Example: a 90-degree rotation with
        /// mat[0,0]=0, mat[1,0]=1, mat[0,1]=-1 and mat[1,1]=0 passes (0, 1, -1, 0, tx, ty).
        /// </summary>
        void InsertBlockReference(Drawing target, LinkListNode<BlockDefinition> rootblock, BlockReference blockReference, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, Dictionary<EntityInsert, devDept.Eyeshot.Entities.BlockReference> insertMap, double globalScale)
        {
            string mappedName;
            if (!blockNameMap.TryGetValue(blockReference.BlockName, out mappedName))
            {
                return;
            }
            LinkListNode<BlockDefinition> block = target.BlockByName(mappedName);
            double[,] mat = blockReference.Transformation.Matrix;
            Matrix2d m2 = new Matrix2d(mat[0, 0], mat[1, 0], mat[0, 1], mat[1, 1], mat[0, 3], mat[1, 3]);
            EntityInsert ins = new EntityInsert(block, m2);
            // The insert is recorded before CommitEntity, so MapAttributes still visits it even if
            // the commit drops it.
            insertMap[ins] = blockReference;
            CommitEntity(target, rootblock, ins, blockReference, blockBasePoint, layers, globalScale);
        }

        /// <summary>
        /// For each recorded insert, every attribute key of the source reference is matched to an
        /// attribute definition in the referenced block. On a match the insert receives the value,
        /// and the shared definition's justification and matrix are set from this reference's
        /// attribute. When several inserts of one block carry the same attribute, the insert
        /// visited last decides the definition's placement.
        /// </summary>
        void MapAttributes(Drawing target, Dictionary<EntityInsert, devDept.Eyeshot.Entities.BlockReference> insertMap)
        {
            foreach (var kvp in insertMap)
            {
                BlockReference eyent = kvp.Value;
                EntityInsert rin = kvp.Key;
                AttributeReferenceDictionary attrs = eyent.Attributes;
                foreach (string key in attrs.Keys)
                {
                    EntityAttDef att = MapTag(key, rin.ReferencedBlock);
                    if (att != null)
                    {
                        rin.SetBlkAttribute(key, attrs[key].Value);
                        TextJustify xj, yj;
                        ExtractTextAlignment(attrs[key].Alignment, out xj, out yj);
                        att.XJustify = xj;
                        att.YJustify = yj;
                        Matrix2d mat = EllipseProjectionMatrix(attrs[key].InsertionPoint, attrs[key].Plane);
                        att.Matrix = Matrix2d.CreateScaling(attrs[key].Height) * mat;
                    }
                }
            }
        }

        /// <summary>
        /// Looks for an attribute definition in the block whose Text equals dxftag, and only if
        /// none is found, one whose Prompt equals it. A definition found by prompt gets its Text
        /// set to dxftag, so later lookups succeed in the first pass. Returns null when neither
        /// pass matches.
        /// </summary>
        EntityAttDef MapTag(string dxftag, LinkListNode<BlockDefinition> igemsblock)
        {
            EntityAttDef att = null;
            foreach (object ent in igemsblock.Data.Entities)
            {
                EntityAttDef eatt = ent as EntityAttDef;
                if (eatt != null && eatt.Text == dxftag)
                {
                    att = eatt;
                    break;
                }
            }
            if (att == null)
            {
                foreach (object ent in igemsblock.Data.Entities)
                {
                    EntityAttDef eatt = ent as EntityAttDef;
                    if (eatt != null && eatt.Prompt == dxftag)
                    {
                        att = eatt;
                        break; // this should be found if at all
                    }
                }
            }
            if (att == null)
            {
                return null;
            }
            // the met-in-the-middle is the tag...
            att.Text = dxftag;
            return att;
        }

        /// <summary>
        /// Samples the entity at 0.2 of FlattenTol, projects the points onto XY, closes the
        /// polyline when its ends meet within 1e-6, and replaces point runs with arcs at 0.7 of
        /// FlattenTol. Example: FlattenTol 0.01 gives sampling at 0.002 and arc fitting at 0.007;
        /// the two fractions sum to 0.9 of FlattenTol.
        /// </summary>
        Poly2d GetFlattened(devDept.Eyeshot.Entities.Entity eyent)
        {
            if (eyent is Curve)
            {
                nurbscnt++;
            }
            eyent.Regen(FlattenTol * 0.2);
            Poly2d poly = new Poly2d();
            foreach (Point3D pt in eyent.Vertices)
            {
                poly.Add(pt.X, pt.Y);
            }
            poly.TryClose(1e-6);
            return poly.ArcFit(FlattenTol * 0.7);
        }

        /// <summary>
        /// The flattened polyline is reduced to the simplest entity by SmartAddPoly; an empty
        /// result adds nothing.
        /// </summary>
        void InsertFlattened(Drawing target, LinkListNode<BlockDefinition> rootblock, devDept.Eyeshot.Entities.Entity eyent, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            Entity iEnt = SmartAddPoly(GetFlattened(eyent));
            if (iEnt != null)
            {
                CommitEntity(target, rootblock, iEnt, eyent, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// Picks the simplest entity for a polyline: null when it has no nodes, a point for one
        /// node, a line or arc for an open two-node polyline (using its single segment), a circle
        /// for a closed polyline that IsCircular accepts with threshold 1 - 1e-6, and otherwise the
        /// polyline itself. A closed two-node polyline takes the last branch.
        /// </summary>
        public static Entity SmartAddPoly(Poly2d poly)
        {
            if (poly.NodeCount == 0)
            {
                return null;
            }
            else
            {
                Entity igEnt;
                if (poly.NodeCount == 2 && poly.Open)
                {
                    var arc = poly.Arc(0);
                    if (arc.Linear)
                    {
                        igEnt = new EntityLine(new Line2d(arc.Start, arc.End));
                    }
                    else
                    {
                        igEnt = new EntityArc(arc);
                    }
                }
                else if (poly.NodeCount == 1)
                {
                    igEnt = new EntityPoint(poly[0].x, poly[0].y);
                }
                else
                {
                    Circle2d cir;
                    if (poly.Closed && poly.IsCircular(out cir, 1 - 1.0e-6))
                    {
                        igEnt = new EntityCircle(cir);
                    }
                    else
                    {
                        igEnt = new EntityPoly(poly);
                    }
                }
                return igEnt;
            }
        }


        /// <summary>
        /// Only the X and Y components of the plane axes are used, so the matrix maps plane
        /// coordinates onto XY, then moves them to the centre's X and Y. For unit, perpendicular
        /// axes the determinant equals the Z component of the plane normal, so it is 0 for a plane
        /// standing upright and negative for a plane facing down.
        /// </summary>
        Matrix2d EllipseProjectionMatrix(Point3D elpcenter, Plane plane)
        {
            // Create projection on XY plane with translation to ellipse center
            // Notice: sizes should be in real size (to find out what is uniform / parallel to XY plane directions)
            Matrix2d projmat =
                new Matrix2d(plane.AxisX.X, plane.AxisX.Y, plane.AxisY.X, plane.AxisY.Y, 0, 0) *
                    Matrix2d.CreateTranslation(elpcenter.X, elpcenter.Y);

            return projmat;
        }

        /// <summary>
        /// The circle is built at the origin and moved by the projection. An edge-on plane is
        /// flattened, a matrix that IsUniform accepts keeps a circle, and any other matrix yields a
        /// full ellipse.
        /// </summary>
        void InsertCircle(Drawing target, LinkListNode<BlockDefinition> rootblock, Circle circle, Point3D blockBasePoint,
                          List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            Circle2d cir = new Circle2d(0, 0, circle.Radius);
            Matrix2d projmat = EllipseProjectionMatrix(circle.Center, circle.Plane);
            if (Math.Abs(projmat.Determinant) < 1e-6)
            {
                InsertFlattened(target, rootblock, circle, blockBasePoint, layers, globalScale);
                return;
            }
            if (projmat.IsUniform())
            {
                cir.Transform(projmat);
                EntityCircle ecir = new EntityCircle(cir);
                CommitEntity(target, rootblock, ecir, circle, blockBasePoint, layers, globalScale);
            }
            else
            {
                Ellipse2d ellipse = new Ellipse2d(cir.Center, cir.Radius, cir.Radius, 0.0);
                ellipse.Transform(projmat);
                EntityEllipse eel = new EntityEllipse(ellipse);
                CommitEntity(target, rootblock, eel, circle, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// An edge-on plane is flattened. Otherwise the ellipse is projected, and if its projected
        /// radii are equal under Calc.Equals it is stored as a circle with that radius. Example:
        /// RadiusX 2 and RadiusY 1 on a plane tilted 60 degrees about its X axis project to radii 2
        /// and 0.5 and stay an ellipse.
        /// </summary>
        void InsertEllipse(Drawing target, LinkListNode<BlockDefinition> rootblock, Ellipse ellipse, Point3D blockBasePoint,
                          List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            Matrix2d projmat = EllipseProjectionMatrix(ellipse.Center, ellipse.Plane);
            // singular => plane is perpendicular to XY
            if (Math.Abs(projmat.Determinant) < 1e-6)
            {
                InsertFlattened(target, rootblock, ellipse, blockBasePoint, layers, globalScale);
                return;
            }
            Ellipse2d el2d = new Ellipse2d(new Point2d(0, 0), ellipse.RadiusX, ellipse.RadiusY, 0.0);
            el2d.Transform(EllipseProjectionMatrix(ellipse.Center, ellipse.Plane));
            if (Calc.Equals(el2d.MajorRadius, el2d.MinorRadius))
            {
                CommitEntity(target, rootblock, new EntityCircle(el2d.Center.X, el2d.Center.Y, el2d.MajorRadius), ellipse, blockBasePoint, layers, globalScale);
            }
            else
            {
                CommitEntity(target, rootblock, new EntityEllipse(el2d), ellipse, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// Edge-on planes are flattened, and a domain whose ends both normalize to 0 or 2π is
        /// inserted as a full ellipse. Otherwise an end at or before the start is raised by 2π.
        /// Example: Low 5.5 and High 0.5 give an end of about 6.783, an arc of about 1.283 radians
        /// through angle 0. The parameters are set before the transform, so they are moved together
        /// with the ellipse.
        /// </summary>
        void InsertEllipseArc(Drawing target, LinkListNode<BlockDefinition> rootblock, EllipticalArc ellipseArc, Point3D blockBasePoint,
                          List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            Matrix2d projmat = EllipseProjectionMatrix(ellipseArc.Center, ellipseArc.Plane);
            // singular => plane is perpendicular to XY
            if (Math.Abs(projmat.Determinant) < 1e-6)
            {
                InsertFlattened(target, rootblock, ellipseArc, blockBasePoint, layers, globalScale);
                return;
            }
            Ellipse2d el2d = new Ellipse2d(new Point2d(0, 0), ellipseArc.RadiusX, ellipseArc.RadiusY, 0.0);
            double sp = Calc.NormalizeAngle(ellipseArc.Domain.Low);
            double ep = Calc.NormalizeAngle(ellipseArc.Domain.High);
            // Both 0 and 2π are accepted because the normalized start or end may land on either
            // value for a closed domain.
            if ((Calc.Equals(sp, 0) || Calc.Equals(sp, 2 * Math.PI)) && (Calc.Equals(ep, 0) || Calc.Equals(ep, 2 * Math.PI)))
            {
                InsertEllipse(target, rootblock, ellipseArc, blockBasePoint, layers, globalScale);
                return;
            }
            if (ep <= sp)
            {
                ep = ep + 2 * Math.PI;
            }
            el2d.StartParam = sp;
            el2d.EndParam = ep;
            // zero length arcs are inserted as full ellipses
            if (Calc.Equals(el2d.StartParam, el2d.EndParam, 1e-9))
            {
                InsertEllipse(target, rootblock, ellipseArc, blockBasePoint, layers, globalScale);
                return;
            }
            el2d.Transform(projmat);
            EntityEllipse eel = new EntityEllipse(el2d);
            CommitEntity(target, rootblock, eel, ellipseArc, blockBasePoint, layers, globalScale);
        }

        /// <summary>
        /// Builds one polyline from the segments of a composite curve. Lines are copied directly.
        /// Arcs whose plane normal is parallel to Z are rebuilt from start, middle and end, so the
        /// turning direction follows the points. Elliptical arcs with equal radii on such a plane
        /// become a circle or a centre-start-end arc. Every other segment, including tilted arcs,
        /// is flattened. Segments that are not Entity instances are skipped.
        /// </summary>
        Poly2d ConvertCompositeCurveToPoly(devDept.Eyeshot.Entities.CompositeCurve compositeCurve, bool forceflatten=false)
        {
            Poly2d poly = new Poly2d();
            foreach (var curve in compositeCurve.CurveList)
            {
                devDept.Eyeshot.Entities.Entity entity = curve as devDept.Eyeshot.Entities.Entity;
                if (entity != null)
                {
                    bool flatten = forceflatten;
                    if (curve is devDept.Eyeshot.Entities.Line)
                    {
                        var iLine = curve as Line;
                        poly.Add(new Line2d(iLine.StartPoint.X,iLine.StartPoint.Y,iLine.EndPoint.X,iLine.EndPoint.Y));
                    }
                    else if (curve is Arc)
                    {
                        var iarc = curve as Arc;
                        bool converted = false;
                        var pln = iarc.Plane;
                        var zax = new Vector3d(pln.AxisZ.X, pln.AxisZ.Y,pln.AxisZ.Z);
                        // Judging by the zax.z sign test below, normals pointing down also pass
                        // this check.
                        if (zax.ParallelWith(Vector3d.ZAxis))
                        {
                            var cc = iarc.Center;
                            var st = iarc.StartPoint;
                            var ed = iarc.EndPoint;
                            var mid = iarc.MidPoint;

                            var arc2d = Arc2d.Create3p(new Point2d(st.X, st.Y), new Point2d(mid.X, mid.Y), new Point2d(ed.X, ed.Y));
                            poly.Add(arc2d);
                            converted = true;
                        }
                        if (!converted)
                        {
                            flatten = true;
                        }
                    }
                    else if (curve is devDept.Eyeshot.Entities.EllipticalArc)
                    {
                        var ell = curve as EllipticalArc;
                        bool converted = false;
                        var pln = ell.Plane;
                        var zax = new Vector3d(pln.AxisZ.X, pln.AxisZ.Y,pln.AxisZ.Z);
                        // only add it as arc if the ellipse is not torn and the plane is parallel to XY
                        if (zax.ParallelWith(Vector3d.ZAxis) && Calc.Equals(ell.RadiusX,ell.RadiusY))
                        {
                            var c = ell.Center;
                            var st = ell.StartPoint;
                            var ed = ell.EndPoint;

                            // A sweep above 359.9 degrees is treated as a whole circle, added as a
                            // circular polyline.
                            if (ell.AngleInDegrees > 359.9) // full ellipse
                            {
                                poly.Add(new Circle2d(c.X, c.Y, ell.RadiusX).ToPoly(), false);
                            }
                            else
                            {
                                Arc2d arc2d;
                                // A normal pointing down reverses the apparent direction in XY, so
                                // the arc is built clockwise in that case.
                                if (zax.z > 0)
                                {
                                    arc2d = Arc2d.CreateCSE(new Point2d(c.X, c.Y), new Point2d(st.X, st.Y), new Point2d(ed.X, ed.Y));
                                }
                                else
                                {
                                    arc2d = Arc2d.CreateCSE(new Point2d(c.X, c.Y), new Point2d(st.X, st.Y), new Point2d(ed.X, ed.Y), Direction.Clockwise);
                                }
                                poly.Add(arc2d);
                            }
                            converted = true;
                        }
                        if (!converted)
                        {
                            flatten = true;
                        }
                    }
                    else
                    {
                        flatten = true;
                    }
                    if (flatten)
                    {
                        var flatpoly = GetFlattened(entity);
                        poly.Add(flatpoly,false);
                    }
                }
            }
            // Closing is attempted only for closed composite curves; any exception here is
            // swallowed and the polyline is returned as built.
            try
            {
                if (compositeCurve.IsClosed)
                {
                    poly.TryClose(1e-6);
                    if (!poly.Closed)
                    {
                        poly.Closed = true; // force yo close the thang
                    }
                }
            }
            catch
            {
            }
            return poly;
        }

        /// <summary>
        /// The whole composite becomes one polyline entity, without SmartAddPoly simplification,
        /// and is dropped when its length is 1e-6 or less.
        /// </summary>
        void InsertCompositeCurve(Drawing target, LinkListNode<BlockDefinition> rootblock, devDept.Eyeshot.Entities.CompositeCurve compositeCurve, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            Poly2d poly = ConvertCompositeCurveToPoly(compositeCurve);
            if (poly.IsLongerThan(1e-6))
            {
                CommitEntity(target, rootblock, new EntityPoly(poly), compositeCurve, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// Vertices are projected onto XY; closing is tried only when the path reports itself
        /// closed, and paths of length 1e-6 or less are dropped.
        /// </summary>
        void InsertLinearPath(Drawing target, LinkListNode<BlockDefinition> rootblock, LinearPath linearPath, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            Poly2d poly = new Poly2d();
            foreach (Point3D pt in linearPath.Vertices)
            {
                poly.Add(pt.X, pt.Y);
            }
            if (linearPath.IsClosed)
            {
                poly.TryClose(1e-6);
            }
            if (poly.IsLongerThan(1e-6))
            {
                CommitEntity(target, rootblock, new EntityPoly(poly), linearPath, blockBasePoint, layers, globalScale);
            }
        }

        /// <summary>
        /// Nothing is added when either entity is null. Translation by minus the base point comes
        /// first, then scaling. Example: base point (10,5), scale 2 and a point at (12,6) give
        /// (2,1), then (4,2). The transform is skipped when scale is 1 and there is no base point.
        /// </summary>
        void CommitEntity(Drawing target, LinkListNode<BlockDefinition> rootblock, Entity igemsent, devDept.Eyeshot.Entities.Entity eyeshotent, Point3D blockBasePoint, List<devDept.Eyeshot.Layer> layers, double globalScale)
        {
            if (igemsent == null || eyeshotent == null)
            {
                return;
            }
            if (globalScale != 1 && blockBasePoint != null)
            {
                igemsent.Transform(Matrix2d.CreateTranslation(-blockBasePoint.X, -blockBasePoint.Y) * Matrix2d.CreateScaling(globalScale));
            }
            else if (globalScale != 1)
            {
                igemsent.Transform(Matrix2d.CreateScaling(globalScale));
            }
            else if (blockBasePoint != null)
            {
                igemsent.Transform(Matrix2d.CreateTranslation(-blockBasePoint.X, -blockBasePoint.Y));
            }

            // Entities wider than 1e6 after the transform are discarded without any report.
            if (igemsent.Extents.Width > 1e6)
            {
                return;
            }
            // The layer is looked up by name in target; if none matches, the entity keeps the
            // layer it was created with.
            if (layers != null)
            {
                string layerName = eyeshotent.LayerName;
                LinkListNode<Layer> layer = target.LayerByName(layerName);
                if (layer != null)
                {
                    igemsent.Layer = layer;
                }
            }
            switch (eyeshotent.ColorMethod)
            {
                case colorMethodType.byEntity:
                    // Near-black colors on a dark background and near-white ones on a light
                    // background become the foreground color, so the entity stays visible.
                    // Example: luma 0.02 on a dark background gives Foreground.
                    bool darkBackground = CoreAPI.IsDarkBackground();
                    double luma = ColorUtil.Luma(ColorUtil.ColorToRGB(eyeshotent.Color));
                    if ((luma < 0.05 && darkBackground) || (luma > 0.95 && !darkBackground))
                    {
                        igemsent.Color = CadColor.Foreground;
                    }
                    else
                    {
                        igemsent.Color = ColorUtil.ColorToDORROTRAInt(eyeshotent.Color);
                        // A converted color of 0 is also replaced by the foreground color.
                        if (igemsent.Color == 0)
                        {
                            igemsent.Color = CadColor.Foreground;
                        }
                    }
                    break;
                case colorMethodType.byLayer:
                    igemsent.Color = CadColor.ByLayer;
                    break;
                // By-parent color becomes by-block; color methods not listed leave the entity's
                // color unchanged.
                case colorMethodType.byParent:
                    igemsent.Color = CadColor.ByBlock;
                    break;
            }
            target.AddEntity(rootblock, igemsent);
        }

        /// <summary>
        /// The objects at their own size (scale 1).
        /// </summary>
        public void InsertEyeshotObjects(Drawing target, LinkListNode<BlockDefinition> rootblock, IEnumerable<devDept.Eyeshot.Entities.Entity> entities, LayerKeyedCollection layers, BlockKeyedCollection blocks)
        {
            // Uses a scale of 1, which sets FlattenTol to FlattenTolOrig, and keeps the default of
            // unique block names.
            InsertEyeshotObjects(target, rootblock, entities, layers, blocks, 1.0);
        }
    }
}
