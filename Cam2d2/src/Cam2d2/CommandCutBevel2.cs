/*
 * Runs the bevel-cut command for one selected part by handing it to the 5-axis bevel editor,
 * Command3D5XV2.Apply. Execute stops early in any of these cases: the running key is off, material
 * and machine cannot be fetched, the selection is not an EntityPart, the part is void, or it is
 * already a 3D 5-axis part. Every other part is turned into shaded hatch regions and passed along
 * as surrounding context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Turtle;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Cam2d2.Bev5xV2;


namespace Cam2d2
{
    public class CommandCutBevel2 : IUserCommand
    {
        Material2 mat;
        Machine2 mac;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.BevelCut;
            unique_id = "Cam2dExtra.CommandCutBevel2";
        }

        public void Execute()
        {
            if (AppServices.RunningKey == false) return;
            if (CamAPI.GetMatMac(out mat, out mac) == false) return;

            LinkListNode<Entity> ent = CamAPI.SelectPart(LTF.SelectPart, true);

            if (ent != null && ent.Data is EntityPart)
            {
                EntityPart ep = ent.Data as EntityPart;

                // A void part has nothing to bevel, so the command ends silently.
                if (ep.Part.Part.VoidPart == true) return;

                if (ep.Is3D5X())
                {
                    // Parts already set up for 3D 5-axis cutting are pointed to the dedicated
                    // command instead of being edited here.
                    MessageBox.Show(Txt.Use5xCutting);
                    return;
                }

                //  get other parts


                List<LinkListNode<Entity>> other = new List<LinkListNode<Entity>>();

                foreach (LinkListNode<Entity> n in CamAPI.FindAllParts(false))
                {
                    // Reference comparison skips the selected part's own node, so it is not drawn
                    // as context around itself.
                    if (n != ent)
                    {
                        EntityPart p = n.Data as EntityPart;

                        // Each part outline becomes a region at 0.01 tolerance and is split into
                        // separate pieces, one hatch per piece.
                        foreach (Region2d r in p.ToRegion(0.01).Split(false))
                        {
                            EntityHatch eh = new EntityHatch(r, ColorUtil.ColorToDORROTRAInt(Color.FromArgb(199, 215, 199), 0));
                            // The hatch is wrapped in a fresh node that is not linked into the
                            // drawing; the list only carries display data.
                            LinkListNode<Entity> en = new LinkListNode<Entity>();
                            en.Data = eh;
                            other.Add(en);
                        }
                    }
                }

                //  bev5x
                Command3D5XV2.Apply(ep.Part.Part, BevAPI.Matrix2dToTransform(ep.Matrix), null, null, null, true, other, false, true, ep);
                return;
            }
        }

        PiercingType pt = PiercingType.Stationary;

        double leadinlength = 4;

        double leadoutlength = 4;

        double bridge;

        bool verticalpiercing = true;

        bool speedbythickness = true;

        Quality QualityOverride = Quality.None;

        EntityPart newpart;

        LinkListNode<Entity> ent;
    }
}
