/*
 * Point input that stretches grips: each entry pairs an entity node with the grips to move, and
 * the preview sketches every entity stretched by the vector from the base point to the cursor.
 */
using System.Collections.Generic;

using Turtle;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    // Class for inputing modification of grips, such as moving a vertex in a polyline.
    internal class InputModifyGrips : InputPoint
    {
        List<Pair<LinkListNode<Entity>, List<Grip>>> moddata;
        /// <summary>
        /// The first grip of the first entry becomes the base point, so data must hold at least one
        /// entry with at least one grip.
        /// </summary>
        internal InputModifyGrips(List<Pair<LinkListNode<Entity>, List<Grip>>> data)
            : base(data[0].Second[0], GetPointFlags.SetLastPoint, null)
        {
            moddata = data;
        }

        /// <summary>
        /// Stretch from the base point to the picked point, read once input has completed.
        /// </summary>
        internal Vector2d StretchVector
        {
            get
            {
                return new Vector2d(this.BasePoint, this.SelectedPoint);
            }
        }


        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            foreach (var item in moddata)
            {
                Vector2d v = new Vector2d(BasePoint, s.TrackingPoint);
                item.First.Data.SketchStretched(s, item.Second, v);
            }
            base.OnPaintTempGraphics(s);
        }
    }
}
