/*
 * Lets the user label selected parts with either their name or a running number, at a text height
 * the user picks. Execute reads the material and machine and asks the user to select parts,
 * accepting only parts whose definition is not a void part. It collects each distinct PartDef in
 * selection order, offers the last saved height from the CAM settings, and asks two yes/no
 * questions. It then hands the list to Apply and saves the height. Apply hides the labels, stores
 * a placed name on each PartDef, or turns the label into a magenta text entity attached to the
 * part. FindBestPos picks a spot by sampling a grid over the part region, trying points nearest
 * the centroid first, and falls back to a point on the first contour when no spot fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    partial class CommandPartText : IUserCommand
    {
        /// <summary>
        /// Filled by CamAPI.GetMatMac at the start of Execute; Execute stops before any prompt when
        /// that call fails.
        /// </summary>
        private Material2 mat;
        private Machine2 mac;

        //
        // IUserCommand Members
        //
        public void GetCommandInfo(
            out string name,
            out string unique_id,
            ref ShortCutEx shortkey)
        {
            name = LTF.PartText;
            // The id string is a fixed literal, and shortkey is passed back unchanged.
            unique_id = "{4432C41B-D3A0-4234-9123-01D8246E89F3}";
        }
        public void Execute()
        {
            if (!CamAPI.GetMatMac(out mat, out mac))
            {
                return;
            }

            InputSelect zs = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
            // The filter lets through only EntityPart entities whose part definition is not a void
            // part, so the later cast to EntityPart in the loop holds for every selected entity.
            zs.Filter += new EntityFilterDelegate(
                delegate (Entity e)
                {
                    if (!(e is EntityPart))
                        return false;

                    if ((e as EntityPart).Part.Part.VoidPart)
                        return false;


                    return true;
                });

            if (zs.Activate() != InputResult.OK)
                return;

            if (zs.SelectedEntites.Count <= 0)
                return;

            // The Set gives quick membership tests and the List keeps selection order, so each
            // PartDef appears once even when several selected entities share it. The order of
            // pdefs also sets the counter numbers.
            Set<PartDef> parts = new Set<PartDef>();
            List<PartDef> pdefs = new List<PartDef>();

            foreach (LinkListNode<Entity> lln in zs.SelectedEntites)
            {
                EntityPart ep = lln.Data as EntityPart;
                if (!parts.Contains(ep.Part.Part))
                {
                    parts.Add(ep.Part.Part);
                    pdefs.Add(ep.Part.Part);
                }
            }

            // 3.5 is used when the settings hold no stored height, and the stored or default value
            // becomes the value GetDist offers.
            double
              th = 3.5;
            using (UserConfig uc = new UserConfig(CamConfigFilename, false, false))
                th = uc.Real(ConfKeyNameTextHeight, 3.5);
            // Cancel ends the command with nothing changed; any other result carries on with th.
            if (CoreAPI.GetDist(out th, null, LTF.SpecifyHeight, th) == InputResult.Cancel)
                return;

            // A nonzero answer means yes, and both questions default to no.
            bool count = CoreAPI.GetYesNo(LTF.Counter, false) != 0;
            bool suppressAsOtherObject = (CoreAPI.GetYesNo(LTF.SuppressAsOtherObject, false) != 0);

            // The grid argument 40 makes FindBestPos test 40 × 40 = 1600 candidate points per
            // part.
            Apply(pdefs, th, count, 40, suppressAsOtherObject);


            // Only a positive height is saved. Entering 0 hides the names in Apply and keeps the
            // height that was stored before.
            if (th > 1e-6)
                using (UserConfig uc = new UserConfig(CamConfigFilename, false, false))
                    uc[ConfKeyNameTextHeight] = th;

            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        /// <summary>
        /// Static, so it gets its own material and machine through GetMatMacOrDefault. nameCounter
        /// starts at 1 and advances only for labelled parts when count is set. Every PartDef is
        /// uncached after its change, and CAM entities are refreshed once at the end.
        /// </summary>
        public static void Apply( List<PartDef> pdefs, double h, bool count =false, int cnt = 40, bool asotherobject = false)
        {
            Material2 mat;Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            int nameCounter = 1;
            foreach (PartDef pd in pdefs)
            {
                // This uses the same 1e-6 threshold as the save check in Execute. A zero or
                // negative height hides the name and clears the counter.
                if (h <= 1e-6)
                {
                    pd.NameVisible = false;
                    pd.NameCount = -1;
                }
                else
                {

                    // With count set, the label is the running number, so the third part in pdefs
                    // reads "3"; otherwise it is the part name.
                    string name = count ? nameCounter.ToString() : pd.Name;
                    // In this mode the built-in name is switched off and a magenta EntityText is
                    // added to the part's AttachedObjects.
                    if (asotherobject)
                    {
                        // pre-existing as drawing object
                        if (pd.NameVisible)
                        {
                            // erase name
                            pd.NameVisible = false;
                            pd.NameCount = -1;

                            // An already visible name is copied with its stored pd.Name, position,
                            // rotation and height, not with the counter text or the new height h.
                            EntityText nameEnt = new EntityText(CamConfig.Font, pd.Name, pd.NamePos, pd.NameRot, pd.NameHeight);

                            nameEnt.Color = CadColor.Magenta;
                            // The text is built at NamePos and then moved so its extents centre
                            // lands there. For example, an extents centre of (12,5) with NamePos
                            // (10,4) gives a translation of (-2,-1).
                            Vector2d delta = pd.NamePos - nameEnt.Extents.Center;

                            nameEnt.Transform(Matrix2d.CreateTranslation(delta.x, delta.y));

                            pd.AttachedObjects.Add(nameEnt);


                        }
                        else
                        {
                            pd.NameVisible = false;
                            pd.NameCount = -1;

                            // FindBestPos may overwrite pd.NameRot when no spot fits, but the text
                            // entity here is created with rotation 0.
                            Point2d pp = FindBestPos(pd.Original, h, name, cnt, CamConfig.Font, ref pd.NameRot);
                            EntityText nameEnt = new EntityText(CamConfig.Font, name, pp, 0.0, h);

                            nameEnt.Color = CadColor.Magenta;

                            Vector2d delta = pp - nameEnt.Extents.Center;

                            nameEnt.Transform(Matrix2d.CreateTranslation(delta.x, delta.y));

                            pd.AttachedObjects.Add(nameEnt);

                        }

                    }
                    else
                    {

                        // Rotation is reset to 0 first, so it stays 0 unless FindBestPos falls
                        // back to the contour and writes a new value.
                        pd.NameRot = 0.0;
                        pd.NamePos = FindBestPos(pd.Original, h, name, cnt, CamConfig.Font, ref pd.NameRot);
                        pd.NameHeight = h;

                        pd.NameVisible = true;
                        pd.NameCount = -1;
                    }


                    // Both branches above set NameCount to -1, so the counter value is applied
                    // afterwards in either display mode.
                    if (count)
                    {
                        pd.NameCount = nameCounter;
                        nameCounter++;
                    }
                }
                // Called for every part, whether it was hidden or labelled.
                pd.Uncache();
            }

            // Called once, after all parts have been changed.
            CamAPI.UpdateCAMEnts(-1);
        }

        /// <summary>
        /// grid is the number of sample points per axis. The text size is measured by creating the
        /// label at the origin with rotation 0, and each candidate is treated as the centre of the
        /// text box.
        /// </summary>
        public static Point2d FindBestPos(Region2d r, double h, string name, int grid, string fontname, ref double rot)
        {
            EntityText nameEnt = new EntityText(fontname, name, Point2d.Origo, 0.0, h);
            Extents2d tbbox = nameEnt.Extents;

            Extents2d bbox = r.Extents;

            // These are half the text width and height, used to build the box around a candidate
            // centre.
            double hh = tbbox.Width * 0.5;
            double hv = tbbox.Height * 0.5;
            Point2d centp =  r.Centroid;

            List<Point2d> testPos = new List<Point2d>();

            for (int i = 0; i < grid; i++)
                for (int j = 0; j < grid; j++)
                {
                    // The grid includes both edges of the bounding box: i = 0 gives Left and i =
                    // grid-1 gives Right. With grid 40 the step is Width/39.
                    testPos.Add(new Point2d(
                        bbox.Left + (double)i / (grid-1) * bbox.Width,
                        bbox.Bottom + (double)j / (grid-1) * bbox.Height));
                }
            // Sorting by distance to the centroid makes the first fitting candidate the one
            // nearest the centroid.
            testPos.Sort(delegate (Point2d a,
                Point2d b)
            {
                return a.Distance(centp).CompareTo(b.Distance(centp));
            });





            // The fallback starts from the candidate nearest the centroid.
            Point2d bestPos = testPos[0];
            double bestDist = r.Distance(bestPos);
            double bestDistCent = bestPos.Distance(centp);
            bool found = false;


            foreach (Point2d p in testPos)
            {
                // The candidate and the eight points of its text box (four corners and four edge
                // midpoints) must all lie inside r. Once one check fails, the rest are skipped.
                bool ok = true;

                if (ok && !r.Contains(p))
                    ok = false;
                if (ok && !r.Contains(new Point2d(p.x - hh, p.y - hv)))
                    ok = false;
                if (ok && !r.Contains(new Point2d(p.x, p.y - hv)))
                    ok = false;
                if (ok && !r.Contains(new Point2d(p.x + hh, p.y - hv)))
                    ok = false;
                if (ok && !r.Contains(new Point2d(p.x + hh, p.y)))
                    ok = false;
                if (ok && !r.Contains(new Point2d(p.x + hh, p.y + hv)))
                    ok = false;
                if (ok && !r.Contains(new Point2d(p.x, p.y + hv)))
                    ok = false;
                if (ok && !r.Contains(new Point2d(p.x - hh, p.y + hv)))
                    ok = false;
                if (ok && !r.Contains(new Point2d(p.x - hh, p.y)))
                    ok = false;


                double currDist = r.Distance(p);
                double currDistCent = p.Distance(centp);
                // The first candidate that fits wins and ends the search.
                if (ok)
                {
                    found = true;
                    bestPos = new Point2d(p);
                    break;
                }
                // When a candidate does not fit, the one with the largest r.Distance is kept,
                // using a 1e-6 margin. On equal distance, the candidate nearer the centroid is
                // kept.
                if ((Calc.Equals(currDist, bestDist) && (currDistCent < bestDistCent)) ||
                    (currDist > (bestDist + 1e-6)))
                {
                    bestDist = currDist;
                    bestDistCent = currDistCent;
                    bestPos = new Point2d(p);
                }


            }
            // When no candidate fits, the best point is moved to the closest point on the first
            // contour r[0]. rot takes the value Eval returns through tangent at that point's
            // parameter.
            if (!found)
            {
                bestPos = r[0].ClosestPoint(bestPos);
                double t = r[0].Param(bestPos);
                double tangent;
                r[0].Eval(t, out tangent);
                rot = tangent;
            }
            return bestPos;
        }



        /// <summary>
        /// The CAM settings, where the height of the part names is kept.
        /// </summary>
        static string CamConfigFilename { get { return CamAPI.AppName; } }
        /// <summary>
        /// This key is read and written through UserConfig in Execute.
        /// </summary>
        const string ConfKeyNameTextHeight = "PartNameTextHeight";
    }

}
