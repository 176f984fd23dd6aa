/*
 * Turns a nested sheet of rectangular and shaped parts into an ordered list of BCutResult steps,
 * then either writes those steps as NC text or plays them back as drawing entities in the CAD
 * view. Cut first adds rectangular scrap pieces for the uncovered areas above, to the right of and
 * between the parts, merges touching scraps, sorts everything right to left and picks a top-first
 * sequence with FindNextPart. Each piece then goes to Cut2, which chooses a routine by whether it
 * is a real part, a narrow tall scrap, a low scrap or a large scrap. Those routines all append
 * cuts, rapids, clamp releases, cutoffs and piece records to one shared list. HandleClamps then
 * adds clamp steps to that list before CreateNC or Simulate walks it in order, and the suction-cup
 * geometry lives in static fields shared by CalcSuction and PlotSuction.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Beldevan
{
    /// <summary>
    /// Each instance carries one set of machine settings. The helper routines below append to the
    /// same BCutResult list in call order, so the list order is the order CreateNC writes and
    /// Simulate replays.
    /// </summary>
    class BCut
    {
        /// <summary>
        /// Cut2 sends scrap that is at most WasteWidth wide and more than WasteHeight tall to
        /// CutVer or CutVerFlag, which split it into bands no taller than WasteHeight. It sends
        /// scrap at most WasteHeight tall to CutHor or CutHorFlag, which split it into columns no
        /// wider than WasteWidth. With 200 and 300, a 150 by 800 scrap becomes ceil(800/300) = 3
        /// bands of about 266.7.
        /// </summary>
        double WasteWidth = 200;
        double WasteHeight = 300;
        /// <summary>
        /// Overshoot used to start or finish cuts beyond a corner. CutHorFlag, CutVerFlag, CutVer
        /// and CutVerOld raise it to 3 when it is smaller, and the raised value stays on the
        /// instance for every later piece and Cut call.
        /// </summary>
        double LeadLength = 2;
        double Gap = 0.2;
        /// <summary>
        /// SlowDown is only passed on to BeldevanCut. SlowDownDist is also read by CutPart as a
        /// percentage of bb.Length, so 2.5 on a length of 1000 gives tr3 = 25.
        /// </summary>
        double SlowDown = 30;
        double SlowDownDist = 2.5;
        /// <summary>
        /// The cutting speeds also set the bands used by Simulate. A segment above NormalSpeed
        /// counts as high and one above HighSpeed as super, and each band's total length is divided
        /// by that band's own speed for the time estimate.
        /// </summary>
        double NormalSpeed = 3000;
        double HighSpeed = 6000;
        double SuperSpeed = 10000;
        /// <summary>
        /// Used to turn rapid travel length into time in Simulate, and passed on to BeldevanCut.
        /// </summary>
        double RapidSpeed = 30000;

        /// <summary>
        /// Written to the NC header. In Simulate it sets x = sheet left + Anti, the point the tool
        /// is moved out to before each StartInfo pause when it is further left.
        /// </summary>
        double Anti = 500;

        string NestName = ad.ajm.dkb();
        string ISOFolder = ad.ajm.dkb();
        /// <summary>
        /// True selects CutVer and CutHor for scrap strips in Cut2; false selects CutVerFlag and
        /// CutHorFlag.
        /// </summary>
        bool NormalScrapMode = true;
        /// <summary>
        /// AbrAmount and Pressure go into the NC header through plain ToString, while the other
        /// header numbers go through Format.RealToString.
        /// </summary>
        double AbrAmount = 500;
        double Pressure = 3800;

        /// <summary>
        /// Overwrites each setting from a UserConfig, passing the field's own initial value as the
        /// default argument. The using block disposes the config once all reads are done.
        /// </summary>
        public BCut()
        {
            using (UserConfig u = new UserConfig(ad.ajm.dlw(), false, false))
                {
                LeadLength = u.Real(ad.ajm.dlx(), 2);
                Gap = u.Real(ad.ajm.dly(), 0.2);
                SlowDown = u.Real(ad.ajm.dlz(), 30);
                SlowDownDist = u.Real(ad.ajm.dma(), 2.5);
                WasteWidth = u.Real(ad.ajm.dmb(), 200);
                WasteHeight = u.Real(ad.ajm.dmc(), 300);
                NormalSpeed = u.Real(ad.ajm.dmd(), 3000);
                HighSpeed = u.Real(ad.ajm.dme(), 6000);          
                SuperSpeed = u.Real(ad.ajm.dmf(), 10000);
                NormalScrapMode = u.Bool(ad.ajm.dmg(),true);
                RapidSpeed = u.Real(ad.ajm.dmh(), 30000);
                Anti = u.Real(ad.ajm.dmi(), 500);
                NestName = u.String(ad.ajm.dmj(), ad.ajm.dkb());
                ISOFolder = u.String(ad.ajm.dmk(), ad.ajm.dkb());
                AbrAmount = u.Real(ad.ajm.dml(), 500);
                Pressure = u.Real(ad.ajm.dmm(), 3800);

            }
        }
        /// <summary>
        /// Suction-cup geometry shared by CalcSuction and PlotSuction. There are 23 cup positions
        /// in one column, and each cup is SuctionW by SuctionH. Cup n, counted from 1, is centred
        /// at y = sheet bottom + SuctionBot + (n - 1) * SuctionDist and at x = reference x +
        /// SuctionZero + shift, so cup 3 sits 190 + 280 = 470 above the sheet bottom.
        /// </summary>
        public static double SuctionW = 140;
        public static double SuctionH = 70;
        public static double SuctionZero = 113;
        public static double SuctionBot = 190;
        public static double SuctionDist = 140;
        /// <summary>
        /// Added on every side when CalcSuction tests whether a cup fits inside a piece, so the box
        /// tested is 150 by 80 instead of 140 by 70.
        /// </summary>
        public static double SuctionMargin = 5;
        /// <summary>
        /// The value HandleClamps writes into the clamp-move list for clamps near the end of a cut
        /// that reaches the sheet's left edge; every other clamp gets 0.
        /// </summary>
        public static int ClampMoveDist = 136;

        public static double SuctionSafeX = 165;
        public static double SuctionSafeY = 250;

        /// <summary>
        /// Builds the whole cutting sequence for one sheet. Half of partdist is applied to sheet
        /// through Extents2d.Offset. simulate chooses drawing playback over writing the file fname,
        /// and lowe is passed through to the NC header and to clamp drawing.
        /// </summary>
        public void Cut(Extents2d sheet, List<CutExt> parts, double partdist, bool simulate, string fname, string sheetname, double thickness, bool lowe)
        {
            // BeldevanCut keeps its settings in static fields, so they are refreshed from this
            // instance on every call before any shaped part is cut.
            BeldevanCut.HighSpeed = HighSpeed;
            BeldevanCut.SuperSpeed = SuperSpeed;
            BeldevanCut.NormalScrapMode = NormalScrapMode;
            BeldevanCut.NormalSpeed = NormalSpeed;
            BeldevanCut.RapidSpeed = RapidSpeed;
            BeldevanCut.LeadLength = LeadLength;
            BeldevanCut.Gap = Gap;
            BeldevanCut.SlowDown = SlowDown;
            BeldevanCut.SlowDownDist = SlowDownDist;
            BeldevanCut.WasteHeight = WasteHeight;
            BeldevanCut.WasteWidth = WasteWidth;
            BeldevanCut.Anti = Anti;

            //add parts near edge:
            Extents2d origsheet = new Extents2d(sheet);
            // origsheet, copied just above, keeps the extents as passed in, because this call
            // changes sheet itself. Scrap detection and all cutting routines use the offset sheet,
            // while clamps, the NC origin and the header width and height use origsheet.
            sheet.Offset(partdist * 0.5);
            // Scraps are appended to the copy, after the original parts. The three loops stop at
            // parts.Count, the size of the caller's list, so only original parts seed the top,
            // right and internal searches, though each search sees the scraps already added.
            List<CutExt> parts2 = new List<CutExt>(parts);
            for (int i = 0; i < parts.Count; i++)
                FindTopScrap(parts2, i, sheet);
            for (int i = 0; i < parts.Count; i++)
                FindRightScrap(parts2, i, sheet);
            for (int i = 0; i < parts.Count; i++)
                FindInternalScrap(parts2, i, sheet);
            // Runs after the right and internal searches, so scraps that already touch the sheet
            // top can start a further search from their right edge.
            FixCornerScrap(parts2, sheet);
            // A search from the sheet's left edge finds the scrap between that edge and the first
            // pieces to its right.
            FindScrapRightR(parts2, new Line2d(sheet.BottomLeft, sheet.TopLeft), sheet);
            // Vertical merging runs first, so its results are what horizontal merging and the L
            // merges see.
            MergeScrapVer(parts2);
            MergeScrapHor(parts2);
            //merge L:
            LMerge(parts2);
            // A second pass, because the first pass moves scrap edges and so changes which corners
            // touch.
            LMerge(parts2);
            parts = parts2;
            // Orders pieces by the x of their top-right corner, largest first, and among equal x
            // by top y, largest first. The test is exact equality of doubles. For example,
            // top-right corners (500, 300), (500, 800) and (700, 100) sort as (700, 100), (500,
            // 800), (500, 300).
            parts.Sort((CutExt a, CutExt b) => {
                Point2d apt = a.TopRight;
                Point2d bpt = b.TopRight;
                if (apt.x == bpt.x)
                {
                    if (apt.y > bpt.y)
                        return -1;
                    else if (apt.y < bpt.y)
                        return 1;
                    else
                        return 0;
                }
                else
                {
                    if (apt.x > bpt.x)
                        return -1;
                    else
                        return 1;
                }

            });


            // Drawing entities created during playback. Simulate erases and clears them after each
            // finished part or scrap piece, so the view keeps only the filled pieces.
            List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();





            if (simulate)
            {
                // Preview before sequencing. Scraps, which carry a Tag, are filled in colour 253
                // and real parts in 143. Every rectangle is outlined, and parts with a polyline
                // get it drawn in yellow, plus the paired triangle when IsPaired is set.
                foreach (CutExt p in parts)
                {
                    int col;
                    if (p.Tag != null)
                        col = 253;
                    else col = 143;

                    DALVEREX.DORROTRA.CAD.CadAPI.AddSolidPoly(p.ToPoly(), col);
                    DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(p.ToPoly(), 252);
                        if (p.pl != null)
                        {
                            DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(p.pl, CadColor.Yellow);
                            if (p.IsPaired)
                                DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(SwRect.CreatePairedTriangle(p.pl,0), CadColor.Yellow);
                        }
                    }
                foreach (CutExt p in parts)
                    DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(p.ToPoly(), 252);
                foreach (CutExt p in parts)
                {
                    if (p.pl != null)
                    {
                        DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(p.pl, CadColor.Yellow);
                        if (p.IsPaired)
                            DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(SwRect.CreatePairedTriangle(p.pl, 0), CadColor.Yellow);
                    }
                }
            }

            List<CutExt> newparts = new List<CutExt>();
            // Repeatedly takes the piece chosen by FindNextPart out of the sorted list, so
            // newparts holds the final cutting order and parts ends empty. Each pick scans from
            // the front of the list.
            while (parts.Count > 0)
            {
                int idx = FindNextPart(parts);
                newparts.Add(parts[idx]);
                parts.RemoveAt(idx);
            }
            // The outline drawn here is the sheet before the half-partdist offset.
            if (simulate)
                DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(origsheet.ToPoly(), CadColor.Magenta);

            // Every cutting routine appends to this one list, and its order is the machine order.
            List<BCutResult> nc = new List<BCutResult>();

            // For each piece in turn, Cut2 appends a StartInfo entry followed by that piece's
            // steps.
            foreach (CutExt bb in newparts)
                Cut2(bb, nc, sheet, partdist);

              // Runs after every piece is cut so it can scan the full list. It inserts entries, so
              // indices into nc taken before this call no longer hold.
              HandleClamps(nc, origsheet);

            if (simulate)
                Simulate(partdist, ents, nc, origsheet, lowe);
            else
            {
                // The sheet width and height are truncated to whole numbers for the header.
                // CreateNC shifts every entry so that origsheet's bottom-left corner becomes the
                // origin.
                File.WriteAllText(fname, CreateNC(nc, origsheet.BottomLeft, sheetname, thickness, (int)origsheet.Width, (int)origsheet.Height, lowe));
            }
        }   

        /// <summary>
        /// Puts the clamp set-up in front of everything and adds at most one side-clamp step. The
        /// side clamp goes directly before the first entry that is not a cutoff and whose rapid
        /// target lies inside GetSafety's zone, or any of whose cuts has extents overlapping that
        /// zone.
        /// </summary>
        void HandleClamps(List<BCutResult> nc, Extents2d sheet)
        {
            // One move value per clamp that GetClamps returns for this sheet, all starting at 0.
            List<Extents2d> poss = GetClamps(sheet);

            List<int> sides = new List<int>();
            for (int i = 0; i < poss.Count; i++)
                sides.Add(0);
          Extents2d safety = GetSafety(sheet);
            for (int ncnr = 0; ncnr < nc.Count; ncnr++)
            {
                BCutResult r = nc[ncnr];
                if (r.cutoff == false)
                {
                    bool er = true;
                    if (r.rapid != null )
                    {
                        if (safety.Contains(r.rapid))
                            er = false;
                    }
                    foreach (Arc2d cut in r.cut)
                    {
                        if (safety.Overlaps(cut.Extents))
                        {
                            er = false; break;
                        }
                    }
                    if (!er)
                    {
                        nc.Insert(ncnr, BCutResult.SideClamp());
                        // Stops after the first insertion. Inserting at ncnr pushes the matched
                        // entry one place later.
                        break;
                    }
                }
            }
            // Looks only at plain cut entries, not cutoffs and not rapids.
            foreach (BCutResult r in nc)
            {
                if (r.cutoff == false && r.rapid == null)
                {
                    foreach (Arc2d cut in r.cut)
                    {
                        // A cut whose end x is at or left of the sheet's left edge marks the
                        // clamps near its end y. A clamp matches when that y lies within 30 of its
                        // rectangle: a clamp at 778 with half-height 25 spans 753 to 803, so end y
                        // values from 723 to 833 set its entry to ClampMoveDist.
                        if (cut.X2 <= sheet.Left)
                        {
                            // The loop starts at index 2, so the first two clamps always keep 0.
                            for (int i = 2; i < poss.Count; i++)
                                if (cut.Y2 >= poss[i].Bottom - 30 && cut.Y2 <= poss[i].Top + 30)
                                    sides[i] = ClampMoveDist;
                        }
                    }
                }
            }
            // Always inserted, even when every value is 0, and inserted at index 0, so it comes
            // before any side-clamp step.
            nc.Insert(0, BCutResult.SetClamps(sides));
        }

        /// <summary>
        /// Renders the step list as text lines. Coordinates use Format.RealToString with 6
        /// decimals, while thickness, Anti and the suction shift use 3 decimals. Speeds are
        /// truncated to int.
        /// </summary>
        string CreateNC(List<BCutResult> nc, Point2d bl, string sheetname, double thickness, int sheetx, int sheety, bool lowe)
        {
            // Translate changes the entries in place, so after this loop nc holds sheet-relative
            // coordinates. Running CreateNC twice on the same list would shift them twice.
            foreach (BCutResult r in nc)
                r.Translate(-bl.x, -bl.y);

            // Tracks the last commanded position, starting at the sheet's bottom-right corner in
            // sheet coordinates. A rapid or a cut start within 0.001 of it produces no move line.
            Point2d safepos = new Point2d(sheetx, 0);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ad.ajm.dmn()+ Format.RealToString(thickness, 3) + ad.ajm.dmo());
            sb.AppendLine(ad.ajm.dmp() + Format.RealToString(Anti, 3) + ad.ajm.dmo());
            sb.AppendLine(ad.ajm.dmq() + sheetname + ad.ajm.dmr());
            sb.AppendLine(ad.ajm.dms() + sheetx.ToString() + ad.ajm.dmo());
            sb.AppendLine(ad.ajm.dmt() + sheety.ToString() + ad.ajm.dmo());
            sb.AppendLine(ad.ajm.dmu() + AbrAmount.ToString() + ad.ajm.dmo());
            sb.AppendLine(ad.ajm.dmv() + Pressure.ToString() + ad.ajm.dmo());
            string mold = lowe ? ad.ajm.dmx():ad.ajm.dmw();
            sb.AppendLine(ad.ajm.dmy() + mold + ad.ajm.dmr());
            // sc becomes true once a cut-start line has been written and is reset by each cutoff.
            // started records that a cut was split at x = 120, so the next cut-start first writes
            // a closing line. scrap holds the latest Scrapmode value and picks the cutoff and
            // cut-start variants.
            bool sc = false;
            bool started = false;
            bool scrap = false;
            foreach (BCutResult r in nc)
            {
                // An entry with a non-negative lower_prot writes only this one line.
                if (r.lower_prot >= 0)
                {
                    sb.AppendLine(ad.ajm.dmz() + r.lower_prot.ToString() + ad.ajm.dmo());
                }
                else
                {
                if (r.scrapmode)
                    scrap = r.scrapmodeval;
                // Start entries carry the type number set by Cut2 (0, 1, 2 or 100), then order,
                // rack and description. The box follows as left, top, width and height.
                if (r.startinfo)
                    sb.AppendLine(ad.ajm.dna() + r.starttype.ToString() + ad.ajm.dnb() + r.order + 
                        ad.ajm.dnc() + r.rack + ad.ajm.dnc() + r.desc+
                        ad.ajm.dnd() + Format.RealToString(r.x, 6) + ad.ajm.dne() + Format.RealToString(r.y, 6) + ad.ajm.dne() +
                        Format.RealToString(r.w, 6) + ad.ajm.dne() + Format.RealToString(r.h, 6) + 
                        ad.ajm.dmo());
                else if (r.cutoff)
                {
                    // Resetting sc makes the next cut write a fresh cut-start line.
                    sc = false;
                    if (scrap)
                    sb.AppendLine(ad.ajm.dnf());
                    else
                    sb.AppendLine(ad.ajm.dng());
                }
                else if (r.rapid != null)
                {
                    // The move line is skipped when the tool is already there, but the tracked
                    // position is always updated.
                    if (safepos.Distance(r.rapid) > 0.001)
                        sb.AppendLine(ad.ajm.dnh() + Format.RealToString(r.rapid.x, 6) + ad.ajm.dne() + Format.RealToString(r.rapid.y, 6) + ad.ajm.dmo());
                    safepos = r.rapid;
                }
                else if (r.clamps.Count > 0)
                {
                    // Joins the values with one separator between them and a different terminator
                    // after the last value.
                    string line = ad.ajm.dni();
                    for (int i=0;i<r.clamps.Count;i++)
                    {
                        line += r.clamps[i].ToString();
                        if (i >= r.clamps.Count - 1)
                            line += ad.ajm.dnj();
                        else line += ad.ajm.dne();
                    }
                    sb.AppendLine(ad.ajm.dnk() + line);
                }
                else if (r.sideclamp)
                {
                        sb.AppendLine(ad.ajm.dnl());                  
                }
              else if (r.shapeunload)
                {
                        sb.AppendLine(ad.ajm.dnm());
                }
				else if (r.StartQ4)
                {
                        sb.AppendLine(ad.ajm.dnn());
                }
				else if (r.EndQ4)
                {
                        sb.AppendLine(ad.ajm.dno());
                }
				else if (r.releaseclamps.Count > 0)
                {
                    // Same list format as the clamp line, with another prefix.
                    string line = ad.ajm.dni();
                    for (int i = 0; i < r.releaseclamps.Count; i++)
                    {
                        line += r.releaseclamps[i].ToString();
                        if (i >= r.releaseclamps.Count - 1)
                            line += ad.ajm.dnj();
                        else line += ad.ajm.dne();
                    }
                    sb.AppendLine(ad.ajm.dnp() + line);
                }
                else
                {
                    // Each segment takes its speed from r.speed at the same index, so speed and
                    // cut must stay the same length.
                    for (int i = 0; i < r.cut.Count; i++)
                    {
                        Arc2d arc = r.cut[i];
                        Extents2d ext = arc.Extents;
                        if (safepos.Distance(arc.Start) > 0.001)
                            sb.AppendLine(ad.ajm.dnh() + Format.RealToString(arc.Start.x, 6) + ad.ajm.dne() + Format.RealToString(arc.Start.y, 6) + ad.ajm.dmo());

                        // Only the first segment after a cutoff can write the cut-start line, and
                        // scrap mode takes precedence over cutonsuction.
                        if (sc == false)
                        { 
                            if (started)
                            {
                                sb.AppendLine(ad.ajm.dnq());
                                started = false;
                            }

                            if (scrap)
                                sb.AppendLine(ad.ajm.dnr());
                            else if (r.cutonsuction)
                                sb.AppendLine(ad.ajm.dns());
                            else
                                sb.AppendLine(ad.ajm.dnt());
                            sc = true;
                        }

                        // A straight segment that ends left of x = 120 is split at x = 120, using
                        // the start's y. The part up to 120 keeps the full speed, an extra line
                        // follows, and the rest runs at half speed. For example, (300, 50) to (-2,
                        // 50) at 3000 becomes a move to (120, 50) at 3000 and then to (-2, 50) at
                        // 1500.
                        if (arc.Linear)
                        {
                            if (arc.End.x < 120)
                            {
                                Point2d nxp = new Point2d(120, arc.Start.y);
                                sb.AppendLine(ad.ajm.dnu() + Format.RealToString(nxp.x, 6) + ad.ajm.dne() + Format.RealToString(nxp.y, 6) + ad.ajm.dne() + ((int)(r.speed[i])).ToString() + ad.ajm.dmo());
                                sb.AppendLine(ad.ajm.dnv());
                                sb.AppendLine(ad.ajm.dnu() + Format.RealToString(arc.End.x, 6) + ad.ajm.dne() + Format.RealToString(arc.End.y, 6) + ad.ajm.dne() + ((int)(r.speed[i]*0.5)).ToString() + ad.ajm.dmo());
                                started = true;
                            }
                            else sb.AppendLine(ad.ajm.dnu() + Format.RealToString(arc.End.x, 6) + ad.ajm.dne() + Format.RealToString(arc.End.y, 6) + ad.ajm.dne() + ((int)(r.speed[i])).ToString() + ad.ajm.dmo());
                        }
                        else
                            if (arc.Direction == Direction.CW)

                            sb.AppendLine(ad.ajm.dnw() + Format.RealToString(arc.End.x, 6) + ad.ajm.dne() + Format.RealToString(arc.End.y, 6) + ad.ajm.dne() +
                                Format.RealToString(arc.Center.x, 6) + ad.ajm.dne() + Format.RealToString(arc.Center.y, 6) + ad.ajm.dne() + ad.ajm.dny() + ad.ajm.dne() + ((int)(r.speed[i])).ToString() + ad.ajm.dmo());
                        else
                            sb.AppendLine(ad.ajm.dnw() + Format.RealToString(arc.End.x, 6) + ad.ajm.dne() + Format.RealToString(arc.End.y, 6) + ad.ajm.dne() +
                            Format.RealToString(arc.Center.x, 6) + ad.ajm.dne() + Format.RealToString(arc.Center.y, 6) + ad.ajm.dne() + ad.ajm.dnx() + ad.ajm.dne() + ((int)(r.speed[i])).ToString() + ad.ajm.dmo());
                        // Arcs write the end point, the absolute centre, a direction marker chosen
                        // by whether they run CW, and the speed. safepos then follows the segment
                        // end, so a continuous next segment needs no move line.
                        safepos = arc.End;

                    }

                    // After the cuts, a piece entry writes one line chosen by its type. Parts
                    // write their info text and box, suction picks write their left x, cup numbers
                    // and shift, large scraps write a box, and small ones write a bare line. Other
                    // types write nothing.
                    if (r.piecetype == BCutPieceType.PART || r.piecetype == BCutPieceType.SHAPEPART)
                    {
                        string ext=BoxString(r.piece.Extents);
                        sb.AppendLine(ad.ajm.dnz() + r.info+ ad.ajm.dnd() + ext + ad.ajm.dmo());

                    }
                    else
                    if (r.piecetype == BCutPieceType.SUCTION)
                    {
                        // The cup numbers are the 1-based indices from CalcSuction, joined with a
                        // separator and followed by the shift q at 3 decimals.
                        string bl2=Format.RealToString(r.piece.Extents.Left,6);
                        string suc = ad.ajm.doa();
                        for (int i = 0; i < r.suction.Count; i++)
                        {
                            suc += r.suction[i].ToString();
                            if (i < r.suction.Count - 1)
                                suc += ad.ajm.dne();
                        }
                        suc += ad.ajm.dmo();

                        suc += (ad.ajm.dne() + Format.RealToString(r.suctionQ,3) + ad.ajm.dmo() );
                        sb.AppendLine(ad.ajm.dob() + bl2 + suc);
                    }
                    else
                        if (r.piecetype == BCutPieceType.SUCTION2)
                    {
                        // Same layout as the SUCTION line, with another prefix.
                        string bl2 = Format.RealToString(r.piece.Extents.Left, 6);
                        string suc = ad.ajm.doa();
                        for (int i = 0; i < r.suction.Count; i++)
                        {
                            suc += r.suction[i].ToString();
                            if (i < r.suction.Count - 1)
                                suc += ad.ajm.dne();
                        }
                        suc += ad.ajm.dmo();
                        suc += (ad.ajm.dne() + Format.RealToString(r.suctionQ,3) + ad.ajm.dmo() );
                        sb.AppendLine(ad.ajm.dod() + bl2 + suc);
                    }
                    else
                        if (r.piecetype == BCutPieceType.LARGE)

                    {
                        string ext = BoxString(r.piece.Extents);
                        sb.AppendLine(ad.ajm.doe() + ext + ad.ajm.dmo());
                    }
                    else if (r.piecetype == BCutPieceType.SMALL)
                    {
                        sb.AppendLine(ad.ajm.dof());
                    }
                }
                }
            }



            // A closing line ends the text. The caller writes it with File.WriteAllText, which
            // replaces any existing file.
            sb.AppendLine(ad.ajm.dog());
            return sb.ToString();
        }

        /// <summary>
        /// Formats a box as left, bottom, right and top at 6 decimals, with the separator used
        /// elsewhere.
        /// </summary>
        string BoxString(Extents2d bb)
        {
            string bl2 = Format.RealToString(bb.Left, 6);
            string bb2 = Format.RealToString(bb.Bottom, 6);
            string br2 = Format.RealToString(bb.Right, 6);
            string bh2 = Format.RealToString(bb.Top, 6);
            return bl2 +ad.ajm.dne() + bb2 + ad.ajm.dne() + br2 + ad.ajm.dne() + bh2 ;
        }

        /// <summary>
        /// Plays the step list back in the CAD view: rapids are drawn in green, cuts are coloured
        /// by speed, and CoreAPI.Halt is called at each visible step. At the end it echoes the
        /// estimated time per speed band. The list must be in the sheet coordinates of sht, so it
        /// must not have been translated by CreateNC.
        /// </summary>
        void Simulate(double partdist, List<LinkListNode<Entity>> ents, List<BCutResult> nc, Extents2d sht, bool lowe)
        {
            double NormalTime = 0;
            double HighTime = 0;
            double SuperTime = 0;
            double RapidTime = 0;
            // Playback starts at the sheet's top-right corner.
            Point2d pos = new Point2d(sht.TopRight);

            // With Anti 500 and a sheet left of 0, this is x = 500.
            double clamppos = sht.Left + Anti;
            // The x at which long straight cuts to the left are split and paused. It matches the x
            // = 120 split in CreateNC, which works relative to the sheet's left edge.
            double suctclamppos = sht.Left + 120;

            // A local copy of the clamp rectangles that clamp moves translate, so release steps
            // draw the clamps at their moved places.
            List<Extents2d> clamps = GetClamps(sht);

            foreach (BCutResult r in nc)
            {
                // Escape ends playback early. The time summary still prints for the steps already
                // walked.
                if (CoreAPI.IsEscapeDown())
                    break;
                CoreAPI.TemporaryInfoText = r.info;
                CoreAPI.EchoLine(r.info);
                if (r.lower_prot >= 0)
                    CoreAPI.Halt();
                else
                {
                if (r.startinfo)
                {
                    if (pos.x < clamppos)
                    {
                        //We must move to left edge of sheet...
                        Line2d l3 = new Line2d(pos, new Point2d(clamppos, pos.y));
                        RapidTime += l3.Length;
                        ents.Add(CadAPI.AddLine(l3, CadColor.Green));
                        pos.x = clamppos;
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                    // Shows order and rack while paused at the start of each piece.
                    CoreAPI.TemporaryInfoText = ad.ajm.dlo()+r.order + ad.ajm.dne() + r.rack;
                    CoreAPI.Halt();
                }
                // Cutoffs and the Q4 markers draw nothing.
                if (r.cutoff == false && !r.StartQ4 && !r.EndQ4)
                {
                    if (r.clamps.Count > 0)
                    {
                        PlotClamps(r.clamps, sht, CadColor.Magenta ,lowe);
                        for (int i = 0; i < r.clamps.Count; i++)
                        {
                            // clamps must have at least as many entries as r.clamps. HandleClamps
                            // builds its list from GetClamps on the same sheet, so the counts
                            // agree.
                            clamps[i].Translate(0, r.clamps[i]);
                        }
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        CoreAPI.Halt();
                    }
                    else if (r.sideclamp)
                    {                        
                        CadAPI.AddSolidPoly(GetSafety(sht).ToPoly(), CadColor.Yellow);
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        CoreAPI.Halt();
                    }
                    else if (r.releaseclamps.Count > 0)
                    {
                        for (int i = 0; i < r.releaseclamps.Count; i++)
                            CadAPI.AddSolidPoly(clamps[r.releaseclamps[i]].ToPoly(), CadColor.Green);
                        CoreAPI.TemporaryInfoText = ad.ajm.dln();
                        CoreAPI.Redraw();
                        CoreAPI.Halt();
                    }
                    else if (r.rapid != null)
                    {
                        // Drawing and time are added only for a real move, with the same 0.001
                        // tolerance CreateNC uses.
                        if (pos.Distance(r.rapid) > 0.001)
                        {
                            Line2d l3 = new Line2d(pos, r.rapid);
                            RapidTime += l3.Length;
                            ents.Add(CadAPI.AddLine(l3, CadColor.Green));
                        }
                        pos = r.rapid;
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        CoreAPI.Halt();
                    }
                    else
                    {
                        for (int i = 0; i < r.cut.Count; i++)
                        {
                            Arc2d arc = r.cut[i];
                            Extents2d ext = arc.Extents;
                            // A gap of more than 0.01 between the tool and a segment start is
                            // drawn and timed as a rapid.
                            if (pos != null && pos.Distance(arc.Start) > 0.01)
                            {
                                Line2d l3 = new Line2d(pos, arc.Start);
                                RapidTime += l3.Length;
                                ents.Add(CadAPI.AddLine(l3, CadColor.Green));
                            }

                            // With speeds 3000, 6000 and 10000, a segment at 4000 counts toward
                            // HighTime, one at 8000 toward SuperTime and one at 3000 toward
                            // NormalTime, because the tests are strictly greater.
                            if (r.speed[i] > NormalSpeed)
                                if (r.speed[i] > HighSpeed)
                                    SuperTime += arc.Length;
                                else HighTime += arc.Length;
                            else NormalTime += arc.Length;


                            // Colour follows the same bands: blue, red above NormalSpeed, and
                            // yellow above HighSpeed.
                            int co = CadColor.Blue;
                            if (r.speed[i] > NormalSpeed)
                                co = CadColor.Red;
                            if (r.speed[i] > HighSpeed)
                                co = CadColor.Yellow;

                            // Only straight segments are split here, not arcs. SetStart changes
                            // the arc stored in nc. Simulate and CreateNC are alternatives in Cut,
                            // so the NC output never sees this change.
                            if (arc.Linear == true && arc.End.x < suctclamppos)
                            {
                                Point2d l = new Point2d(suctclamppos, arc.Start.y);
                                Line2d l2 = new Line2d(arc.Start, l);
                                ents.Add(CadAPI.AddLine(l2, co));
                                CoreAPI.Redraw();
                                CoreAPI.TemporaryInfoText = ad.ajm.doh();
                                CoreAPI.Halt();
                                arc.SetStart(l);
                                co = CadColor.Yellow;
                            }
                            ents.Add(CadAPI.AddArc(arc, co));

                            pos = arc.End;
                        }
                        if (r.cut.Count > 0)
                        {
                            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                            CoreAPI.Halt();
                        }

                        // Finished parts and scraps are filled, and all temporary rapids and cuts
                        // are erased. Suction picks stay on screen with their cups until the next
                        // erase.
                        if (r.piecetype == BCutPieceType.PART)
                        {
                            CadAPI.AddSolidPoly(r.piece, 250);
                            CoreAPI.CurrentDrawing.EraseEntities(ents); ents.Clear();
                            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        } else
                        if (r.piecetype == BCutPieceType.SHAPEPART)
                        {
                            CadAPI.AddSolidPoly(r.piece, 250);
                            CoreAPI.CurrentDrawing.EraseEntities(ents); ents.Clear();
                            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        } else
                                        if (r.piecetype == BCutPieceType.SUCTION || r.piecetype == BCutPieceType.SUCTION2)                                                                                           
                    {
                        ents.Add(CadAPI.AddSolidPoly(r.piece, CadColor.Yellow));
                        ents.AddRange(PlotSuction(r.suction, r.suctionQ, CadColor.Red, sht, r.piece.Extents.BottomLeft));
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        CoreAPI.Halt();
                    }
                    else if (r.piecetype == BCutPieceType.LARGE)
                    {
                        CadAPI.AddSolidPoly(r.piece, 250);
                        CoreAPI.CurrentDrawing.EraseEntities(ents); ents.Clear();
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                    else if (r.piecetype == BCutPieceType.SMALL)
                    {
                        CadAPI.AddSolidPoly(r.piece, 250);
                        CoreAPI.CurrentDrawing.EraseEntities(ents); ents.Clear();
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                    }
                }
                }
            }

            // Time per band is length divided by speed, so 6000 of normal cutting at 3000 gives 2.
            // The total is the sum of the four bands.
            double normt = (NormalTime / NormalSpeed);
            double hight = (HighTime / HighSpeed);
            double supert = (SuperTime / SuperSpeed);
            double rapt = (RapidTime / RapidSpeed);
            double tottime = normt + hight + rapt+supert;
            CoreAPI.EchoLine(ad.ajm.doi() + normt.ToString()+ ad.ajm.doj() + NormalSpeed.ToString() +ad.ajm.dne() + NormalTime.ToString());
            CoreAPI.EchoLine(ad.ajm.dok() + hight.ToString() + ad.ajm.doj() + HighSpeed.ToString() + ad.ajm.dne() + HighTime.ToString());
            CoreAPI.EchoLine(ad.ajm.dol() + supert.ToString() + ad.ajm.doj() + SuperSpeed.ToString() + ad.ajm.dne() + SuperTime.ToString());
            CoreAPI.EchoLine(ad.ajm.dom() + rapt.ToString() + ad.ajm.doj() + RapidSpeed.ToString() + ad.ajm.dne() + RapidTime.ToString());
            CoreAPI.EchoLine(ad.ajm.don() + tottime.ToString() + ad.ajm.doj());
        }

        /// <summary>
        /// TROLLY STOP: Coordinates on left size of trolly stop on clamp table in the same order as clamps.
        /// </summary>
        List<Extents2d> GetClamps(Extents2d sht)
        {
            // cx is the half-height of each clamp rectangle and cy its reach inside the sheet. c0
            // to c8 are the clamp centre heights above the sheet bottom.
            double cx = 25;
            double cy = 10;
            double c0 = 198;
            double c1 = 513;
            double c2 = 778;
            double c3 = 1069;
            double c4 = 1359;
            double c5 = 1649;
            double c6 = 2227;
            double c7 = 2810;
            double c8 = 3097;
            List<Extents2d> poss = new List<Extents2d>();
            // Each rectangle runs from 200 left of the sheet to 10 inside it, and from 25 below to
            // 25 above its centre height. For clamp 0 on a sheet with bottom 0, that is y 173 to
            // 223.
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c0 - cx, sht.Left + cy, sht.Bottom + c0 + cx));
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c1 - cx, sht.Left + cy, sht.Bottom + c1 + cx));
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c2 - cx, sht.Left + cy, sht.Bottom + c2 + cx));
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c3 - cx, sht.Left + cy, sht.Bottom + c3 + cx));
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c4 - cx, sht.Left + cy, sht.Bottom + c4 + cx));
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c5 - cx, sht.Left + cy, sht.Bottom + c5 + cx));
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c6 - cx, sht.Left + cy, sht.Bottom + c6 + cx));
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c7 - cx, sht.Left + cy, sht.Bottom + c7 + cx));
            poss.Add(new Extents2d(sht.Left - 200, sht.Bottom + c8 - cx, sht.Left + cy, sht.Bottom + c8 + cx));
            List<Extents2d> poss2 = new List<Extents2d>();

            foreach (Extents2d ext in poss)
            {
                // Clamps are listed bottom up, so the first one whose top passes the sheet top
                // ends the list. A 1000-high sheet keeps the clamps at 198, 513 and 778, because
                // the next one reaches 1094.
                if (ext.Top > sht.Top) break;//intet behov for flere...
                poss2.Add(ext);
            }
            return poss2;
        }

        /// <summary>
        /// Draws the clamp rectangles moved up by the given values, shifted right by 10 unless lowe
        /// is set. It then hatches the safety area as a red cross-hatched strip and a green hatched
        /// L-shaped region around it.
        /// </summary>
        void PlotClamps(List<int> moves, Extents2d sht, int col, bool lowe)
        {

            List<Extents2d> clamps = GetClamps(sht);

            int o = 0;
            if (!lowe)
                o = 10;
            for (int i = 0; i < moves.Count; i++)
            {
                // moves must not have more entries than GetClamps returns for this sheet.
                Geometry2d g = clamps[i];
                g.Translate(o, moves[i]);
                CadAPI.AddSolidPoly(g.ToPoly(), col );
            }


            // Same numbers as GetSafety. The red strip runs from sheet left + 3140 (4000 - 860) to
            // + 4000, with its top 30 above the sheet bottom. The larger box reaches + 4150 in x
            // and 150 above the bottom.
            double pr = 860;
            double safex = 4000;
            double safey = 150;
            double safey2 = 150;
            double safew = safex - pr;
            Extents2d safe = new Extents2d(sht.Left + safew, sht.Bottom - safey * 0.5, sht.Left + safex, sht.Bottom + 30);
            Extents2d safe2 = new Extents2d(sht.Left + safew, sht.Bottom - safey * 0.5, sht.Left + safex + safey2, sht.Bottom + safey);
            EntityHatch h1 = new EntityHatch(safe.ToPoly(), HatchStyle.Cross, Math.PI * 0.75, 30, safe2.BottomLeft);

            // Traces the larger box minus the red strip, running round the outer corners and back
            // along the strip's top edge.
            Poly2d pl = new Poly2d();
            pl.Add(safe.BottomRight);
            pl.Add(safe2.BottomRight);
            pl.Add(safe2.TopRight);
            pl.Add(safe2.TopLeft);
            pl.Add(safe.TopLeft);
            pl.Add(safe.TopRight);
            pl.Closed = true;

            EntityHatch h2 = new EntityHatch(pl, HatchStyle.Diagonal, Math.PI * 0.75, 30, safe2.BottomLeft);
            h2.Color = CadColor.Green;
            h1.Color = CadColor.Red;
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, h2);
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, h1);
            CadAPI.AddPoly(pl, CadColor.Green);
            CadAPI.AddPoly( safe.ToPoly(), CadColor.Red);
        }

        /// <summary>
        /// The zone used by HandleClamps and by Simulate's side-clamp step. With sheet left 0 and
        /// bottom 0, it spans x 3140 to 4150 and y -75 to 150.
        /// </summary>
        Extents2d GetSafety(Extents2d sht)
        {
            double pr = 860;
            double safex = 4000;
            double safey = 150;
            double safey2 = 150;
            double safew = safex - pr;
            Extents2d safe = new Extents2d(sht.Left + safew, sht.Bottom - safey*0.5, sht.Left + safex + safey2, sht.Bottom + safey);
            return safe;
        }

        /// <summary>
        /// Draws all 23 cup outlines for the column at pt.x + SuctionZero + q, fills the cups
        /// listed in suc, and returns every entity so Simulate can erase them later. Cup numbers in
        /// suc are 1-based, as CalcSuction produces them.
        /// </summary>
        public List<LinkListNode<Entity>> PlotSuction(List<int> suc, double q, int col, Extents2d sheet, Point2d pt)
        {
            List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
            double sx2 = BCut.SuctionW * 0.5;
            double sy2 = BCut.SuctionH * 0.5;
            for (int i = 1; i <= 23; i++)
            {

                Point2d srel = new Point2d(pt.x + SuctionZero, sheet.Bottom + BCut.SuctionBot + (i - 1) * BCut.SuctionDist);
                Extents2d s = new Extents2d(srel.x - sx2 + q, srel.y - sy2, srel.x + sx2 + q, srel.y + sy2);
                ents.Add(CadAPI.AddPoly(s.ToPoly(), col));
            }
            foreach (int s in suc)
            {
                Point2d srel = new Point2d(pt.x + SuctionZero, sheet.Bottom + BCut.SuctionBot + (s - 1) * BCut.SuctionDist);
                Extents2d ss = new Extents2d(srel.x - sx2 + q, srel.y - sy2, srel.x + sx2 + q, srel.y + sy2);
                ents.Add(CadAPI.AddSolidPoly(ss.ToPoly(), col));
            }
            return ents;
        }

        /// <summary>
        /// Chooses the routine for one piece after writing its StartInfo. Pieces without a Tag are
        /// real parts: rectangles go to CutPart as type 1, and shapes go to CutPaired or CutShape
        /// as type 2. Tagged scrap is cut as a vertical strip when at most WasteWidth wide and over
        /// WasteHeight tall, and as a horizontal strip when at most WasteHeight tall. Anything else
        /// goes to CutScrap as type 100. With 200 and 300, a 900 by 250 scrap is horizontal and 900
        /// by 800 goes to CutScrap.
        /// </summary>
        void Cut2(CutExt bb, List<BCutResult> nc, Extents2d sheet, double partdist)
        {
            if (bb.Tag == null)
            {
                if (bb.IsShape==false)
                {
                    nc.Add(BCutResult.StartInfo(1, bb.ordernr, bb.rack, ad.ajm.dkb(), bb.Left, bb.Top, bb.Width, bb.Height));
                    CutPart(bb, nc, sheet);
                }
                else if (bb.IsPaired)
                {
                    nc.Add(BCutResult.StartInfo(2, bb.ordernr, bb.rack, ad.ajm.dkb(), bb.Left, bb.Top, bb.Width, bb.Height));
                    CutPaired(bb, nc, sheet, partdist);
                }
                else
                {
                    nc.Add(BCutResult.StartInfo(2, bb.ordernr, bb.rack, ad.ajm.dkb(), bb.Left, bb.Top, bb.Width, bb.Height));
                    CutShape(bb, nc, sheet, partdist);
                }
            }

            else if (bb.Width <= WasteWidth && bb.Height > WasteHeight)
            {
                nc.Add(BCutResult.StartInfo(0, ad.ajm.dkb(), ad.ajm.dkb(),ad.ajm.dkb(), bb.Left, bb.Top, bb.Width, bb.Height));
                if (NormalScrapMode)
                    CutVer(bb, nc, sheet);
                else CutVerFlag(bb, nc, sheet);
            }

            else if (bb.Height <= WasteHeight)
            {
                nc.Add(BCutResult.StartInfo(0, ad.ajm.dkb(), ad.ajm.dkb(), ad.ajm.dkb(), bb.Left, bb.Top, bb.Width, bb.Height));
                if (NormalScrapMode)
                    CutHor(bb, nc, sheet);
                else
                    CutHorFlag(bb, nc, sheet);
            }
            else
            {
                nc.Add(BCutResult.StartInfo(100, ad.ajm.dkb(), ad.ajm.dkb(), ad.ajm.dkb(), bb.Left, bb.Top, bb.Width, bb.Height));
                CutScrap(bb, nc, sheet);

            }
        }

        /// <summary>
        /// Relies on Cut having already copied the settings into BeldevanCut's static fields.
        /// partdist is not passed on.
        /// </summary>
        void CutPaired(CutExt bb, List<BCutResult> nc, Extents2d sheet, double partdist)
        {
            BeldevanCut.CutConvexPaired(bb.pl, nc, sheet);
        }
        
        void CutShape(CutExt bb, List<BCutResult> nc, Extents2d sheet, double partdist)
        {
            BeldevanCut.CutConvex(bb.pl, nc, sheet);
         }
        /// <summary>
        /// Cuts a rectangular part using one of four layouts, chosen by whether its left edge and
        /// its bottom edge lie on the offset sheet's edges, compared with Calc.Equals. Only the
        /// bottom and left sides are ever cut, and only those not on a sheet edge. Each layout ends
        /// with a suction pick whose cups come from CalcSuction.
        /// </summary>
        void CutPart(CutExt bb, List<BCutResult> nc, Extents2d sheet)
        {
            BCutResult r;
            Point2d right;
            Point2d bot;
            Point2d left;
            double tr3 = bb.Length * SlowDownDist * 0.01;

            // Computed once. Each layout adds the release entry only when the list is non-empty,
            // at its own point in the sequence.
            List<int> releaseclamps = ReleaseClamps(sheet, bb);

            // Part in the sheet's bottom-left corner: no cut at all, only a rapid to the corner,
            // the releases, and a suction pick referenced to that corner.
            if (Calc.Equals(bb.Left, sheet.Left) && Calc.Equals(bb.Bottom, sheet.Bottom))
            {
                nc.Add(BCutResult.Rapid(bb.BottomLeft));
                if (releaseclamps.Count>0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                r = new BCutResult();
                double anm;
                List<int> suctions = CalcSuction(sheet, bb.pl, bb.BottomLeft, out anm);
                r.AddPiece(bb.pl, BCutPieceType.SUCTION, ad.ajm.doo(), suctions, anm);
                nc.Add(r);

            }
            else if (Calc.Equals(bb.Left, sheet.Left))
            {
                right = new Point2d(bb.Right + LeadLength, bb.Bottom);
                left = new Point2d(bb.Left - LeadLength, bb.Bottom);
                r = new BCutResult();
                r.AddCut(new Arc2d(right,left,0), NormalSpeed, ad.ajm.dop());
                nc.Add(r);
                nc.Add(BCutResult.CutOff());
                if (releaseclamps.Count > 0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                r = new BCutResult();
                double anm;
                List<int> suctions = CalcSuction(sheet, bb.pl, bb.BottomLeft, out anm);
                r.AddPiece(bb.pl, BCutPieceType.SUCTION, ad.ajm.doq(), suctions,anm);
                nc.Add(r);
            }
           
    
            else if (Calc.Equals(bb.Bottom, sheet.Bottom))
            {

                // On the bottom edge only: the left side is cut as two halves meeting at its
                // middle. The first cut starts at whichever end, top-left or bottom-left, is
                // nearer the last tool position from GetLastPos.
                Point2d safepos = GetLastPos(nc);
                if (safepos.Distance(bb.TopLeft) < safepos.Distance(bb.BottomLeft))
                {
                    // Top start: an arc from the lead point, LeadLength right of and above the
                    // top-left corner, into the corner, then straight down to the middle. The
                    // second cut runs up from LeadLength below the bottom to the same middle
                    // point.
                    right = new Point2d(bb.Left + LeadLength, bb.Top + LeadLength);
                    left = new Point2d(bb.Left, bb.Top);
                    bot = new Point2d(bb.Left, bb.Bottom - LeadLength);
                    Point2d bot4 = new Point2d(bot.x, bot.y + tr3);
                    if (left.Distance(bot) < tr3)
                        bot4 = new Point2d(bot.x, bot.y + left.Distance(bot) * 0.7);
                    Point2d left2 = new Point2d(bb.Left, (bb.Bottom + bb.Top) * 0.5);
                    nc.Add(BCutResult.Rapid(right));
                    if (releaseclamps.Count > 0)
                        nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                    Poly2d poly = new Poly2d();
                    poly.Add(Arc2d.CreateSED(right, left, Math.PI));
                    poly.Add(new Arc2d(left, left2, 0));
                    Poly2d poly2 = new Poly2d();
                    poly2.Add(new Arc2d(bot, left2, 0));
                    r = new BCutResult();
                    r.AddCut(poly, NormalSpeed, ad.ajm.dor());
                    nc.Add(r);
                    nc.Add(BCutResult.CutOff());
                    r = new BCutResult();
                    r.AddCut(poly2, NormalSpeed, ad.ajm.dos());
                    nc.Add(r);
                    nc.Add(BCutResult.CutOff());

                    r = new BCutResult();
                    double anm;
                    // The suction cups are placed relative to poly.End, the middle of the left
                    // side, not the part's corner.
                    List<int> suctions = CalcSuction(sheet, bb.pl, poly.End, out anm);
                    r.AddPiece(bb.pl, BCutPieceType.SUCTION, ad.ajm.dou(), suctions, anm);
                    nc.Add(r);
                }
                else
                {
                    // Bottom start: the first cut runs up from LeadLength below the bottom to the
                    // middle. The second enters at the top-left corner through the same arc
                    // lead-in and runs down to the middle.
                    right = new Point2d(bb.Left + LeadLength, bb.Top + LeadLength);
                    left = new Point2d(bb.Left, bb.Bottom - LeadLength);
                    bot = new Point2d(bb.Left, bb.Top);
                    Point2d bot4 = new Point2d(bot.x, bot.y - tr3);
                    if (left.Distance(bot) < tr3)
                        bot4 = new Point2d(bot.x, bot.y - left.Distance(bot) * 0.7);
                    Point2d left2 = new Point2d(bb.Left, (bb.Bottom + bb.Top) * 0.5);
                    nc.Add(BCutResult.Rapid(left));
                    if (releaseclamps.Count > 0)
                        nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                    Poly2d poly = new Poly2d();
                    poly.Add(new Arc2d(left, left2, 0));

                    Poly2d poly2 = new Poly2d();
                    poly2.Add(Arc2d.CreateSED(right, bot, Math.PI));
                    poly2.Add(new Arc2d(bot, left2, 0));
                    r = new BCutResult();
                    r.AddCut(poly, NormalSpeed, ad.ajm.dor());
                    nc.Add(r);
                    nc.Add(BCutResult.CutOff());
                    r = new BCutResult();
                    r.AddCut(poly2, NormalSpeed, ad.ajm.dos());
                    nc.Add(r);
                    nc.Add(BCutResult.CutOff());

                    r = new BCutResult();
                    double anm;
                    List<int> suctions = CalcSuction(sheet, bb.pl, poly.End, out anm);
                    r.AddPiece(bb.pl, BCutPieceType.SUCTION, ad.ajm.dou(), suctions, anm);
                    nc.Add(r);
                }
            }
            else
            {
                // Interior part: the bottom is cut from LeadLength right of the part to 1 short of
                // the left corner, and an arc rounds the corner to 1 above it. Then come the
                // releases, a cut up to the middle of the left side, a cutoff, and a cut down from
                // a top lead-in to the same middle point.
                r = new BCutResult();
                right = new Point2d(bb.Right + LeadLength, bb.Bottom);
                left = new Point2d(bb.Left, bb.Bottom);
                Point2d left2 = new Point2d(bb.Left + 1, bb.Bottom);
                Point2d left3 = new Point2d(bb.Left, bb.Bottom + 1);
                r.AddCut(new Arc2d(right, left2, 0), NormalSpeed, ad.ajm.dop());
                r.AddCut(Arc2d.CreateSED(left2, left3, Math.PI), NormalSpeed, ad.ajm.dov());
                nc.Add(r);
                if (releaseclamps.Count > 0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                bot = new Point2d(bb.Left, bb.Top);
                Point2d bot2 = new Point2d(bot.x, bot.y - tr3);
                if (left3.Distance(bot) < tr3)
                    bot2 = new Point2d(bot.x, bot.y - left3.Distance(bot) * 0.7);
                Point2d left4 = new Point2d(bb.Left, (bb.Bottom + bb.Top) * 0.5);
                r = new BCutResult();
                Poly2d poly = new Poly2d();
                poly.Add(new Arc2d(left3, left4, 0));
                r.AddCut(poly, NormalSpeed, ad.ajm.dor());
                nc.Add(r);
                nc.Add(BCutResult.CutOff());
                r = new BCutResult();
                Poly2d poly2 = new Poly2d();
                right = new Point2d(bb.Left + LeadLength, bb.Top + LeadLength);
                bot = new Point2d(bb.Left, bb.Top);
                poly2.Add(Arc2d.CreateSED(right, bot, Math.PI));
                poly2.Add(new Arc2d(bot, left4, 0));
                r.AddCut(poly2, NormalSpeed, ad.ajm.dos());
                nc.Add(r);
                nc.Add(BCutResult.CutOff());
                r = new BCutResult();
                double anm;
                List<int> suctions = CalcSuction(sheet, bb.pl, poly.End, out anm);
                r.AddPiece(bb.pl, BCutPieceType.SUCTION, ad.ajm.dow(), suctions,anm);
                nc.Add(r);
            }
            // Every layout ends with this PART record, which CreateNC writes with the part box and
            // Simulate fills.
            r = new BCutResult();
            r.AddPiece(bb.pl, BCutPieceType.PART, bb.orderid + ad.ajm.dox() + bb.ordernr);
            nc.Add(r);
        }

        /// <summary>
        /// Walks back to the most recent entry that has a rapid or cuts, and returns the rapid
        /// target or the end of its last cut. If no entry has either, it returns (0, 0).
        /// </summary>
        Point2d GetLastPos(List<BCutResult> nc)
        {
            Point2d p = new Point2d(0, 0);
            for (int i = nc.Count - 1; i >= 0; i--)
            {
                if (nc[i].rapid != null)
                {
                    return nc[i].rapid;
                }
                else if (nc[i].cut.Count > 0)
                    return nc[i].cut[nc[i].cut.Count - 1].End;
            }
            return p;
        }
        /// <summary>
        /// Releases any clamps below part to be cut as part of the content
        /// </summary>
        List<int> ReleaseClamps(Extents2d sheet, CutExt bb)
        {
            // A clamp is released when its right end is right of the part's left edge and the
            // point 30 above its top falls strictly inside the part's height. Clamp 0 on a sheet
            // with bottom 0 has top 223, so 253 is tested: a part spanning y 200 to 600 releases
            // it, but one starting at 260 does not.
            List<int> releases = new List<int>();
            List<Extents2d> clamps = GetClamps(sheet);
            for (int i = 0; i < clamps.Count; i++)
            {
                if (bb.Left < clamps[i].Right )
                {
                    double cb = clamps[i].Bottom;
                    double ct = clamps[i].Top + 30;
                    if (ct > bb.Bottom && ct < bb.Top)
                        releases.Add(i);
                }
            }
            return releases;
        }

        /// <summary>
        /// Finds suction cups that fit fully inside pl, with the cup column at x = pt.x +
        /// SuctionZero + q. It tries 50 shifts q = 0, ma, 2ma and so on, and returns the first
        /// shift at which at least two cups fit. Failing that, it searches again and accepts one
        /// cup. Failing both, it returns an empty list with q = 0.
        /// </summary>
        public List<int> CalcSuction(Extents2d sheet, Poly2d pl, Point2d pt, out double q)
        {
            Extents2d pb = pl.Extents;
            double sx2 = BCut.SuctionW * 0.5 + BCut.SuctionMargin;
            double sy2 = BCut.SuctionH * 0.5 + BCut.SuctionMargin;

            List<int> suc = new List<int>();
            int nm = 50;
            // Step between shifts. For a 600-wide piece, ma = (600 - 113 - 75) / 50 = 8.24, so the
            // largest shift tried is 49 * 8.24 = 403.76.
            double ma = (pb.Width - BCut.SuctionZero - sx2) / nm;
            for (int i2 = 0; i2 < nm; i2++)
            {
                q = i2 * ma;
                suc.Clear();
                for (int i = 0; i < 23; i++)
                {
                    Point2d arel = new Point2d(pt.x + SuctionZero + q, sheet.Bottom + BCut.SuctionBot + i * BCut.SuctionDist);
                    Point2d c1 = new Point2d(arel.x - sx2, arel.y - sy2);
                    Point2d c2 = new Point2d(arel.x + sx2, arel.y - sy2);
                    Point2d c3 = new Point2d(arel.x + sx2, arel.y + sy2);
                    Point2d c4 = new Point2d(arel.x - sx2, arel.y + sy2);
                    // A cheap vertical test comes before the five containment checks: the cup's
                    // expanded box must overlap the piece's height. A cup counts only when its
                    // centre and all four expanded corners lie inside pl.
                    if (c3.y >= pb.Bottom && c1.y <= pb.Top)
                        if (pl.Contains(arel) && pl.Contains(c1) && pl.Contains(c2) && pl.Contains(c3) && pl.Contains(c4))

                            suc.Add(i + 1);
                }
                if (suc.Count > 1)
                    return suc;
            }
            for (int i2 = 0; i2 < nm; i2++)
            {
                q = i2 * ma;
                suc.Clear();
                for (int i = 0; i < 23; i++)
                {
                    Point2d arel = new Point2d(pt.x + SuctionZero + q, sheet.Bottom + BCut.SuctionBot + i * BCut.SuctionDist);
                    Point2d c1 = new Point2d(arel.x - sx2, arel.y - sy2);
                    Point2d c2 = new Point2d(arel.x + sx2, arel.y - sy2);
                    Point2d c3 = new Point2d(arel.x + sx2, arel.y + sy2);
                    Point2d c4 = new Point2d(arel.x - sx2, arel.y + sy2);
                    if (c3.y >= pb.Bottom && c1.y <= pb.Top)
                        if (pl.Contains(arel) && pl.Contains(c1) && pl.Contains(c2) && pl.Contains(c3) && pl.Contains(c4))

                            suc.Add(i + 1);
                }
                // Second pass: the same search, but a single cup is enough.
                if (suc.Count > 0)
                    return suc;
            }
            q = 0;
            return new List<int>();
        }
        /// <summary>
        /// Cuts a large scrap rectangle using the same four edge layouts as CutPart, with the
        /// rectangle itself as the suction outline. It ends with a LARGE record instead of PART,
        /// and only the bottom and left sides are cut.
        /// </summary>
        void CutScrap(CutExt bb, List<BCutResult> nc, Extents2d sheet)
        {
            BCutResult r;
            Point2d right;
            Point2d bot;
            Point2d left;

            List<int> releaseclamps = ReleaseClamps(sheet, bb);

            if (Calc.Equals(bb.Left, sheet.Left) && Calc.Equals(bb.Bottom, sheet.Bottom))
            {
                nc.Add(BCutResult.Rapid(bb.BottomLeft));
                if (releaseclamps.Count > 0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                r = new BCutResult();
                double anm;
                List<int> suctions = CalcSuction(sheet, bb.ToPoly(), bb.BottomLeft, out anm);
                r.AddPiece(bb.ToPoly(), BCutPieceType.SUCTION, ad.ajm.doy(),  suctions,anm);
                nc.Add(r);

            }
            else if (Calc.Equals(bb.Left, sheet.Left))
            {
                right = new Point2d(bb.Right + LeadLength, bb.Bottom);
                left = new Point2d(bb.Left - LeadLength, bb.Bottom);
                r = new BCutResult();
                r.AddCut(new Arc2d(right, left, 0), NormalSpeed, ad.ajm.doz());
                nc.Add(r);
                nc.Add(BCutResult.CutOff());
                if (releaseclamps.Count > 0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                r = new BCutResult();
                double anm;
                List<int> suctions = CalcSuction(sheet, bb.ToPoly(), bb.BottomLeft, out anm);
                r.AddPiece(bb.ToPoly(), BCutPieceType.SUCTION, ad.ajm.dpa(), suctions,anm);
                nc.Add(r);
            }
            else if (Calc.Equals(bb.Bottom, sheet.Bottom))
            {
                // On the bottom edge: one cut up the whole left side from LeadLength below the
                // bottom, then an arc toward the point LeadLength right of and above the top
                // corner.
                left = new Point2d(bb.Left, bb.Bottom - LeadLength);
                bot = new Point2d(bb.Left, bb.Top);
                nc.Add(BCutResult.Rapid(left));
                if (releaseclamps.Count > 0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                Poly2d poly = new Poly2d();
                poly.Add(new Arc2d(left, bot, 0));
                poly.Add(Arc2d.CreateSED(poly.End, new Point2d(poly.End.x + LeadLength, poly.End.y + LeadLength), Math.PI * 0.5));
                r = new BCutResult();
                r.AddCut(poly, NormalSpeed, ad.ajm.dpb());
                nc.Add(r);
                nc.Add(BCutResult.CutOff());
                r = new BCutResult();
                double anm;
                List<int> suctions = CalcSuction(sheet, bb.ToPoly(), poly.End, out anm);
                r.AddPiece(bb.ToPoly(), BCutPieceType.SUCTION, ad.ajm.dpc(), suctions,anm);
                nc.Add(r);
            }
            else
            {

                // Interior: a bottom cut with the rounded corner as in CutPart, then the releases,
                // then one upward left-side cut with the same lead-out arc. Here the left side is
                // not split into halves.
                r = new BCutResult();
                right = new Point2d(bb.Right + LeadLength, bb.Bottom);
                left = new Point2d(bb.Left, bb.Bottom);
                Point2d left2 = new Point2d(bb.Left + 1, bb.Bottom);
                Point2d left3 = new Point2d(bb.Left, bb.Bottom + 1);
                r.AddCut(new Arc2d(right, left2, 0), NormalSpeed, ad.ajm.doz());
                r.AddCut(Arc2d.CreateSED(left2, left3, Math.PI), NormalSpeed, ad.ajm.dov());
                nc.Add(r);
                if (releaseclamps.Count > 0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));

                bot = new Point2d(bb.Left, bb.Top);
                r = new BCutResult();
                Poly2d poly = new Poly2d();
                poly.Add(new Arc2d(left3, bot, 0));
                poly.Add(Arc2d.CreateSED(poly.End, new Point2d(poly.End.x + LeadLength, poly.End.y + LeadLength), Math.PI * 0.5));
                r.AddCut(poly, NormalSpeed, ad.ajm.dpb());
                nc.Add(r);
                nc.Add(BCutResult.CutOff());
                r = new BCutResult();

                double anm;
                List<int> suctions = CalcSuction(sheet, bb.ToPoly(), poly.End, out anm);
                r.AddPiece(bb.ToPoly(), BCutPieceType.SUCTION, ad.ajm.dpd(), suctions, anm);
                nc.Add(r);
            }
            // Every layout ends with this LARGE record.
            r = new BCutResult();
            r.AddPiece(bb.ToPoly(), BCutPieceType.LARGE, ad.ajm.dpe());
            nc.Add(r);
        }

        /// <summary>
        /// CUTHOR_FLAG: will cut a long horizontal sheet that can be up to 2 meters wide.
        /// Will do this by cutting off a flag of 200 mm (WasteWidth) and scrap on the period from. If ending at edge use dropoff flag, if not a left scrap flag.
        /// All parts are assumed to have one edge at the bottom.
        /// </summary>
        void CutHorFlag(CutExt bb, List<BCutResult> nc, Extents2d sheet)
        {
            // Column count and width: a 900-wide strip with WasteWidth 200 gives ceil(4.5) = 5
            // columns of 180.
            int parts = (int)Math.Ceiling(bb.Width / WasteWidth);
            double width = bb.Width / parts;

            List<int> releaseclamps = ReleaseClamps(sheet, bb);

            // Raises the instance's LeadLength for this call and all later calls.
            if (LeadLength < 3) LeadLength = 3;
            // Vertical cuts at the inner column boundaries, left to right, at x = bb.Left + (i +
            // 1) * width. With 5 columns of 180 they fall at 180, 360, 540 and 720 from the left.
            // Each cut stops 0.2 above the bottom.
            for (int i = 0; i < parts - 1; i++)
            {
                double x = bb.Left + i * width + width;
                BCutResult r = new BCutResult();
                Point2d right = new Point2d(x, bb.Top + LeadLength);
                Point2d bot = new Point2d(x, bb.Bottom + 0.2);
                Point2d left;
                // Below 10 high: one straight cut. Above 40: fast down to 30 above the bottom,
                // then an arc ending 30 to the left at 0.2 above the bottom. In between: fast down
                // to 3 above the bottom, then normal speed to 0.2.
                if (bb.Height < 10)
                {
                    r.AddCut(new Arc2d(right, bot, 0), NormalSpeed, ad.ajm.dpf());
                    nc.Add(r);
                }
                else
                    if (bb.Height > 40)
                {
                    left = new Point2d(x, bb.Bottom + 30);
                    Point2d bot3 = new Point2d(x - 30, bb.Bottom + 0.2);

                    r.AddCut(new Arc2d(right, left, 0), HighSpeed, ad.ajm.dkb());
                    r.AddCut(Arc2d.CreateSED(left, bot3, Math.PI * 1.5), NormalSpeed, ad.ajm.dkb());
                    nc.Add(r);
                }
                else
                {
                    left = new Point2d(x, bb.Bottom + 3);
                    r.AddCut(new Arc2d(right, left, 0), HighSpeed, ad.ajm.dpf());
                    r.AddCut(new Arc2d(left, bot, 0), NormalSpeed, ad.ajm.dpf());
                    nc.Add(r);

                }
                // Each column cut is followed by scrap mode on and a cutoff, so CreateNC writes
                // the scrap variant of the cutoff line.
                nc.Add(BCutResult.Scrapmode(true));
                nc.Add(BCutResult.CutOff());
            }
            double xend = bb.Left;
            // If the strip starts at the sheet's left edge, within 0.0001, one bottom cut running
            // past both ends is enough. Otherwise the bottom is cut with a rounded left corner,
            // and the left side is cut by ScrapXCut from that corner to the top-left.
            if (xend< sheet.Left + 0.0001)
            {
                BCutResult r = new BCutResult();
                Point2d right = new Point2d(bb.Right + LeadLength, bb.Bottom);
                Point2d left = new Point2d(bb.Left - LeadLength, bb.Bottom);
                r.AddCut(new Arc2d(right, left, 0), NormalSpeed, ad.ajm.dkb());
                nc.Add(r);
            }
            else
            {
                BCutResult r = new BCutResult();
                Point2d right = new Point2d(bb.Right + LeadLength, bb.Bottom);
                Point2d left = new Point2d(bb.Left + 1, bb.Bottom);
                Point2d bot = new Point2d(bb.Left, bb.Bottom + 1);
                r.AddCut(new Arc2d(right, left, 0), NormalSpeed, ad.ajm.dkb());
                r.AddCut(Arc2d.CreateSED(left, bot, Math.PI), NormalSpeed, ad.ajm.dkb());
                nc.Add(r);

           Point2d ptt;
                nc.Add(ScrapXCut(bot, bb.TopLeft, out ptt, false, 3, 50, 1, 30));
            }
            // Scrap mode is switched off before the last cutoff, so that cutoff gets the normal
            // line.
            nc.Add(BCutResult.Scrapmode(false));
            nc.Add(BCutResult.CutOff());
            if (releaseclamps.Count > 0)
                nc.Add(BCutResult.ReleaseClamps(releaseclamps));
            BCutResult large = new BCutResult();
            large.AddPiece(bb.ToPoly(), BCutPieceType.LARGE, ad.ajm.dpg());
            nc.Add(large);
        }

        /// <summary>
        /// CUTHOR: Make horisontal cuts from right with at max width WASTEWIDTH, and also cut off scrap below "\"
        /// </summary>
        void CutHor(CutExt bb, List<BCutResult> nc, Extents2d sheet)
        {
            // Slices right to left, with column count and width as in CutHorFlag. A 500-wide strip
            // with WasteWidth 200 gives 3 columns of about 166.67, whose right sides are at
            // bb.Right, bb.Right - 166.67 and bb.Right - 333.33.
            int parts = (int)Math.Ceiling(bb.Width / WasteWidth);
            double width = bb.Width / parts;

            List<int> releaseclamps = ReleaseClamps(sheet, bb);
            // The top end of the previous column's vertical cut, where the next column's link cut
            // starts.
            Point2d left4 = null;
            for (int i = 0; i < parts; i++)
            {
                double x = bb.Right - i * width;
                // True for the column that reaches the sheet's left edge. That column's bottom cut
                // runs LeadLength past the edge, and it gets no vertical cut.
                bool leftend = Calc.Equals(sheet.Left, x - width);
                BCutResult r = new BCutResult();

                Point2d bot2 = new Point2d(x - width, bb.Bottom);
                if (leftend)
                    bot2 = new Point2d(x - width - LeadLength, bb.Bottom);
                Point2d bot3 = new Point2d(x - width + 1, bb.Bottom);
                Point2d bot4 = new Point2d(x - width, bb.Bottom + 1);
                Point2d right = new Point2d(x + LeadLength, bb.Bottom + LeadLength);
                Point2d bot = new Point2d(x, bb.Bottom);


                // From the second column on, the cut starts at left4 and runs at SuperSpeed along
                // a tangent to a radius-5 circle centred 2 right of and 5 above the column's
                // bottom-right corner. An arc then brings it down to 2 right of that corner, where
                // the bottom cut begins. The first column instead starts with an arc lead-in from
                // LeadLength right of and above its corner.
                if (i > 0)
                {
                    Circle2d circ = new Circle2d(new Point2d(bot.x + 2, bot.y + 5), 5);
                    Point2d tp = circ.TangentPoint(left4, Side.Right);
                    Arc2d arc1 = new Arc2d(left4, tp, 0);
                    Arc2d arc2 = Arc2d.CreateSED(tp, new Point2d(bot.x + 2, bot.y), arc1.EndTangent);
                    r.AddCut(arc1, SuperSpeed, ad.ajm.dph());
                    r.AddCut(arc2, NormalSpeed, ad.ajm.dpj());
                    bot.x = bot.x + 2;
                }
                else r.AddCut(Arc2d.CreateSED(right, bot, Math.PI * 1.5), NormalSpeed, ad.ajm.dpk());

                // Bottom cut to 1 short of the left corner, rounding up to 1 above it, unless this
                // is the leftend column.
                if (!leftend)
                {
                    r.AddCut(new Arc2d(bot, bot3, 0), NormalSpeed, ad.ajm.dpk());
                    r.AddCut(Arc2d.CreateSED(bot3, bot4, Math.PI), NormalSpeed, ad.ajm.dpl());
                }
                else r.AddCut(new Arc2d(bot, bot2, 0), NormalSpeed, ad.ajm.dpk());
                nc.Add(r);


                if (!leftend)
                {
                    Point2d top = new Point2d(x - width, bb.Top);
                    // Keeps the vertical cut at least 7 long, even for very low strips.
                    if (top.y < bot4.y + 7) top.y = bot4.y + 7;
                    // Inner columns get a plain vertical cut to LeadLength above the top. The last
                    // column's left side uses ScrapXCut with high speed off, since the flag passed
                    // is false whenever i == parts - 1.
                    if (i < parts - 1)
                    {
                        r = new BCutResult();
                        r.AddCut(new Arc2d(bot4, new Point2d(top.x, top.y + LeadLength), 0), NormalSpeed, ad.ajm.dpm());
                        nc.Add(r);
                        left4 = new Point2d(top.x, top.y + LeadLength);
                    }
                    else
                    {
                        Point2d t;
                        nc.Add(ScrapXCut(bot4, top, out t, !(i == parts - 1), 3, 50, 1, 30));
                    }
                }

                // Clamps are released only once, after the last column's cuts.
                if (i == parts - 1 && releaseclamps.Count > 0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                // Each column becomes its own SMALL record. There is no cutoff between columns,
                // only one after all of them.
                bot2 = new Point2d(x - width, bb.Bottom);
                Extents2d ext = new Extents2d(bot2, new Point2d(x, bb.Top));
                r = new BCutResult();
                r.AddPiece(ext.ToPoly(), BCutPieceType.SMALL, ad.ajm.dpn());
                nc.Add(r);
            }
            nc.Add(BCutResult.CutOff());
            BCutResult large = new BCutResult();
            large.AddPiece(bb.ToPoly(), BCutPieceType.LARGE, ad.ajm.dpg());
            nc.Add(large);
        }

        void CutHorOLD(CutExt bb, List<BCutResult> nc, Extents2d sheet)
        {
            // Column slicing like CutHor, with these differences. When the strip sits on the sheet
            // bottom, no bottom cut is made and the vertical cuts start LeadLength below the
            // bottom. Every column gets its own cutoff, and for strips lower than 1.5 the corner
            // round shrinks to half the height.
            int parts = (int)Math.Ceiling(bb.Width / WasteWidth);
            double width = bb.Width / parts;

            List<int> releaseclamps = ReleaseClamps(sheet, bb);
            bool isbot = Calc.Equals(bb.Bottom, sheet.Bottom);
            for (int i = 0; i < parts; i++)
            {
                double x = bb.Right - i * width;
                bool leftend = Calc.Equals(sheet.Left, x - width);
                BCutResult r = new BCutResult();

                Point2d bot2 = new Point2d(x - width, bb.Bottom);
                Point2d bot3 = new Point2d(x - width + 1, bb.Bottom);
                Point2d bot4 = new Point2d(x - width, bb.Bottom + 1);
                if (bb.Height < 1.5) { bot3 = new Point2d(x - width + bb.Height * 0.5, bb.Bottom); bot4 = new Point2d(x - width, bb.Bottom + bb.Height * 0.5); };
                if (leftend)
                    bot2 = new Point2d(x - width - LeadLength, bb.Bottom);
                if (isbot == false)
                {
                    Point2d right = new Point2d(x + LeadLength, bb.Bottom + LeadLength);
                    Point2d bot = new Point2d(x, bb.Bottom);

                    r.AddCut(Arc2d.CreateSED(right, bot, Math.PI * 1.5), NormalSpeed, ad.ajm.dpk());
                    if (!leftend)
                    {
                        r.AddCut(new Arc2d(bot, bot3, 0), NormalSpeed, ad.ajm.dpk());
                        r.AddCut(Arc2d.CreateSED(bot3, bot4, Math.PI), NormalSpeed, ad.ajm.dpl());
                    }
                    else r.AddCut(new Arc2d(bot, bot2, 0), NormalSpeed, ad.ajm.dpk());
                    nc.Add(r);
                }

                if (!leftend)
                {
                    Point2d top = new Point2d(x - width, bb.Top);
                    if (isbot == true)
                        bot2 = new Point2d(x - width, bb.Bottom - LeadLength);

                    if (i < parts - 1)
                    {
                        r = new BCutResult();

                        if (isbot == false)
                            r.AddCut(new Arc2d(bot4, new Point2d(top.x, top.y + LeadLength), 0), NormalSpeed, ad.ajm.dpm());
                        else
                            r.AddCut(new Arc2d(bot2, new Point2d(top.x, top.y + LeadLength), 0), NormalSpeed, ad.ajm.dpm());
                        nc.Add(r);
                    }
                    else
                    {
                        Point2d ptt;

                        if (isbot == false)
                            nc.Add(ScrapXCut(bot4, top, out ptt, !(i == parts - 1), 3, 50, 1, 30));
                        else
                            nc.Add(ScrapXCut(bot2, top, out ptt, !(i == parts - 1), 3, 50, 1, 30));
                    }
                }
                nc.Add(BCutResult.CutOff());
                if (i == parts - 1 && releaseclamps.Count > 0)
                    nc.Add(BCutResult.ReleaseClamps(releaseclamps));
                bot2 = new Point2d(x - width, bb.Bottom);
                Extents2d ext = new Extents2d(bot2, new Point2d(x, bb.Top));
                r = new BCutResult();
                r.AddPiece(ext.ToPoly(), BCutPieceType.SMALL, ad.ajm.dpn());
                nc.Add(r);
            }
            BCutResult large = new BCutResult();
            large.AddPiece(bb.ToPoly(), BCutPieceType.LARGE, ad.ajm.dpg());
            nc.Add(large);
        }

        /// <summary>
        /// CUTVER_FLAG: will cut a long vertical sheet that can be up to 3 meters tall.
        /// Will do this by cutting off a flag of WASTEHEIGHT and scrap on the period from. If ending at edge use dropoff flag, if not a lower scrap flag.
        /// All parts are assumed to have one edge at the left.
        /// </summary>
        void CutVerFlag(CutExt bb, List<BCutResult> nc, Extents2d sheet)
        {
            // Raises LeadLength as CutHorFlag does. Band count and height: an 800-high strip with
            // WasteHeight 300 gives 3 bands of about 266.67.
            if (LeadLength < 3) LeadLength = 3;
            int parts = (int)Math.Ceiling(bb.Height / WasteHeight);
            double height = bb.Height / parts;

            // Horizontal cuts at the inner band boundaries, from the top down, each running from
            // LeadLength right of the strip to 0.2 right of its left side. The three width cases
            // mirror CutHorFlag, and in the wide case the arc ends 30 above the cut.
            for (int i = 0; i < parts - 1; i++)
            {
                double y = bb.Top - i * height - height;
                BCutResult r = new BCutResult();
                Point2d bot = new Point2d(bb.Right + LeadLength, y);
                Point2d right = new Point2d(bb.Left + 0.2, y);
                Point2d left;
                if (bb.Width < 10)
                {
                    r.AddCut(new Arc2d(bot, right, 0), NormalSpeed, ad.ajm.dpo());
                    nc.Add(r);
                }
                else
                    if (bb.Width > 40)
                {
                    left = new Point2d(bb.Left + 30, y);
                    Point2d right3 = new Point2d(bb.Left + 0.2, y + 30);
                    r.AddCut(new Arc2d(bot, left, 0), HighSpeed, ad.ajm.dpo());
                    r.AddCut(Arc2d.CreateSED(left, right3, Math.PI), NormalSpeed, ad.ajm.dkb());
                    nc.Add(r);
                }
                else
                {
                    left = new Point2d(bb.Left + 3, y);
                    r.AddCut(new Arc2d(bot, left, 0), HighSpeed, ad.ajm.dpo());
                    r.AddCut(new Arc2d(left, right, 0), NormalSpeed, ad.ajm.dpo());
                    nc.Add(r);
                }
                nc.Add(BCutResult.Scrapmode(true));
                nc.Add(BCutResult.CutOff());
            }
            // If the strip reaches the sheet bottom, only the left side is cut, by ScrapXCut from
            // LeadLength below the bottom to the top-left. Otherwise the bottom is first cut with
            // a rounded corner.
            double yend = bb.Bottom;
            if (yend < sheet.Bottom + 0.0001)
            {
                Point2d left = new Point2d(bb.Left, yend - LeadLength);
                Point2d ptt;
                nc.Add(ScrapXCut(left, bb.TopLeft, out ptt, false, 3, 50, 1, 30));
            }
            else
            {
                BCutResult r = new BCutResult();
                Point2d bot = new Point2d(bb.Right + LeadLength, yend);
                Point2d right = new Point2d(bb.Left + 1, yend);
                Point2d left = new Point2d(bb.Left, yend + 1);
                r.AddCut(new Arc2d(bot, right, 0), NormalSpeed, ad.ajm.dkb());
                r.AddCut(Arc2d.CreateSED(right, left, Math.PI), NormalSpeed, ad.ajm.dpo());
                nc.Add(r);

                Point2d ptt2;
                nc.Add(ScrapXCut(left, bb.TopLeft, out ptt2, false, 3, 50, 1, 30));
            }
            nc.Add(BCutResult.Scrapmode(false));
            nc.Add(BCutResult.CutOff());
            BCutResult large = new BCutResult();
            large.AddPiece(bb.ToPoly(), BCutPieceType.LARGE, ad.ajm.dpg());
            nc.Add(large);
        }

        void CutVer(CutExt bb, List<BCutResult> nc, Extents2d sheet)
        {
            // Slices top down into bands as CutVerFlag does. Each band is cut loose along its
            // bottom and up its left side, and bands are linked through lastpos, the end point
            // returned by the previous band's ScrapXCut.
            if (LeadLength < 3) LeadLength = 3;
            int parts = (int)Math.Ceiling(bb.Height / WasteHeight);
            double height = bb.Height / parts;

            Point2d lastpos = null;
            for (int i = 0; i < parts; i++)
            {
                // Band bottom y. With Top 800 and 3 bands of 266.67, the bands end at 533.33,
                // 266.67 and 0.
                double y = bb.Top - i * height - height;
                bool isbot = Calc.Equals(y, sheet.Bottom);
                BCutResult r = new BCutResult();
                Point2d bot = new Point2d(bb.Right + LeadLength, y);
                Point2d bot2 = new Point2d(bb.Left, y);
                Point2d right = new Point2d(bb.Left + 1, y);
                Point2d left = new Point2d(bb.Left, y + 1);

                if (isbot == false)
                {
                    // Link from the previous band's end up to 5 above this band's top, LeadLength
                    // right of the strip, then down to the cut start, both at SuperSpeed.
                    if (lastpos != null)
                    {
                        r.AddCut(new Arc2d(lastpos, new Point2d(bot.x, bot.y + 5 + height), 0), SuperSpeed, ad.ajm.dpp());
                        r.AddCut(new Arc2d(new Point2d(bot.x, bot.y + 5 + height), bot, 0), SuperSpeed, ad.ajm.dpp());
                    }
                    // Narrow strips and the last band are cut at normal speed throughout.
                    // Otherwise the run up to LeadLength from the left side is at HighSpeed.
                    if (bb.Width < 10 || i == parts - 1)
                    {
                        r.AddCut(new Arc2d(bot, right, 0), NormalSpeed, ad.ajm.dpo());
                        r.AddCut(Arc2d.CreateSED(right, left, Math.PI), NormalSpeed, ad.ajm.dpl());
                        nc.Add(r);
                    }
                    else
                    {
                        Point2d left2 = new Point2d(bb.Left + LeadLength, y);
                        r.AddCut(new Arc2d(bot, left2, 0), HighSpeed, ad.ajm.dkb());
                        r.AddCut(new Arc2d(left2, right, 0), NormalSpeed, ad.ajm.dpo());
                        r.AddCut(Arc2d.CreateSED(right, left, Math.PI), NormalSpeed, ad.ajm.dpo());
                        nc.Add(r);
                    }
                }
                // A band whose bottom lies on the sheet bottom gets no bottom cut. When a link
                // exists, the tool travels at HighSpeed around and under the band to LeadLength
                // below the left corner, where ScrapXCut then cuts the left side.
                if (isbot)
                {
                    if (lastpos != null)
                    {
                        r.AddCut(new Arc2d(lastpos, new Point2d(bot.x, bot.y + 5 + height), 0), HighSpeed, ad.ajm.dkb());
                        r.AddCut(new Arc2d(new Point2d(bot.x, bot.y + 5 + height), new Point2d(bot.x, y - LeadLength), 0), HighSpeed, ad.ajm.dkb());
                        r.AddCut(new Arc2d(new Point2d(bot.x, y - LeadLength), new Point2d(bb.Left, y - LeadLength), 0), HighSpeed, ad.ajm.dkb());
                        nc.Add(r);
                    }
                    // Overwrites lastpos with this ScrapXCut's end point, for the next band's
                    // link.
                    nc.Add(ScrapXCut(new Point2d(bb.Left, y - LeadLength), new Point2d(bb.Left, y + height), out lastpos, false, 3, 50, 1, 30));

                }
                else
                {

                    nc.Add(ScrapXCut(left, new Point2d(bb.Left, y + height), out lastpos, false, 3, 50, 1, 30));
                }
                // Each band becomes a SMALL record. One cutoff and a LARGE record close the strip.
                Extents2d ext = new Extents2d(new Point2d(bb.Left, y), new Point2d(bb.Right, y + height));
                r = new BCutResult();
                r.AddPiece(ext.ToPoly(), BCutPieceType.SMALL, ad.ajm.dpq());
                nc.Add(r);
            }
            nc.Add(BCutResult.CutOff());
            BCutResult large = new BCutResult();
            large.AddPiece(bb.ToPoly(), BCutPieceType.LARGE, ad.ajm.dpg());
            nc.Add(large);
        }

        void CutVerOld(CutExt bb, List<BCutResult> nc, Extents2d sheet)
        {
            // Band slicing like CutVer, but without link cuts. When the strip's left edge is on
            // the sheet's left, the horizontal cuts run LeadLength past it and no left-side cut is
            // made. Every band gets its own cutoff.
            if (LeadLength < 3) LeadLength = 3;
            int parts = (int)Math.Ceiling(bb.Height / WasteHeight);
            double height = bb.Height / parts;
            bool isend = Calc.Equals(bb.Left, sheet.Left);

            for (int i = 0; i < parts; i++)
            {
                double y = bb.Top - i * height - height;
                bool isbot = Calc.Equals(y, sheet.Bottom);
                BCutResult r = new BCutResult();
                Point2d bot = new Point2d(bb.Right + LeadLength, y);
                Point2d bot2 = new Point2d(bb.Left, y);
                Point2d right = new Point2d(bb.Left + 1, y);
                Point2d left = new Point2d(bb.Left, y + 1);

                if (isbot == false)
                {
                    if (isend)
                        bot2 = new Point2d(bb.Left, y - LeadLength);
                    if (bb.Width < 10 || i == parts - 1)
                    {
                        if (isend)
                            r.AddCut(new Arc2d(bot, bot2, 0), NormalSpeed, ad.ajm.dpo());
                        else
                        {
                            r.AddCut(new Arc2d(bot, right, 0), NormalSpeed, ad.ajm.dpo());
                            r.AddCut(Arc2d.CreateSED(right, left, Math.PI), NormalSpeed, ad.ajm.dpl());
                        }
                        nc.Add(r);
                    }
                    else
                    {
                        Point2d left2 = new Point2d(bb.Left + LeadLength, y);
                        r.AddCut(new Arc2d(bot, left2, 0), HighSpeed, ad.ajm.dkb());
                        if (isend)
                            r.AddCut(new Arc2d(left2, bot2, 0), NormalSpeed, ad.ajm.dpo());
                        else
                        {
                            r.AddCut(new Arc2d(left2, right, 0), NormalSpeed, ad.ajm.dpo());
                            r.AddCut(Arc2d.CreateSED(right, left, Math.PI), NormalSpeed, ad.ajm.dpo());
                        }
                        nc.Add(r);
                    }
                }

                if (isend == false)
                {
                    Point2d ptt;
                    if (isbot)
                        nc.Add(ScrapXCut(new Point2d(bb.Left, y - LeadLength), new Point2d(bb.Left, y + height), out ptt, false, 3, 50, 1, 30));
                    else
                        nc.Add(ScrapXCut(left, new Point2d(bb.Left, y + height), out ptt, false, 3, 50, 1, 30));
                }
                nc.Add(BCutResult.CutOff());

                Extents2d ext = new Extents2d(new Point2d(bb.Left, y), new Point2d(bb.Right, y + height));
                r = new BCutResult();
                r.AddPiece(ext.ToPoly(), BCutPieceType.SMALL, ad.ajm.dpq());
                nc.Add(r);
            }
            BCutResult large = new BCutResult();
            large.AddPiece(bb.ToPoly(), BCutPieceType.LARGE, ad.ajm.dpg());
            nc.Add(large);
        }

        public BCutResult ScrapXCutOLD(Point2d p1, Point2d p2, bool usehighspeed, double dy, double dist = 50, double radius = 1, double angle_deg = 30)
        {
            // Line-only form of the scrap cut. It cuts from p1 toward p2, stops dist short, turns
            // by angle_deg on a radius arc, and runs a ray out to p2's height. It then crosses to
            // p2 and returns to the turn point, with fillets where the offset lines meet. A rise
            // under 2 is cut as one straight line.
            double angle = angle_deg * Math.PI / 180;
            BCutResult res = new BCutResult();
            if (Math.Abs(p2.y - p1.y) < 2)
            {
                res.AddCut(new Arc2d(p1, p2, 0), NormalSpeed, ad.ajm.dpr());
                return res;
            }
            double len = p1.Distance(p2);
            if (len <= 10)
                usehighspeed = false;
            bool up = p2.y > p1.y;
            double side = up ? 1 : -1;
            Direction dir = up ? Direction.CW : Direction.CCW;
            double back = Math.Min(dist, len - radius);
            Point2d turnpt = p2.Polar(p2.Angle(p1), back);
            Point2d center = turnpt.Polar(p1.Angle(p2) - Math.PI * 0.5 * side, radius);
            Arc2d leadout = Arc2d.CreateCSE(center, turnpt, new Point2d(center.x + radius, center.y), dir);
            Arc2d turn = Arc2d.CreateCSA(center, turnpt, angle, up ? Direction.CCW : Direction.CW);
            Line2d ray = new Line2d(turn.End, turn.End.Polar(turn.EndTangent, 1));
            Point2d ip;
            if (!Intersect2d.LineLine(ray, new Line2d(p2, p2.Polar(0, 1)), out ip))
            {
                res.AddCut(new Arc2d(p1, p2, 0), NormalSpeed, ad.ajm.dps());
                return res;
            }
            ray.End = new Point2d(ip);
            Poly2d path = new Poly2d();
            path.Add(new Line2d(p1, turnpt));
            path.Add(turn);
            Line2d across = new Line2d(ray.End, p2);
            Line2d off1 = ray.Offset(-radius * side);
            Line2d off2 = across.Offset(-radius * side);
            if (Intersect2d.SegmentSegment(off1, off2, out ip))
            {
                Point2d fs = ray.ClosestPoint(ip);
                Point2d fe = across.ClosestPoint(ip);
                Arc2d fillet = Arc2d.CreateCSE(ip, fs, fe, dir);
                ray.End = new Point2d(fillet.Start);
                across.Start = new Point2d(fillet.End);
                path.Add(ray);
                path.Add(fillet);
            }
            else
                path.Add(ray);
            Line2d ret = new Line2d(p2, turnpt);
            Line2d off3 = across.Offset(-radius * side);
            off2 = ret.Offset(-radius * side);
            if (Intersect2d.SegmentSegment(off3, off2, out ip))
            {
                Point2d fs = across.ClosestPoint(ip);
                Point2d fe = ret.ClosestPoint(ip);
                Arc2d fillet = Arc2d.CreateCSE(ip, fs, fe, dir);
                across.End = new Point2d(fillet.Start);
                ret.Start = new Point2d(fillet.End);
                path.Add(across);
                path.Add(fillet);
            }
            else
                path.Add(across);
            path.Add(ret);
            path.Add(leadout);

            // Speed split works as in ScrapXCut.
            double done = 0;
            bool high = false;
            foreach (Arc2d seg in path)
            {
                double seglen = seg.Length;
                if (usehighspeed && done + seglen > dy)
                {
                    if (seglen > dy * 2)
                    {
                        Arc2d first, second;
                        seg.Split(dy / seglen, out first, out second);
                        res.AddCut(first, NormalSpeed, ad.ajm.dkb());
                        res.AddCut(second, HighSpeed, ad.ajm.dkb());
                        high = true;
                        usehighspeed = false;
                        continue;
                    }
                    high = true;
                }
                res.AddCut(seg, high ? HighSpeed : NormalSpeed, ad.ajm.dkb());
                done += seglen;
            }
            res.AddInfo(ad.ajm.dpt());
            return res;
        }

        /// <summary>
        /// Wraps the straight line from p1 to p2 in a two-point polyline.
        /// </summary>
        public BCutResult ScrapXCut(Point2d p1, Point2d p2, out Point2d lastpt, bool usehighspeed, double dy = 3, double dist = 50, double radius = 1, double angle_deg = 30)
        {
            Poly2d poly = new Poly2d();
            poly.Add(p1);
            poly.Add(p2);
            return ScrapXCut(poly, usehighspeed, out lastpt, dy, dist, radius, angle_deg);
        }

        /// <summary>
        /// Cuts along poly to a turn point back from its end, then runs a diagonal out to the end's
        /// height, hooks back into the end, and retraces the last stretch in reverse before a
        /// lead-out arc. lastpt returns the lead-out end, which CutVer uses to link bands. In the
        /// short or flat cases poly is cut as given, and lastpt is the end of its last segment.
        /// </summary>
        public BCutResult ScrapXCut(Poly2d poly, bool usehighspeed, out Point2d lastpt, double dy = 3, double dist = 50, double radius = 1, double angle_deg = 30)
        {
            lastpt = new Point2d();
            Point2d end = poly.End;
            BCutResult res = new BCutResult();
            double len = poly.Length;
            if (len <= 10)
                usehighspeed = false;
            // back is how far before the end the turn is made. For a 300-long vertical line from
            // (0, 0) with dist 50 and radius 1, back = min(50, 298) = 50, so turnpt is (0, 250).
            double back = Math.Min(dist, len - 2 * radius);
            double tangent;
            Point2d turnpt = poly.Eval(1 - back / len, out tangent);
            // An end within 2 in y of the turn point, or a polyline under 2 long, is cut as given.
            if (Math.Abs(end.y - turnpt.y) < 2 || poly.Length < 2)
            {
                foreach (Arc2d seg in poly)
                {
                    res.AddCut(seg, NormalSpeed, ad.ajm.dpr());
                    lastpt = seg.End;
                }
                return res;
            }
            // The lead-out arc turns to the right of the travel direction, around a centre one
            // radius away. In the example the centre is (1, 250).
            Point2d center = turnpt.Polar(tangent - Math.PI * 0.5, radius);
            Arc2d leadout = Arc2d.CreateCSE(center, turnpt, center.Polar(tangent - Math.PI, radius), Direction.CW);
            // The diagonal aims at a point half of back to the right of the end and is extended to
            // the end's height. From (0, 250) toward (25, 300), this gives ip = (25, 300).
            Point2d target = new Point2d(end.x + back * 0.5, end.y);
            double angle = turnpt.Angle(target);
            Line2d ray = new Line2d(turnpt, turnpt.Polar(angle, 1));
            Point2d ip;
            if (!Intersect2d.LineLine(ray, new Line2d(end, end.Polar(0, 1)), out ip))
            {
                foreach (Arc2d seg in poly)
                {
                    res.AddCut(seg, NormalSpeed, ad.ajm.dps());
                    lastpt = seg.End;
                }
                return res;
            }
            ray.End = new Point2d(ip);
            // If the diagonal lands less than three radii right of the end, there is no room for
            // the hook, and poly is cut as given.
            if (ray.End.x < end.x + radius * 3)
            {
                foreach (Arc2d seg in poly)
                {
                    res.AddCut(seg, NormalSpeed, ad.ajm.dps());
                    lastpt = seg.End;
                }
                return res;
            }
            // halves[0] runs up to the turn point and halves[1] from there to the end. halves[1]
            // is reversed before it is appended, so the path retraces it back to the turn point.
            List<Poly2d> halves = poly.Split(new double[] { 1 - back / len });
            Poly2d path = halves[0];
            path.Add(ray);
            // The hook arc is created from the end toward ray.End using the last edge's end
            // tangent. Its end is moved to the point 45 degrees around its centre from its start,
            // and the arc is reversed so it finishes at the end point.
            Arc2d hook = Arc2d.CreateSED(end, ray.End, poly.Arc(poly.EdgeCount - 1).EndTangent);
            Point2d hookend = hook.Center.Polar(hook.Center.Angle(hook.Start) - Math.PI * 0.25, hook.Radius);
            hook.SetEnd(hookend);
            hook.Reverse();
            path.Add(hook);
            halves[1].Reverse();
            path.Add(halves[1], false);
            path.Add(leadout);
            lastpt = leadout.End;

            // With usehighspeed set, the path runs at NormalSpeed until the accumulated length
            // passes dy, then at HighSpeed. A segment that crosses that mark and is longer than 2
            // * dy is split at dy / seglen of its own length. With dy 3, a first segment of 250
            // gets 3 at normal speed and 247 at high speed.
            double done = 0;
            bool high = false;
            foreach (Arc2d seg in path)
            {
                double seglen = seg.Length;
                if (usehighspeed && done + seglen > dy)
                {
                    if (seglen > dy * 2)
                    {
                        Arc2d first, second;
                        seg.Split(dy / seglen, out first, out second);
                        res.AddCut(first, NormalSpeed, ad.ajm.dkb());
                        res.AddCut(second, HighSpeed, ad.ajm.dkb());
                        high = true;
                        usehighspeed = false;
                        continue;
                    }
                    high = true;
                }
                res.AddCut(seg, high ? HighSpeed : NormalSpeed, ad.ajm.dkb());
                done += seglen;
            }
            res.AddInfo(ad.ajm.dpu());
            return res;
        }

        public BCutResult ScrapXCutOld(Poly2d poly, bool usehighspeed, out Point2d lastpt, double dy = 3, double dist = 50, double radius = 1, double angle_deg = 30)
        {
            // Follows the same steps as ScrapXCut up to the diagonal. Instead of the hook, it
            // rounds the diagonal's end with a radius arc and runs straight to a second arc of
            // radius equal to the rise, centred that distance right of the end point. It then
            // retraces and leads out as ScrapXCut does.
            lastpt = new Point2d();
            Point2d end = poly.End;
            BCutResult res = new BCutResult();
            double len = poly.Length;
            if (len <= 10)
                usehighspeed = false;
            double back = Math.Min(dist, len - 2 * radius);
            double tangent;
            Point2d turnpt = poly.Eval(1 - back / len, out tangent);
            if (Math.Abs(end.y - turnpt.y) < 2 || poly.Length < 2)
            {
                foreach (Arc2d seg in poly)
                {
                    res.AddCut(seg, NormalSpeed, ad.ajm.dpr());
                    lastpt = seg.End;
                }
                return res;
            }
            Point2d center = turnpt.Polar(tangent - Math.PI * 0.5, radius);
            Arc2d leadout = Arc2d.CreateCSE(center, turnpt, center.Polar(tangent - Math.PI, radius), Direction.CW);
            Point2d target = new Point2d(end.x + back * 0.5, end.y);
            double angle = turnpt.Angle(target);
            Line2d ray = new Line2d(turnpt, turnpt.Polar(angle, 1));
            Point2d ip;
            if (!Intersect2d.LineLine(ray, new Line2d(end, end.Polar(0, 1)), out ip))
            {
                foreach (Arc2d seg in poly)
                {
                    res.AddCut(seg, NormalSpeed, ad.ajm.dps());
                    lastpt = seg.End;
                }
                return res;
            }
            ray.End = new Point2d(ip);
            if (ray.End.x < end.x + radius * 3)
            {
                foreach (Arc2d seg in poly)
                {
                    res.AddCut(seg, NormalSpeed, ad.ajm.dps());
                    lastpt = seg.End;
                }
                return res;
            }
            List<Poly2d> halves = poly.Split(new double[] { 1 - back / len });
            Poly2d path = halves[0];
            path.Add(ray);
            Point2d rc = ray.End.Polar(ray.Angle + Math.PI * 0.5, radius);
            Arc2d round = Arc2d.CreateCSE(rc, ray.End, rc.Polar(Math.PI * 0.5, radius), Direction.CW);
            path.Add(round);
            double rise = round.Y2 - ray.Y2;
            Point2d bc = new Point2d(end.x + rise, end.y);
            Arc2d into = Arc2d.CreateCSE(bc, new Point2d(bc.x, bc.y + rise), end, Direction.CW);
            path.Add(new Line2d(round.End, into.Start));
            path.Add(into);
            halves[1].Reverse();
            path.Add(halves[1], false);
            path.Add(leadout);
            lastpt = leadout.End;

            double done = 0;
            bool high = false;
            foreach (Arc2d seg in path)
            {
                double seglen = seg.Length;
                if (usehighspeed && done + seglen > dy)
                {
                    if (seglen > dy * 2)
                    {
                        Arc2d first, second;
                        seg.Split(dy / seglen, out first, out second);
                        res.AddCut(first, NormalSpeed, ad.ajm.dkb());
                        res.AddCut(second, HighSpeed, ad.ajm.dkb());
                        high = true;
                        usehighspeed = false;
                        continue;
                    }
                    high = true;
                }
                res.AddCut(seg, high ? HighSpeed : NormalSpeed, ad.ajm.dkb());
                done += seglen;
            }
            res.AddInfo(ad.ajm.dpu());
            return res;
        }


        void MergeScrapVer(List<CutExt> parts)
        {
            // Queue-based merge. Pieces without a Tag pass straight through. A scrap that merges
            // with another goes back to the end of the queue to try again, and one that cannot
            // merge is final. The list is refilled at the end in the order pieces settled.
            List<CutExt> parts2 = new List<CutExt>();
            while (parts.Count > 0)
            {           
                CutExt bb = parts[0];
                parts.RemoveAt(0);
                if (bb.Tag == null)
                {
                    parts2.Add(bb);       
                    continue;
                }
                if (MergeVer(bb, parts))
                    parts.Add(bb);
                else parts2.Add(bb);
            }
            parts.Clear();
            parts.AddRange(parts2);
        }

        bool MergeVer(CutExt bb, List<CutExt> parts)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].Tag != null)
                {
                    // Stacked scraps match when both top corners of one meet both bottom corners
                    // of the other within 1e-6, that is, when their left and right edges are
                    // equal. The neighbour is passed to bb.Append and then removed from the list.
                    if (bb.TopLeft.Distance(parts[i].BottomLeft) < 0.000001 && bb.TopRight.Distance(parts[i].BottomRight) < 0.000001)
                    {
                        bb.Append(parts[i]);
                        parts.RemoveAt(i);
                        return true;
                    }
                    if (bb.BottomLeft.Distance(parts[i].TopLeft) < 0.000001 && bb.BottomRight.Distance(parts[i].TopRight) < 0.000001)
                    {
                        bb.Append(parts[i]);
                        parts.RemoveAt(i);
                        return true;
                    }
                }
            }
            return false;
        }

        bool MergeL(CutExt bb, List<CutExt> parts)
        {
            // Tries each remaining scrap both ways round with DoMergeL and reports the first
            // success. Nothing is removed, because an L merge only moves edges.
            for (int i = 0; i < parts.Count; i++)
            {
                CutExt bb2 = parts[i];
                if (bb2.Tag == null)
                    continue;
                Poly2d poly = bb.ToPoly();
                Poly2d poly2 = bb2.ToPoly();

                if (DoMergeL(bb, bb2) || DoMergeL(bb2, bb))
                    return true;
            }
            return false;
        }
        bool DoMergeL(CutExt bb, CutExt p)
        {
            // Applies when a corner of bb meets a corner of scrap p and p is smaller than bb in
            // both directions across the joint. bb then grows over p's span along their shared
            // side, and p is cut back to the part that sticks out. In the first case, bb 0..50 by
            // 100..200 and p 50..80 by 0..200 share (50, 200), so bb becomes 0..80 by 100..200 and
            // p becomes 50..80 by 0..100. Only the first matching case is applied.
            double tol = 0.000001;
            if (bb.TopRight.Distance(p.TopLeft) < tol &&
                p.Bottom < bb.Bottom && p.Width < bb.Width && p.Width < bb.Height)
            {
                bb.Right = p.Right;
                p.Top = bb.Bottom;
            }

            else if (bb.TopLeft.Distance(p.TopRight) < tol &&
               p.Bottom < bb.Bottom && p.Width < bb.Width && p.Width < bb.Height)
            {
                bb.Left = p.Left;
                p.Top = bb.Bottom;
            }

            else if (bb.BottomRight.Distance(p.BottomLeft) < tol &&
                 p.Top > bb.Top && p.Width < bb.Width && p.Width < bb.Height)
            {
                bb.Right = p.Right;
                p.Bottom = bb.Top;
            }

            else if (bb.BottomLeft.Distance(p.BottomRight) < tol &&
                  p.Top > bb.Top && p.Width < bb.Width && p.Width < bb.Height)
            {
                bb.Left = p.Left;
                p.Bottom = bb.Top;
            }

            else if (bb.TopRight.Distance(p.BottomRight) < tol &&
                p.Left < bb.Left && p.Height < bb.Width && p.Height < bb.Height)
            {
                bb.Top = p.Top;
                p.Right = bb.Left;
            }

            else if (bb.BottomRight.Distance(p.TopRight) < tol &&
                p.Left < bb.Left && p.Height < bb.Width && p.Height < bb.Height)
            {
                bb.Bottom = p.Bottom;
                p.Right = bb.Left;
            }

            else if (bb.TopLeft.Distance(p.BottomLeft) < tol &&
                p.Right > bb.Right && p.Height < bb.Width && p.Height < bb.Height)
            {
                bb.Top = p.Top;
                p.Left = bb.Right;
            }

            else if (bb.BottomLeft.Distance(p.TopLeft) < tol &&
                 p.Right > bb.Right && p.Height < bb.Width && p.Height < bb.Height)
            {
                bb.Bottom = p.Bottom;
                p.Left = bb.Right;
            }

            else
                return false;
            return true;

        }
        void LMerge(List<CutExt> parts)
        {
            // Same queue pattern as MergeScrapVer, using MergeL. A scrap that changed shape is
            // re-queued and tested again.
            List<CutExt> parts2 = new List<CutExt>();
            while (parts.Count > 0)
            {
                CutExt bb = parts[0];
                parts.RemoveAt(0);
                if (bb.Tag == null)
                {
                    parts2.Add(bb);
                    continue;
                }
                if (MergeL(bb, parts))
                    parts.Add(bb);
                else parts2.Add(bb);
            }
            parts.Clear();
            parts.AddRange(parts2);
        }

        void MergeScrapHor(List<CutExt> parts)
        {
            // Same queue pattern as MergeScrapVer, using MergeHor.
            List<CutExt> parts2 = new List<CutExt>();
            while (parts.Count > 0)
            {
                CutExt bb = parts[0];
                parts.RemoveAt(0);
                if (bb.Tag == null)
                {
                    parts2.Add(bb);
                    continue;
                }
                if (MergeHor(bb, parts))
                    parts.Add(bb);
                else parts2.Add(bb);
            }
            parts.Clear();
            parts.AddRange(parts2);
        }

        bool MergeHor(CutExt bb, List<CutExt> parts)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].Tag != null)
                {
                    // Side-by-side scraps match when both right corners of one meet both left
                    // corners of the other, that is, when their top and bottom are equal.
                    if (bb.BottomRight.Distance(parts[i].BottomLeft) < 0.000001 && bb.TopRight.Distance(parts[i].TopLeft) < 0.000001)
                    {
                        bb.Append(parts[i]);
                        parts.RemoveAt(i);
                        return true;
                    }
                    if (bb.BottomLeft.Distance(parts[i].BottomRight) < 0.000001 && bb.TopLeft.Distance(parts[i].TopRight) < 0.000001)
                    {
                        bb.Append(parts[i]);
                        parts.RemoveAt(i);
                        return true;
                    }
                }
            }
            return false;
        }

        void FixCornerScrap(List<CutExt> parts2, Extents2d sheet)
        {
            // Iterates a snapshot, so scraps added by these searches are not revisited here. Each
            // scrap that touches the sheet top starts a right-side search from its right edge.
            List<CutExt> sc = new List<CutExt>(parts2);
            for (int i = 0; i < sc.Count; i++)
                if (sc[i].Tag != null && Calc.Equals(sc[i].Top, sheet.Top))
                    FindScrapRightR(parts2, new Line2d(sc[i].BottomRight, sc[i].TopRight), sheet);

        }

        void FindInternalScrap(List<CutExt> parts, int idx, Extents2d sheet)
        {
            // Searches from the part's right edge toward the sheet's right side.
            Line2d l = new Line2d(parts[idx].BottomRight, parts[idx].TopRight);
            FindScrapRightR(parts, l, sheet);
        }

        void FindTopScrap(List<CutExt> parts, int idx, Extents2d sheet)
        {
            // Adds a scrap from part sh up to the sheet top, unless some piece that overlaps sh
            // horizontally reaches higher; edges that only touch do not count as overlap. Pieces
            // at the same height or lower do not block, so sh itself never does. A zero-height
            // scrap is dropped.
            CutExt sh = parts[idx];
            for (int i = 0; i < parts.Count; i++)
            {
                CutExt p = parts[i];
                if (p.Right <= sh.Left || Calc.Equals(p.Right, sh.Left))
                    continue;
                if (p.Left >= sh.Right || Calc.Equals(p.Left, sh.Right))
                    continue;
                if (p.Top > sh.Top)
                    return;
            }
            CutExt part = new CutExt(sh.Left, sh.Top, sh.Right, sheet.Top);
            part.Tag = 1;
            if (part.Height > 0.000001)
                parts.Add(part);
        }
        void FindRightScrap(List<CutExt> parts, int idx, Extents2d sheet)
        {
            // Mirror of FindTopScrap. It adds a scrap from sh's right edge to the sheet's right
            // side, unless a vertically overlapping piece reaches further right.
            CutExt sh = parts[idx];
            for (int i = 0; i < parts.Count; i++)
            {
                CutExt p = parts[i];
                if (p.Top <= sh.Bottom || Calc.Equals(p.Top, sh.Bottom))
                    continue;
                if (p.Bottom >= sh.Top || Calc.Equals(p.Bottom, sh.Top))
                    continue;
                if (p.Right > sh.Right)
                    return;
            }
            CutExt part = new CutExt(sh.Right, sh.Bottom, sheet.Right, sh.Top);
            part.Tag = 1;
            if (part.Width > 0.000001)
                parts.Add(part);
        }

        void FindScrapRightR(List<CutExt> parts, Line2d l, Extents2d sheet)
        {

            // Splits l, which runs bottom to top, into stretches not covered by left edges lying
            // on it. For each stretch it finds the nearest left edge to the right among pieces
            // overlapping it vertically, adds a scrap filling the gap, and recurses from that
            // edge. The recursion stops when a stretch is already at its nearest edge, which
            // happens at the latest at the sheet's right side.
            List<Line2d> segs = SplitSegRight(l, parts);
            foreach (Line2d seg in segs)
            {
                double x = FindNextLeft(seg, parts, sheet);
                if (Calc.Equals(x, seg.X1))
                    continue;
                Line2d next = new Line2d(x, seg.Y1, x, seg.Y2);
                CutExt part = new CutExt(seg.Start, next.End);
                part.Tag = 1;
                // Scraps thinner than 1e-6 are not added, but the search still continues from
                // their right edge.
                if (part.Height > 0.000001)
                {
                    if (part.Width > 0.000001)
                        parts.Add(part);
                    FindScrapRightR(parts, next, sheet);
                }
            }
            return;
        }

        double FindNextLeft(Line2d seg, List<CutExt> parts, Extents2d sheet)
        {
            // Returns the smallest left x right of seg's x, among pieces overlapping seg's y span;
            // left edges equal to seg's x are excluded. If there is none it returns sheet.Right,
            // with zero serving as the not-found marker.
            double dist = 0;
            foreach (CutExt p in parts)
            {
                if (p.Bottom >= seg.Y2)
                    continue;
                if (p.Top <= seg.Y1)
                    continue;
                if (Calc.Equals(p.Left, seg.X1))
                    continue;
                if (p.Left < seg.X1)
                    continue;
                if (dist == 0 || p.Left < dist)
                    dist = p.Left;
            }
            if (dist == 0)
                dist = sheet.Right;
            return dist;
        }

        List<Line2d> SplitSegRight(Line2d l, List<CutExt> parts)
        {
            // Starts with l as a single segment. For each piece that overlaps it vertically and
            // has its left edge on l's x, it removes that edge's span from every segment, clamped
            // to the segment's ends. Leftovers shorter than 1e-6 are dropped, so a fully covered
            // line returns an empty list.
            List<Line2d> segs = new List<Line2d>();
            segs.Add(new Line2d(l));
            foreach (CutExt p in parts)
            {
                if (p.Bottom >= l.Y2)
                    continue;
                if (p.Top <= l.Y1)
                    continue;
                Line2d pl = new Line2d(p.BottomLeft, p.TopLeft);
                if (Calc.Equals(pl.X1, l.X1))
                {
                    List<Line2d> segs2 = new List<Line2d>();
                    foreach (Line2d original in segs)
                    {
                        if (pl.Y1 >= original.Y2 || pl.Y2 <= original.Y1)
                            segs2.Add(original);
                        else
                        {
                            double x1 = original.Param(pl.Start);
                            double x2 = original.Param(pl.End);
                            if (x1 < 0) x1 = 0;
                            if (x2 > 1) x2 = 1;
                            Point2d p1 = original.Eval(x1);
                            Point2d p2 = original.Eval(x2);
                            Line2d f1 = new Line2d(original.Start, p1);
                            Line2d f2 = new Line2d(p2, original.End);
                            if (f1.Length > 0.000001)
                                segs2.Add(f1);
                            if (f2.Length > 0.000001)
                                segs2.Add(f2);
                        }
                    }
                    segs = segs2;
                }
            }
            return segs;
        }

        int FindNextPart(List<CutExt> parts)
        {
            // Starts from the first piece in the sorted list and scans the following ones while
            // they still reach right of the current candidate's left edge, switching to any with a
            // higher top. Take A (left 400, right 700, top 300), B (left 200, right 500, top 800)
            // and C (right 150). B replaces A, and the scan stops at C because its right side is
            // left of B's left, so B is returned.
            int i = 0;
            for (int i2 = 1; i2 < parts.Count; i2++)
            {
                if (parts[i2].Right < parts[i].Left || Calc.Equals(parts[i2].Right, parts[i].Left)) break;

                if (parts[i2].Top > parts[i].Top)
                    i = i2;
            }
            return i;
        }






    }
}
