// Stand-in for the third-party GlacialList control: a list that draws its column headers, places
// each row's sub-item controls in its columns and selects a row when it is clicked. Properties that
// only style the original control are kept as plain values.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace GlacialComponents.Controls
{
	public enum ColumnSortState { SortedDown }
	public enum GLGridLines { gridBoth }
	public enum GLGridLineStyles { gridSolid }
	public enum GLGridTypes { gridNormal }
	public enum GLHeaderStyles { hsStandard }

	public class ChangedEventArgs : EventArgs
	{
	}

	public class GLColumn
	{
		public ArrayList ActiveControlItems { get; set; }
		public bool CheckBoxes { get; set; }
		public int ImageIndex { get; set; }
		public ColumnSortState LastSortState { get; set; }
		public string Name { get; set; }
		public GlacialList Parent { get; set; }
		public string Text { get; set; }
		public ContentAlignment TextAlignment { get; set; }
		public int Width { get; set; }
	}

	public class GLSubItem
	{
		private readonly GLItem item;
		private Control control;

		internal GLSubItem(GLItem item)
		{
			this.item = item;
		}

		public Color BackColor { get; set; }

		/// <summary>The control shown in this cell.</summary>
		public Control Control
		{
			get { return control; }
			set
			{
				control = value;
				item.Parent.Controls.Add(value);
				item.Parent.LayoutRows();
			}
		}
	}

	public class GLItem
	{
		public delegate void ChangedEventHandler(object source, ChangedEventArgs e);

		/// <summary>Raised when the row is selected or deselected.</summary>
		public event ChangedEventHandler ChangedEvent;

		private readonly GLSubItem[] subItems;
		private bool selected;

		internal GLItem(GlacialList parent, string text)
		{
			Parent = parent;
			Text = text;
			subItems = new GLSubItem[parent.Columns.Count];
			for (int i = 0; i < subItems.Length; i++)
				subItems[i] = new GLSubItem(this);
		}

		public GlacialList Parent { get; private set; }
		public string Text { get; set; }
		public object UserObject { get; set; }
		public GLSubItem[] SubItems { get { return subItems; } }

		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				if (ChangedEvent != null)
					ChangedEvent(this, new ChangedEventArgs());
				Parent.Invalidate();
			}
		}
	}

	public class GLColumnCollection : IEnumerable
	{
		private readonly ArrayList columns = new ArrayList();

		public int Count { get { return columns.Count; } }
		public GLColumn this[int index] { get { return (GLColumn)columns[index]; } }

		public void AddRange(GLColumn[] range)
		{
			columns.AddRange(range);
		}

		public IEnumerator GetEnumerator()
		{
			return columns.GetEnumerator();
		}
	}

	public class GLItemCollection : IEnumerable
	{
		private readonly GlacialList list;
		private readonly ArrayList items = new ArrayList();

		internal GLItemCollection(GlacialList list)
		{
			this.list = list;
		}

		public int Count { get { return items.Count; } }
		public GLItem this[int index] { get { return (GLItem)items[index]; } }

		public ArrayList SelectedItems
		{
			get
			{
				ArrayList selected = new ArrayList();
				foreach (GLItem item in items)
				{
					if (item.Selected)
						selected.Add(item);
				}
				return selected;
			}
		}

		public GLItem Add(string text)
		{
			GLItem item = new GLItem(list, text);
			items.Add(item);
			list.LayoutRows();
			return item;
		}

		public void Remove(GLItem item)
		{
			foreach (GLSubItem subItem in item.SubItems)
			{
				if (subItem.Control != null)
					list.Controls.Remove(subItem.Control);
			}
			items.Remove(item);
			list.LayoutRows();
		}

		public void Clear()
		{
			foreach (GLItem item in new ArrayList(items))
				Remove(item);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class GlacialList : Control
	{
		private readonly GLColumnCollection columns = new GLColumnCollection();
		private readonly GLItemCollection items;

		public GlacialList()
		{
			items = new GLItemCollection(this);
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public GLColumnCollection Columns { get { return columns; } }
		public GLItemCollection Items { get { return items; } }

		public bool AllowColumnResize { get; set; }
		public bool AllowMultiselect { get; set; }
		public Color AlternateBackground { get; set; }
		public bool AlternatingColors { get; set; }
		public bool AutoHeight { get; set; }
		public GLItem FocusedItem { get; set; }
		public bool FullRowSelect { get; set; }
		public Color GridColor { get; set; }
		public GLGridLines GridLines { get; set; }
		public GLGridLineStyles GridLineStyle { get; set; }
		public GLGridTypes GridTypes { get; set; }
		public int HeaderHeight { get; set; }
		public GLHeaderStyles HeaderStyle { get; set; }
		public bool HeaderVisible { get; set; }
		public bool HeaderWordWrap { get; set; }
		public int HotColumnIndex { get; set; }
		public bool HotColumnTracking { get; set; }
		public int HotItemIndex { get; set; }
		public bool HotItemTracking { get; set; }
		public Color HotTrackingColor { get; set; }
		public ImageList ImageList { get; set; }
		public int ItemHeight { get; set; }
		public bool ItemWordWrap { get; set; }
		public int MaxHeight { get; set; }
		public bool Selectable { get; set; }
		public Color SelectedTextColor { get; set; }
		public Color SelectionColor { get; set; }
		public bool ShowBorder { get; set; }
		public bool ShowFocusRect { get; set; }
		public int SortIndex { get; set; }
		public bool Sorting { get; set; }
		public Color SuperFlatHeaderColor { get; set; }

		private int RowsTop { get { return HeaderVisible ? HeaderHeight : 0; } }

		/// <summary>Places each row's sub-item controls in their columns.</summary>
		internal void LayoutRows()
		{
			// Rows are stacked from the header down with no scroll offset, so rows below the
			// control's height stay out of view; the real GlacialList scrolls them into view.
			int y = RowsTop;
			foreach (GLItem item in items)
			{
				int x = 0;
				for (int column = 0; column < columns.Count; column++)
				{
					Control control = item.SubItems[column].Control;
					if (control != null)
						control.SetBounds(x, y, columns[column].Width, ItemHeight);
					x += columns[column].Width;
				}
				y += ItemHeight;
			}
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			int row = ItemHeight > 0 && e.Y >= RowsTop ? (e.Y - RowsTop) / ItemHeight : -1;
			// A click on a row leaves only that row selected, whatever AllowMultiselect says, and
			// FocusedItem is not updated; the real GlacialList can keep several rows selected with
			// Ctrl or Shift clicks when AllowMultiselect is set.
			if (!Selectable || row < 0 || row >= items.Count)
				return;
			foreach (GLItem item in items)
				item.Selected = false;
			items[row].Selected = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int x = 0;
			using (Pen grid = new Pen(GridColor))
			using (Brush selection = new SolidBrush(SelectionColor))
			{
				// Rows are drawn and laid out in the order they were added, because this stub
				// never sorts, even when Sorting is set; the real control can sort its rows by a
				// column.
				for (int row = 0; row < items.Count; row++)
				{
					Rectangle bounds = new Rectangle(0, RowsTop + row * ItemHeight, Width, ItemHeight);
					if (items[row].Selected)
						e.Graphics.FillRectangle(selection, bounds);
					e.Graphics.DrawLine(grid, 0, bounds.Bottom - 1, Width, bounds.Bottom - 1);
				}
				foreach (GLColumn column in columns)
				{
					Rectangle header = new Rectangle(x, 0, column.Width, RowsTop);
					if (HeaderVisible)
					{
						e.Graphics.FillRectangle(SystemBrushes.Control, header);
						TextRenderer.DrawText(e.Graphics, column.Text, Font, header, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
					}
					e.Graphics.DrawLine(grid, x + column.Width - 1, 0, x + column.Width - 1, Height);
					x += column.Width;
				}
				if (ShowBorder)
					e.Graphics.DrawRectangle(grid, 0, 0, Width - 1, Height - 1);
			}
		}
	}
}
