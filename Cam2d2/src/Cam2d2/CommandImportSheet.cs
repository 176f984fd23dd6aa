/*
 * Registers the import-sheet command under its name and identifier; Execute only shows a fixed
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using DALVEREX.Genamo;
using Turtle;

namespace Cam2d2
{
    class CommandImportSheet : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ImportSheet;

            unique_id = ReverseString.ifB2TyPcfWznLZfV94au;
        }

        public void Execute()
        {
            MessageBox.Show(ReverseString.TEOb2H2OKWIQlaBN8Pj2);
        }

        /// <summary>
        /// Returns the entity nodes that a file insertion adds: every node is recorded before
        /// CoreAPI.InsertFile, which inserts at pt under a fresh GUID, and afterwards the drawing
        /// is walked again keeping only nodes not in that set. Nodes are compared as objects, so
        /// entities that existed before are never returned.
        /// </summary>
        private List<LinkListNode<Entity>> InsertFile(string fname, Point2d pt)
        {
            Set<LinkListNode<Entity>> ents = new Set<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
                {
                    ents.Add(e);
                });
            CoreAPI.InsertFile(fname, Guid.NewGuid().ToString(), pt, false, true, true, false);
            List<LinkListNode<Entity>> res = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
            {
                if (!ents.Contains(e))
                {
                    res.Add(e);
                }
            });
            return res;
        }
        #endregion
    }
}
