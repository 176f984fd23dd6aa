/*
 * Wraps a flat 2D contour around a tube's cross-section. Contour x becomes the axial position,
 * measured from Pos at BasePoint.x, and contour y becomes distance along the cross-section
 * perimeter, starting near the point at Angle. GetGeometry finds the start with CalcStartPoint and
 * walks the perimeter edges, with MunchPolyDY cutting off the part of the contour that fits each
 * edge. WriteLispData emits the result with cutting directions from GetDir, and the XML methods
 * save and restore the contour, base point and NormalCutting flag.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DALVEREX.DORROTRA;

namespace Cam2d2.Tube
{
	public class TubeFeatureWrap : TubeFeature
	{
		public Poly2d Contour;
		public Point2d BasePoint;
		public bool NormalCutting;

		public TubeFeatureWrap()
		{
		}

		/// <summary>
		/// Builds new contour and base point objects from the source's instead of sharing them.
		/// </summary>
		public TubeFeatureWrap(TubeFeatureWrap tf)
			: base(tf)
		{
			Angle = tf.Angle;
			BasePoint = new Point2d(tf.BasePoint);
			Contour = new Poly2d(tf.Contour);
			NormalCutting = tf.NormalCutting;
		}

		public override TubeFeature Copy()
		{
			return new TubeFeatureWrap(this);
		}

		public TubeFeatureWrap(Poly2d contour, double pos, double angle, Point2d basepoint, bool normalCutting, double acc = 0.1)
		{
			// The contour is stored flattened to tolerance acc; MunchPolyDY locates cut points on
			// each piece's chord, which matches the piece only when it is straight.
			Contour = contour.Flatten(acc, FlattenMode.FullFlatten);
			Pos = pos;
			Angle = angle;
			BasePoint = new Point2d(basepoint);
			NormalCutting = normalCutting;
		}

		internal override void WriteLispData(TextWriter sw, int indent, Machine2 machine, Material2 material, EntityTube bodyent, Tube3d bodygeom)
		{
			// Writes a header command with Quality shifted up by one, then one command per polar
			// point, then a closing command.
			ProcessForm2.WriteCommand(sw, indent, ad.ajm.vag(), false, Angle, Pos, Piercing, LeadinLength, (int)Quality + 1);

			List<PolarPoint3d> polarPoints = GetPolarPoints(bodyent, bodygeom, GeometryFlags.CreateLeadIn | GeometryFlags.OverCut, 0);

			// The first point uses a direction computed at the second polar point's position, and
			// each later point gets its own, so at least two polar points are required.
			Point3d start1 = bodyent.GetPointOnTube(polarPoints[1].x, polarPoints[1].y);
			Vector3d dir = this.GetDir(start1, bodyent);
			foreach (PolarPoint3d pp in polarPoints)
			{
				Point3d energy = bodyent.GetPointOnTube(pp.x, pp.z);
				Vector3d energy2;
				if (dir != null)
				{
					energy2 = dir;
					dir = null;
				}
				else
				{
					energy2 = this.GetDir(energy, bodyent);
				}



				// Each direction is rotated 90 degrees about Z and written negated in z, x, y
				// order.
				Matrix3d merge = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, Math.PI / 2);
				energy2.Transform(merge);
				ProcessForm2.WriteCommand(sw, indent + 1, ad.ajm.uzt(), false, pp.Angle, pp.z, -energy2.z, -energy2.x, -energy2.y);
			}

			ProcessForm2.WriteCommand(sw, indent + 1, ad.ajm.uzr());
		}

		// Determine where on the tube the edge "Contour" should start by getting the base point on the tube
		private Point2d CalcStartPoint(Poly2d quadpol, EntityTube bodyent)
		{
			// Params on quadpol are treated as fractions of its length: the y offset becomes dy /
			// Length and the sum is wrapped into [0, 1); with value 0.9, dy 30 and length 100 this
			// gives 1.2, wrapped to 0.2.
			double dy = Contour.Start.Y - BasePoint.y;
			Point2d point2d = quadpol.ClosestPoint(bodyent.GetPointOnTube(Angle));
			double value = quadpol.Param(point2d);
			double paramOffset = dy / quadpol.Length;
			double param = value + paramOffset;
			for (; param < 0.0; param += 1.0)
			{
			}
			for (; param >= 1.0; param -= 1.0)
			{
			}
			Point2d point = quadpol.Eval(param);
			return quadpol.ClosestPoint(point);
		}

		public override List<FeatureGeometry> GetGeometry(EntityTube bodyent, Tube3d bodygeom, out bool closed, GeometryFlags flags, double offset = 0.0)
		{
			List<FeatureGeometry> result = new List<FeatureGeometry>();

			int pointIndex = 0;
			// Numbers the tube contour points in order before the tagged perimeter is built from
			// them.
			foreach (PolyPoint2d point2d in bodyent.Contour.Points)
			{
				point2d.Tag = pointIndex++;
			}
			Poly2d quadpol = bodygeom.GetContourPolyTaggedWithQuads();

			Point2d a = CalcStartPoint(quadpol, bodyent);
			// The perimeter is split at the start point, and the first piece, cleaned, becomes the
			// edge list the walk steps through.
			quadpol.Split(quadpol.Param(a), out Poly2d matches, out _);
			matches.Clean();
			quadpol = matches;

			Poly2d towrap = Contour;
			// The contour's first step in y decides the walk: upward starts forward from the first
			// edge, otherwise backward from the last, so the contour needs at least two nodes.
			int dir = towrap[0].Y < towrap[1].Y ? 1 : -1;
			int arcIdx = dir > 0 ? 0 : quadpol.EdgeCount - 1;

			while (towrap.IsLongerThan(1e-3))
			{
				Arc2d bodyarc = quadpol.Arc(arcIdx);
				Quad3d tag = (quadpol.Points[arcIdx].Tag as Quad3d);

				int arcDir = dir;
				// MunchPolyDY returns the direction to the next edge, or 0 when the rest fit
				// inside this edge; arcDir keeps the direction used for this edge.
				dir = this.MunchPolyDY(towrap, dir == 1, bodyarc.Length, out Poly2d munched, out towrap);

				// Edges of near-zero length produce no output but still advance the walk.
				if (bodyarc.Length > 1e-9)
				{
					foreach (Arc2d poly2d in munched)
					{
						// s and e are y offsets from the munched start as fractions of the edge;
						// going backward they are negative and adding 1 measures from the edge
						// end, so an edge of 50 and a piece from 0 to -10 gives s = 1, e = 0.8.
						double s = (poly2d.Start.y - munched.Start.Y) / bodyarc.Length;
						double e = (poly2d.End.y - munched.Start.Y) / bodyarc.Length;

						if (arcDir < 0)
						{
							s = 1 + s;
							e = 1 + e;
						}

						Point2d startp = bodyarc.Eval(s);
						Point2d endp = bodyarc.Eval(e);

						// Axial positions are the contour's x relative to BasePoint.x, shifted by
						// Pos.
						double startd = Pos + (poly2d.Start.x - BasePoint.x);
						double endd = Pos + (poly2d.End.x - BasePoint.x);

						result.Add(new FeatureGeometry(new Point3d(startp.x, startp.y, startd), new Point3d(endp.x, endp.y, endd), tag, -1));
					}
				}

				if (dir == 0)
				{
					break;
				}
				// Calc.Mod wraps the edge index around the perimeter in both directions.
				arcIdx = Calc.Mod(arcIdx + dir, quadpol.EdgeCount);
			}

			closed = false;
			return result;
		}

		/// <summary>
		/// Sums the net y change from the start of towrap arc by arc; the first arc passing the
		/// edge end in the walking direction, or going back behind the start, is split at that
		/// height, with its head going to munched and its tail and all later arcs to rest. Returns
		/// 1 for the next edge, -1 to turn back to the previous one, and 0 when nothing was split.
		/// Forward with limit 50 and arcs rising 30 then 40, the second arc is split at start + 50
		/// and 1 is returned.
		/// </summary>
		private int MunchPolyDY(Poly2d towrap, bool forward, double dylimit, out Poly2d munched, out Poly2d rest)
		{
			double dy = 0.0;
			munched = new Poly2d();
			rest = new Poly2d();
			int? ret = null;
			{
				foreach (Arc2d arc2d in towrap)
				{
					if (ret == null)
					{
						dy += (arc2d.End.Y - arc2d.Start.Y);
						double x = 0.0;
						if (forward && dy > dylimit)
						{
							double dy2 = towrap.Start.Y + dylimit;
							// The cut point's x comes from the arc's chord line at height dy2.
							Line2d.CreateFromArc(arc2d).ProjectHorizontal(dy2, ref x);
							arc2d.Split(arc2d.Param(new Point2d(x, dy2)), out Arc2d head, out Arc2d item);
							munched.Add(head);
							rest.Add(item);
							ret = 1;
						}
						else if (!forward && dy > 0.0)
						{
							double dy2 = towrap.Start.Y;
							Line2d.CreateFromArc(arc2d).ProjectHorizontal(dy2, ref x);
							arc2d.Split(arc2d.Param(new Point2d(x, dy2)), out Arc2d head, out Arc2d item);
							munched.Add(head);
							rest.Add(item);
							ret = 1;
						}
						else if (forward && dy < 0.0)
						{
							double dy2 = towrap.Start.Y;
							Line2d.CreateFromArc(arc2d).ProjectHorizontal(dy2, ref x);
							arc2d.Split(arc2d.Param(new Point2d(x, dy2)), out Arc2d head, out Arc2d item);
							munched.Add(head);
							rest.Add(item);
							ret = -1;
						}
						else if (!forward && dy < -dylimit)
						{
							double dy2 = towrap.Start.Y - dylimit;
							Line2d.CreateFromArc(arc2d).ProjectHorizontal(dy2, ref x);
							arc2d.Split(arc2d.Param(new Point2d(x, dy2)), out Arc2d head, out Arc2d item);
							munched.Add(head);
							rest.Add(item);
							ret = -1;
						}
						else
						{
							munched.Add(arc2d);
						}
					}
					else
					{
						rest.Add(arc2d);
					}
				}
			}
			if (ret == null)
			{
				ret = 0;
			}
			return ret.Value;
		}

		/// <summary>
		/// Returns true only when the wrap form is closed with OK.
		/// </summary>
		public override bool EditParams(EntityTube tube)
		{
			using (WrapForm tf = new WrapForm(this))
			{
				if (tf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					return true;
				}
			}
			return false;
		}

		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			base.WriteToXml(wd, ref where);

			// The base point is written under the same keys as the node coordinates, without an
			// index suffix.
			wd.WriteInteger(where, ad.ajm.vad(), Contour.NodeCount);
			wd.WriteReal(where, ad.ajm.ffz(), BasePoint.x);
			wd.WriteReal(where, ad.ajm.drs(), BasePoint.y);
			wd.WriteBool(where, ad.ajm.vah(), NormalCutting);
			for (int i = 0; i < Contour.NodeCount; i++)
			{
				wd.WriteReal(where, ad.ajm.ffz() + i.ToString(), Contour[i].x);
				wd.WriteReal(where, ad.ajm.drs() + i.ToString(), Contour[i].y);
				wd.WriteReal(where, ad.ajm.fgm() + i.ToString(), Contour[i].Bulge);
			}
			wd.WriteBool(where, ad.ajm.vai(), Contour.Closed);
		}

		public override void ReadFromXML(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXML(rd, where);

			int count = rd.ReadInteger(where, ad.ajm.vad(), 0);
			Contour = new Poly2d();
			for (int i = 0; i < count; i++)
			{
				PolyPoint2d polyPoint2d = new PolyPoint2d();
				polyPoint2d.x = rd.ReadReal(where, ad.ajm.ffz() + i.ToString());
				polyPoint2d.y = rd.ReadReal(where, ad.ajm.drs() + i.ToString());
				polyPoint2d.Bulge = rd.ReadReal(where, ad.ajm.fgm() + i.ToString());
				Contour.Add(polyPoint2d);
			}
			if (rd.ReadBool(where, ad.ajm.vai(), false))
			{
				Contour.Closed = true;
			}
			// Without stored base point values, the contour's start becomes the base point.
			double x = rd.ReadReal(where, ad.ajm.ffz(), Contour.Start.X);
			double y = rd.ReadReal(where, ad.ajm.drs(), Contour.Start.Y);
			NormalCutting = rd.ReadBool(where, ad.ajm.vah(), false);
			BasePoint = new Point2d(x, y);
		}

		public override Vector3d GetDir(Point3d pos, EntityTube tube)
		{
			// With NormalCutting the direction is the contour normal at the point's x and y;
			// otherwise it points radially from the cross-section origin through the point.
			if (NormalCutting)
			{
				Vector2d normal = GetNormal(tube.Contour, new Point2d(pos.x, pos.y), 0.0001);
				return new Vector3d(normal.x, normal.y, 0.0);
			}

			Vector3d result = new Vector3d(pos.x, pos.y, 0.0);
			result.Normalize();
			return result;
		}

		public override void CalcDirVectors(EntityTube tube, List<Line3d> target, List<FeatureGeometry> fgeom, double veclen)
		{
			foreach (FeatureGeometry geom in fgeom)
			{
				Vector3d vec3 = GetDir(geom.Start, tube);
				vec3.Length = veclen;
				target.Add(new Line3d(geom.Start, geom.Start + vec3));
			}
			// When the last segment ends more than 0.01 from the first start, a vector is added at
			// that end too.
			if (fgeom.Count > 0 && fgeom[0].Start.Distance(fgeom[fgeom.Count - 1].End) > 0.01)
			{
				FeatureGeometry geom = fgeom[fgeom.Count - 1];
				Vector3d vec = GetDir(geom.End, tube);
				vec.Length = veclen;
				target.Add(new Line3d(geom.End, geom.End + vec));
			}
		}

		/// <summary>
		/// Near a segment end (within cornerTol) the result bisects the reversed tangent and the
		/// neighbouring segment's tangent; elsewhere the tangent turned by 270 degrees is used.
		/// </summary>
		private Vector2d GetNormal(Poly2d ply, Point2d where, double cornerTol = 0.0001)
		{
			int segment = ply.ClosestSegment(where);
			Arc2d arc2d = ply.Arc(segment);
			Vector2d vector2d = Vector2d.CreateFromAngle(arc2d.Tangent(where));
			if (where.Distance(arc2d.Start) <= cornerTol)
			{
				// On a closed contour the segment before the first wraps to the last edge.
				int prev = segment - 1;
				if (prev < 0 && ply.Closed)
				{
					prev = ply.EdgeCount - 1;
				}
				Vector2d tan = Vector2d.CreateFromAngle(ply.Arc(prev).EndTangent);
				vector2d = -vector2d;
				double delta = vector2d.AngleCCW(tan) * 0.5;
				vector2d.Rotate(delta);
			}
			else if (where.Distance(arc2d.End) <= cornerTol)
			{
				int next = segment + 1;
				if (next >= ply.EdgeCount && ply.Closed)
				{
					next = 0;
				}
				Vector2d tan2 = Vector2d.CreateFromAngle(ply.Arc(next).StartTangent);
				vector2d = -vector2d;
				double delta2 = vector2d.AngleCCW(tan2) * 0.5;
				vector2d.Rotate(delta2);
				vector2d.Normalize();
			}
			else
			{
				vector2d.Rotate270();
			}
			return vector2d;
		}
	}
}
