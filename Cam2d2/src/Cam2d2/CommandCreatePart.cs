/*
 * Turns selected drawing curves into a part outline and opens CreatePartForm to finish the part.
 * JoinEntities.Compute adds closed curves as they are and links the endpoints of open ones end to
 * end into closed polygons. It fills a shared set of consumed entities, and the form dialog loop
 * then uses that set twice: to keep those entities out of any extra-object pick and to choose
 * which selected objects to erase once the part is created. After creation, a Lisp script may run
 * on the added parts.
 */
using DORROTRA.ILISP;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Cam2d2
{
    public class CommandCreatePart : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            unique_id = "{0231F184-BB52-41C8-817B-78BEE6362ECC}";
            name = LTF.Create;
        }

        public void Execute()
        {
            Material2 mat;
            Machine2 machine;
            // Stops if CamAPI.GetMatMac fails; the machine it returns is passed on to the form.
            if (!CamAPI.GetMatMac(out mat, out machine)) return;
            InputSelect ir = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            ir.Filter += new EntityFilterDelegate(FilterPartAtoms);
            if (ir.Activate() == InputResult.OK && ir.SelectedEntites.Count > 0)
            {
                JoinEntities join = new JoinEntities();
                var usedents = new Set<Entity>();
                // usedents gets only entities that ended up in a closed outline, so a curve left
                // in an open chain is not erased later.
                var part = join.Compute(ir.SelectedEntitiesToList(), usedents);
                using (var hfm = new CreatePartForm(machine, usedents, part))
                {

                    // The dialog reopens after each extra-object pick so it shows the new
                    // OtherObjects; any result other than OK, or an unhandled action, ends the
                    // loop.
                    while (hfm.ShowDialog() == DialogResult.OK)
                    {
                        if (hfm.Action == CreatePartAction.CreatePart)
                        {
                            // Erases the extra objects plus only those selected nodes whose entity
                            // was consumed into the part; selected curves that did not close stay
                            // in the drawing.
                            var tmp = new Set<LinkListNode<Entity>>();
                            tmp.AddRange(ir.SelectedEntites);

                            var tmp2 = new List<LinkListNode<Entity>>();
                            tmp2.AddRange(hfm.OtherObjects);

                            foreach (var le in tmp)
                            {
                                if (usedents.Contains(le.Data))
                                    tmp2.Add(le);
                            }

                            CoreAPI.CurrentDrawing.EraseEntities(tmp2);
                            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                            if (hfm.ScriptName != "")
                                ApplyScript(hfm.AddedParts, hfm.ScriptName);
                            break;
                        }
                        else if (hfm.Action == CreatePartAction.OtherObjects)
                        {
                            InputSelect jr = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
                            // The extra pick leaves out curves already used in the part, along
                            // with parts, cut orders and sheets.
                            jr.Filter += new EntityFilterDelegate(ent =>
                            {
                                if (usedents.Contains(ent)) return false;
                                if (ent is EntityPart || ent is EntityCutOrder || ent is EntitySheet) return false;
                                return true;
                            });
                            if (jr.Activate() == InputResult.OK)
                                hfm.OtherObjects = jr.SelectedEntites;
                        }
                        else
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the script file, gives a fresh engine the parts as a Lisp list bound to "parts",
        /// and runs the code with the file name as its source name.
        /// </summary>
        private void ApplyScript(List<LinkListNode<Entity>> parts, string fname)
        {
            string lcode = System.IO.File.ReadAllText(fname);
            DORROTRALispEngine eng = new DORROTRALispEngine();

            var list = new List<Object>();

            foreach(var p in parts)
            {
                list.Add(p);
            }

            eng["parts"] = DORROTRA.ILISP.LispEngine.ArrayToList(list);

            eng.DoString(lcode, fname);
        }

        private bool FilterPartAtoms(Entity ent)
        {
            if (ent is EntityArc || ent is EntityCircle || ent is EntityPoly || ent is EntityLine || ent is EntityEllipse || ent is EntitySpline)
                return true;
            return false;
        }

        public class JoinEntities
        {
            /// <summary>
            /// Each open polygon gets two endpoint nodes, linked as twins and indexed in the
            /// KD-tree, and every node not yet consumed seeds a chain walk. For example, arc A runs
            /// P→Q and arc B runs Q→P. Seeding at A's start P adds A; its twin is at Q, and B's
            /// start is found there. Adding B leaves its twin at P, which is the seed, so the chain
            /// closes.
            /// </summary>
            public Region2d Compute(List<Entity> tojoin, Set<Entity> used)
            {

                var mats = new KDTree2d<JEntNode>();
                var roots = new List<JEntNode>();
                var respol = new Region2d();
                foreach (var ent in tojoin)
                {
                    // Only the first polygon from ToRegion (tolerance 0.001) is used for each
                    // entity.
                    var poly = ent.ToRegion(0.001)[0];
                    if (poly.Closed)
                    {
                        used.Add(ent);
                        respol.Add(poly);
                        continue;
                    }
                    var n1 = new JEntNode(poly.Start, poly, ent, true);
                    var n2 = new JEntNode(poly.End, poly, ent, false);

                    n1.twin = n2;
                    n2.twin = n1;

                    roots.Add(n1);
                    roots.Add(n2);

                    mats.Insert(n1);
                    mats.Insert(n2);
                }

                int n = roots.Count;
                for (int i = 0; i < n; i++)
                {
                    var nod = roots[i];
                    // Nodes consumed by an earlier walk are skipped, including those from walks
                    // that failed to close, so a dead-end chain is not retried from another of its
                    // nodes.
                    if (nod.used == false)
                    {
                        var uents = new List<Entity>();
                        Poly2d respoly;
                        if (JoinClosedChain(nod, mats, uents, out respoly))
                        {
                            used.AddRange(uents);
                            respol.Add(respoly);
                        }
                    }
                }

                return respol;
            }

            private bool JoinClosedChain(JEntNode enod, KDTree2d<JEntNode> lut, List<Entity> usedents, out Poly2d respol)
            {
                JEntNode curr;
                JEntNode seed;
                respol = new Poly2d();
                seed = curr = enod;
                do
                {
                    // Entering at a start node keeps the polygon's direction; entering at an end
                    // node appends a reversed copy, so the path always leaves from the point it
                    // arrived at.
                    if (curr.start)
                        respol.Add(curr.poly, false);
                    else
                    {
                        var tmp = new Poly2d(curr.poly);
                        tmp.Reverse();
                        respol.Add(tmp, false);
                    }
                    usedents.Add(curr.entity);
                    curr.used = true;
                    curr.twin.used = true;
                    // The chain is closed when the far end comes within 1e-3 of the seed; Pop
                    // drops the last point, which repeats the first.
                    if (curr.twin.Distance(seed) < 1e-3)
                    {
                        respol.Pop();
                        respol.Closed = true;
                        return true;
                    }
                } while (FindNodeToContinue(lut, curr.twin, out curr));

                // On a dead end the partial polygon is discarded, and the caller ignores the
                // entities it collected.
                return false;
            }

            private bool FindNodeToContinue(KDTree2d<JEntNode> lut, JEntNode from, out JEntNode res)
            {
                // Searches a square 0.001 wide around the endpoint; when several unused nodes fall
                // inside it, the first one GetRange returns wins.
                double deps = 0.0005;
                var range = new List<JEntNode>();
                lut.GetRange(from.x - deps, from.y - deps, from.x + deps, from.y + deps, ref range);
                foreach (var node in range)
                {
                    if (node.used == false)
                    {
                        res = node;
                        return true;
                    }
                }

                res = null;
                return false;
            }

        }
        /// <summary>
        /// One endpoint of an open polygon. start tells which end it is, and twin is the other end;
        /// both twins are marked used together.
        /// </summary>
        internal class JEntNode : Point2d
        {
            public Poly2d poly;
            public Entity entity;
            public bool used;
            public bool start;
            public JEntNode twin;

            public JEntNode(Point2d pos, Poly2d poly, Entity source, bool start) : base(pos)
            {
                this.poly = poly;
                this.entity = source;
                this.used = false;
                this.start = start;
            }
        }
    }
}
