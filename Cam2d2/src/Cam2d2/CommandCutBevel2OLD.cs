/*
 * Edits a selected part's bevel through CutBevelForm2, shown as a non-modal dialog. Selection is
 * filtered to non-void EntityPart entities, and the chosen node and part are kept in fields. Each
 * time the input loop returns OK, the form's current part replaces newpart and the lead-in,
 * lead-out, bridge, piercing and quality settings are reloaded from the user config. A Closing
 * action or a non-OK result ends the loop, and the using block disposes the form.
 */
using System;
using System.Windows.Forms;
using Turtle;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class CommandCutBevel2OLD : IUserCommand
    {
        Material2 mat;
        Machine2 mac;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.BevelCut;
            unique_id = "Cam2d2.CommandCutBevel2OLD";
        }

        public void Execute()
        {
            if (!AppServices.RunningKey)
                return;

            if (!CamAPI.GetMatMac(out mat, out mac))
                return;
            //  select part

            LinkListNode<Entity> ent;

            // The filter lambda rejects void parts up front, so the selected node always holds a
            // non-void EntityPart.
            if (CoreAPI.SelectEntity(out ent, LTF.SelectPart, null, n => n is EntityPart && !((n as EntityPart).Part.Part.VoidPart)) !=
                InputResult.OK)
                return;

            this.ent = ent;
            this.newpart = this.ent.Data as EntityPart;

            //  do main stuff
            using (CutBevelForm2 frm = new CutBevelForm2(newpart, ent))
            {
                InputBev input = new InputBev(frm);

                // InputBev repaints the form's highlight while the dialog stays open; each OK
                // return is one round of user action.
                while (input.Activate() == InputResult.OK)
                {
                    if (frm.Action == CutBevelFormAction.Closing)
                    {
                        return;
                    }

                    this.newpart = frm.part;

                    using (DALVEREX.DORROTRA.UserConfig cfg = new DALVEREX.DORROTRA.UserConfig(LTF.LeadInAndLeadOut, false, false))
                    {
                        pt = (PiercingType)cfg.Int(LTF.PiercingType, 0);
                        leadinlength = cfg.Real(LTF.LeadInLength, 4);
                        leadoutlength = cfg.Real(LTF.LeadOutLength, 4);
                        bridge = cfg.Real(LTF.Bridge, 0.0);
                        // A disabled bridge state forces the width to 0 even when a length is
                        // saved.
                        if (cfg.Bool(LTF.BridgeState, true) == false) bridge = 0;
                        speedbythickness = cfg.Bool(LTF.SetSpeedByThickness, true);
                        verticalpiercing = cfg.Bool(LTF.SetVerticalPiercing, true);
                        // Quality is read as stored, with a default of 2. It only applies when
                        // OverrideQuality is set; otherwise None means no override.
                        QualityOverride = (Quality)cfg.Int(LTF.Quality, 2);
                        if (!cfg.Bool(LTF.OverrideQuality, false))
                            QualityOverride = Quality.None;

                    }
                }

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
