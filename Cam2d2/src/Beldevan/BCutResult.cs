/*
 * Defines an extents type that also carries a polyline, order, rack and pairing data, and a result
 * record for one step of shape cutting. Static factories on the record each build one kind of
 * step: clamp setting or release, cutting with per-arc speeds, rapid moves, start information,
 * unloading, cut-off, scrap mode and Q4 switches. Callers create a record through a factory, may
 * append arcs, a piece and text with the Add methods, and may then shift all positional data with
 * Translate. Each factory leaves the fields it does not set at their defaults, so a reader tells
 * the step kind by which flag or field is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldevan
{
    //Extensions of search extents used when searching for overlap (of new microjoint) between cutting shapes
    internal class CutExt : DALVEREX.Genamo.Extents2d
    {
        public DALVEREX.Genamo.Poly2d pl;
        public bool IsShape;
        public bool IsPaired;
        public string ordernr = "";
        public string orderid = "";

        public string rack = "";

        public CutExt(DALVEREX.Genamo.Extents2d bb) : base(bb)
        { }
        /// <summary>
        /// Besides handing the extents to the base, builds pl from bb.pl through a new Poly2d and
        /// takes over the order and rack strings; the two bool fields stay at their defaults.
        /// </summary>
        public CutExt(CutExt bb) : base(bb)
        {
            pl = new DALVEREX.Genamo.Poly2d(bb.pl);
            ordernr = bb.ordernr;
            orderid = bb.orderid;
            rack = bb.rack;
        }
        public CutExt(double x1, double y1, double x2, double y2) : base(x1, y1, x2, y2) { }
        public CutExt(DALVEREX.Genamo.Point2d p1, DALVEREX.Genamo.Point2d p2) : base(p1, p2) { }
    }

    //Structure for results (intermediate shape cut geometry) from shape cutting strategy-calculations [outgoing]
    public class BCutResult
    {
        public List<int> clamps = new List<int>();
        public List<int> releaseclamps = new List<int>();
        /// <summary>
        /// cut and speed are parallel lists, where speed[i] belongs to cut[i]; AddCut appends to
        /// both together so their lengths stay equal.
        /// </summary>
        public List<DALVEREX.Genamo.Arc2d> cut = new List<DALVEREX.Genamo.Arc2d>();
        public List<double> speed = new List<double>();


            //Which of the created pieces that was created by this cut
        public BCutPieceType piecetype = BCutPieceType.NONE;
            public DALVEREX.Genamo.Poly2d piece;
            public List<int> suction = new List<int>();
            public double suctionQ;
        
        public bool cutoff;
        public string info = "";

        public bool sideclamp;
        public bool scrapmode;
        public bool scrapmodeval;

        public static BCutResult ShapeUnload()
        {
            return new BCutResult { shapeunload = true, info = "Unloading" };
        }
        public static BCutResult Scrapmode(bool on)
        {
            return new BCutResult { scrapmode = true, scrapmodeval = on };
        }
        public static BCutResult Q4(bool start)
        {
            // StartQ4 and EndQ4 are always set opposite to each other, so a record made here has
            // exactly one of them true.
            return new BCutResult { StartQ4 = start, EndQ4 = !start, info = start?"NEXT SHAPE USES HIGH Q" : "NEXT SHAPE USES LOW Q" };
        }
        public static BCutResult SideClamp()
        {
            return new BCutResult { sideclamp = true, info = "SIDE CLAMP INSERT - BACKTRACK CHECK NESTROUTING STRATEGY" };
        }
        public static BCutResult ReleaseClamps(List<int> cl)
        {
            return new BCutResult { releaseclamps = cl, info = "CLMPS ARE RELEASED FROM THE NEST " };
        }

        public static BCutResult StartInfo(int type, string order, string rack, string desc, double x, double y, double w, double h)
        {
            BCutResult res = new BCutResult();

            // For type 3, order "A1" and rack "R2" this gives "SHP Start:+++  Type:3  Order:A1
            // Rack:R2".
            res.info = "SHP Start:+++  Type:" + type.ToString() + "  Order:" + order + "  Rack:" + rack;
            res.startinfo = true;
            res.starttype = type;
            res.order = order;
            res.rack = rack;
            res.desc = desc;
            res.x = x;
            res.y = y;
            res.w = w;
            res.h = h;

            return res;
        }
        public static BCutResult SetClamps(List<int> cl)
        {
            return new BCutResult { clamps = cl, info = "" };
        }

        public static BCutResult CutOff()
        {
            return new BCutResult { cutoff = true, info = "Cutting off" };
        }

        public static BCutResult Cut(DALVEREX.Genamo.Poly2d pl, double speed, bool suction=false)
        {
            BCutResult res = new BCutResult();
            res.AddCut(pl, speed);
            // Assigned after AddCut, so this text replaces whatever AddCut appended.
            res.info = "Cutting Shape";
            res.cutonsuction = suction;
            return res;
        }


        /// <summary>
        /// Stays -1 unless LowerProt set it.
        /// </summary>
        public int lower_prot = -1;

        public static BCutResult LowerProt(int i)
        {
            return new BCutResult { lower_prot = i, info = "Lower prot ..." };
        }

        public bool cutonsuction = false;

        public DALVEREX.Genamo.Point2d rapid = null;
        public static BCutResult Rapid(DALVEREX.Genamo.Point2d to)
        {
            return new BCutResult { rapid = new DALVEREX.Genamo.Point2d(to), info = "RAPID ..." };
        }

        public void AddCut(DALVEREX.Genamo.Arc2d a, double speed, string info = "")
        {
            this.cut.Add(a);
            this.speed.Add(speed);
            this.info += info;
        }
        /// <summary>
        /// Every arc gets the same speed, and info is appended once per arc, so info "x" on a
        /// three-arc polyline adds "xxx".
        /// </summary>
        public void AddCut(DALVEREX.Genamo.Poly2d pl, double speed, string info = "")
        {
            foreach (DALVEREX.Genamo.Arc2d a in pl)
            {
                AddCut(a, speed, info);
            }
        }

        /// <summary>
        /// suction accumulates across calls while piece and piecetype are overwritten; suctionQ
        /// changes only when suc is given, so q is ignored when suc is null.
        /// </summary>
        public void AddPiece(DALVEREX.Genamo.Poly2d pl, BCutPieceType type, string info = "", List<int> suc = null, double q = 0)
        {
            if (suc != null)
            {
                suction.AddRange(suc);
                suctionQ = q;
            }
            piece = pl;
            piecetype = type;
            this.info += info;
        }

        public void AddInfo(string info)
        {
            this.info += info;
        }

        /// <summary>
        /// Arcs in cut are shifted in place, while piece and rapid are first replaced by newly
        /// constructed objects and then shifted.
        /// </summary>
        public void Translate(double dx, double dy)
        {
            foreach (DALVEREX.Genamo.Arc2d a in cut)
            {
                a.Translate(dx, dy);
            }
            if (piece != null)
            {
                piece = new DALVEREX.Genamo.Poly2d(piece);
                piece.Translate(dx, dy);
            }
            if (rapid != null)
            {
                rapid = new DALVEREX.Genamo.Point2d(rapid);
                rapid.Translate(dx, dy);
            }
            // Only the position moves; w and h stay as they are because translation does not
            // change size.
            this.x += dx;
            this.y += dy;
        }

        public bool startinfo = false;
        public int starttype;
        public string order = "";
        public string rack = "";
        public string desc = "";
        public double x, y, w, h;
        public bool StartQ4 = false;
        public bool EndQ4 = false;
        public bool shapeunload = false;
    }
}
