/*
 * Places a shared block definition into the drawing through one 2D matrix, and keeps an optional
 * per-insert table of attribute values. Drawing, extents, exploding and region building all walk
 * the definition's entities and apply this matrix. DirectDraw pushes the matrix onto the painter,
 * and for nested inserts it is composed with the outer block matrix. Explode and Extents produce
 * converted copies in drawing space. ResolveSnap works the other way: it moves the pick points
 * into block space, snaps there and maps the winning point back out.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using Turtle;
using System.Xml;

namespace DALVEREX.DORROTRA
{
	public class EntityInsert : Entity, IExplodable, IDrawingXmlIO
	{
		public EntityInsert()
		{
		}

		public EntityInsert(LinkListNode<BlockDefinition> block, Point2d pt, double angle, double xscale, double yscale)
		{
			this.matrix = Matrix2d.CreateScaling(xscale, yscale) * Matrix2d.CreateRotation(angle) * Matrix2d.CreateTranslation(pt.x, pt.y);
			this.definition = block;
		}

		public EntityInsert(LinkListNode<BlockDefinition> block, Matrix2d matrix)
		{
			this.matrix = new Matrix2d(matrix);
			this.definition = block;
		}

		/// <summary>
		/// Gives the copy a new Matrix2d built from the source's matrix and a new attribute
		/// dictionary holding the same pairs. Both inserts keep referring to the same block
		/// definition node, so attribute edits on one do not reach the other.
		/// </summary>
		public EntityInsert(EntityInsert insert) : base(insert)
		{
			if (insert.matrix != null)
			{
				this.matrix = new Matrix2d(insert.matrix);
			}
			this.definition = insert.definition;
			if (insert.attribute != null)
			{
				this.attribute = new Dictionary<string, string>();
				foreach (KeyValuePair<string, string> keyValuePair in insert.attribute)
				{
					this.attribute.Add(keyValuePair.Key, keyValuePair.Value);
				}
			}
		}

		/// <summary>
		/// Returns def when there is no table yet or the key is absent. OnDoubleClick passes the
		/// definition's own attribute value as def, so keys this insert never set fall back to the
		/// block's value.
		/// </summary>
		public string GetBlkAttribute(string key, string def)
		{
			if (this.attribute == null)
			{
				return def;
			}
			string result;
			if (this.attribute.TryGetValue(key, out result))
			{
				return result;
			}
			return def;
		}

		/// <summary>
		/// Creates the table on first use; an existing key is overwritten rather than rejected.
		/// </summary>
		public void SetBlkAttribute(string key, string value)
		{
			if (this.attribute == null)
			{
				this.attribute = new Dictionary<string, string>();
			}
			this.attribute[key] = value;
		}

		public override bool Regenerate(Painter painter)
		{
			return base.Regenerate(painter);
		}

		public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
		{
			this.Regenerate(painter);
			// The child data is a new RegenData built from regdata, so the block matrix and colour
			// changes below stay out of the caller's data.
			RegenData regenData = new RegenData(regdata);
			regenData.parentinsert = this;
			// The transform and tag are saved here and put back after the loop, so entities drawn
			// after this insert use the caller's settings.
			Transform2 transform = painter.Transform;
			object tag = painter.Tag;
			if (regenData.blockmatrix != null)
			{
				// For nested inserts this matrix is multiplied by the outer block matrix, so a
				// child's full placement builds up level by level.
				regenData.blockmatrix = this.matrix * regenData.blockmatrix;
			}
			else
			{
				regenData.blockmatrix = this.matrix;
			}
			painter.Transform = new Transform2(this.matrix.m00, this.matrix.m10, this.matrix.m01, this.matrix.m11, this.matrix.m02, this.matrix.m12) * painter.Transform;
			// A by-layer insert hands its layer's colour to the entities drawn by block.
			regenData.BlockColorIndex = this.Color == CadColor.ByLayer && this.Layer != null ? this.Layer.Data.ColorIndex : this.Color;
			// Likewise its layer's line type.
			regenData.BlockLineTypeID = this.LineTypeID == LineTypeID.ByLayer && this.Layer != null ? this.Layer.Data.LineTypeID : this.LineTypeID;
			foreach (Entity entity in this.definition.Data.Entities)
			{
				if (this.IsEntityVisible(entity))
				{
					painter.Tag = entity;
					entity.DirectDraw(painter, regenData, drawmode, CoreAPI.CurrentDrawing);
				}
			}
			painter.Tag = tag;
			painter.Transform = transform;
		}

		/// <summary>
		/// A null child is skipped, and a child without a layer always counts as visible.
		/// </summary>
		private bool IsEntityVisible(Entity ent)
		{
			return ent != null && (ent.Layer == null || ent.Layer.Data.Visible);
		}

		/// <summary>
		/// Gives one grip at the insertion point, which is the block origin mapped through the
		/// matrix.
		/// </summary>
		public override void GetGripPoints(List<Grip> grips)
		{
			Point2d point2d = Point2d.Origo;
			point2d.Transform(this.matrix);
			grips.Add(new Grip(0, point2d.x, point2d.y));
		}

		public LinkListNode<BlockDefinition> ReferencedBlock
		{
			get
			{
				return this.definition;
			}
		}

		public override void Transform(Matrix2d matrix)
		{
			// Cached state is dropped before the placement changes.
			this.Uncache();
			this.matrix *= matrix;
		}

		public override Entity Copy()
		{
			return new EntityInsert(this);
		}

		public override Extents2d Extents
		{
			get
			{
				// Each child is converted as Explode converts it (an arc under an unequal scale
				// becomes an ellipse), so that the shared block definition stays in block space.
				Extents2d extents2d = new Extents2d();
				foreach (object obj in this.ReferencedBlock.Data.Entities)
				{
					List<Entity> parts = new List<Entity>();
					((Entity)obj).TransformConvert(this.matrix, parts);
					foreach (Entity entity in parts)
						extents2d.Append(entity.Extents);
				}
				return extents2d;
			}
		}

		/// <summary>
		/// The preview draws the whole insert shifted by the stretch vector, which is the same
		/// translation Stretch then applies.
		/// </summary>
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			Painter painter = s.GetPainter();
			using (new DirectSketch(painter, Matrix2d.CreateTranslation(stretch.x, stretch.y)))
			{
				this.DirectDraw(painter, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
			}
		}

		/// <summary>
		/// The grips are ignored: any stretch moves the entire insert.
		/// </summary>
		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			this.Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
		}

		/// <summary>
		/// Grip snaps are resolved by the base class. Other snap types are resolved in block space:
		/// copies of both points go through the inverse matrix, each child is asked, and the
		/// candidate nearest the moved pick point wins. For example, under a pure scale of 2, a
		/// pick at (4,0) is tested at (2,0). Working on copies leaves the caller's points
		/// unchanged.
		/// </summary>
		public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			if (type == ObjectSnapType.Grip)
			{
				return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
			}
			pickpoint = new Point2d(pickpoint);
			lastpoint = new Point2d(lastpoint);
			if (this.matrix != null)
			{
				pickpoint.Transform(this.matrix.Inverse);
				lastpoint.Transform(this.matrix.Inverse);
			}
			Point2d point2d = Point2d.Origo;
			Point2d result2 = null;
			foreach (Entity entity in this.definition.Data.Entities)
			{
				if (entity is EntityInsert)
				{
					if ((entity as EntityInsert).ResolveSnap(type, pickpoint, lastpoint, ref point2d) && (result2 == null || pickpoint.Distance(point2d) < pickpoint.Distance(result2)))
					{
						result2 = new Point2d(point2d);
					}
				}
				else if (entity.ResolveSnap(type, pickpoint, lastpoint, ref point2d) && (result2 == null || pickpoint.Distance(point2d) < pickpoint.Distance(result2)))
				{
					result2 = new Point2d(point2d);
				}
			}
			// If no child produced a snap, this returns false and leaves result as it was.
			if (result2 == null)
			{
				return false;
			}
			result = result2;
			if (this.matrix != null)
			{
				result.Transform(this.matrix);
			}
			return true;
		}

		/// <summary>
		/// Explodes recursively, so nested inserts are resolved too, then collects the polygons of
		/// every part's region into one region.
		/// </summary>
		public override Region2d ToRegion(double tolerance)
		{
			Region2d region2d = new Region2d();
			List<Entity> entities = new List<Entity>();
			this.Explode(entities, new Matrix2d(), true);
			foreach (Entity entity in entities)
			{
				foreach (Poly2d poly2d in entity.ToRegion(tolerance).Polys)
				{
					region2d.AddRaw(poly2d);
				}
			}
			return region2d;
		}

		/// <summary>
		/// Edits a copy, never this insert in place. The definition's attribute entities are copied
		/// and given this insert's values, with their own values as the fallback, then shown in the
		/// editor. Nothing happens when the block has no attribute entities or the editor returns
		/// false. Otherwise each changed value is written to the copy, and the copy replaces this
		/// entity and is selected.
		/// </summary>
		public override void OnDoubleClick(LinkListNode<Entity> self)
		{
			EntityInsert entityInsert = this.Copy() as EntityInsert;
			List<IAttribute> attributes = new List<IAttribute>();
			foreach (Entity entity in this.ReferencedBlock.Data.Entities)
			{
				if (entity is IAttribute)
				{
					attributes.Add(entity.Copy() as IAttribute);
				}
			}
			for (int i = 0; i < attributes.Count; i++)
			{
				attributes[i].Value = entityInsert.GetBlkAttribute(attributes[i].Key, attributes[i].Value);
			}
			if (attributes.Count <= 0)
			{
				return;
			}
			if (!EditAttributesForm.Show(attributes))
			{
				return;
			}
			foreach (IAttribute attribute in attributes)
			{
				// A value is written only when it differs from what the copy holds; a key the copy
				// lacks reads as the fixed default string here.
				if (entityInsert.GetBlkAttribute(attribute.Key, "8A6157DD-17C1-4E63-80C2-7E97A7AC6798") != attribute.Value)
				{
					entityInsert.SetBlkAttribute(attribute.Key, attribute.Value);
					Entity entity2 = attribute as Entity;
					if (entity2 != null)
					{
						entity2.Uncache();
					}
				}
			}
			CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, self, entityInsert);
			entityInsert.Selected = true;
		}

		public Matrix2d Matrix
		{
			get
			{
				return this.matrix;
			}
		}

		/// <summary>
		/// The position is the origin mapped through the matrix. Scale and angle are the length and
		/// angle of the unit x vector mapped through the matrix.
		/// </summary>
		public override void WriteInfo()
		{
			CoreAPI.WriteInfoLine(LTF.Block.ToUpper());
			base.WriteInfo();
			Drawing currentDrawing = CoreAPI.CurrentDrawing;
			CoreAPI.WriteInfoLine(LTF.Name + "8A6157DD-17C1-4E63-80C2-7E97A7AC6798" + this.ReferencedBlock.Data.Name);
			Point2d point2d = new Point2d(0.0, 0.0);
			Vector2d vector2d = new Vector2d(1.0, 0.0);
			point2d.Transform(this.matrix);
			vector2d.Transform(this.matrix);
			CoreAPI.WriteInfoLine("8725" + Format.DistToString(currentDrawing, point2d.x, false, true));
			CoreAPI.WriteInfoLine("8726" + Format.DistToString(currentDrawing, point2d.y, false, true));
			CoreAPI.WriteInfoLine(LTF.Scale + "8A6157DD-17C1-4E63-80C2-7E97A7AC6798" + Format.RealToString(vector2d.Length, 4, false));
			CoreAPI.WriteInfoLine(LTF.Angle + "8A6157DD-17C1-4E63-80C2-7E97A7AC6798" + Format.AngleToString(currentDrawing, vector2d.Angle, false, true));
		}

		/// <summary>
		/// Appends the definition's children to result, converted through this matrix composed with
		/// the given outer matrix. A single child may yield several parts. When recursive is set,
		/// nested inserts are exploded with the composed matrix so their parts land in the same
		/// space; otherwise they are converted like any other child. The method returns Done in
		/// every case.
		/// </summary>
		public ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
		{
			Dictionary<Entity, List<Entity>> dictionary = new Dictionary<Entity, List<Entity>>();
			Matrix2d matrix2d = this.matrix * matrix;
			foreach (Entity entity in this.definition.Data.Entities)
			{
				if (recursive && entity is EntityInsert)
				{
					EntityInsert entityInsert = entity as EntityInsert;
					List<Entity> exploded = new List<Entity>();
					entityInsert.Explode(exploded, matrix2d, recursive);
					result.AddRange(exploded);
					dictionary[entityInsert] = exploded;
				}
				else
				{
					List<Entity> converted = new List<Entity>();
					entity.TransformConvert(matrix2d, converted);
					result.AddRange(converted);
					dictionary[entity] = converted;
				}
			}
			return ActionBehaviour.Done;
		}

		/// <summary>
		/// Writes the base data, then one child node per attribute pair holding its key and value,
		/// then the matrix and the definition's object id. ReadFromXml resolves that id through the
		/// reader's object cache.
		/// </summary>
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			base.WriteToXml(wd, ref where);
			if (this.attribute != null)
			{
				XmlNode xmlNode = wd.Document.CreateElement("آ¯\u0607\u2145\u278B\u2200آٹءٹء٠");
				foreach (KeyValuePair<string, string> keyValuePair in this.attribute)
				{
					XmlNode node = wd.Document.CreateElement("\u27f0\u279a\u294a\u27f4ق†ق‰فڈقˆل پل–ظںخ‰آ®ظ¢ف§خ¤خ›\u277cf");
					string namespaceOfPrefix = where.GetNamespaceOfPrefix("\u27f0\u279a\u294a\u27f4");
					XmlNode xmlNode2 = wd.Document.CreateNode(XmlNodeType.Attribute, "\u27bbâ‘­âڈ±â´£ظپپغ°غ–ع§قœهˆضپ“ياظ›ع¢ف’\u2794\u279aعھ\u2764", namespaceOfPrefix);
					xmlNode2.Value = keyValuePair.Key;
					XmlNode xmlNode3 = wd.Document.CreateNode(XmlNodeType.Attribute, "âœپâœ–\u274aâµںحھ؟ء†ؤ±ڈ‘م±\u05f7î­»\u2037ف‘َ—´ڈعٹ‒\u2776ظ–î¸¾ء—ùئ‹", namespaceOfPrefix);
					xmlNode3.Value = keyValuePair.Value;
					node.Attributes.SetNamedItem(xmlNode2);
					node.Attributes.SetNamedItem(xmlNode3);
					xmlNode.AppendChild(node);
				}
				where.AppendChild(xmlNode);
			}
			wd.WriteMatrix(where, "\u27ec\u0683â¾•î­±ظ™ل¼ˆ\u0592ل´¥âµ¨قھلŒ، \u05fc\u27f9لڈˆژ\u0676", this.matrix);
			if (this.definition != null)
			{
				int fid;
				wd.FindObjectOrCreateIt(this.definition.Data, out fid);
				wd.WriteInteger(where, "\u27f1ù‰\u206câœ”\u2ae7ثڑقڑظٹط؛ؤ£â‘´سپ‡ؤ…ظ…رقƒ\u27f9", fid);
			}
		}

		/// <summary>
		/// Mirrors WriteToXml. If the id cannot be read, fid stays -1; when the lookup then finds
		/// no block definition, loading throws. So the definition must already be in the reader's
		/// cache.
		/// </summary>
		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXml(rd, where);
			XmlNode xmlNode = where["آ¯\u0607\u2145\u278B\u2200آٹءٹء٠"];
			if (xmlNode != null)
			{
				XmlNodeList childNodes = xmlNode.ChildNodes;
				for (int i = 0; i < childNodes.Count; i++)
				{
					if (childNodes[i].Name == "\u27f0\u279a\u294a\u27f4ق†ق‰فڈقˆل پل–ظںخ‰آ®ظ¢ف§خ¤خ›\u277cf")
					{
						this.SetBlkAttribute(childNodes[i].Attributes.GetNamedItem("\u27bbâ‘­âڈ±â´£ظپپغ°غ–ع§قœهˆضپ“ياظ›ع¢ف’\u2794\u279aعھ\u2764").Value, childNodes[i].Attributes.GetNamedItem("âœپâœ–\u274aâµںحھ؟ء†ؤ±ڈ‘م±\u05f7î­»\u2037ف‘َ—´ڈعٹ‒\u2776ظ–î¸¾ء—ùئ‹").Value);
					}
				}
			}
			this.matrix = rd.ReadMatrix(where, "\u27ec\u0683â¾•î­±ظ™ل¼ˆ\u0592ل´¥âµ¨قھلŒ، \u05fc\u27f9لڈˆژ\u0676", null);
			int fid = -1;
			try
			{
				fid = rd.ReadInteger(where, "\u27f1ù‰\u206câœ”\u2ae7ثڑقڑظٹط؛ؤ£â‘´سپ‡ؤ…ظ…رقƒ\u27f9");
			}
			catch (Exception)
			{
			}
			LinkListNode<BlockDefinition> linkListNode = rd.GetCachedObject(fid) as LinkListNode<BlockDefinition>;
			if (linkListNode == null)
			{
				throw new Exception("\u27ec\u0683â¾•î­±ظ™ل¼ˆ\u0592ل´¥âµ¨قھلŒ\u27c5ف‘â´®î¯‡âڈ³âگ¼ع°\u05fc\u27f9لڈˆژ\u0676.KROJ");
			}
			this.definition = linkListNode;
		}

		/// <summary>
		/// Maps block space to drawing space. It can be null after reading, and the copy
		/// constructor and ResolveSnap check for that.
		/// </summary>
		private Matrix2d matrix;

		private LinkListNode<BlockDefinition> definition;

		/// <summary>
		/// Per-insert attribute values keyed by attribute key; null until a value is set or read.
		/// </summary>
		private Dictionary<string, string> attribute;
	}
}
