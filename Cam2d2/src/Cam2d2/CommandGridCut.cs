/*
 * Turns a picked path into a cutoff toolpath that switches between cutting and seek feed. A dialog
 * supplies the quality, piercing and offset distance. Each selected path that is not a part,
 * sheet, dimension or text is oriented to start at the end nearest the cursor, and then the source
 * entity is erased. The path is split where it crosses the offset union of all non-void parts and
 * sheets. Its pieces become points of a new void part named CUT, and a cut operation with a
 * lead-in is added to that part.
 */
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Cam2d2
{
    class CommandGridCut: IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Cutoff;
            unique_id = "13211";
        }

        public void Execute()
        {
            Machine2 mac;
            Material2 mat;
            if (CamAPI.GetMatMac(out mat, out mac)==false)
                return;
            
            double ofdist;
            Quality quality;
            PiercingType piercing;
            using (GridCutForm pdf = new GridCutForm(mac))
            {
                if (pdf.ShowDialog() != DialogResult.OK)
                    return;
                quality = pdf.qualityCombo1.SelectedQuality;
                piercing = pdf.piercingCombo1.SelectedPiercingType;
                ofdist = pdf.DistanceEdit.Value;
            }

            InputSelect ips = new InputSelect(LTF.SelectPath, null, InputSelectStyle.Reselect);
            ips.Filter+=(Entity e)=>
            {
                if (e is EntityPart)
                    return false;
                if (e is EntitySheet)
                    return false;
                if (e is EntityDim)
                    return false;
                if (e is EntityText)
                    return false;
                return true;
            };

            if (ips.Activate() != InputResult.OK)
                return;

            foreach (LinkListNode<Entity> n in ips.SelectedEntites)
            {
                CreateCutoff(ofdist, quality, piercing, n, mac, mat);
            }
        }

        void CreateCutoff(double ofdist, Quality quality, PiercingType piercing, LinkListNode<Entity> ent, Machine2 mac, Material2 mat)
        {
            // Only the first polygon of the entity's region is used, and an entity that yields no
            // region is skipped.
            Region2d reg = ent.Data.ToRegion();
            if (reg.Count <= 0)
                return;
            Poly2d ply = reg[0];
            // Parameters run from 0 to 1 along the path. If the cursor's closest point lies past
            // the halfway mark, the path is reversed so it starts at the end nearest the cursor.
            if (ply.Param(ply.ClosestPoint(CoreAPI.CursorWorldPosition)) > 0.5)
                ply.Reverse();
            Point2d insp = new Point2d(ply.Start);
            CoreAPI.CurrentDrawing.EraseEntity(ent);
            Region2d trimRegion = new Region2d();
            CoreAPI.TraverseEntities((LinkListNode<Entity> e)=>
            {
                if (e.Data is EntityPart)
                {
                    EntityPart p = e.Data as EntityPart;
                    // Void parts are left out, which includes CUT parts made earlier by this
                    // command.
                    if (p.Part.Part.VoidPart)
                        return;
                    trimRegion = trimRegion.Union(p.ToRegion());
                }
                else if (e.Data is EntitySheet)
                {
                    // A union, so a part lying on a sheet stays material and not a hole in it.
                    trimRegion = trimRegion.Union(((EntitySheet)e.Data).Geometry);
                }

            });

            // The combined area is offset by the dialog distance, so the feed changes at the
            // offset boundary instead of on the parts' own edges.
            trimRegion = trimRegion.Offset(ofdist, OffsetGapType.Arc, 0.0);

            List<double> list = new List<double>();
            foreach (Poly2d p in trimRegion)
            {
                list.AddRange(Intersect2d.PolyPolyParametric(ply, p, 0.0001));
            }
            // The two end parameters are added and the list is sorted, so consecutive pairs cover
            // the whole path in order. For example, crossings at 0.3 and 0.7 give the pieces
            // [0,0.3], [0.3,0.7] and [0.7,1].
            list.Add(0.0);
            list.Add(1.0);
            list.Sort();
            EntityPart ep2 = new EntityPart(new PartInstance(new PartDef()), Matrix2d.CreateTranslation(insp.X, insp.Y));
            ep2.Part.Part.Name = "CUT";
            ep2.Part.Part.VoidPart = true;
            ep2.Transform(Matrix2d.CreateTranslation(-insp.x, -insp.y));
            PartPoly pr = new PartPoly();
            double cutfeed = DORROTRALispEngine.GetAWJFeed(mac, mat, mat.Thickness, (int)quality, false);
            double seekfeed = mac.SpeedMaxCutting;
            // On water machines both feeds become the thickness's cutting speed, so the split has
            // no effect on speed.
            if (mac.Type == MachineType.WATER)
            {
                cutfeed = seekfeed = mat.SelectedThickness.WaterCuttingSpeed;
            }
            // Pieces shorter than 0.1 drawing units are dropped. For example, a path of length 200
            // gives a minimum span of 0.0005 in parameter terms.
            double minlen = 0.1 / ply.Length;
            for (int i = 0; i < list.Count - 1; i++)
            {
                double d1 = list[i];
                double d2 = list[i + 1];
                if ((d2 - d1) >= minlen)
                {
                    Poly2d ppp = ply.SubPoly(d1,d2-d1);
                    double feed;
                    // A piece whose midpoint lies inside the offset region gets the cutting feed,
                    // and one outside it gets the seek feed.
                    if (trimRegion.Contains(ppp.Midpoint()))
                    {
                        feed = cutfeed;
                    }
                    else
                        feed = seekfeed;
                    // Each piece's last node is left out because it repeats the next piece's
                    // start. The path's final end point is added once after the loop with the
                    // cutting feed.
                    for (int j = 0; j < ppp.NodeCount - 1; j++)
                    {
                        PartPoint pt = new PartPoint(ppp[j]);
                        pt.Feed = pt.Feed2 = feed; ;
                        pr.AddRaw(pt);
                    }
                }
            }
            PartPoint ppt = new PartPoint(ply.End.X, ply.End.Y, 0);
            ppt.Feed = ppt.Feed2 = cutfeed;
            pr.AddRaw(ppt);
                ep2.Part.Part.OtherObjects.Add(pr);
            Lead leadin = new Lead(STR.cut_leadin_lt, 0, 0, 0, 0, 0, 0, 0, piercing);
            // The operation takes its path from the part's other objects, with compensation off
            // and the lead-in carrying the chosen piercing type.
            PrepCut cc = new PrepCut(ep2.Part.Part, CuttingSource.OtherObject, 0, 0, 1, leadin, Compensation.Off, "CUT");
            cc.AWJRamping = false;
            ep2.Part.OperationsAdd(cc);
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep2);
        }

        /// <summary>
        /// Returns true when any polygon contains the point, and false for an empty list.
        /// </summary>
        bool IsInside(List<Poly2d> polys, Point2d pt)
        {
            foreach (Poly2d ply in polys)
            {
                if (ply.Contains(pt))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true when any region contains the point, and false for an empty list.
        /// </summary>
        bool IsInside(List<Region2d> regs, Point2d pt)
        {
            foreach (Region2d r in regs)
            {
                if (r.Contains(pt))
                    return true;
            }
            return false;
        }
    }
}
