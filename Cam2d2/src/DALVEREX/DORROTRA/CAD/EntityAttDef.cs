/*
 * Extends a text entity into a block attribute definition. The inherited text acts as the key, and
 * a prompt, a value and an invisibility flag are kept alongside it. Drawn on its own it appears as
 * ordinary text. Drawn as part of an insert, it shows the insert's value for its key, or nothing
 * if it is invisible. The three extra fields go through the copy constructor, XML reading and
 * writing and info output, and explosion is refused.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.Xml;
namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Attribute definition text used inside blocks.
	/// </summary>
	public class EntityAttDef : EntityText, IDrawingXmlIO, IAttribute, IExplodable
	{
		/// <summary>
		/// Defaults used by the parameterless constructor; every other constructor assigns all
		/// three fields.
		/// </summary>
		private string prompt = ad.ajm.dkb();
		private string value = ad.ajm.dkb(); //value to use when inserting
		private bool invisible = false;
		//-----------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		public EntityAttDef()
			: base()
		{
		}
		/// <summary>
		/// The tag becomes the base text and therefore the Key; the angle is fixed at 0.
		/// </summary>
		public EntityAttDef(string fontname, string tag, string prompt,
			string value, Point2d pos,
			double height, bool invisible)
			: base(fontname, tag, pos, 0, height)
		{
			this.prompt = prompt;
			this.value = value;
			this.invisible = invisible;
		}
		/// <summary>
		/// copy ctor
		/// </summary>
		public EntityAttDef(EntityAttDef t)
			: base(t)
		{
			prompt = t.prompt;
			value = t.value;
			invisible = t.invisible;
		}
		//-----------------------------------------------------------------------	
		/// <summary>
		/// Constructor
		/// </summary>
		public EntityAttDef(string fontname, string text, Point2d pos,
			double angle, double height)
			: base(fontname, text, pos, angle, height)
		{
			// In the constructors taking only text, the text serves as both key and prompt, and
			// the definition starts visible with the default value.
			this.prompt = text;
			this.value = ad.ajm.dkb();
			this.invisible = false;
		}
		public EntityAttDef(string fontname, string text, Point2d pos,
			double angle, double height, TextJustify xjustify,
			TextJustify yjustify, double slantangle)
			: base(fontname, text, pos, angle, height, xjustify, yjustify, slantangle)
		{
			this.prompt = text;
			this.value = ad.ajm.dkb();
			this.invisible = false;
		}
		public EntityAttDef(EntityText txt, string prompt, string value,
			bool invisible)
			: base(txt)
		{
			this.prompt = prompt;
			this.value = value;
			this.invisible = invisible;
		}
		//-----------------------------------------------------------------------	
		public override bool Regenerate(Turtle.Painter painter)
		{
			if (!base.Regenerate(painter))
				return false;
			return true;
		}


		//-----------------------------------------------------------------------	
		public override void DirectDraw(Turtle.Painter painter, RegenData regdata, DirectDrawMode drawmode, DALVEREX.DORROTRA.Drawing drw)
		{
			this.Regenerate(painter);
			// An invisible definition is skipped only when drawn for a parent insert; with no
			// parent insert it is drawn like any other text.
			if (invisible && regdata.parentinsert != null)
				return; //never show invisible atts inside an insert
			if (regdata.parentinsert == null)
				base.DirectDraw(painter, regdata, drawmode, drw);
			else
			{ //regular override
				// The insert is asked for the value stored under this key, with this definition's
				// value as the second argument, and the resulting string is drawn in place of the
				// key text.
				string val =
					regdata.parentinsert.GetBlkAttribute(text, value);
				DirectDrawInternal(val, painter, regdata, drawmode);
				return;
			}
		}
		//-----------------------------------------------------------------------	
		public override Entity Copy()
		{
			return new EntityAttDef(this);
		}
		//-----------------------------------------------------------------------	
		public override void OnDoubleClick(LinkListNode<Entity> self)
		{
			// Echoes the properties command, then opens the definition form on this list node.
			CoreAPI.Echo(CoreAPI.CommandString(LTF.Properties));
			AttDefForm f = new AttDefForm();
			f.ShowAttDefForm(self);
		}
		//-----------------------------------------------------------------------	

		public override void WriteInfo()
		{
			CoreAPI.WriteInfoLine(ad.ajm.yek());
			base.WriteInfo();
			if (prompt != null)
				CoreAPI.WriteInfoLine(LTF.Prompt + ad.ajm.dvy() + prompt);
			if (value != null)
				CoreAPI.WriteInfoLine(LTF.Value + ad.ajm.dvy() + value);
			CoreAPI.WriteInfoLine(LTF.Invisible + ad.ajm.dvy() + invisible.ToString());
		}
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------	
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			base.WriteToXml(wd, ref where);
			// Written after the base text data; ReadFromXml reads the same three keys back.
			wd.WriteString(where, ad.ajm.kwt(), prompt);
			wd.WriteString(where, ad.ajm.fbg(), value);
			wd.WriteBool(where, ad.ajm.mtl(), invisible);
		}
		public bool Invisible
		{
			get { return invisible; }
		}
		//-----------------------------------------------------------------------
		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXml(rd, where);
			prompt = rd.ReadString(where, ad.ajm.kwt());
			value = rd.ReadString(where, ad.ajm.fbg());
			invisible = rd.ReadBool(where, ad.ajm.mtl());
		}
		/// <summary>
		/// The key is the inherited text field, so setting Key also changes the text drawn when
		/// there is no parent insert.
		/// </summary>
		public string Key
		{
			get { return text; }
			set { text = value; }
		}
		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}
		public string Prompt
		{
			get { return prompt; }
			set { prompt = value; }
		}
		//-----------------------------------------------------------------------
		ActionBehaviour IExplodable.Explode(List<Entity> result, Matrix2d matrix, bool recursive)
		{
			// Always reports NotPossible and leaves result untouched, whatever the matrix or
			// recursion flag.
			return ActionBehaviour.NotPossible;
		}
	}
}
