/*
 * Registers selected parts in the organizer. After a permission check and a database refresh, the
 * user selects parts, sheets and cut orders. The selection is sorted into one node per distinct
 * part GUID, tool counts summed per GUID, and the lists of sheets and cut orders, which are all
 * handed to RegisterForm. If that dialog ends with OK and asks to start the organizer, the
 * organizer runs with the dialog's regid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using Cam2d2;

namespace DALVEREX.DORROTRA.Organizer {
    public class CommandRegister : IUserCommand {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) {
            name = LTF.Register;
            unique_id = Strings.RegisterCommand;
        }

        public void Execute() {
            if (!CoreAPI.CheckCamAllowed(Strings.PartsOrganizer))
                return;

            OrganizerForm.UpdateDatabase();

            InputSelect select_parts = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
            // The selection accepts cut orders, sheets, and parts that are not void parts. All
            // other entities are rejected.
            select_parts.Filter += delegate(Entity e) {
                if (e is Cam2d2.EntityCutOrder)
                    return true;
                if (e is Cam2d2.EntitySheet)
                    return true;
                if (e is Cam2d2.EntityPart) {
                    if ((e as Cam2d2.EntityPart).Part.Part.VoidPart)
                        return false;
                    return true;
                }
                return false;
            };
            if (select_parts.Activate() == InputResult.Cancel)
                return;

            List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();
            List<Cam2d2.EntityCutOrder> eords = new List<Cam2d2.EntityCutOrder>();
            List<Cam2d2.EntitySheet> esheets = new List<Cam2d2.EntitySheet>();
            Dictionary<Guid, int> ocs = new Dictionary<Guid, int>();
            Set<Guid> selected_guids = new Set<Guid>();
            bool eoexists = false;
            foreach (LinkListNode<Entity> e in select_parts.SelectedEntites) {
                if (e.Data is Cam2d2.EntityCutOrder) {
                    eoexists = true;
                    eords.Add(e.Data as Cam2d2.EntityCutOrder);
                } else if (e.Data is Cam2d2.EntitySheet) {
                    esheets.Add(e.Data as Cam2d2.EntitySheet);
                } else {
                    Cam2d2.EntityPart epart = e.Data as Cam2d2.EntityPart;
                    // Tool counts are summed over every selected placement of the same part. For
                    // example, placements with 3 and 2 tools give 5. Only the first node for each
                    // GUID is kept in parts.
                    if (!ocs.ContainsKey(epart.Part.Part.guid))
                        ocs[epart.Part.Part.guid] = 0;
                    ocs[epart.Part.Part.guid] += epart.Tools.Count;

                    if (!selected_guids.Contains(epart.Part.Part.guid)) {
                        selected_guids.Add(epart.Part.Part.guid);
                        parts.Add(e);
                    }
                }
            }

            // When no part is selected, the command ends, even if sheets or cut orders were
            // selected.
            if (parts.Count <= 0)
                return;

            RegisterForm f = new RegisterForm(parts, eoexists, ocs, eords, esheets);
            if (f.ShowDialog() == DialogResult.OK && f.StartOrganizer) {
                CommandOrganizer cmd = new CommandOrganizer();
                cmd.Apply(f.regid);
            }
        }
    }
}
