/*
 * Holds the cutting tables for one material, machine and cut parameter, with one TVLData per sheet
 * thickness. The file constructor reads text that may be encrypted, stores comment lines and
 * header values, and parses five-field data rows. It then sorts the rows and groups them into
 * TVLData tables, calling Update on each. Save writes comments, header and rows back in a layout
 * that the loader reads. GetTVL answers any thickness from the stored tables by copying,
 * interpolating or extrapolating.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Security.Claims;
using System.Text;

using gn = DALVEREX.Genamo.Point2d;


namespace Cam2d2
{
    using ae = global::ae;
    /// <summary>
    /// Contains cutting data for a material
    /// </summary>
    public class TVLMat
    {
        /// <summary>
        /// One table per distinct thickness. The file loader adds them in ascending thickness, and
        /// GetTVL's early break depends on that order.
        /// </summary>
        public List<TVLData> tvls = new List<TVLData>();

        public string cutpar = ad.ajm.dkb();

        public List<string> comments = new List<string>();
        public string material = ad.ajm.dkb();
        public string machine = ad.ajm.dkb();
        public string fname = ad.ajm.dkb();
        public string password = ad.ajm.dkb();

        /// <summary>
        /// Only stored and copied in this class; nothing here checks it before saving or editing.
        /// </summary>
        public bool isreadonly = false;

        public TVLMat()
        {
        }

        public TVLMat(string cutpar, string material, string machine)
        {
            this.cutpar = cutpar;
            this.material = material;
            this.machine = machine;

        }

        /// <summary>
        /// The tables are cloned through TVLData's copy constructor, so edits to this copy's tables
        /// leave the source's tables unchanged. The comment list is new but holds the same strings.
        /// </summary>
        public TVLMat(TVLMat from)
        {
            this.cutpar = from.cutpar;
            this.material = from.material;
            this.machine = from.machine;
            this.fname = from.fname;

            this.isreadonly = from.isreadonly;
            this.password = from.password;

            foreach (TVLData t in from.tvls)
            {
                tvls.Add(new TVLData(t));
            }

            foreach (string c in from.comments)
            {
                comments.Add(c);
            }
        }

        /// <summary>
        /// When the file does not exist, the object keeps its default header values and has no
        /// tables.
        /// </summary>
        public TVLMat(string fname, bool isreadonly = false, string pwd = "")
        {
            this.isreadonly = isreadonly;

            if (File.Exists(fname))
            {

                this.fname = fname;

                // Decrypts the file first. An empty result is taken to mean plain text, and the
                // raw lines are read instead.
                string txt = ae.afd.cva(File.ReadAllText(fname), ad.ajm.dkb());

                // Lines split on '\n' can keep a trailing '\r', which the Trim below removes.
                string[] lines = txt.Split('\n');
                if (txt==ad.ajm.dkb())
                {

                    //non encrypted file....

                    lines=File.ReadAllLines(fname);
                }

               

                List<TVLMat.TVLRow> rows = new List<TVLMat.TVLRow>();

                foreach (string line in lines)
                {
                    string l = line.Trim();

                    if (l == ad.ajm.dkb())
                        continue;

                    if (l.StartsWith(ad.ajm.ejy()))
                    {
                        comments.Add(l);
                        continue;
                    }

                    // The key tests use an upper-cased copy, but each value is cut from the
                    // original line, so values keep their case.
                    string lup = l.ToUpper();

                    if (lup.StartsWith(ad.ajm.gmo()))
                    {
                        // The removal counts match the key prefixes' lengths; changing a key
                        // requires changing the count.
                        l= l.Remove(0, 4);
                        material = l.Trim();
                        continue;
                    }
                    if (lup.StartsWith(ad.ajm.gmp()))
                    {
                        l = l.Remove(0, 4);
                        machine = l.Trim();
                        continue;
                    }

                    if (lup.StartsWith(ad.ajm.gmq()))
                    {
                        l = l.Remove(0, 7);
                        cutpar = l.Trim();
                        continue;
                    }

                    if (lup.StartsWith(ad.ajm.gmr()))
                    {
                        l = l.Remove(0, 4);
                        password = l.Trim();
                        continue;
                    }

                    string[] rad = l.Split(' ');

                    // Data rows are thickness, feed, tac, voc, lag separated by single spaces.
                    // Other field counts are skipped, and bad numbers throw.
                    if (rad.Length == 5)
                    {
                        TVLRow r = new TVLRow();

                        r.thickness = double.Parse(rad[0], CultureInfo.InvariantCulture);
                        r.feed = double.Parse(rad[1], CultureInfo.InvariantCulture);
                        r.tac = double.Parse(rad[2], CultureInfo.InvariantCulture);
                        r.voc = double.Parse(rad[3], CultureInfo.InvariantCulture);
                        r.lag = double.Parse(rad[4], CultureInfo.InvariantCulture);
                        rows.Add(r);
                        continue;
                    }
                }

                // Sorting by thickness, then by feed, groups rows into contiguous runs. Each run
                // becomes one TVLData with points ascending by feed.
                rows.Sort((a, b) =>
                {
                    // Calc.Equals decides when thicknesses count as the same. Rows it treats as
                    // equal are ordered by feed instead, so they stay together for the grouping
                    // pass.
                    if (!DALVEREX.Genamo.Calc.Equals(a.thickness, b.thickness))
                    {
                        return a.thickness.CompareTo(b.thickness);
                    }
                    else
                    {
                        return a.feed.CompareTo(b.feed);
                    }
                });

                if (rows.Count > 0)
                {
                    // Walks the sorted rows and starts a new table whenever the thickness changes.
                    // For example, thicknesses 5, 5, 10 give a two-point table for 5 and a
                    // one-point table for 10. Update gives the one-point table a lag line but no
                    // polylines.
                    TVLData current = new TVLData(cutpar, rows[0].thickness);
                    this.AddTVL(current, rows[0]);

                    for (int i = 1; i < rows.Count; i++)
                    {
                        // Compares against the thickness of the run's first row, not the previous
                        // row.
                        if (DALVEREX.Genamo.Calc.Equals(current.Thickness, rows[i].thickness))
                        {
                            this.AddTVL(current, rows[i]);
                        }
                        else
                        {
                            // Each table's curves are built before it is stored, because the
                            // lookups on a TVLData read those curves.
                            current.Update();
                            tvls.Add(current);
                            current = new TVLData(cutpar, rows[i].thickness);
                            this.AddTVL(current, rows[i]);
                        }
                    }
                    
                    // The last run is never closed inside the loop, so it is finished and stored
                    // here.
                    current.Update();
                    tvls.Add(current);

                }
            }

        }

        /// <summary>
        /// Returns the thicknesses in table order, which is ascending for tables loaded from a
        /// file.
        /// </summary>
        public List<double> Thicknesses()
        {
            var ret = new List<double>();

            foreach (TVLData t in tvls)
            {
                ret.Add(t.Thickness);
            }

            return ret;
        }

        /// <summary>
        /// Saves to a file
        /// </summary>
        /// <param name="fname"></param>

        public void Save(string fname, bool cryptate = true)
        {
            // Output order is comments, then header lines, then data rows. The loader accepts
            // these in any order, but this keeps the header ahead of the rows.
            List<string> oRows = new List<string>();




            foreach (string comment in comments)
            {
                oRows.Add(comment);
            }

            // The header is written with key prefixes that the loader strips by fixed length.
            oRows.Add(ad.ajm.gms() + password);

            oRows.Add(ad.ajm.gmt() + material);
            oRows.Add(ad.ajm.gmu() + machine);
            oRows.Add(ad.ajm.gmv() + cutpar);



            // Each TAC point becomes one row. Its feed comes from the TAC list only, and the
            // loader gives that same feed to the VOC and LAG points.
            foreach (TVLData d in tvls)
            {
                // Indexes VOC and LAG by the TAC index, so the three lists must have equal length.
                for (int j = 0; j < d.TAC.Count; j++)
                {
                    string s = Format.RealToString(d.Thickness, 4, true);
                    s += ad.ajm.dne() + Format.RealToString(d.TAC[j].x, 4, true);
                    s += ad.ajm.dne() + Format.RealToString(d.TAC[j].y, 4, true);
                    s += ad.ajm.dne() + Format.RealToString(d.VOC[j].y, 4, true);
                    s += ad.ajm.dne() + Format.RealToString(d.LAG[j].y, 4, true);

                    oRows.Add(s);
                }

            }


            StringBuilder oSb = new StringBuilder();

            foreach (string oRow in oRows)
            {
                oSb.AppendLine(oRow);
            }

            var fileData = oSb.ToString();

            // Encryption runs even when not requested, and its result is then replaced by the
            // plain text.
            string encrypted = ae.afd.cuz(fileData, ad.ajm.dkb());

            if (!cryptate)
            {
                encrypted = oSb.ToString();
            }


            // Any existing file with this name is overwritten.
            File.WriteAllText(fname, encrypted);

        }

        /// <summary>
        /// One parsed data line, used only while loading to sort rows before they are grouped into
        /// tables.
        /// </summary>
        class TVLRow
        {
            public double thickness;
            public double feed;
            public double tac;
            public double voc;
            public double lag;


        }

        /// <summary>
        /// The same feed becomes X in all three lists, which keeps them equal in length, as Save
        /// requires.
        /// </summary>
        private void AddTVL(TVLData tvl, TVLRow r)
        {
            tvl.TAC.Add(new Point2d(r.feed, r.tac));
            tvl.VOC.Add(new Point2d(r.feed, r.voc));
            tvl.LAG.Add(new Point2d(r.feed, r.lag));
        }


        /// <summary>
        /// Relies on tvls being ascending by thickness. An exact match is copied. A thickness
        /// between two tables is interpolated, and one beyond either end is extrapolated from the
        /// nearest table. With no tables it returns null.
        /// </summary>
        public TVLData GetTVL(double thickness)
        {
            // tvlnear1 ends as the last table thinner than the request, and tvlnear2 as the first
            // thicker one. With tables 5, 10 and 15, a request for 12 blends 10 and 15. A request
            // for 3 extrapolates from 5 with ratio 0.6, which takes the non-linear lag path. A
            // request for 20 extrapolates from 15 with a ratio above 1, which scales linearly.
            TVLData tvlnear1 = null;
            TVLData tvlnear2 = null;

            foreach (TVLData d in tvls)
            {

                if (Calc.Equals(thickness, d.Thickness))
                {
                    // A copy is returned so that callers can change the result without altering
                    // the stored table.
                    return new TVLData(d);
                }
                else if (d.Thickness < thickness)
                {
                    tvlnear1 = d;
                }
                else if (d.Thickness > thickness)
                {
                    tvlnear2 = d;
                    break;
                }

            }

            if (tvlnear1 == null && tvlnear2 == null)
            {

                return null;

            }
            else if (tvlnear1 != null && tvlnear2 != null)
            {
                // The blended table is resampled at evenly spaced feeds, so its points need not
                // match either source's feeds.
                return new TVLData(tvlnear1, tvlnear2, thickness);
            }
            else if (tvlnear1 == null)
            {
                return new TVLData(tvlnear2, thickness);


            }
            else if (tvlnear2 == null)
            {
                return new TVLData(tvlnear1, thickness);
            }
            return null;
        }
    }
}
