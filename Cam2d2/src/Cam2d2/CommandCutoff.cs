/*
 * Turns a path the user picks into cut operations that skip the parts on the sheet. Execute reads
 * the settings from a dialog and lets the user select paths. For each path, CreateCutoff splits it
 * where it crosses the outlines of non-void parts, grown by an offset distance. It drops pieces
 * that are too short or lie inside an outline, then replaces the path with a void part that has
 * one PrepCut per kept piece. The auto-cutoff methods work from part geometry on each sheet: they
 * sample and triangulate outlines, or build a left-side skyline that RemoveSmall closes and
 * straightens.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static DALVEREX.DORROTRA.CoreAPI;



namespace Cam2d2
{



    class CommandCutoff : IUserCommand
    {

        
        /// <summary>
        /// Sets the display name and id; shortkey is left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Cutoff;
            unique_id = ".Cutoff";
        }

 

        public void Execute()
        {
            Machine2 machine;
            Material2 material;
            // If no material and machine can be obtained, the command ends before the dialog
            // opens.
            if (!CamAPI.GetMatMac(out material, out machine))
                return;
            double ofdist, shortestcut;
            Quality qual;
            PiercingType pt;
            bool insheet;
            // The dialog values are copied into locals inside the using block because the form is
            // disposed once the block ends.
            using (CutoffForm form = new CutoffForm(machine))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return;
                qual = form.qualityCombo1.SelectedQuality;
                pt = form.piercingCombo1.SelectedPiercingType;
                ofdist = form.DistanceEdit.Value;
                shortestcut = form.ShortestCutEdit.Value;
                insheet = form.InSheet.Checked;
            }
            InputSelect select = new InputSelect(LTF.SelectPath, null, InputSelectStyle.Reselect);

            // Parts, sheets, dimensions and text cannot be selected, so only drawn geometry
            // reaches CreateCutoff.
            select.Filter += (Entity e) =>
            {
                return !(e is EntityPart || e is EntitySheet || e is EntityDim || e is EntityText);
            };
            if (select.Activate() != InputResult.OK)
                return;

 
            
            // Each selected entity is handled on its own; CreateCutoff erases it and adds a void
            // part in its place.
            foreach (LinkListNode<Entity> e in select.SelectedEntites)
                CreateCutoff(ofdist, shortestcut, qual, pt, e, insheet);

        }




        void TestAutoCutoff()
        {

            // Checks every part against each sheet through a one-item list of that sheet and its
            // extents, and gathers the collision outlines of the parts inside it; sheets with no
            // parts are skipped.
            List<LinkListNode<Entity>> parts = CamAPI.FindAllParts(true);
            foreach (var s in CamAPI.FindAllSheets())
            {
                List<Extents2d> bbs = new List<Extents2d>();
                List<Poly2d> polys = new List<Poly2d>();
                
                List<Pair<EntitySheet, Extents2d>> sh = new List<Pair<EntitySheet, Extents2d>>();
                sh.Add(new Pair<EntitySheet, Extents2d>(s, s.Extents));
                foreach (var p in parts)
                {                  
                    if (CamAPI.IsPartInsideSheets(p.Data as EntityPart, sh))
                    {
                        bbs.Add((p.Data as EntityPart).Extents);
                        polys.AddRange((p.Data as EntityPart).CollisionGeometry(true, true, true, false));
                    }
                }
                if(bbs.Count>0)
                    CalcAutoCutoff3(s, polys);
            }
        }


        private void CalcAutoCutoff3(EntitySheet s, List<Poly2d> polys)
        {
            Material2 material;
            Machine2 machine;
            CamAPI.GetMatMacOrDefault(out material, out machine);
            // Flatten tolerance and sample spacing scale with PartDistance: with a PartDistance of
            // 5, arcs are flattened to within 0.5 and points are placed every 1.0 along the edges.
            double dist = material.PartDistance;
            List<Point2d> pts = new List<Point2d>();
            foreach (var p in polys)
            {
                // Only closed counter-clockwise loops are sampled.
                if (p.Closed && p.Direction == Direction.CCW)
                {
                    Poly2d flat = p.Flatten(dist * 0.1, FlattenMode.Light);
                    pts.AddRange(flat.MeasureEdges(dist * 0.2));
                }
            }

            List<TriangleNet.Geometry.Vertex> vertices = new List<TriangleNet.Geometry.Vertex>();
            foreach (var pt in pts)
            {
                vertices.Add(new TriangleNet.Geometry.Vertex(pt.x, pt.y));
            }

            // TriangleNet triangulates the sampled vertices; the cast to Mesh gives access to its
            // Triangles.
            TriangleNet.Mesh mesh = (TriangleNet.Mesh)new TriangleNet.Meshing.GenericMesher().Triangulate(vertices);
            foreach (TriangleNet.Topology.Triangle t in mesh.Triangles)
            {
                Point2d p1 = new Point2d(t.GetVertex(0).X, t.GetVertex(0).Y);
                Point2d p2 = new Point2d(t.GetVertex(1).X, t.GetVertex(1).Y);
                Point2d p3 = new Point2d(t.GetVertex(2).X, t.GetVertex(2).Y);
                // Each triangle is rebuilt as a closed three-point Poly2d.
                Poly2d tri = new Poly2d();
                tri.Add(p1);
                tri.Add(p2);
                tri.Add(p3);
                tri.Closed = true;
            }
        }


        private void CalcAutoCutoff2(EntitySheet s, List<Poly2d> polys)
        {
            Material2 material;
            Machine2 machine;
            CamAPI.GetMatMacOrDefault(out material, out machine);
            // Counter-clockwise outlines are flattened with a fixed tolerance of 2.0 and gathered
            // into one region.
            Region2d reg = new Region2d();
            foreach (var p in polys)
            {
                if (p.Direction == Direction.CCW)
                {
                    reg.Add(p.Flatten(2.0, FlattenMode.Light));
                }
            }
            TestDelauny(reg);

        }

        void TestDelauny(Region2d r)
        {
            List<Point2d> pts = r.GetPoints();
            Random rnd = new Random();
            
            // The region's points are replaced by ten random points in a 3000 by 3000 square, and
            // their Delaunay triangles are drawn in yellow.
            pts.Clear();
            for (int i = 0; i < 10; i++)
            {

                pts.Add(new Point2d( rnd.NextDouble() * 3000,  rnd.NextDouble() * 3000));
            }


            foreach (var t in Delaunay.Calculate(pts))
            {
                DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(t.ToPoly(), CadColor.Yellow);
            }
        }




        /// <summary>
        /// obecna metoda autocutoffu.
        /// Do Poly2d je prevedena skyline od leve strany plechu, ktera je uzavrena 
        /// a nasledne zbavena malych useku.
        /// </summary>
        private Poly2d CalcAutoCutoff(EntitySheet s, List<Extents2d> bbs, List<Poly2d> polys)
        {
            Material2 material;
            Machine2 machine;
            CamAPI.GetMatMacOrDefault(out material, out machine);
            Poly2d outerpoly = new Poly2d();
            Extents2d total = new Extents2d();
            Extents2d sheetext = s.Extents;
            foreach (var c in bbs)
            {
                total.Append(c);
            }
            // The left sheet edge is added as a line so the skyline begins at the sheet side; part
            // outlines are flattened to within 0.1 before they are added.
            Skyline ms = new Skyline(Math.PI / 2);
            ms.Add(new Line2d(sheetext.BottomLeft,  sheetext.TopLeft));
            foreach (var p in polys)
            {
                ms.Add( p.Flatten(0.1));
            }

            outerpoly = ms.Compute();


            CadAPI.AddPoly(outerpoly, CadColor.Green);

            // Closes the skyline 10 units left of the sheet edge: with Left = 0, Start (120, 0)
            // and End (80, 1500), the points (-10, 1500) and (-10, 0) are appended and the loop
            // runs back to Start.
            outerpoly.Add(new Point2d(sheetext.Left-10,  outerpoly.End.Y));
            outerpoly.Add(new Point2d(sheetext.Left - 10, outerpoly.Start.Y));
            outerpoly.Closed = true;
            outerpoly.Direction = Direction.CCW;
            outerpoly = RemoveSmall(outerpoly, material.PartDistance);
            return outerpoly;
        }



        private Poly2d RemoveSmall(Poly2d pl, double v)
        {
            // Grows the outline by 10v and then shrinks it by 9v, a net growth of v that fills
            // narrow gaps. With v = 5 it grows by 50 and shrinks by 45, so a notch up to about 100
            // wide closes. Only the first resulting loop is kept.
            pl = pl.OffsetUnion(10.0 * v, OffsetGapType.Square, 10000)[0];
            pl = pl.OffsetUnion(-9.0 * v, OffsetGapType.Square, 10000)[0];
            // Splits at the point nearest the bottom-left corner and joins the pieces again, so
            // the polyline starts there.
            Point2d cp = pl.ClosestPoint(pl.Extents.BottomLeft);
            List<Poly2d> ls = pl.Split(cp);

            pl.Clear();
            foreach (Poly2d n in ls)
                pl.Add(n, false);
            pl.MergeArcs();
            // Walks three edges at a time (l, m, n). When the middle edge m is shorter than v, its
            // vertices are moved in place to the right-most X.
            for (int i = 1; i < pl.EdgeCount - 1; i++)
            {
                Line2d l = new Line2d(pl[i - 1], pl[i]);
                Line2d m = new Line2d(pl[i], pl[i + 1]);
                Line2d n = new Line2d(pl[i + 1], pl[i + 2]);
                if (m.Length < v)
                {
                    double maxl = Math.Max(m.X1, m.X2);
                    double maxl2 = Math.Max(l.X1, l.X2);
                    double maxl3 = Math.Max(n.X1, n.X2);
                    // If m is mostly horizontal, all four vertices are moved to m's larger X. For
                    // example, with v = 5 and m from (100,50) to (103,51), |DX| = 3 > |DY| = 1, so
                    // X becomes 103. Otherwise only m's two vertices move, to the largest X across
                    // l, m and n.
                    if (Math.Abs(m.DX) > Math.Abs(m.DY))
                    {
                        pl[i - 1].x = maxl;
                        pl[i].x = maxl;
                        pl[i + 1].x = maxl;
                        pl[i + 2].x = maxl;
                    }
                    else
                    {
                        maxl = Math.Max(maxl, maxl2);
                        maxl = Math.Max(maxl, maxl3);
                        pl[i].x = maxl;
                        pl[i + 1].x = maxl;
                    }
                }
            }

            return pl;
        }




        private void CreateCutoff(double ofdist, double shortestcut,  Quality quality, PiercingType piercing, LinkListNode<Entity> ent, bool insheet)
        {
            // Only the first loop of the entity's region is used as the path; an empty region does
            // nothing.
            Region2d region = ent.Data.ToRegion();

            if (region.Count <= 0)
                return;
            Poly2d ruka = region[0];
   
            // Param is taken on a 0 to 1 scale here: if the point nearest the cursor lies past the
            // halfway mark, the path is reversed so it starts at the end the user clicked near.
            if (ruka.Param(ruka.ClosestPoint(CoreAPI.CursorWorldPosition)) > 0.5)
                ruka.Reverse();
            // The start point is copied before the entity is erased; it becomes the new part's
            // translation.
            Point2d orgin = new Point2d(ruka.Start);
  
            CoreAPI.CurrentDrawing.EraseEntity(ent);
            List<Region2d> parts = new List<Region2d>();
            List<Region2d> sheets = new List<Region2d>();
            // Void parts are skipped, so earlier cutoffs do not block later ones.
            CoreAPI.TraverseEntities((LinkListNode<Entity> e) =>
            {

                if (e.Data is EntityPart)
                {
                    EntityPart pt = e.Data as EntityPart;
                    if (!pt.Part.Part.VoidPart)
                    {
                        Region2d poly = pt.ToRegion();
                        parts.Add(poly);
                    }
                }
                else if  (e.Data is EntitySheet)
                {
                    EntitySheet pt = e.Data as EntitySheet;
                    sheets.Add(pt.Geometry);
                }
            });
            List<Poly2d> rpoly = new List<Poly2d>();
            foreach (Region2d r in parts)
            {
                foreach (Poly2d pp in r)
                {
                    // Only counter-clockwise contours count. With an offset above 1e-6, each is
                    // grown with round corners and only the counter-clockwise results are kept;
                    // otherwise a copy is used.
                    if (pp.Direction != Direction.CCW)
                        continue;
                    Poly2d o = new Poly2d(pp);
                    if (ofdist > 1e-6)
                    {
                        foreach (var v in o.OffsetUnion(ofdist, OffsetGapType.Round, 0))
                        {
                            if (v.Direction == Direction.CCW)
                            {
                                rpoly.Add(v);
                            }
                        }

                    }
                    else rpoly.Add(o);
                }

            }
            List<Point2d> pointsinter = new List<Point2d>();
            foreach (Poly2d pp in rpoly)
            {
                // Every crossing with a grown outline becomes a split point on the path.
                pointsinter.AddRange(Intersect2d.PolyPoly(pp, ruka)); 

            }
            List<Poly2d> sp =  ruka.Split(pointsinter);
            List<Poly2d> result = new List<Poly2d>();
            foreach (Poly2d p2 in sp)
            {
                // Pieces shorter than max(1e-6, shortestcut) are dropped, as is any piece whose
                // midpoint lies inside a grown outline. With shortestcut 0, only pieces under 1e-6
                // are removed.
                if ((p2.Length < Math.Max(1e-6, shortestcut)))
                    continue;
                if (!IsInside(rpoly,p2.Midpoint()))
                    result.Add(p2);
            }
            sp = result;



            // The path is shifted by -origin so the part's geometry is local and starts at (0,0),
            // while the part's translation puts it back in place.
            EntityPart part = new EntityPart(new PartInstance( new PartDef()), Matrix2d.CreateTranslation(orgin.X, orgin.Y));
            part.Part.Part.Name = VES.uid();
            part.Part.Part.VoidPart = true;
            ruka.Translate(-orgin.x, -orgin.y);
            PartPoly pparts = new PartPoly(ruka);
            for (int a = 0; a < pparts.NodeCount; a++)
            {
                pparts[a].Quality = quality;
            }

            // The path is added as the last geometry item; each PrepCut below refers to it by
            // Count-1.
            part.Part.Part.Geometry.Add(new PartPoly(pparts, true));

            bool first = true;
            foreach (Poly2d p in sp)
            {
                Poly2d pl = new Poly2d(p);
                // When insheet is set, only the first piece is reversed, and back records this so
                // its span comes out negative.
                bool back = first && insheet;
                if (first)
                {
                   if (insheet)
                       pl.Reverse();
                    first = false;
                }
                pl.Translate(-orgin.x, -orgin.y);
                // st is the piece's start param and lenp is the param difference: on an open path,
                // a piece from 0.2 to 0.5 gives st 0.2 and lenp 0.3. On a closed path of length
                // 200, a piece of length 40 gives 0.2, or -0.2 when reversed.
                double st = ruka.Param(pl.Start);
                double lenp = ruka.Param(pl.End)-st;
                // On a closed path a piece may run on over the start node, or round the whole path
                // (its end is its start): its span is its length over the path's.
                if (ruka.Closed)
                    lenp = (back ? -1 : 1) * pl.Length / ruka.Length;

                // The lead has every length set to zero and carries only the piercing type; each
                // piece becomes its own uncompensated PrepCut.
                Lead ld = new Lead(VES.uid(), 0,0,0,0,0,0,0, piercing);
                PrepCut prep = new PrepCut(part.Part.Part, CuttingSource.Contour, part.Part.Part.Geometry.Count-1, st, lenp, ld, Compensation.Off, VES.uid());
                part.Part.OperationsAdd( prep);
            }
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, part);
        }

        /// <summary>
        /// Returns true at the first outline containing the point; an empty list gives false.
        /// </summary>
        bool IsInside(List<Poly2d> polys, Point2d pt)
        {
            foreach (Poly2d p in polys)
            {
                if (p.Contains(pt))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test over regions: true at the first region containing the point, false for an
        /// empty list.
        /// </summary>
        bool IsInside(List<Region2d> regs, Point2d pt)
        {
            foreach (Region2d p in regs)
            {
                if (p.Contains(pt))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
