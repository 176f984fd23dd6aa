/*
 * Lets the user inspect and reverse surface normals. HandleNormals stops with a message when the
 * viewport holds no surface, and otherwise runs FlipNormalsEvent; any exception is swallowed.
 * While the event runs, it shows normals, paints back faces purple and reverses the surface under
 * each mouse click. It also offers a flip-all option that ends the event, and it resets the
 * display in Cleanup.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using System.Drawing;
using DALVEREX.Genamo;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace Cam2d2.Bev5xV2
{
    class CommandNormals
    {
        [Command("HandleNormals")]
        public static void HandleNormals()
        {

            BevAPI.SetCommand(LTF.Normals);
            try
            {
                bool hassurfaces = false;
                foreach (Entity ent in BevAPI.Viewport.Entities)
                {
                    if (ent is Surface)
                    {
                        hassurfaces = true;
                        break;
                    }
                }
                if (!hassurfaces)
                {
                    MessageBox.Show(Language.G("bev5xv2.noSurfaces"));
                    return;
                }

                FlipNormalsEvent o = new FlipNormalsEvent(LTF.SelectSurface);
                o.Run();
            }
            catch
            {
            }
        }
    }

    class FlipNormalsEvent : Event3d5x
    {
        public FlipNormalsEvent(string Caption) : base(Caption)
        {
            // Its localized text is also what OptionSelected compares o.id against, so both places
            // must use the same language key.
            EventOption o2 = new EventOption(Language.G("bev5xv2.flipAll"), LTF.All, new ShortKey(System.Windows.Forms.Keys.A), true, true, true, null, true);
            this.AddOption(Event3d5x.Accept);
            this.AddOption(o2);
        }
        protected override void Startup()
        {
            BevAPI.Viewport.Backface.ColorMethod = backfaceColorMethodType.byColor;
            BevAPI.Viewport.Backface.Color = Color.Purple;
            BevAPI.Viewport.ShowNormals = true;
            vp.Invalidate();
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            if (o == Event3d5x.Accept)
            {
                End();
                return;
            }
            if (o.id == Language.G("bev5xv2.flipAll"))
            {
                foreach (Entity ent in vp.Entities)
                {
                    if(ent is Surface)
                    {
                        Flip(ent);
                    }
                }
                vp.Entities.Regen();
                vp.Invalidate();
                End();
                return;
            }
            base.OptionSelected(o, byshortkey);
        }
        public override void Cleanup()
        {
            BevAPI.Viewport.Backface.ColorMethod = backfaceColorMethodType.smartByEntity;
            BevAPI.Viewport.ShowNormals = false;
            base.Cleanup();
        }
        /// <summary>
        /// Each click reverses one surface and keeps the event running, so several surfaces can be
        /// flipped before Accept. Conical and cylindrical surfaces reverse V and any other Surface
        /// reverses U. The specific checks must come before the general Surface test, because those
        /// types are Surfaces too: the flip-all loop passes only Surface entities to Flip.
        /// </summary>
        public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
        {
            // first select an entity
            int ind = vp.GetEntityUnderMouseCursor(e.Location);
            if (ind >= 0)
            {
                Entity ent = vp.Entities[ind];
                if (ent is ConicalSurface)
                {
                    (ent as ConicalSurface).ReverseV();
                    vp.Entities.Regen();
                    vp.Invalidate();
                }
                else if (ent is CylindricalSurface)
                {
                    (ent as CylindricalSurface).ReverseV();
                    vp.Entities.Regen();
                    vp.Invalidate();
                }
                else if (ent is Surface)
                {
                    (ent as Surface).ReverseU();
                    vp.Entities.Regen();
                    vp.Invalidate();
                }
            }
        }
        /// <summary>
        /// Applies the same per-type reversal as a click but does not regenerate; the flip-all loop
        /// regenerates once after all surfaces are done.
        /// </summary>
        private void Flip(Entity ent)
        {
            if (ent is ConicalSurface)
            {
                (ent as ConicalSurface).ReverseV();
            }
            else if (ent is CylindricalSurface)
            {
                (ent as CylindricalSurface).ReverseV();
            }
            else if (ent is Surface)
            {
                (ent as Surface).ReverseU();
            }
        }
    }
}
