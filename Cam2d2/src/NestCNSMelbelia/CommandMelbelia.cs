/*
 * Runs the CNS nesting command. Execute gathers the parts, using a second, wider selection when
 * "nest all" is chosen, then collects sheets and obstacles and passes them to Apply. Apply shows a
 * NestingForm in a non-modal input loop and reacts to the button the form stored in Response.
 * Those buttons let the user add parts, attach objects, replace sheets, pick sheets on the drawing
 * or run the nest. Running the nest shows a ResultForm, and its outcome either ends the loop or
 * updates the quantities for another round. SelectSheetsOnDrawing and AddStandardSheet fill the
 * form's dictsheets, falling back to a user-sized standard sheet when none is picked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using static CNS;
using Cam2d2;
using System.Windows.Forms;


namespace NestCNSMelbelia
{
    public class CommandMelbelia : IUserCommand
    {
        /// <summary>
        /// Reports the display name and id from LTF and GuidGenerator; shortkey is left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.CNSNest;
            unique_id = GuidGenerator.CNSNest;
        }


        public void Execute()
        {
            // The command ends at once when this check returns false.
            if (!CoreAPI.SelectionRequired(LTF.SelectNonEmpty))
                return;


            List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();

            NestSelect sel = new NestSelect();
            // Only part entities can be picked in this first selection.
            sel.Filter += delegate(Entity ent)
            {
                return ent is EntityPart;
            };

            // If this selection is not confirmed, parts stays empty and the command still goes on
            // to ask for sheets.
            if (sel.Activate() == InputResult.OK)
            {
                // selectall is set by the NestSelect "nest all" option; a second selection then
                // accepts every entity except sheets, and cancelling it ends the command.
                if (sel.selectall)
                {
                    InputSelect sel2 = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
                    sel2.Filter += delegate(Entity ent)
                    {
                        return !(ent is EntitySheet);
                    };

                    if (sel2.Activate() != InputResult.OK)
                        return;

                    foreach (LinkListNode<Entity> l in sel2.SelectedEntites)
                        parts.Add(l);
                }
                else
                {
                    foreach (LinkListNode<Entity> l in sel.SelectedEntites)
                        parts.Add(l);
                }
            }

            // Sheets and obstacles are picked together with no filter; the loop below splits them
            // by type, so every non-sheet entity becomes an obstacle.
            InputSelect sel3 = new InputSelect(LTF.SelectSheetsAndObstacles, null, InputSelectStyle.UseExisting);

            if (sel3.Activate() != InputResult.OK)
                return;

            List<LinkListNode<Entity>> sheets = new List<LinkListNode<Entity>>();
            List<LinkListNode<Entity>> obstacles = new List<LinkListNode<Entity>>();

            foreach (LinkListNode<Entity> node in sel3.SelectedEntites)
            {
                if (node.Data is EntitySheet)
                    sheets.Add(node);
                else
                    obstacles.Add(node);
            }

            Apply(parts, sheets, obstacles);
        }

        /// <summary>
        /// Does nothing unless CamAPI.GetMatMac supplies a material and machine, and replaces null
        /// sheet or obstacle lists with empty ones. The renest, curmat and start flags go to
        /// NestingForm, and renest also makes a confirmed result erase the entities in parts.
        /// </summary>
        public static void Apply(List<LinkListNode<Entity>> parts, List<LinkListNode<Entity>> sheets, List<LinkListNode<Entity>> obstacles, bool renest = false, bool curmat = false, bool start = false)
        {
            Material2 mat;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            if (sheets == null)
                sheets = new List<LinkListNode<Entity>>();

            if (obstacles == null)
                obstacles = new List<LinkListNode<Entity>>();

            NestingForm frm = new NestingForm(parts, sheets, obstacles, renest, curmat, start);

            InputNonModalDialog inp = new InputNonModalDialog(frm);

            // Escape does not end the dialog, so the loop stops only through a response this
            // method treats as final.
            inp.ObeyEscape = false;

            // Each pass reads the button the form left in Response; every handled branch resets it
            // to the empty string first so it is not handled twice, and any unrecognised response
            // leaves the loop.
            while (inp.Activate() == InputResult.OK)
            {
                CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);

                if (frm.Response == LTF.AddPartButton)
                {
                    frm.Response = LTF.EmptyString;
                    // Focus moves to the main window so the drawing selection can take input.
                    Program.MainForm.Focus();
                    InputSelect inpsel = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
                    inpsel.Filter += delegate(Entity ent2)
                    {
                        return ent2 as EntityPart != null;
                    };
                    if (inpsel.Activate() == InputResult.OK)
                    {
                        foreach (LinkListNode<Entity> e in inpsel.SelectedEntites)
                            frm.AddPart(e, true);

                        // After new parts are added, the part dictionary is rebuilt and the list
                        // re-sorted.
                        frm.CalcPartdDict();
                        frm.SortPartList();
                    }
                }
                else if (frm.Response == LTF.AttachNestParts)
                {
                    frm.Response = LTF.EmptyString;
                    InputSelect inpsel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);

                    if (inpsel.Activate() == InputResult.OK)
                    {
                        foreach (LinkListNode<Entity> e in inpsel.SelectedEntites)
                            frm.AttachToPart(e);
                    }
                }
                else if (frm.Response == LTF.AddSheetsButton)
                {
                    frm.Response = LTF.EmptyString;
                    Program.MainForm.Focus();
                    InputSelect inpsel = new InputSelect(LTF.SelectSheetsAndObstacles, null, InputSelectStyle.UseExisting);
                    if (inpsel.Activate() == InputResult.OK)
                    {
                        // The new selection replaces the local sheet and obstacle lists rather
                        // than adding to them.
                        sheets = new List<LinkListNode<Entity>>();
                        obstacles = new List<LinkListNode<Entity>>();

                        foreach (LinkListNode<Entity> e in inpsel.SelectedEntites)
                        {
                            if (e.Data is EntitySheet)
                                sheets.Add(e);
                            else
                                obstacles.Add(e);
                        }

                        frm.SortSheets(sheets);
                        frm.SortSheetList();

                        List<Pair<Region2d, bool>> os;

                        {
                            os = new List<Pair<Region2d, bool>>();

                            foreach (LinkListNode<Entity> ob in obstacles)
                            {
                                // Each obstacle becomes a normalised region; parts use their
                                // collision geometry instead, and the paired bool records whether
                                // the obstacle was a part.
                                Region2d r = ob.Data.ToRegion();
                                r.Normalize();

                                if (ob.Data is EntityPart)
                                    r = new Region2d((ob.Data as EntityPart).CollisionGeometry(true, true, true, false));

                                os.Add(new Pair<Region2d, bool>(r, ob.Data is EntityPart));
                            }

                            // Every new sheet receives the same obstacle list.
                            foreach (LinkListNode<Entity> sh in sheets)
                                frm.AddSheet(sh, os, false);
                        }
                    }
                }
                else if (frm.Response == LTF.SelectSheetsOnDrawing)
                {
                    frm.Response = LTF.EmptyString;
                    Program.MainForm.Focus();

                    SelectSheetsOnDrawing(ref sheets, ref obstacles, mat, frm);

                    // Sets the form's performnest flag and goes straight back to reactivating the
                    // dialog.
                    frm.performnest = true;
                    continue;
                }
                else if (frm.Response == LTF.PerformNest)
                {
                    frm.Response = LTF.EmptyString;


                    // c totals the Quantity of every sheet in dictsheets; with two sheets of
                    // quantity 0, c is 0 and the user is asked to pick sheets or define a standard
                    // one.
                    int c = 0;

                    foreach (var v in frm.dictsheets)
                        c += v.Value.Quantity;


                    if (c <= 0)
                    {
                        SelectSheetsOnDrawing(ref sheets, ref obstacles, mat, frm);
                    }

                    // Nesting runs only when at least one sheet is present; otherwise the dialog
                    // is simply shown again.
                    if (frm.dictsheets.Count > 0)
                    {
                        CoreAPI.EchoLine(LTF.EmptyString);

                        // The result form is disposed at the end of this block, however the result
                        // dialog ends.
                        using (ResultForm resfrm = new ResultForm(frm.order, frm.dictparts, frm.dictsheets, frm.Settings, frm.Settings.Debug))
                        {
                            resfrm.nstfrm = frm;
                            InputNestResult nr = new InputNestResult(resfrm);

                            if (nr.Activate() != InputResult.Cancel)
                            {
                                // In renest mode a confirmed result is final: a warning appears if
                                // fewer parts were placed than the total, the original parts are
                                // erased and the loop ends.
                                if(renest)
                                {
                                    if (resfrm.FinalSolution.Parts < resfrm.FinalSolution.totparts)
                                        MessageBox.Show(LTF.MissingPartsForRenest);

                                    CoreAPI.CurrentDrawing.EraseEntities(parts);
                                    frm.Close();
                                    break;
                                }
                                else
                                {
                                    // Otherwise the loop ends only when every part was placed;
                                    // with totparts 10 and Parts 7, the form's quantities are
                                    // updated from the solution and the part dictionary rebuilt
                                    // for another round.
                                    if (resfrm.FinalSolution.Parts >= resfrm.FinalSolution.totparts)
                                    {
                                        frm.Close();
                                        break;
                                    }
                                    else
                                    {
                                        frm.ModifyQuantity(resfrm.FinalSolution);
                                        frm.CalcPartdDict();
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // A cancelled result still calls ModifyQuantity, passing a
                                // Solution built from an empty string and a default CNS.Solution.
                                frm.ModifyQuantity(new Solution(LTF.EmptyString, default(CNS.Solution)));
                            }
                        }
                    }
                }
                else
                    break;
            }

            // The form is disposed once the loop ends, by any path.
            frm.Dispose();

            Program.MainForm.Focus();
        }

        /// <summary>
        /// Both ref lists are replaced, so the caller's lists are reset too. Each chosen sheet is
        /// added to the form, marked ToRemove and added to frm.order, and the returned CNS.Sheet is
        /// mapped to its properties in frm.dictsheets.
        /// </summary>
        static void SelectSheetsOnDrawing(
            ref List<LinkListNode<Entity>> sheets,
            ref List<LinkListNode<Entity>> obstacles,
            Material2 mat,
            NestingForm frm)
        {
            // Initialisera listor
            sheets = new List<LinkListNode<Entity>>();
            obstacles = new List<LinkListNode<Entity>>();

            // Hämta alla befintliga sheets
            var existingSheets = CamAPI.FindAllSheets();
            int numSheets = existingSheets.Count;

            // Om inga sheets finns -> lägg till standardark och returnera
            if (numSheets <= 0)
            {
                AddStandardSheet(sheets, mat, frm);
                return;
            }

            // Låt användaren välja både sheets och obstacles
            var inpsel = new InputSelect(LTF.SelectSheetsAndObstacles, null, InputSelectStyle.UseExisting);
            // If the selection is cancelled, sheets stays empty and the standard-sheet fallback
            // below runs.
            if (inpsel.Activate() == InputResult.OK)
            {
                foreach (var sel in inpsel.SelectedEntites)
                {
                    if (sel.Data is EntitySheet)
                        sheets.Add(sel);
                    else
                        obstacles.Add(sel);
                }
            }

            // Om ändå inga sheets markerades -> standardark
            if (sheets.Count <= 0)
            {
                AddStandardSheet(sheets, mat, frm);
                return;
            }

            // Sortera sheets i rätt ordning
            frm.SortSheets(sheets);

            // Förbered obstacle-regioner
            var os = new List<Pair<Region2d, bool>>();
            // Obstacles are converted the same way as in Apply: parts use their collision
            // geometry, and the bool marks part obstacles.
            foreach (var ob in obstacles)
            {
                var r = ob.Data.ToRegion();
                r.Normalize();

                if (ob.Data is EntityPart part)
                    r = new Region2d(part.CollisionGeometry(true, true, true, false));

                os.Add(new Pair<Region2d, bool>(r, ob.Data is EntityPart));
            }

            // Koppla varje vald sheet till nesting
            foreach (var sh in sheets)
            {
                var sheetProp = frm.AddSheet(sh, os, false);
                sheetProp.ToRemove = true;

                // The spacing comes from the material when PartDistanceByMaterial is set,
                // otherwise from the settings; half of it is passed on, so a distance of 6 gives
                // 3.
                double partDist = frm.Settings.PartDistanceByMaterial
                    ? mat.PartDistance
                    : frm.Settings.PartDistance;

                // The last argument is true only when the nest direction is Automatic and the
                // torch is not in use.
                CNS.Sheet cnssheet = sheetProp.AddSheetToOrder(
                    frm.order,
                    0, 0,
                    partDist * 0.5,
                    (frm.Settings.NestDirection == ObjectiveEnum.Automatic) && !frm.Settings.Torch.Use
                );

                // The indexer overwrites any entry already stored for the same CNS.Sheet.
                frm.dictsheets[cnssheet] = sheetProp;
            }
        }

        /// <summary>
        /// Asks the user for a sheet size and adds one rectangular sheet of that size, using the
        /// material's collar width. Cancelling the size dialog returns without adding anything,
        /// which leaves sheets empty.
        /// </summary>
        static void AddStandardSheet(List<LinkListNode<Entity>> sheets, Material2 mat, NestingForm frm)
        {
            // Standardstorlek 1000x1000 när inga sheets finns
            double w = 1000, h = 1000;
            using (StandardSheetForm sform = new StandardSheetForm())
            {
                if (sform.ShowDialog() != DialogResult.OK)
                    return;
                w = sform.SelectedSheet.x;
                h = sform.SelectedSheet.y;
            }

            Extents2d ext = new Extents2d(0, 0, w, h);
            // The outline is the rectangle from (0,0) to the chosen width and height.
            EntitySheet entsheet = new EntitySheet(LTF.EmptyString, ext.ToRegion(0), mat.CollarWidth);

            // The node is created here rather than taken from the drawing.
            var sheet = new LinkListNode<Entity>();
            sheet.Data = entsheet;
            sheets.Add(sheet);

            // No obstacles are passed for this sheet; its quantity is set to 10000 and it is
            // flagged as not on the drawing and to be removed.
            var sheetprop = frm.AddSheet(sheet, null, false);
            sheetprop.Quantity = 10000;
            sheetprop.OnDrawing = false;
            sheetprop.ToRemove = true;

            double partdist = frm.Settings.PartDistanceByMaterial ? mat.PartDistance : frm.Settings.PartDistance;

            CNS.Sheet cnssheet = sheetprop.AddSheetToOrder(
                frm.order,
                0, 0,
                partdist * 0.5,
                (frm.Settings.NestDirection == ObjectiveEnum.Automatic) && !frm.Settings.Torch.Use);

            frm.dictsheets[cnssheet] = sheetprop;
        }
    }
}
