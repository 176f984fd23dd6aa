/*
 * Skip list whose nodes carry a sequence number from Add, so the key (item, seq) is unique and
 * equal items keep insertion order. Add picks a random height and links the node after the
 * predecessors on each level. Erase finds the same predecessors by that key, unlinks the exact
 * node, and lowers the level while top lanes are empty. Add returns the node, which the caller
 * keeps in order to erase it.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A sorted list (by the items' CompareTo, equal items in the order added) with O(log n) add
    /// and erase. An item must be erased before its sort key changes.
    /// </summary>
    public class SkipList<T> : IEnumerable<T> where T : IComparable
    {
        const int MaxLevel = 32;
        private SkipListNode<T> head = new SkipListNode<T>(default(T), 0, MaxLevel);
        private int level = 1, count;
        private long seq;
        /// <summary>
        /// A fixed seed makes the sequence of node heights repeat from run to run.
        /// </summary>
        private Random rnd = new Random(12345);

        public int Count { get { return count; } }

        /// <summary>The smallest entry, or null.</summary>
        public SkipListNode<T> First { get { return head.Forward[0]; } }

        private static int Compare(T a, long sa, T b, long sb)
        {
            int c = a.CompareTo(b);
            return c != 0 ? c : sa.CompareTo(sb);
        }

        public SkipListNode<T> Add(T data)
        {
            int lv = 1;
            // Each extra level has half the chance of the one below: height 1 half the time, 2 a
            // quarter of the time, capped at MaxLevel.
            while (lv < MaxLevel && rnd.Next(2) == 0)
                lv++;
            SkipListNode<T> node = new SkipListNode<T>(data, ++seq, lv);
            SkipListNode<T>[] update = Predecessors(data, node.Seq);
            // Predecessors fills only levels below the current level, so new top levels start from
            // head.
            if (lv > level)
            {
                for (int i = level; i < lv; i++)
                    update[i] = head;
                level = lv;
            }
            for (int i = 0; i < lv; i++)
            {
                node.Forward[i] = update[i].Forward[i];
                update[i].Forward[i] = node;
            }
            count++;
            return node;
        }

        private SkipListNode<T>[] Predecessors(T data, long s)
        {
            SkipListNode<T>[] update = new SkipListNode<T>[MaxLevel];
            SkipListNode<T> x = head;
            for (int i = level - 1; i >= 0; i--)
            {
                // Stops at the last node whose key is below the target; during Erase, that node's
                // Forward is the node being removed.
                while (x.Forward[i] != null && Compare(x.Forward[i].Data, x.Forward[i].Seq, data, s) < 0)
                    x = x.Forward[i];
                update[i] = x;
            }
            return update;
        }

        public void Erase(SkipListNode<T> node)
        {
            if (node == null)
                return;
            SkipListNode<T>[] update = Predecessors(node.Data, node.Seq);
            bool found = false;
            for (int i = 0; i < node.Forward.Length && i < level; i++)
                if (update[i].Forward[i] == node)
                {
                    update[i].Forward[i] = node.Forward[i];
                    found = true;
                }
            // A node that is not in this list, or was already erased, matches on no level and
            // leaves count unchanged.
            if (found)
                count--;
            while (level > 1 && head.Forward[level - 1] == null)
                level--;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (SkipListNode<T> n = head.Forward[0]; n != null; n = n.Forward[0])
                yield return n.Data;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
