using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The eight dimensions are in millimetres, matching the unit of the editing controls.
    /// </summary>
    public class SimTool
    {
		public string Name = Localization.Text.UNTITLED;
		public double A=3;					//Hole A
		public double B=12;					//inner diameter A side
		public double C=32;					//inner diameter side C
		public double D=3;					//length above die of A
		public double E=12;					//length of inner diameter
		public double F=40;					//length of inner diameter and G
		public double G=13;					//length of inner diameter and F
		public double H=25;					//height above die of C

		public SimTool()
		{
		}
		public SimTool(SimTool t)
		{
			this.A=t.A;
			this.B=t.B;
			this.C=t.C;
			this.D=t.D;
			this.E=t.E;
			this.F=t.F;
			this.G=t.G;
			this.H=t.H;
			this.Name=t.Name;
        }
		public SimTool(string name, double a, double b, double c, double d, double e, double f, double g, double h)
		{
			this.A=a;
			this.B=b;
			this.C=c;
			this.D=d;
			this.E=e;
			this.F=f;
			this.G=g;
			this.H=h;
			this.Name=name;
		}
		/// <summary>
		/// Builds a preview stacked along Z from height D. With the defaults, the sections run
		/// 3-15, 15-55, 55-68 and 68-93.
		/// </summary>
		public List<Entity>CreateTool()
		{
			// Heights accumulate, so changing D shifts every section above it.
			double s=0;							//start of all measurements
			double h1=D;							//height to end of A
			double h2=D+E;						//start of B
			double h3=D+E+F;					//end of B
			double h4=D+E+F+G;					//end of C
			double h5=D+E+F+G+H;				//end of C end of tool

			// Diameters are halved to radii; each solid uses 16 segments.
			Solid Ahole = Solid.CreateCone(A*0.5, (B)*0.5, new Point3D(0, 0, h1), new Point3D(0, 0, h2), 16);
			Solid Aface = Solid.CreateCylinder((B)*0.5, new Point3D(0, 0, h2), new Point3D(0, 0, h3), 16);
			Solid Cface = Solid.CreateCone((B)*0.5, (C)*0.5, new Point3D(0, 0, h3), new Point3D(0, 0, h4), 16);
			Solid Cend = Solid.CreateCylinder((C)*0.5, new Point3D(0, 0, h4), new Point3D(0, 0, h5), 16);

			// The axis runs downward from h1 to -h4, for example 3 to -68 with the defaults.
			Line Aaxis = new Line(new Point3D(0, 0, h1), new Point3D(0, 0, s-h4));

			List<Entity> Tool=new List<Entity>();
			Tool.Add(Ahole);
			Tool.Add(Aface);
			Tool.Add(Cface);
			Tool.Add(Cend);
			Tool.Add(Aaxis);

			foreach (Entity ent in Tool)
			{
				ent.ColorMethod = colorMethodType.byEntity;
				ent.Color = Color.LightSteelBlue;
			}
			// This is set after the loop so the axis colour overrides the shared colour.
			Aaxis.Color = Color.Blue;
			Aaxis.LineWeightMethod = colorMethodType.byEntity;
			Aaxis.LineWeight = 2;

			return Tool;
		}
	}
}
