/*
 * Holds an inlay piece's region in an aligned orientation together with a display name, a texture,
 * matching ids and mirror flags, and linked drawing entities. ids and mirrored are always appended
 * together, so index k in one matches index k in the other, and the constructor's id is
 * unmirrored.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class InlayPart
    {
        public Region2d part;
        public string Name = ReverseString.YvSPXEoYRdgL1rfQo0ls;
        public InlayTexture tex = new InlayTexture(new DALVEREX.DORROTRA.CAD.Texture(System.Drawing.Color.Red), ReverseString._4TP8S9SqIYPQslSLzfwX);

        public List<int> ids = new List<int>();
        public List<bool> mirrored = new List<bool>();

        public List<LinkListNode<DALVEREX.DORROTRA.Entity>> ents = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
        public InlayPart(Region2d r, int id)
        {
            part = AlignRegion(r);
            ids.Add(id);
            mirrored.Add(false);
        }
        public void Add(int id, bool mirror)
        {
            ids.Add(id);
            mirrored.Add(mirror);
        }
        public void Add(LinkListNode<DALVEREX.DORROTRA.Entity> e)
        {
            ents.Add(e);
        }

        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Rotates by -AlignMER angle and by that plus 90°, and returns the copy with the smaller
        /// extents height, e.g. heights 30 and 80 keep the first; on a tie the second is returned.
        /// </summary>
        private Region2d AlignRegion(Region2d reg)
        {
            double r1 = Calc.AlignMER(reg);
            Region2d reg1 = new Region2d(reg);
            Region2d reg2 = new Region2d(reg);
            reg1.Rotate(-r1);
            reg2.Rotate(-r1 + Math.PI / 2);
            double w1 = reg1.Extents.Height;
            double w2 = reg2.Extents.Height;
            if (w1 < w2)
            {
                return reg1;
            }
            return reg2;
        }
    }
}
