namespace ARM
{
    /// <summary>
    /// Undo history of at most size records, kept as a chain of buffObj. cur is the last record
    /// done (null: before the first); a new record drops whatever could still be redone.
    /// </summary>
    public class UndoBuffer
    {
        private readonly int size;
        private int count;
        private buffObj head;
        private buffObj cur;

        public UndoBuffer(int size)
        {
            this.size = size < 1 ? 1 : size;
        }

        public void add2Buff(object o)
        {
            buffObj b = new buffObj(o);
            if (cur == null)
            {
                head = b;
                count = 1;
            }
            else
            {
                cur.Next = b;
                b.Prec = cur;
                count = 1;
                for (buffObj p = head; p != b; p = p.Next) count++;
            }
            cur = b;
            while (count > size)
            {
                head = head.Next;
                head.Prec = null;
                count--;
            }
        }

        public bool unDoable()
        {
            return cur != null;
        }

        public bool unRedoable()
        {
            return (cur == null ? head : cur.Next) != null;
        }

        public object Undo()
        {
            if (cur == null) return null;
            object o = cur.elem;
            cur = cur.Prec;
            return o;
        }

        public object Redo()
        {
            buffObj n = cur == null ? head : cur.Next;
            if (n == null) return null;
            cur = n;
            return n.elem;
        }
    }
}
