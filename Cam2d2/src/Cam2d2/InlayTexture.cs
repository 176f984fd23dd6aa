/*
 * Pairs a texture with a display name and writes it as one text entry: the image file name or the
 * solid colour as an integer, then a separator, then the name.
 */
using Turtle;
using System.Drawing;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class InlayTexture
    {
        public string name = ReverseString.YvSPXEoYRdgL1rfQo0ls;
        public Texture tex;

        public InlayTexture(Texture tex, string name)
        {
            this.tex = tex;
            this.name = name;
        }
        public override string ToString()
        {
            return name;
        }
        /// <summary>
        /// Image textures whose file name equals the default constant return that constant alone,
        /// without the name. Solid colours are split into RGB and re-encoded with
        /// ColorToDORROTRAInt before the separator and name.
        /// </summary>
        internal string SaveString()
        {
            if (!tex.IsSolidColor)
            {
                if (tex.fname == ReverseString.YvSPXEoYRdgL1rfQo0ls)
                {
                    return ReverseString.YvSPXEoYRdgL1rfQo0ls;
                }
                return tex.fname + ReverseString.d6WtHQYkdD4TBngnBpP7 + name;
            }
            byte r, g, b;
            GFXUtil.DecodeRGB(tex.SolidColor, out r, out g, out b);
            return ColorUtil.ColorToDORROTRAInt(Color.FromArgb(r, g, b), 0).ToString() + ReverseString.d6WtHQYkdD4TBngnBpP7 + name;
        }
    }

}
