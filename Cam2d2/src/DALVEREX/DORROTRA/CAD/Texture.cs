/*
 * Describes how an area is filled: with a picture, with a single solid color, or with nothing when
 * transparent, along with a translation, angle and scale for placing the picture. The constructor
 * chosen sets the kind: no arguments gives transparent, a color gives solid, and a bitmap or file
 * gives a picture made through a temporary display painter.
 */
using System;
using System.Drawing;
using Turtle;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Equal to a contents of an image into entity image
	/// </summary>
	public class Texture
	{
		public string fname = "";
		private double transx = 0;
		private double transy = 0;
		private double angle = 0.0;
		private double scale = 1.0;
		public Turtle.Picture TexImage = null;
		public int SolidColor = 0;	// Only valid if TexImage==null && !Transparent
		public bool Transparent = false;

		/// <summary>
		/// Copies every field; the picture is shared, not duplicated.
		/// </summary>
		public Texture(Texture t)
		{
			this.scale = t.scale;
			this.transx = t.transx;
			this.transy = t.transy;
			this.angle = t.angle;
			this.fname = t.fname;
			this.SolidColor = t.SolidColor;
			this.Transparent = t.Transparent;
			if(t.TexImage != null) TexImage = t.TexImage;
		}
		public Texture(System.Drawing.Bitmap bmp)
		{
			using(Turtle.PictureGDIPlus pp = new Turtle.PictureGDIPlus(bmp))
		   	using(Turtle.Painter painter = CoreAPI.GFX.CreateDisplayPainter())
		   	{
		   	TexImage = painter.CreatePictureFromSoftPicture(pp.ToSoftPicture());
		   	}
		}
		public Texture(String filename)
		{
			using(Turtle.Painter painter = CoreAPI.GFX.CreateDisplayPainter())
			{
				TexImage = painter.CreatePictureFromFile(filename);
			}
			fname = filename;
		}
		public Texture(int solcolor)
		{
			SolidColor = solcolor;
		}
		public Texture(System.Drawing.Color solcolor)
		{
			// The ARGB value goes through InvertAlpha before it is stored.
			SolidColor = Turtle.GFXUtil.InvertAlpha(solcolor.ToArgb());
		}
		public Texture()
		{
			Transparent = true;
		}
		/// <summary>
		/// True only when the texture is not transparent and no picture is set.
		/// </summary>
		public bool IsSolidColor { get {
			if(Transparent) return false;
			return TexImage==null;
		} }
		public bool IsTransparent { get {
			return Transparent;
		} }
		public double Scale { 
			set {
				// Clamped so the scale stays positive; for example, 0 or -5 becomes 0.0001.
				this.scale = Math.Max(0.0001, value);
			} 
			get {
				return this.scale;
			} 
		}
		public double Angle { 
			set {
				this.angle = value;
			} 
			get {
				return this.angle;

			} 
		}

		public double TransX { 
			set {
				this.transx = value;
			} 
			get {
				return this.transx;
			} 
		}
		public double TransY { 
			set {
				this.transy = value;
			} 
			get {
				return this.transy;
			} 
		}
	}
}
