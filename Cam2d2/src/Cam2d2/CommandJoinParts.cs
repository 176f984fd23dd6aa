/*
 * Lets the user pick one part and then more parts, and merges them into a single new part entity.
 * While the second selection runs, a redraw handler draws the first part's original outlines in
 * world position; the JigPart field passes that part to the handler. The handler is attached just
 * before that selection and detached in the finally block. The merged entity takes the first
 * part's Partid, the source entities are erased, and the merged one is added to the current
 * drawing.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Cam2d2
{
    public class CommandJoinParts : IUserCommand
    {
        #region IUserCommand Members

        /// <summary>
        /// Node of the first selected part. It is set before the second selection and read by the
        /// redraw handler while that selection is running.
        /// </summary>
        private LinkListNode<Entity> JigPart;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.JoinParts;
            unique_id = ad.ajm.spb();
        }

        public void Execute()
        {
            // The command stops here unless the CoreAPI.clu check passes.
            if (!CoreAPI.clu(ad.ajm.ksa()))
            {
                return;
            }
            //select a part
            var part = CamAPI.SelectPart();
            if (part == null)
            {
                return;
            }
            var eb = part.Data as EntityPart;

            // Attached before the second selection so that every redraw during it also draws the
            // first part.
            SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
            List<LinkListNode<Entity>> ld;
            try
            {
                JigPart = part;
                ld = CamAPI.SelectParts();
                if (ld == null)
                {
                    return;
                }
                // If the user picks the first part again, it is taken out of the list so it is not
                // joined with itself or erased twice.
                ld.Remove(part);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // The handler is detached on every exit, including the early returns. The new
                // delegate has the same target and method, so it compares equal and removes the
                // one added earlier.
                SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
            }

            var others = ld.Select<LinkListNode<Entity>, EntityPart>(eit => eit.Data as EntityPart).ToList();

            var jeb = CamAPI.JoinParts(eb, others);

            // The merged part keeps the first part's id.
            jeb.Part.Part.Partid = eb.Part.Part.Partid;

            CoreAPI.CurrentDrawing.EraseEntities(ld);
            CoreAPI.CurrentDrawing.EraseEntity(part);
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, jeb);
        }

        void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            // Each original polygon is copied, moved by the part's placement matrix and drawn with
            // a width-4 pen.
            var eb = JigPart.Data as EntityPart;
            e.Drawer.SetPen(false, 4, 0xFF0000, false);
            foreach (var p in eb.Part.Part.Original)
            {
                Poly2d _poly = new Poly2d(p);
                _poly.Transform(eb.Matrix);
                e.Drawer.DrawWorldPoly(_poly);
            }
        }

        #endregion
    }
}
