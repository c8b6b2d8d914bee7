// Stand-in for the Krypton navigator (ComponentFactory.Krypton.Navigator): a tab set whose tabs
// are buttons on a strip and whose pages are panels shown one at a time below it.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Navigator
{
    public enum ButtonDisplay { Logic, Hide }
    public enum CloseButtonAction { None }

    public class NavigatorButton
    {
        public CloseButtonAction CloseButtonAction;
        /// <summary>
        /// These settings are only held in this stub, which draws no close, context, next or
        /// previous buttons; in Krypton they choose whether those buttons show.
        /// </summary>
        public ButtonDisplay CloseButtonDisplay, ContextButtonDisplay, NextButtonDisplay, PreviousButtonDisplay;
    }

    public class KryptonPage : Panel, ISupportInitialize
    {
        public string UniqueName, ToolTipTitle, ToolTipBody;
        public int Flags;
        public bool LastVisibleSet;
        public Size AutoHiddenSlideSize;
        public KryptonPage() { Dock = DockStyle.Fill; }
        public KryptonPage(string text) : this() { Text = text; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class KryptonPageCollection : Collection<KryptonPage>
    {
        readonly KryptonNavigator owner;
        internal KryptonPageCollection(KryptonNavigator owner) { this.owner = owner; }
        public void AddRange(KryptonPage[] pages) { foreach (KryptonPage p in pages) Add(p); }
        protected override void InsertItem(int index, KryptonPage item) { base.InsertItem(index, item); owner.Added(index, item); }
        protected override void RemoveItem(int index) { KryptonPage p = this[index]; base.RemoveItem(index); owner.Removed(index, p); }
        protected override void ClearItems() { while (Count > 0) RemoveAt(Count - 1); }
    }

    public class KryptonNavigator : Control, ISupportInitialize
    {
        readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, LayoutStyle = ToolStripLayoutStyle.Flow };
        readonly Panel content = new Panel { Dock = DockStyle.Fill };
        KryptonPage selected;
        public readonly KryptonPageCollection Pages;
        public readonly NavigatorButton Button = new NavigatorButton();
        public event EventHandler SelectedPageChanged;

        public KryptonNavigator()
        {
            Pages = new KryptonPageCollection(this);
            Controls.Add(content);
            Controls.Add(strip);
            Size = new Size(250, 150);
        }

        public KryptonPage SelectedPage
        {
            get { return selected; }
            set
            {
                if (value == selected || (value != null && !Pages.Contains(value))) return;
                selected = value;
                foreach (KryptonPage p in Pages) p.Visible = p == value;
                foreach (ToolStripButton b in strip.Items) b.Checked = b.Tag == value;
                SelectedPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedIndex
        {
            get { return selected == null ? -1 : Pages.IndexOf(selected); }
            set { SelectedPage = value >= 0 && value < Pages.Count ? Pages[value] : null; }
        }

        internal void Added(int index, KryptonPage page)
        {
            ToolStripButton tab = new ToolStripButton(page.Text) { Tag = page };
            tab.Click += (s, e) => SelectedPage = page;
            page.TextChanged += (s, e) => tab.Text = page.Text;
            strip.Items.Insert(index, tab);
            page.Visible = false;
            content.Controls.Add(page);
            if (selected == null) SelectedPage = page;
        }

        internal void Removed(int index, KryptonPage page)
        {
            strip.Items.RemoveAt(index);
            content.Controls.Remove(page);
            if (page == selected)
            {
                selected = null;
                SelectedIndex = Math.Min(index, Pages.Count - 1);
                if (selected == null) SelectedPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
