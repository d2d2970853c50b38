// Stand-in for the ObjectListView library (BrightIdeasSoftware): the TreeListView members tabDeviceList uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVColumn : ColumnHeader
    {
        public enum ButtonSizingMode { CellBounds }

        public Func<object, object> AspectGetter { get; set; }
        public Func<object, object> ImageGetter { get; set; }
        /// <summary>
        /// An IsButton column is drawn as plain text or an image in this stub, unlike
        /// ObjectListView, which draws a button in the cell.
        /// </summary>
        public bool IsButton { get; set; }
        public ButtonSizingMode ButtonSizing { get; set; }
        /// <summary>
        /// Only stored: this stub has no disabled items.
        /// </summary>
        public bool EnableButtonWhenItemIsDisabled { get; set; }

        internal string GetText(object model)
        {
            object v = AspectGetter == null ? null : AspectGetter(model);
            return v == null ? "" : v.ToString();
        }
    }

    public class CellClickEventArgs : EventArgs
    {
        public int ColumnIndex { get; set; }
        public object Model { get; set; }
    }

    public class FormatCellEventArgs : EventArgs
    {
        public int ColumnIndex { get; set; }
        public object Model { get; set; }
        public ListViewItem.ListViewSubItem SubItem { get; set; }
    }

    public class ModelFilter
    {
        private readonly Predicate<object> m_predicate;

        public ModelFilter(Predicate<object> predicate)
        {
            m_predicate = predicate;
        }

        public bool Filter(object model)
        {
            return m_predicate == null || m_predicate(model);
        }
    }

    public class TreeListView : ListView, ISupportInitialize
    {
        private const int Indent = 16;
        private IEnumerable m_roots = new ArrayList();
        private readonly HashSet<object> m_expanded = new HashSet<object>();
        private ModelFilter m_filter;
        private int m_rowHeight = -1;

        private class Row : ListViewItem
        {
            public object Model { get => Tag; set => Tag = value; }
            public int Level;
        }

        public TreeListView()
        {
            View = View.Details;
            OwnerDraw = true;
            AllColumns = new List<OLVColumn>();
        }

        public List<OLVColumn> AllColumns { get; private set; }
        public Func<object, bool> CanExpandGetter { get; set; }
        public Func<object, IEnumerable> ChildrenGetter { get; set; }
        public bool UseFiltering { get; set; }
        public bool UseCellFormatEvents { get; set; }
        /// <summary>
        /// Only stored: this stub has no cell editing, unlike ObjectListView.
        /// </summary>
        public bool CellEditUseWholeCell { get; set; }
        // Only stored: the rows are real ListView items.
        public new bool VirtualMode { get; set; }

        public event EventHandler<FormatCellEventArgs> FormatCell;
        public event EventHandler<CellClickEventArgs> CellClick;
        public event EventHandler<CellClickEventArgs> ButtonClick;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public IEnumerable Roots
        {
            get { return m_roots; }
            set
            {
                m_roots = value ?? new ArrayList();
                Rebuild();
            }
        }

        public ModelFilter ModelFilter
        {
            get { return m_filter; }
            set
            {
                m_filter = value;
                Rebuild();
            }
        }

        public int RowHeight
        {
            get { return m_rowHeight; }
            set
            {
                m_rowHeight = value;
                // The usual trick: a small image list as tall as the row sets the item height.
                ImageList list = new ImageList();
                list.ImageSize = new Size(1, Math.Max(1, value));
                SmallImageList = list;
                Rebuild();
            }
        }

        private bool CanExpand(object model)
        {
            return model != null && CanExpandGetter != null && CanExpandGetter(model);
        }

        private bool IsExpanded(object model)
        {
            return model != null && m_expanded.Contains(model);
        }

        /// <summary>
        /// Private here, while ObjectListView's TreeListView offers Expand publicly; in this stub a
        /// branch opens only from its expander or a double click.
        /// </summary>
        private void Expand(object model)
        {
            if (CanExpand(model) && m_expanded.Add(model))
                Rebuild();
        }

        public void Collapse(object model)
        {
            if (model != null && m_expanded.Remove(model))
                Rebuild();
        }

        public void CollapseAll()
        {
            m_expanded.Clear();
            Rebuild();
        }

        private void ToggleExpansion(object model)
        {
            if (IsExpanded(model))
                Collapse(model);
            else
                Expand(model);
        }

        public void RefreshObject(object model)
        {
            foreach (ListViewItem item in Items)
            {
                Row row = (Row)item;
                if (Equals(row.Model, model))
                {
                    FillTexts(row);
                    Invalidate(row.Bounds);
                }
            }
        }

        /// <summary>Column index and model under a client point; column -1 and null when none.</summary>
        private int HitTestCell(Point pt, out object model, out bool onExpander)
        {
            model = null;
            onExpander = false;
            Row row = GetItemAt(pt.X, pt.Y) as Row;
            if (row == null)
            {
                ListViewHitTestInfo info = HitTest(pt);
                row = info.Item as Row;
                if (row == null)
                    return -1;
            }
            model = row.Model;
            int left = row.Bounds.X;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (pt.X >= left && pt.X < left + Columns[i].Width)
                {
                    onExpander = i == 0 && CanExpand(model) && pt.X < left + (row.Level + 1) * Indent;
                    return i;
                }
                left += Columns[i].Width;
            }
            return -1;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            object model;
            bool onExpander;
            int col = HitTestCell(e.Location, out model, out onExpander);
            if (model == null)
                return;
            if (onExpander)
            {
                ToggleExpansion(model);
                return;
            }
            CellClickEventArgs args = new CellClickEventArgs { ColumnIndex = col, Model = model };
            if (CellClick != null)
                CellClick(this, args);
            OLVColumn column = col >= 0 ? Columns[col] as OLVColumn : null;
            if (column != null && column.IsButton && ButtonClick != null)
                ButtonClick(this, args);
            RefreshObject(model);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            object model;
            bool onExpander;
            HitTestCell(e.Location, out model, out onExpander);
            if (model != null && !onExpander && CanExpand(model))
                ToggleExpansion(model);
        }

        private void Rebuild()
        {
            BeginUpdate();
            Items.Clear();
            foreach (object model in m_roots)
                AddRow(model, 0);
            EndUpdate();
        }

        private void AddRow(object model, int level)
        {
            if (UseFiltering && m_filter != null && !m_filter.Filter(model))
                return;
            Row row = new Row { Model = model, Level = level };
            FillTexts(row);
            Items.Add(row);
            if (IsExpanded(model) && CanExpand(model) && ChildrenGetter != null)
            {
                IEnumerable children = ChildrenGetter(model);
                if (children != null)
                {
                    foreach (object child in children)
                        AddRow(child, level + 1);
                }
            }
        }

        private void FillTexts(Row row)
        {
            while (row.SubItems.Count < Math.Max(1, Columns.Count))
                row.SubItems.Add("");
            for (int i = 0; i < Columns.Count; i++)
            {
                OLVColumn column = Columns[i] as OLVColumn;
                row.SubItems[i].Text = column == null ? "" : column.GetText(row.Model);
            }
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = false;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            base.OnDrawSubItem(e);
            Row row = e.Item as Row;
            OLVColumn column = e.ColumnIndex < Columns.Count ? Columns[e.ColumnIndex] as OLVColumn : null;
            if (row == null || column == null)
                return;
            Graphics g = e.Graphics;
            Rectangle r = e.Bounds;
            if (e.ColumnIndex == 0)
            {
                // Column 0 bounds may span the whole row: keep to the column width.
                r = new Rectangle(row.Bounds.X, r.Y, column.Width, r.Height);
            }
            bool selected = row.Selected && (Focused || !HideSelection);
            using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : BackColor))
                g.FillRectangle(back, r);
            if (GridLines)
            {
                using (Pen pen = new Pen(SystemColors.ControlLight))
                    g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
            if (e.ColumnIndex == 0)
            {
                int shift = (row.Level + 1) * Indent;
                if (CanExpand(row.Model))
                {
                    Rectangle box = new Rectangle(r.X + row.Level * Indent + 4, r.Y + (r.Height - 9) / 2, 8, 8);
                    g.DrawRectangle(Pens.Gray, box);
                    int mid = box.Y + 4;
                    g.DrawLine(Pens.Black, box.X + 2, mid, box.Right - 2, mid);
                    if (!IsExpanded(row.Model))
                        g.DrawLine(Pens.Black, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
                }
                r = new Rectangle(r.X + shift, r.Y, Math.Max(0, r.Width - shift), r.Height);
            }
            Image image = column.ImageGetter == null ? null : column.ImageGetter(row.Model) as Image;
            if (image != null)
            {
                g.DrawImage(image, r.X + (r.Width - image.Width) / 2, r.Y + (r.Height - image.Height) / 2, image.Width, image.Height);
                return;
            }
            // No owner: FormatCell setting its Font or ForeColor must not invalidate the row again.
            ListViewItem.ListViewSubItem sub = new ListViewItem.ListViewSubItem(null, column.GetText(row.Model), ForeColor, BackColor, Font);
            if (UseCellFormatEvents && FormatCell != null)
                FormatCell(this, new FormatCellEventArgs { ColumnIndex = e.ColumnIndex, Model = row.Model, SubItem = sub });
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            if (column.TextAlign == HorizontalAlignment.Center)
                flags |= TextFormatFlags.HorizontalCenter;
            else if (column.TextAlign == HorizontalAlignment.Right)
                flags |= TextFormatFlags.Right;
            TextRenderer.DrawText(g, sub.Text, sub.Font, r, selected ? SystemColors.HighlightText : sub.ForeColor, flags);
        }
    }
}
