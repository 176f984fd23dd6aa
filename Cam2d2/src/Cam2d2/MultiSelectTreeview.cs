/*
 * Keeps its own selection list beside the TreeView's single selection. OnBeforeSelect handles a
 * Ctrl+click on a node that is already selected, OnAfterSelect works out the new list for every
 * other click, and lastNode anchors Shift ranges. Each change made here runs Unpaint on the old
 * list before changing it and Paint afterwards, so node colours match the list.
 */
using System.Windows.Forms;
using System.Collections.Generic;

namespace Cam2d2
{
    /// <summary>
    /// A tree view where Ctrl+click adds or removes a node from the selection and Shift+click
    /// selects the nodes between the last selected one and the clicked one (at the same level);
    /// a plain click selects the clicked node alone. Selected nodes are drawn highlighted.
    /// </summary>
    public class MultiSelectTreeview : TreeView
    {
        private List<TreeNode> selectedNodes = new List<TreeNode>();
        /// <summary>
        /// The node chosen by the latest completed selection of any kind; a Shift range runs from
        /// it, and it moves to the clicked node each time.
        /// </summary>
        private TreeNode lastNode;

        /// <summary>
        /// The getter hands out the live list, so changes made through it are not repainted; the
        /// setter repaints both lists, and null becomes an empty list.
        /// </summary>
        public List<TreeNode> SelectedNodes
        {
            get { return selectedNodes; }
            set
            {
                Unpaint();
                selectedNodes = value ?? new List<TreeNode>();
                Paint();
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            bool ctrl = (ModifierKeys & Keys.Control) != 0;
            bool shift = (ModifierKeys & Keys.Shift) != 0;
            // Cancelling stops the TreeView from selecting the node, so OnAfterSelect does not run
            // and the node just leaves the list; lastNode stays as it was.
            if (ctrl && selectedNodes.Contains(e.Node))
            {
                e.Cancel = true;
                Unpaint();
                selectedNodes.Remove(e.Node);
                Paint();
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            bool ctrl = (ModifierKeys & Keys.Control) != 0;
            bool shift = (ModifierKeys & Keys.Shift) != 0;
            Unpaint();
            if (ctrl)
            {
                if (!selectedNodes.Contains(e.Node)) selectedNodes.Add(e.Node);
            }
            else if (shift && lastNode != null && lastNode.Parent == e.Node.Parent)
            {
                // Only siblings of lastNode form a range, and a Shift+click anywhere else falls to
                // the plain-click branch. Example: lastNode at index 5 and a click at index 2 add
                // indices 2 to 5 to whatever is already selected.
                TreeNodeCollection level = e.Node.Parent == null ? Nodes : e.Node.Parent.Nodes;
                int a = lastNode.Index, b = e.Node.Index;
                for (int i = System.Math.Min(a, b); i <= System.Math.Max(a, b); i++)
                    if (!selectedNodes.Contains(level[i])) selectedNodes.Add(level[i]);
            }
            else
            {
                selectedNodes.Clear();
                selectedNodes.Add(e.Node);
            }
            lastNode = e.Node;
            Paint();
            base.OnAfterSelect(e);
        }

        private void Paint()
        {
            foreach (TreeNode n in selectedNodes)
            {
                n.BackColor = System.Drawing.SystemColors.Highlight;
                n.ForeColor = System.Drawing.SystemColors.HighlightText;
            }
        }

        private void Unpaint()
        {
            foreach (TreeNode n in selectedNodes)
            {
                n.BackColor = BackColor;
                n.ForeColor = ForeColor;
            }
        }
    }
}
