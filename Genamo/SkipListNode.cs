namespace DALVEREX.Genamo
{
    /// <summary>An entry of a SkipList: its data and the following entries on each level.</summary>
    public class SkipListNode<T>
    {
        public T Data;
        internal long Seq;
        internal SkipListNode<T>[] Forward;

        internal SkipListNode(T data, long seq, int levels)
        {
            Data = data;
            Seq = seq;
            Forward = new SkipListNode<T>[levels];
        }

        /// <summary>The next entry in order, or null.</summary>
        public SkipListNode<T> Next { get { return Forward[0]; } }
    }
}
