using System;

namespace ARM
{
    /// <summary>
    /// What the scheme control tells the editor when the selection changes: the selected
    /// elements and whether undo and redo are possible.
    /// </summary>
    public class PropertyEventArgs : EventArgs
    {
        public Ele[] ele;
        public bool Undoable;
        public bool Redoable;

        public PropertyEventArgs(Ele[] e, bool undoable, bool redoable)
        {
            ele = e ?? new Ele[0];
            Undoable = undoable;
            Redoable = redoable;
        }
    }

    /// <summary>
    /// The drawing tool the scheme control switched to ("select" after an element is placed).
    /// </summary>
    public class OptionEventArgs : EventArgs
    {
        public string option;

        public OptionEventArgs(string o)
        {
            option = o;
        }
    }
}
