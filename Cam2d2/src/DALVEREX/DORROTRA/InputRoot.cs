/*
 * Root input handler that stays active outside other commands, keeps the keyboard shortcut tables
 * and turns a plain click into a grip stretch or a selection. A click in screen coordinates is
 * first tested against the grips of selected on-screen entities; a hit runs a modal stretch and
 * records one undo step, and otherwise a shell box selection starts at the click. Keys clear the
 * selection, repeat the last command or run the command mapped to a shortcut.
 */
using System;
using System.Windows.Forms;
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.IO;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Implements the root logic of the entity selection dialog. This in different to DORROTRA V1 is not bound
    /// to a specific command. Instead this class is supposed to be active all the times
    /// The root implements the database selection logic that gets activatd when a user hits the
    /// ESC key or picks a point in the drawing.
    /// </summary>
    class InputRoot : EventSink
    {
        /// <summary>
        /// Created once by the static constructor; GetShortcutForCommandID reads its tables.
        /// </summary>
        internal static InputRoot SingletonInstance;
        static InputRoot()
        {
            SingletonInstance = new InputRoot();
            SingletonInstance.DrawGrips = true;
        }

        public InputRoot()
        {
        }

        // Set default map of key short cuts
        public Dictionary<ShortCutEx, string> KeyCommandDict = new Dictionary<ShortCutEx, string>();
        /// <summary>
        /// Maps a command ID to a pair of shortcuts: First is the default one and Second is the one
        /// in force, which a user file may override.
        /// </summary>
        public Dictionary<string, Pair<ShortCutEx, ShortCutEx>> CommandKeyDict = new Dictionary<string, Pair<ShortCutEx, ShortCutEx>>();

        /// <summary>
        /// Registers a default shortcut in both directions, using the same key as both the default
        /// and the current one.
        /// </summary>
        internal void MapCommandKey(ShortCutEx sc, string commandid)
        {
            this.KeyCommandDict[sc] = commandid;
            this.CommandKeyDict[commandid] = new Pair<ShortCutEx, ShortCutEx>(sc, sc);
        }

        /// <summary>
        /// The file holds alternating lines: a command name, then its shortcut. An odd final line
        /// is ignored, so 5 lines give 2 mappings. The previous key of a command stays in
        /// KeyCommandDict and still runs it.
        /// </summary>
        internal void AddUserShortkeys(string fname)
        {
            if (!File.Exists(fname))
                return;

            string[] lines = File.ReadAllLines(fname);
            List<string> names = new List<string>();
            List<string> shortkeys = new List<string>();

            for (int i = 0; i < lines.Length; i += 2)
                names.Add(lines[i]);
            for (int i = 1; i < lines.Length; i += 2)
                shortkeys.Add(lines[i]);

            for (int i = 0; i < Math.Min(names.Count, shortkeys.Count); i++)
            {
                ShortCutEx shortkey = new ShortCutEx(shortkeys[i]);
                this.KeyCommandDict[shortkey] = names[i];
                // A command with no default mapping gets a default shortcut built from a fixed
                // string, and the user key as the current one.
                if (!this.CommandKeyDict.ContainsKey(names[i]))
                    this.CommandKeyDict[names[i]] = new Pair<ShortCutEx, ShortCutEx>(new ShortCutEx(/*lt*/ad.ajm.dkb()), shortkey);
                this.CommandKeyDict[names[i]].Second = shortkey;
            }
        }

        /// <summary>
        /// Returns true whenever the cursor hits a grip of a selected on-screen entity, even if the
        /// stretch is cancelled, so the caller skips selection. It returns false only when no grip
        /// is hit.
        /// </summary>
        private bool ModifyGrips(int cursorx, int cursory)
        {
            Dictionary<LinkListNode<Entity>, List<Grip>> dict = new Dictionary<LinkListNode<Entity>, List<Grip>>();
            List<Grip> grips;
            List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
            foreach (LinkListNode<Entity> ent in DirectDrawUtil.GetEntsOnScreen(CoreAPI.CurrentDrawing))
            {
                if (ent != null && ent.Data.Selected)
                {
                    ents.Add(ent);
                    foreach (Grip gp in ent.Data.Grips)
                    {
                        if (gp.HitTest(cursorx, cursory))
                        {
                            if (dict.TryGetValue(ent, out grips))
                            {
                                grips.Add(gp);
                            }
                            else
                            {
                                grips = new List<Grip>();
                                grips.Add(gp);
                                dict[ent] = grips;
                            }

                        }
                    }
                }
            }

            if (dict.Count <= 0)
                return false;

            List<Pair<LinkListNode<Entity>, List<Grip>>> pairs = new List<Pair<LinkListNode<Entity>, List<Grip>>>();
            foreach (KeyValuePair<LinkListNode<Entity>, List<Grip>> kvp in dict)
            {
                pairs.Add(new Pair<LinkListNode<Entity>, List<Grip>>(kvp.Key, kvp.Value));
            }
            InputModifyGrips imgrips = new InputModifyGrips( pairs );
            // The first hit grip becomes the base for the stretch point input.
            CoreAPI.CurrentDrawing.Variables.LastPoint = pairs[0].Second[0];

            CoreAPI.Echo(/*lt*/LTF.SpecifyPoint + ad.ajm.dvy());

            if (imgrips.Activate() == InputResult.OK)
            {
                CoreAPI.EchoLine(Format.PointToString(CoreAPI.CurrentDrawing, imgrips.SelectedPoint, false));

                Vector2d v = imgrips.StretchVector;
                foreach( Pair<LinkListNode<Entity>,List<Grip>> gp in pairs)
                {
                    // Each entity is stretched as a copy that replaces the original node and is
                    // reselected, then all of them are recorded as one undo step.
                    Entity e = gp.First.Data.Copy();
                    e.Stretch(gp.Second, v);
                    gp.First.Data.Drawing.ModelSpace.Data.ReplaceEntity(gp.First, e);
                    e.Selected = true;
                }

                CoreAPI.CurrentDrawing.UndoStep(LTF.Stretch);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
            else
                CoreAPI.EchoLine(/*lt*/ad.ajm.dkb());

            return true;
        }


        /// <summary>
        /// Returns the current (Second) shortcut, or null if the command has no mapping.
        /// </summary>
        public static ShortCutEx GetShortcutForCommandID(string cmdid)
        {
            Pair<ShortCutEx, ShortCutEx> pair;
            if (SingletonInstance.CommandKeyDict.TryGetValue(cmdid, out pair))
                return pair.Second;

            return null;
        }

        protected override void OnMouseDown(Point2d pos)
        {
            Drawing d = CoreAPI.CurrentDrawing;
            if (d == null) return;
            // Grips are hit-tested in screen pixels, so the world position is converted first.
            Turtle.Point2i p = DirectDrawUtil.ToScreen(d, pos);
            if (ModifyGrips(p.X, p.Y))
                return; // Did a stretch from a grip so return to avoid doing a selection

            InputSelect sel = new InputSelect(/*lt*/ad.ajm.xjl(), null, InputSelectStyle.ShellBoxSelection);
            sel.DrawGrips = true;
            sel.ShellBoxPoint = new Point2d(pos);
            sel.Activate();
            Program.MainForm.UpdateObjectPropertyCombos();
        }

        public override void OnKeyDown(KeyEventArgs ke)
        {
            Drawing d = CoreAPI.CurrentDrawing;

            // This command have been unselected due to a prior command execution
            // ESC will select again.
            if (d != null && ke.KeyCode == Keys.Escape)
            {
                if (d.UnselectAll())
                {
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    Program.MainForm.UpdateObjectPropertyCombos();
                    return;
                }
            }
            else
            {
                if (CoreAPI.IsDefaultKey(ke))
                {
                    // The default key repeats the last command that was run.
                    Program.MainForm.RunUserCommand(Program.MainForm.LastCommand);
                    return;
                }

                ShortCutEx sc = new ShortCutEx(ke);
                if (KeyCommandDict.ContainsKey(sc))
                {
                    Program.MainForm.RunUserCommand(KeyCommandDict[sc]);
                    return;
                }
            }
        }

    }
}
