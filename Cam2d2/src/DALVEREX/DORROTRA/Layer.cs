/*
 * Holds one layer's settings: name, visibility, plot and lock flags, colour index, line type node
 * and id, line weight and owning drawing. It saves and loads them as an XML object registered in
 * the writer's layer list. Inserts take this colour and line type for children when their own are
 * by-layer, and children on a hidden layer are skipped when a block is drawn.
 */
using System;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	public class Layer : IDrawingXmlIO
	{
		/// <summary>
		/// Starts with plot and visible true, a continuous line type id, the default line weight
		/// and the foreground colour; the name stays null until set or read.
		/// </summary>
		internal Layer()
		{
		}

		public Layer(string name, int colorindex)
		{
			this.name = name;
			this.colorindex = colorindex;
		}

		/// <summary>
		/// Copies every setting; the line type node and the drawing are shared with the source
		/// rather than duplicated.
		/// </summary>
		public Layer(Layer org)
		{
			this.name = org.Name;
			this.plot = org.plot;
			this.visible = org.visible;
			this.colorindex = org.colorindex;
			this.linetype = org.linetype;
			this.linetypeid = org.linetypeid;
			this.lineweightindex = org.lineweightindex;
			this.drawing = org.drawing;
			this.locked = org.locked;
		}

		public LinkListNode<LineType> LineType
		{
			get
			{
				return this.linetype;
			}
			set
			{
				this.linetype = value;
			}
		}

		public LineTypeID LineTypeID
		{
			get
			{
				return this.linetypeid;
			}
			set
			{
				this.linetypeid = value;
			}
		}

		public int ColorIndex
		{
			get
			{
				return this.colorindex;
			}
			set
			{
				// Rejects 0 and any value above 255; for example, 256 throws and 7 is stored.
				if (value == 0 || value > 255)
				{
					throw new Exception(".255 i 1-en halmaz Zأ،rtkأ©pernyأ­je csak: " + value.ToString());
				}
				this.colorindex = value;
			}
		}

		public bool Plot
		{
			get
			{
				return this.plot;
			}
			set
			{
				this.plot = value;
			}
		}

		public bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				this.visible = value;
			}
		}

		public bool Locked
		{
			get
			{
				return this.locked;
			}
			set
			{
				this.locked = value;
			}
		}

		public Drawing Drawing
		{
			get
			{
				return this.drawing;
			}
			set
			{
				this.drawing = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public LineWeightID LineWeightID
		{
			get
			{
				return this.lineweightindex;
			}
			set
			{
				this.lineweightindex = value;
			}
		}

		/// <summary>
		/// Two layers are equal when name, plot, visibility, lock, colour, line type node, line
		/// weight and drawing all match.
		/// </summary>
		public override bool Equals(object obj)
		{
			Layer layer = obj as Layer;
			return layer != null && !(layer.name != this.name) && layer.plot == this.plot && layer.visible == this.visible && layer.colorindex == this.colorindex && layer.linetype == this.linetype && layer.lineweightindex == this.lineweightindex && layer.drawing == this.drawing && layer.locked == this.locked;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// CreateFIDObject registers the layer and replaces where with the new object's node, so
		/// the following fields are written into it. A missing line type is written as id 0, and
		/// ReadFromXml maps any id of 0 or less to the drawing's continuous line type.
		/// </summary>
		public virtual void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			int objid;
			where = wd.CreateFIDObject(wd.Layers, "آ¯\u0607\u2145\u278B\u2200â‚†لژ•â—‹ل؟£\u0379غƒâٹ‏\u2371", this, out objid);
			wd.WriteString(where, ",የ‍‍‍ጄጸኌ", this.name);
			wd.WriteBool(where, ",ጽ‏‌๋֜៖ץކ", this.plot);
			wd.WriteBool(where, "âڇںألˆآ®ل‹²â‚¦ظ°ڈ£ؤ ظœعژل·ل¯›âڠ”", this.locked);
			wd.WriteInteger(where, "â‍ٹâ‚…âœ‹ل»±ق¢ظ¸لŒ®بœجڈâ‍²", this.colorindex);
			wd.WriteBool(where, "ك â‚¬âپ°ف³ل€¡â ¢ọ€€لٹ‌ء‌ؤ‚â®»â‚‚", this.visible);
			int fid = 0;
			if (this.linetype != null)
			{
				wd.FindObjectOrCreateIt(this.linetype.Data, out fid);
			}
			wd.WriteInteger(where, ",ጾ፛፾ጱቍ", fid);
			// The id is written only when it is not Continuous; when reading, a missing value
			// falls back to a fixed default.
			if (this.linetypeid != LineTypeID.Continuous)
			{
				wd.WriteInteger(where, "ظ£ï؟½ïٹ›â‚‚â‰¤âˆڑلŒ؛âڈ‚م„ؤ°ئ\u009c", (int)this.linetypeid);
			}
			wd.WriteInteger(where, ",တታሊᄠጵ", (int)this.lineweightindex);
		}

		public virtual void ReadFromXml(DIGReaderData rd, XmlNode source)
		{
			this.name = rd.ReadString(source, ",የ‍‍‍ጄጸኌ");
			this.plot = rd.ReadBool(source, ",ጽ‏‌๋֜៖ץކ");
			this.locked = rd.ReadBool(source, "âڇںألˆآ®ل‹²â‚¦ظ°ڈ£ؤ ظœعژل·ل¯›âڠ”");
			this.colorindex = rd.ReadInteger(source, "â‍ٹâ‚…âœ‹ل»±ق¢ظ¸لŒ®بœجڈâ‍²");
			// An older file without this entry loads as visible.
			this.visible = rd.ReadBool(source, "ك â‚¬âپ°ف³ل€¡â ¢ọ€€لٹ‌ء‌ؤ‚â®»â‚‚", true);
			int cid = rd.ReadInteger(source, ",ጾ፛፾ጱቍ", -1);
			if (cid <= 0)
			{
				this.linetype = rd.Drawing.Continuous;
			}
			else
			{
				this.linetype = (rd.GetCachedObject(cid) as LinkListNode<LineType>);
			}
			this.linetypeid = (LineTypeID)rd.ReadInteger(source, "ظ£ï؟½ïٹ›â‚‚â‰¤âˆڑلŒ؛âڈ‚م„ؤ°ئ\u009c", 3);
			this.lineweightindex = (LineWeightID)rd.ReadInteger(source, ",တታሊᄠጵ");
		}

		private string name;

		private bool locked;

		private LinkListNode<LineType> linetype;

		private bool plot = true;

		private bool visible = true;

		private int colorindex = CadColor.Foreground;

		private LineWeightID lineweightindex = LineWeightID.LW0_00;

		private LineTypeID linetypeid = LineTypeID.Continuous;

		private Drawing drawing;
	}
}
