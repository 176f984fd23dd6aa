/*
 * Adds geometry and test routines to CommandSelnonia. Most of them prompt through CoreAPI, compute
 * a result and add it to the drawing with CadAPI or CoreAPI. The geometric helpers stretch arcs by
 * moving chosen defining points, clip a poly to one side of a line with a live preview, solve a
 * bend arc of given length by root finding, and find the shortest line between two arcs or the
 * nearest of several regions. Other routines offset 3D prep-cut paths with a TVL correction,
 * encrypt and decrypt text with Rijndael, and open speed, TVL, report and lead dialogs.
 */
using Vector2d = DALVEREX.Genamo.Vector2d;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls;
using System.Windows.Forms;
using NetSpell.SpellChecker.Dictionary;
using OpenTK;
using Cam2d2.Bev5xV2;
using GalilHMI;
using DALVEREX.Genamo;
using Point3DVec = Cam2d2.PrepCut3d.Point3DVec;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.Report3;
using Point3d = DALVEREX.Genamo.Point3d;
using Vector3d = DALVEREX.Genamo.Vector3d;
using Newtonsoft.Json;
using TXTextControl;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using Turtle;
using System.Runtime.Serialization.Formatters.Binary;
using NetSpell.SpellChecker;

namespace Cam2d2
{
	public partial class CommandSelnonia : IUserCommand
	{

		/// <summary>
		/// Bit 1 of stretchflags moves the start, bit 2 the midpoint and bit 4 the end by stretch,
		/// and the arc is then rebuilt through the three points. So flags 7 move the whole arc, and
		/// flags 5 reshape it about a fixed midpoint. Higher bits are dropped, so 9 acts as 1.
		/// </summary>
		private Arc2d CreateStretchedPolyArc(Arc2d source, int stretchflags, Vector2d stretch)
		{
			stretchflags &= 7;
			Arc2d res;
			// Translate acts on these new points, not on source's own.
			Point2d start =new Point2d( source.Start);
			Point2d mid = new Point2d(source.MidPoint);
			Point2d end = new Point2d(source.End);

			if ((stretchflags & 1) != 0)
			{
				start.Translate(stretch);
			}
			if ((stretchflags & 2) != 0)
			{
				mid.Translate(stretch);
			}
			if ((stretchflags & 4) != 0)
			{
				end.Translate(stretch);
			}
			// A linear source is rebuilt from start and end alone, so bit 2 has no effect on it.
			if(source.Linear)
				res = new Arc2d(start, end, 0);
			else
				res = Arc2d.Create3p(start, mid, end);
			return res;
		}
		/// <summary>
		/// Get the poly
		/// </summary>
		/// <param name="prt"></param>
		/// <returns></returns>
		private List<EntityPoly> GetPolys(EntityPart prt)
		{
			//Do this in part space
			List<EntityPoly> polis = new List<EntityPoly>();
			//Extract the poly from the part
			for (int j = 0; j < prt.Part.Part.Geometry.Count; j++)
			{
				// Gives one EntityPoly per geometry entry, in Geometry order; the polys are new
				// and are not added to a drawing here.
				PartPoly g = prt.Part.Part.Geometry[j];
				Poly2d pl = g.ToPoly();
				pl.Transform(prt.Matrix);//Put in machine space
				EntityPoly pol = new EntityPoly(pl);//Make a poly object
				polis.Add(pol);//Add it
			}
			return polis;//Return a list of polys
		}
		/// <summary>
		/// Test clipping a poly to a line to create something similar to a faked + 
		/// </summary>
		private void TestClipPoly()
		{
			Point2d p1;
			Poly2d pl = SelectPoly(LTF.SelectPolyline);
			if (pl == null)
				return;
			if(CoreAPI.GetPoint(out p1, null, LTF.SpecifyFirstPoint, null,null,GetPointFlags.SetLastPoint) != InputResult.OK)
			{
				return;
			}
			Point2d p2;
			// The preview redraws on every tracking move: a guide line from p1 to the cursor, then
			// the poly clipped to that line. Colour and width are set after the guide is drawn and
			// before the clipped poly is drawn.
			if (CoreAPI.GetPoint(out p2, null, LTF.SpecifySecondPoint, (x) => {
				Point2d ah = x.TrackingPoint;
				Painter r = x.GetPainter();
				r.DrawLineT(p1.x, p1.y, ah.x, ah.y);
				r.Color = 0xFF0000;
				r.LineWidth = 2;
				x.DrawWorldPoly(ClipToLine(pl, new Line2d(p1, ah)));
			}, p1, GetPointFlags.SetLastPoint) != InputResult.OK)
			{
				return;
			}
			CadAPI.AddPoly(ClipToLine(pl, new Line2d(p1, p2)), CadColor.Red);
		}
		/// <summary>
		/// Clip poly to just one side of the line l
		/// </summary>
		/// <param name="pl">The poly to clip</param>
		/// <param name="l">The line to clip to</param>
		/// <param name="keep">Which side to save</param>
		/// <returns></returns>
		private Poly2d ClipToLine(Poly2d pl, Line2d l, Side keep = Side.Right)
		{
			// Walks each edge from node j to node j + 1: a node on the kept side is copied, and an
			// edge that changes side adds its crossing with l. Example: the square (0,0), (10,0),
			// (10,10), (0,10), cut by a vertical line at x = 5 that keeps x > 5, gives the
			// crossing (5,0), the nodes (10,0) and (10,10), then the crossing (5,10).
			Poly2d pfin = new Poly2d();
			bool prevside = l.Side(pl[0]) == keep;
			for (int j = 0; j < pl.NodeCount; j++)
			{
				bool curside = l.Side(pl[j+1]) == keep;
				if (prevside)
				{
					pfin.Add(pl[j]);
				}
				if (prevside != curside)
				{
					Point2d t;
					if(Intersect2d.SegmentLine(new Line2d( pl[j], pl[j + 1]), l, out t))
					{
						pfin.Add(t);
					}
				}
				prevside = curside;
			}
			// The result is always marked closed, whatever pl was.
			pfin.Closed = true;
			return pfin;
		}
		/// <summary>
		/// Testing the dimensioning
		/// </summary>
		private void TestDimPos()
		{
			EntityDimPosition e = new EntityDimPosition(new Point2d( 10,10), new Point2d(100,100),30);
			CoreAPI.CurrentDrawing.AddEntity(e);
		}
		/// <summary>
		/// Matsp
		/// </summary>
		private void MatSpeeds()
		{
			Material2 cmat;
			Machine2 cmac;
			CamAPI.GetMatMacOrDefault(out cmat, out cmac);
			EditSpeedsForm.Apply(cmat, cmac, true);
		}
		/// <summary>
		/// Show TVL settings
		/// </summary>
		private void TVLSettings()
		{
			TVLSettingsForm.Apply();
		}
		private void TestTVLForm()
		{
			TVLMat m = new TVLMat(ConfigXML.DefaultTVL, false, CoreAPI.ApplicationData);
			TVLForm.Apply(ref m, CoreAPI.ApplicationData, 1);
		}
		/// <summary>
		/// Test offseting prep cut lines with voc
		/// </summary>
		/// <param name="lines"></param>
		/// <param name="radius"></param>
		/// <param name="compensation"></param>
		/// <param name="apply_voc"></param>
		/// <returns></returns>
		private List<Point3DVec> Offset(
				List<Point3DVec> lines, 
				double radius, 
				Compensation compensation, 
				bool apply_voc)
		{
			// fm supplies the TVL values used when apply_voc is set.
			FormulaMaterial fm = new FormulaMaterial();
			List< Cutting5xNode > nod = new List<Cutting5xNode>();
			// qual keeps each input's quality by index, because the offset nodes carry only
			// OriginalIndex back to it.
			List<Quality> qual = new List<Quality>();
			for (int j = 0; j < lines.Count; j++)
			{
				qual.Add(lines[j].Q);
				// The node direction is the negated CutDir; it is negated again when the points
				// are rebuilt below, which restores the original sense.
				Cutting5xNode n = new Cutting5xNode(new Point3d(lines[j].Position), new Vector3d(-lines[j].CutDir), 0);
				n.OriginalIndex = j;
				// ToolOnLeft offsets by −radius; any other compensation, Off included, offsets by
				// +radius.
				n.offset = compensation == Compensation.ToolOnLeft ? -radius : radius;
				if (apply_voc)
				{
					double V, P, a;
					fm.TVL(lines[j].CutDir.Length, lines[j].Feed, out V, out P, out a);//Get TVL for this movement
					// Half of P shrinks the offset on either side: with radius 0.5 and P 0.2,
					// right gives 0.5 − 0.1 = 0.4 and left gives −0.5 + 0.1 = −0.4.
					double d = -P * 0.5;
					d = compensation == Compensation.ToolOnLeft ? -d : d;
					n.offset += d;//Adjust radius
				}
				nod.Add(n);
			}
			var left = OffsetToolpath3d4.Offset(nod, false, false, false, false);
			List<Point3DVec> lefts = new List<Point3DVec>();
			foreach(Cutting5xNode n in left)
			{
				Point3DVec p3 = new Point3DVec(n.pt, -n.CutVector, 200, 200);
				// Each output point takes back the quality of the input it came from.
				p3.Q = qual[n.OriginalIndex];
				lefts.Add(p3);
			}
			return lefts;
		}
		/// <summary>
		/// Testing the 
		/// lead in loop system
		/// </summary>
		private void TestLoops()
		{
			Material2 cmat;
			Machine2 cmac;
			CamAPI.GetMatMacOrDefault(out cmat, out cmac);
			LinkListNode<Entity> en = CamAPI.SelectPart();
			if (en == null)
			{
				return;
			}
			EntityPart ep = en.Data as EntityPart;
			if (ep.Part.OperationsCount <= 0)
			{
				return;
			}
			// The PrepCut and PrepCut4 checks are separate ifs on operation 0, and each draws its
			// own view.
			if (ep.Part.OperationsGet(0) is PrepCut)
			{
				PrepCut pc = ep.Part.OperationsGet(0) as PrepCut;
				Poly2d center;
				Poly2d leadpoly;
				// Both radii passed to Cutting are half the machine's tool diameter.
				var part = pc.Cutting(out leadpoly, out center, cmac.ToolDiameter*0.5, cmac.ToolDiameter * 0.5);
				CadAPI.AddPoly(part.ToPoly(), CadColor.Yellow);
				List<Point3DVec> lines = part.ToPoint3DVec(pc.bevel, pc.QualityOverride);
				lines = FormulaLabForm.PlanFeeds3(lines, pc.Compensation, false, false, false, true, 0.1, 0, null, 0, 0.1, false, 0);
				// The offset radius is 0, so only the TVL correction from apply_voc moves the
				// path.
				lines = Offset(lines, 0, pc.Compensation, true);
				Poly2d fromdata = new Poly2d();
				// Each pair of consecutive points becomes a 3D arc through the earlier point's
				// ArcPos; it is flattened to 2D by dropping z and drawn in cyan beside the yellow
				// cut.
				for (int j = 1; j < lines.Count; j++)
				{
					Arc3d arc = new Arc3d(lines[j-1].Position, lines[j-1].ArcPos, lines[j].Position);
					Point2d start = new Point2d(arc.StartPoint.x, arc.StartPoint.y);
					Point2d mid = new Point2d(arc.MidPoint.x, arc.MidPoint.y);
					Point2d end = new Point2d(arc.EndPoint.x, arc.EndPoint.y);
					fromdata.Add(Arc2d.Create3p(start, mid, end));
				}
				CadAPI.AddPoly(fromdata, CadColor.Cyan);
			}
			if(ep.Part.OperationsGet(0) is PrepCut4)
			{
				var lines = (ep.Part.OperationsGet(0) as PrepCut4).Calculate(true, true, false, false, cmac.ToolDiameter * 0.5, false, false);
				foreach(var lin in lines)
				{
					foreach(var vec in lin)
					{
						Point3d p1 = vec.Position;
						// Each vector is drawn as a yellow line from its position along CutDir,
						// with z ignored.
						Point3d p2 = vec.Position + vec.CutDir;
						CadAPI.AddLine(new Line2d(p1.x,p1.y,p2.x,p2.y), CadColor.Yellow);
					}
				}
			}
		}
		/// <summary>
		/// Testing the reordering stuff for morph.
		/// </summary>
		private void TestPolyMorph()
		{
		}
		/// <summary>
		/// Testing fitting
		/// </summary>
		private void FitBezier()
		{
			Poly2d c = new Poly2d();
			// Each line holds x and y separated by ';' and is parsed with the current culture's
			// number format.
			foreach (string line in File.ReadAllLines(ConfigXML.LentixPolyRead))
			{
				string[] nums = line.Split(new char[] { ';' });
				c.Add(double.Parse(nums[0]), double.Parse(nums[1]));
			}
			CadAPI.AddPoly(c, CadColor.Red);
			// The search box is the extent of the chord from the first point to the last, not of
			// the whole poly.
			Extents2d ext = new Line2d(c.Start, c.End).Extents;
			Poly2d box = new Poly2d();
			box.Add(ext.TopLeft);
			box.Add(ext.BottomLeft);
			box.Add(ext.BottomRight);
			box.Add(ext.TopRight);
			box.Closed = true;
			CadAPI.AddPoly(box, CadColor.Cyan);
			ext = box.Extents;
			// The end points stay fixed at the poly's ends, and in each trial both inner control
			// points are set to the same grid point.
			Bezier2d best =  new Bezier2d(c.Start, c.Start, c.End, c.End);
			Bezier2d theRest = null;
			double bestDist = double.MaxValue;
			// A 100 × 100 grid spans the box, with i / 99 running from 0 at its left to 1 at its
			// right. Each trial point inside the box is scored by the mean squared distance from
			// the poly's points to the curve, and the lowest score is kept.
			for (int i = 0; i < 100; i++)
			{
				for (int j = 0; j < 100; j++)
				{
					Point2d s = new Point2d();
					s.x = Calc.Map(i / 99.0, 0, 1, ext.Left, ext.Right);
					s.y = Calc.Map(j / 99.0, 0, 1, ext.Bottom, ext.Top);

					if (box.Contains(s))
					{
						best.P1 = s;
						best.P2 = s;
						double squrdist = 0;
						foreach (PolyPoint2d p in c.Points)
						{
							double d = best.Distance(p);
							squrdist += d * d;
						}
						squrdist /= c.Points.Count;
						if (squrdist < bestDist)
						{
							bestDist = squrdist;
							theRest = new Bezier2d(best);
						}
					}
				}
			}
			if(theRest != null)
			{
				var ent = new EntityBezierCubic(theRest);
				ent.Color = CadColor.Yellow;
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ent);
			}
			if (theRest != null)
			{
				var ent = new EntityBezierCubic(theRest);
				ent.Color = CadColor.Magenta;
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ent);
			}
		}

		/// <summary>
		/// Test tacvoc stuff
		/// </summary>
		private void TestTACBradenex()
		{
			Material2 cmat;
			Machine2 cmac;
			CamAPI.GetMatMac(out cmat, out cmac);
			// tvlf is shown modally and disposed by the using block.
			using (TACVOCLAGForm tvlf = new TACVOCLAGForm(cmat, cmac))
			{
				tvlf.ShowDialog();
			}

		}
		/// <summary>
		/// Test the new report
		/// </summary>
		private void TestReport3()
		{
			// The dataset is created first, then filled with the report, the material and the
			// selected parts before RunReport reads it with the template.
			DataSet ds = RunReport3.CreateDataset(out var mff);
			List<LinkListNode<Entity>> inp = CamAPI.SelectParts();
			RunReport3.RegisterReport(ds);
			RunReport3.RegisterMaterial(ds);
			RunReport3.AddParts(ds, inp);
			RunReport3.RunReport(ConfigXML.ReportTemplate, ConfigXML.ReportSaveLocationBase, CoreAPI.ApplicationData, ds, mff, false, false, false);
		}
		/// <summary>
		/// Test a web request with an encrypted query
		/// </summary>
		private void TestWebRequest()
		{
			// Sends the encrypted message as a query value, then shows the raw reply and the reply
			// decrypted with the same key.
			WebClient client = new WebClient();
			string msg = "test message";
			string response = client.DownloadString("https://service.example/query?data=" + EncryptMessage(msg, ""));
			MessageBox.Show(response);
			MessageBox.Show(DecryptMessage(response, ""));
		}
		/// <summary>
		/// Encrypts with Rijndael using a 256-bit key and block, CBC mode and zero padding, with a
		/// new random IV on each call so equal messages encrypt differently. The output text is the
		/// ciphertext, then ConfigXML.IVDifferentiator, then the IV, all encoded with enc and
		/// returned as Base64. enc.GetBytes(key) must give a legal Rijndael key length of 16, 24 or
		/// 32 bytes, or setting Key throws.
		/// </summary>
		public string EncryptMessage(string msg, string key)
		{

			var msgbytes = enc.GetBytes(msg);
			RijndaelManaged cipher = new RijndaelManaged();
			cipher.KeySize = 256;
			cipher.BlockSize = 256;
			cipher.Padding = PaddingMode.Zeros;
			cipher.Mode = CipherMode.CBC;
			cipher.Key = enc.GetBytes(key);
			cipher.GenerateIV();
			string iv = ConfigXML.IVDifferentiator + enc.GetString(cipher.IV);
			var t = cipher.CreateEncryptor(cipher.Key, cipher.IV);
		
			var z = enc.GetBytes(enc.GetString(t.TransformFinalBlock(msgbytes, 0, msgbytes.Length))+iv);
			return Convert.ToBase64String(z);
		}
		/// <summary>
		/// Reverses EncryptMessage: decodes the Base64, takes the IV from after the marker, removes
		/// the marker and IV, and decrypts the rest with the same key; Trim('\0') removes the zero
		/// padding from the plaintext.
		/// </summary>
		public string DecryptMessage(string text, string key)
		{
			RijndaelManaged cipher = new RijndaelManaged();
			cipher.KeySize = 256;
			cipher.BlockSize = 256;
			cipher.Padding = PaddingMode.Zeros;
			cipher.Mode = CipherMode.CBC;
			cipher.Key = enc.GetBytes(key);
			text = enc.GetString(Convert.FromBase64String(text));
			string iv = text;
			iv = iv.Substring(iv.IndexOf(ConfigXML.IVDifferentiator) + 9);
			text = text.Replace(ConfigXML.IVDifferentiator + iv, "");
			text = Convert.ToBase64String(enc.GetBytes(text));
			cipher.IV = enc.GetBytes(iv);
			var t = cipher.CreateDecryptor(cipher.Key, cipher.IV);
			return enc.GetString(t.TransformFinalBlock(Convert.FromBase64String(text), 0, Convert.FromBase64String(text).Length)).Trim('\0'); ;
		}
		/// <summary>
		/// Decrypts Base64 text with Rijndael in ECB mode with PKCS7 padding, which needs no IV,
		/// keyed by the ASCII bytes of key. The buffer is as long as the ciphertext, which bounds
		/// the plaintext, and only the bytes the read returns are decoded as UTF-8.
		/// </summary>
		public string Decrypt(string text, string key)
		{
			byte[] cipherText = Convert.FromBase64String(text);

			byte[] keys = Encoding.ASCII.GetBytes(key);
			var decrypter = new RijndaelManaged {
				Mode = CipherMode.ECB,
				Padding = PaddingMode.PKCS7
			};

			var transform = decrypter.CreateDecryptor(keys, null);
			var ms = new MemoryStream(cipherText);
			var cr = new CryptoStream(ms, transform, CryptoStreamMode.Read);
			var bytes = new byte[cipherText.Length];
			var read = cr.Read(bytes, 0, bytes.Length);
			ms.Close();
			cr.Close();

			return Encoding.UTF8.GetString(bytes, 0, read);
		}
		/// <summary>
		/// Testing reports. Taken lots from SomethiingReports
		/// </summary>
		private void TestReportXML()
		{
			ReportDataX25.CreateTestData(CoreAPI.ApplicationData);
		}
		/// <summary>
		/// Testing if the acc alg still works
		/// </summary>
		private void TestAcc()
		{
			AccelerationCalculator cc = new AccelerationCalculator();
			double length = 30;
			// Init's result is used below as the move's total time t, sampled every 0.01.
			double t = cc.Init(10, 30, 10, 0, 30, 30, length);

			CoreAPI.EchoLine(t.ToString(Module.NumberFormat));
			double step = 0.01;
			double lastpar = 0;
			double i = 0;
			Poly2d par = new Poly2d();
			Poly2d fe = new Poly2d();
			// Scales time onto length for the x axis: a t of 3 makes each time unit span 10 of the
			// 30 length units.
			double lenunitductor = length / t;
			while (i < t)
			{
				 lastpar = cc.GetPar(i);
				 // par plots the scaled parameter and fe the feed, both against scaled time.
				 par.Add(new Point2d(i * lenunitductor, length * lastpar));
				 fe.Add(new Point2d(i * lenunitductor, cc.GetFeed(i)));
				i += step;
			}
			CadAPI.AddPoly(par, CadColor.Yellow);
			CadAPI.AddPoly(fe, CadColor.Green);
			Poly2d par2 = new Poly2d();
			// Samples GetFeedPar at fractions from 0 to 1 in steps of 0.002, giving 501 points;
			// the limit of 1.001 keeps j = 1 despite rounding.
			for (double j = 0;  j <= 1.001; j+= 0.002)
			{
				double tp = cc.GetFeedPar(j);
				par2.Add(new Point2d(length*j, tp));
			}
			CadAPI.AddPoly(par2, CadColor.Cyan);
		}
		/// <summary>
		/// Tests a poly to see if it complies with the cnc standard.
		/// </summary>
		private void TestCNC()
		{
			Poly2d ca = SelectPoly(LTF.SelectPoly);
			if (ca == null)
				return;
			List<LookAheadSegment> las = new List<LookAheadSegment>();
			foreach (Arc2d a in ca)
			{
				// Each arc is lifted to z = 0 and rebuilt in 3D through its start, midpoint and
				// end.
				Point3d p1 = new Point3d(a.Start.x, a.Start.y, 0);
				Point3d p2 = new Point3d(a.MidPoint.x, a.MidPoint.y, 0);
				Point3d p3 = new Point3d(a.End.x, a.End.y, 0);
				LookAheadSegment las2 = new LookAheadSegment(null, new Arc3d(p1, p2, p3), 300, 300, Vector3d.ZAxis, Vector3d.ZAxis, 400, 400);
				las.Add(las2);
			}
			LookAhead.Calculate(las, 10, 0.1);
		}
		/// <summary>
		/// Now we test to check which of the subparts are seleected
		/// </summary>
		private void TestMoveLead()
		{
			// Builds one region per PrepCut operation, holding its compensated lead-in and
			// lead-out polys, moved into drawing space by the part's matrix.
			List<LinkListNode<Entity>> ep = CamAPI.FindAllParts(true);
			List<Region2d> regs = new List<Region2d>();
			foreach (LinkListNode<Entity> e in ep)
			{
				EntityPart part = e.Data as EntityPart;
				foreach (object o in part.Part.Operations)
				{
					if (o is PrepCut)
					{
						PrepCut pc = o as PrepCut;
						Region2d r = new Region2d();
						r.Add(pc.leadinpoly_comp);
						r.Add(pc.leadoutpoly_comp);
						r.Transform(part.Matrix);
						regs.Add(r);
					}
				}
			}
			//Now show the relations
			Point2d tst;
			// While tracking, the nearest region is drawn thick, with a dashed line from the
			// cursor to the start of its first element.
			CoreAPI.GetPoint(out tst, null, "", (dwg) =>
			{
				Point2d p = dwg.TrackingPoint;
				Extents2d pi = DirectDrawUtil.GetWorldPickBox(CoreAPI.CurrentDrawing, p);
				Region2d regto = FindClosestRegion(p, regs);
				if (regto != null)
				{
					Painter pa = dwg.GetPainter();
					pa.LineWidth = 2;
					pa.Color = 0x0000FF;
					pa.LineWidth = 1;
					pa.LineStyle = LineStyle.Dash;
					pa.DrawLineT(p.x, p.y, regto[0].Start.x, regto[0].Start.y);
					pa.LineStyle = LineStyle.Continuous;
					pa.LineWidth = 3;
					pa.Color = 0xFFFF00;
					pa.DrawPathT(DirectDrawUtil.ToPath(regto));
				}
			}, null, GetPointFlags.SetLastPoint);
		}
		/// <summary>
		/// Find the region closest to the point
		/// </summary>
		/// <param name="cur"></param>
		/// <param name="regs"></param>
		/// <returns></returns>
		private Region2d FindClosestRegion(Point2d cur, List<Region2d> regs)
		{
			// A linear scan: the strict < keeps the first of equally near regions, and an empty
			// list returns null.
			Region2d reg = null;
			double dist = double.MaxValue;
			foreach (Region2d r in regs)
			{
				double d = r.Distance(cur);
				if (d < dist)
				{
					reg = r;
					dist = d;
				}
			}
			return reg;
		}
		/// <summary>
		/// First command: bend line
		/// </summary>
		private void TestBendLine()
		{
			Point2d start;
			CoreAPI.GetPoint(out start, null, "Bend line - Start point", null, null, GetPointFlags.SetLastPoint);
			Point2d length;
			CoreAPI.GetPoint(out length, null, "Bend line - length", null, start, GetPointFlags.SetLastPoint);
			CadAPI.AddLine(start, length, CadColor.Yellow);
			Point2d tangenter;
			CoreAPI.GetPoint(out tangenter, null, "Bend line - tangent", null, start, GetPointFlags.SetLastPoint);
			CadAPI.AddLine(start, tangenter, CadColor.Red);
			// The bend's length is the horizontal distance to the tangent pick and its height is
			// the vertical offset of the length pick, matching Bend's parameter order.
			double tang = Math.Abs( tangenter.x - start.x);
			double len = length.Y - start.Y;
			CadAPI.AddArc(Bend(start, start.Angle(tangenter), tang, len), CadColor.Magenta);
		}
		/// <summary>
		/// Draw an arc
		/// </summary>
		/// <param name="bp">Base point of the bend</param>
		/// <param name="tangent">Direction of the scend (positive or negative)</param>
		/// <param name="length">How long should the bend be</param>
		/// <param name="height">Height of the bend</param>
		/// <returns></returns>
		private Arc2d Bend(Point2d bp, double tangent, double length, double height)
		{
			// sign is −1 when the tangent points left, between 90° and 270°, so the end point goes
			// to the left of bp.
			length = Math.Abs(length);// Make sure its pos
			tangent = Calc.NormalizeAngle(tangent);
			double sign = tangent > Math.PI * 0.5 && tangent < Math.PI * 1.5 ? -1 : 1;
			// fl is the difference between the arc length for a horizontal offset xp and the
			// wanted length, and Brent searches [|height|, length] for its zero. Example: height 5
			// and length 10 search x between 5 and 10, and the arc ends at (bp.x + x·sign, bp.y +
			// 5).
			Func<double, double> fl = (xp) =>	{
				return Arc2d.CreateSED(bp, new Point2d(bp.x + xp * sign, bp.y + height), tangent).Length - length;
			};//Create a differenc function
			Calc.Brent(Math.Abs(height), length, fl, out double x);
			return Arc2d.CreateSED(bp, new Point2d(bp.x + x * sign, bp.y + height), tangent);
		}
		private void TestBezier()
		{
			CoreAPI.AddEntity(CoreAPI.CurrentDrawing, new EntityBezierCubic(new Point2d( 0,0), new Point2d( 30,0), new Point2d( 10 ,10), new Point2d( 20,10)));
		}
		private void CCOffset()
		{
			Poly2d pot = SelectPoly("Select polyline");
			if (pot == null)
				return;
			// Straight edges longer than 10 get radius 1, and arcs and shorter lines get 4, one
			// entry per edge in edge order.
			List<double> rads2 = new List<double>();
			foreach (Arc2d ar2 in pot)
			{
				if (ar2.Linear && ar2.Length > 10)
				{
					rads2.Add(1);
				}
				else
				{
					rads2.Add(4);
				}
			}

			CadAPI.AddRegion(pot.Offset(rads2, 0.01, true), CadColor.Yellow);
		}
		/// <summary>
		/// What is the distance between two arcs?
		/// </summary>
		private void TestArcArc()
		{
			CoreAPI.SelectEntity(out var arc1, "Sel arc1");
			CoreAPI.SelectEntity(out var arc2, "Sel arc2");
			Arc2d a1 = (arc1.Data as EntityArc).Arc;
			Arc2d a2 = (arc2.Data as EntityArc).Arc;

			CadAPI.AddLine(ArcArcClosestLine(a1, a2), CadColor.Red);
		}
		/// <summary>
		/// Check the line between two arcs
		/// </summary>
		/// <param name="a1"></param>
		/// <param name="a2"></param>
		/// <returns></returns>
		private Line2d ArcArcClosestLine(Arc2d a1, Arc2d a2)
		{
			// The candidates are the four lines from each arc's end points to the nearest point on
			// the other arc. They also include, for every point where the line through both
			// centres meets an arc within its span, the lines that pair such points across the two
			// arcs. There are always at least four candidates, so lines[0] exists, and at most
			// eight; the shortest wins, and the first wins a tie.
			List<Line2d> lines = new List<Line2d>();
			//4 ways to create lines:
			//as the closest direction.
			//Ie points not on arc: Radiusline all.
			lines.Add(new Line2d(a1.Start, a2.ClosestPoint(a1.Start)));
			lines.Add(new Line2d(a1.End, a2.ClosestPoint(a1.End)));
			lines.Add(new Line2d(a2.Start, a1.ClosestPoint(a2.Start)));
			lines.Add(new Line2d(a2.End, a1.ClosestPoint(a2.End)));

			//Others:
			//Line on the radius.
			//Find the angle
			double r_angle = a1.Center.Angle(a2.Center);//Get the angle of the line going through both points
			List<Point2d> points1 = new List<Point2d>();//Points along the radius
			List<Point2d> points2 = new List<Point2d>();//Points along the radius
			Point2d ra2 = a1.Center.Polar(r_angle, a1.Radius);
			Point2d ra2_2 = a1.Center.Polar(r_angle, -a1.Radius);
			if (a1.IsCirclePointOnArc(ra2))
			{
				points1.Add(ra2);
			}
			if (a1.IsCirclePointOnArc(ra2_2))
			{
				points1.Add(ra2_2);
			}
			Point2d ra2__ = a2.Center.Polar(r_angle, a2.Radius);
			Point2d ra2_2_ = a2.Center.Polar(r_angle, -a2.Radius);
			if(a2.IsCirclePointOnArc(ra2__))
			{
				points2.Add(ra2__);
			}
			if(a2.IsCirclePointOnArc(ra2_2_))
			{
				points2.Add(ra2_2_);
			}
			foreach (Point2d pres in points1)
			{
				foreach (Point2d pres2 in points2)
				{
					lines.Add(new Line2d(pres, pres2));
				}
			}
			double mindist = lines[0].Length;
			int atind = 0;
			for (int i = 1; i < lines.Count; i++)
			{
				if (lines[i].Length < mindist)
				{
					mindist = lines[i].Length;
					atind = i;
				}
			}
			return lines[atind];
		}
		/// <summary>
		/// What is the closest distance between all the polys selected by the user?
		/// </summary>
		private void FindClosestPolys()
		{
			InputSelect isl = new InputSelect(LTF.SelectEntities, "", InputSelectStyle.Reselect);
			if (isl.Activate() != InputResult.OK)
			{
				return;
			}
			// Each selected entity becomes a region. The closest-pair search is timed, and when it
			// finds a line, the line is drawn and its length echoed with the elapsed milliseconds.
			List<Region2d> regs = new List<Region2d>();
			foreach (LinkListNode<Entity> n in isl.SelectedEntites)
			{
				regs.Add(n.Data.ToRegion());
			}
			Stopwatch time = Stopwatch.StartNew();
			Line2d p = FindClosestPolys(regs, 10);
			time.Stop();
			if (p != null)
			{
				CadAPI.AddLine(p, CadColor.Yellow);
				CoreAPI.EchoLine(p.Length.ToString() + ". Time elapsed(ms): " + time.ElapsedMilliseconds.ToString());
			}
		}
	}
}
