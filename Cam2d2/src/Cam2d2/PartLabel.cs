using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Turtle;
#if REVIEW
using DALVEREX.DORROTRA.Review;
#endif


namespace Cam2d2
{
    public class PartLabel : IComparable
    {
        private string labelstring = "";
        private string labelname = "";
        private Point2d labelpos = new Point2d(0, 0);
        private double? height;
        public EntityText text;

        public PartLabel()
        {

        }
        public PartLabel(string template, string name, Point2d pos, double? h)
        {
            LabelString = template;
            LabelName = name;
            LabelPos = new Point2d(pos);
            Height = h;
        }
        public PartLabel(PartLabel l)
        {
            LabelString = l.LabelString;
            LabelName = l.LabelName;
            LabelPos = new Point2d(l.LabelPos);
            Height = l.Height;
            Angle = l.Angle;
        }
        public string LabelString
        {
            get
            {
                return labelstring;
            }
            set
            {
                labelstring = value;
            }
        }
        public string LabelName
        {
            get
            {
                return labelname;
            }
            set
            {
                labelname = value;
            }
        }
        public Point2d LabelPos
        {
            get
            {
                return labelpos;
            }
            set
            {
                labelpos = value;
            }
        }
        public double? Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }
        public double Angle { get; set; } = 0;

        public double GetHeight(double h)
        {
            if (Height != null)
                return (double)Height;
            return h;
        }
        public int CompareTo(object obj)
        {
            PartLabel pl = obj as PartLabel;
            if ((LabelName == pl.LabelName) && (LabelPos.CompareTo(pl.LabelPos) == 0) && (Height == pl.Height))
                return 0;
            return -1;
        }
    }

    public class LabelGrip : Grip
    {
        public LabelGrip(int id, double x, double y) : base(id, x, y)
        {
            this.ID = id;
        }

        public LabelGrip(int id, Point2d pt) : base(id, pt)
        {
            this.ID = id;
        }

        public override void Draw(Painter p)
        {
            int sz = SystemVariables.GripPixels;
            p.Color = 0xFFFF00;
            p.LineWidth = 2;
            p.DrawMarkT(x, y, MarkType.Circle, sz);
        }
    }
    public class LabelRotGrip : Grip
    {
        double ang;
        public LabelRotGrip(int id, double x, double y) : base(id, x, y)
        {
            this.ID = id;
        }

        public LabelRotGrip(int id, Point2d pt, double ang) : base(id, pt)
        {
            this.ID = id;
            this.ang = ang;
        }

        public override void Draw(Painter p)
        {
            int sz = SystemVariables.GripPixels;
            p.Color = 0xFFFF00;
            p.LineWidth = 2;
            p.DrawMarkT(x, y, MarkType.Star5, sz);
        }
    }

    public class ShowCollisionGeometry : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = Tr._("Show Collision Geometry");
            unique_id = "CAM2D.PartLabels.ShowGeo";
            
            CommandCustom.Add(unique_id, false);
        }

        public void Execute()
        {
            LinkListNode<Entity> node = CamAPI.SelectPart();
            if (node == null)
                return;
            EntityPart ep = node.Data as EntityPart;
            List<Poly2d> loops = ep.CollisionGeometry(false, true, true, false);
            foreach (Poly2d l in loops)
                CadAPI.AddPoly(l, CadColor.Red);
        }
    }

    class EntityRegionSketch : DALVEREX.DORROTRA.Entity
    {
        private Region2d region;
        GFXPath cached_path = null;
        public EntityRegionSketch(Region2d reg)
        {
            region = reg;
            Color = CadColor.Yellow;
            LineWeightID = LineWeightID.LW1_00;
        }
        public override bool Regenerate(Painter painter)
        {
            if (!base.Regenerate(painter))
                return false;
            return true;

        }
        public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
        {
            this.Regenerate(painter);
            this.SetDirectPainterAttribs(painter, regdata, drawmode);
            if (cached_path == null)
                cached_path = DirectDrawUtil.ToPath(region);
            if (cached_path != null)
            {
                if ((region.Count == 1) &&( region[0].NodeCount == 1))
                {
                    Point2d pt = region[0][0];
                    painter.DrawMarkT(pt.x, pt.y, MarkType.Star5, 3);
                }
                else
                    painter.DrawPathT(cached_path);
            }
        }

        public override void GetGripPoints(List<Grip> grips)
        {
        }
        public override void Transform(Matrix2d matrix)
        {
            Uncache();
            region.Transform(matrix);
        }
        public override Entity Copy()
        {
            return new EntityRegionSketch(new Region2d(region));
        }

        public override DALVEREX.Genamo.Extents2d Extents
        {
            get
            {
                return region.Extents;
            }
        }
        public override void SketchStretched(XORDrawer s, List<Grip> grips, DALVEREX.Genamo.Vector2d stretch)
        {
        }
        public override void Stretch(List<Grip> grips, DALVEREX.Genamo.Vector2d stretch)
        {
        }
        public override DALVEREX.Genamo.Region2d ToRegion(double tolerance) { return new Region2d(region); }
    }

    public class LockedPartInfo
    {
        public DateTime Date;
        public int DBID;
        public string Customer;
        public string Name;
        public int Quantity;
        public Guid Guid;
        public Point2d Pos;

        public LockedPartInfo(EntityPart part, Point2d pos)
        {
            PartDef d = part.Part.Part;
            Date = d.Date;
            DBID = d.DBID;
            Customer = d.Customer;
            Name = d.Name;
            Quantity = d.Quantity;
            Guid = d.guid;
            Pos = new Point2d(pos);
        }

        public LockedPartInfo()
        { }

        public override string ToString()
        {
            List<string> items = new List<string>();
            items.Add(Date.ToString(CultureInfo.InvariantCulture));
            items.Add(DBID.ToString(CultureInfo.InvariantCulture));
            items.Add(Customer.Replace('|', '_'));
            items.Add(Name.Replace('|', '_'));
            items.Add(Quantity.ToString(CultureInfo.InvariantCulture));
            items.Add(Guid.ToString());
            items.Add(Format.RealToStringExact(Pos.x));
            items.Add(Format.RealToStringExact(Pos.y));
            return String.Join("|", items);
        }

        public static LockedPartInfo Parse(string str)
        {
            string[] items = str.Split('|');
            if (items.Length < 7)
                throw new Exception(Tr._("Less than 7 parameters"));
            LockedPartInfo info = new LockedPartInfo
            {
                Date = DateTime.Parse(items[0], CultureInfo.InvariantCulture),
                DBID = int.Parse(items[1]),
                Customer = items[2],
                Name = items[3],
                Quantity = int.Parse(items[4]),
                Guid = Guid.Parse(items[5])
            };
            double x = Format.ParseReal(items[6]), y = Format.ParseReal(items[7]);
            info.Pos = new Point2d(x, y);
            return info;
        }
    }

}
