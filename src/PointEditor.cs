using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using BriraLia.BriraLiaRecordingPoint;

namespace BriraLia.CalveBex
{
	#region CellCustomisation

	/// <summary>
	/// Cell Customization for dynamic rendering of cell
	/// </summary>
	public class CellCustomisation
	{
		#region auto-implemented properties

		/// <summary>
		/// Gets or sets a value indicating whether ShowSelection
		/// </summary>
		public bool ShowSelection { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether HasFocus
		/// </summary>
		public bool HasFocus { get; set; }

		/// <summary>
		/// Gets or sets Color
		/// </summary>
		public string Color { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether SuppressFailedStatus
		/// </summary>
		public bool SuppressFailedStatus { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether Valid
		/// </summary>
		public bool Valid { get; set; }

		/// <summary>
		/// Gets or sets GroupRecordingPointMgr
		/// </summary>
		public RecordingGroupMgr GroupRecordingPointMgr { get; set; }

		/// <summary>
		/// Gets or sets DefaultValue
		/// </summary>
		public string DefaultValue { get; set; }

		#endregion auto-implemented properties
	}
	#endregion CellCustomisation

	#region PointColorPicker

	/// <summary>
	/// color picker for PointCell
	/// </summary>
	public class PointColorPicker : Form
	{
		#region constant fields
		/// <summary>
		/// color panel edge length
		/// </summary>
		private const int EdgeLen = 30;

		/// <summary>
		/// gap between color panels
		/// </summary>
		private const int BlockGap = 5;
		#endregion constant fields

		#region designer fields
		/// <summary>
		/// OK Button
		/// </summary>
		private Button OK;

		/// <summary>
		/// Cancel Button
		/// </summary>
		private Button Cancel;

		/// <summary>
		/// Selection Label
		/// </summary>
		private Label SelectionLabel;

		/// <summary>
		/// Selection TextBox
		/// </summary>
		private TextBox SelectionBox;

		/// <summary>
		/// Designer components container
		/// </summary>
		private IContainer components;
		#endregion designer fields

		#region constructors
		/// <summary>
		/// constructor
		/// </summary>
		public PointColorPicker()
		{
			this.InitializeComponent();
		}
		#endregion constructors

		#region public auto-implemented properties

		/// <summary>
		/// Gets or sets SelectedColor
		/// </summary>
		public ColorEnumeration SelectedColor { get; set; }

		#endregion public auto-implemented properties

		#region private event handlers
		/// <summary>
		/// Form Load EventHandler
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">EventArgs</param>
		private void PointColorPickerLoad(object sender, EventArgs e)
		{
			int xPos = 10;
			int yPos = 10;
			// SelectedColor must be set before the form loads. It decides which border panel
			// starts framed, and its names are read after the loop, where a null value throws.
			foreach (ColorEnumeration color in RecordingGroupMgr.ColorTypes)
			{
				// add color panel at current position
				 var borderColorPanel = new Panel()
				{
					Parent = this,
					Left = xPos,
					Top = yPos,
					Width = EdgeLen,
					Height = EdgeLen,
					BorderStyle = color == this.SelectedColor ? BorderStyle.FixedSingle : BorderStyle.None
				};
				// The inner swatch sits at (2, 2) and is 30 - 5 + 1 = 26 pixels square. That
				// leaves a 2-pixel ring of the border panel on every side, where the selection
				// frame shows. RgbValue is parsed as hexadecimal; Color.FromArgb(int) takes its
				// top byte as alpha, and text that is not hexadecimal throws.
				var colorPanel = new Panel()
				{
					Parent = borderColorPanel,
					Left = 2,
					Top = 2,
					Width = borderColorPanel.Width - BlockGap + 1,
					Height = borderColorPanel.Height - BlockGap + 1,
					BackColor = System.Drawing.Color.FromArgb(Convert.ToInt32(color.RgbValue, 16)),
					Tag = color,
					BorderStyle = BorderStyle.Fixed3D
				};
				// Only the inner swatch handles clicks, and its Tag carries the ColorEnumeration
				// that the handler reads back.
				colorPanel.Click += this.PanelClick;
				this.Controls.Add(borderColorPanel);
				
				// next position
				xPos += EdgeLen + BlockGap;
				// Wraps once the next swatch's right edge would pass the form's outer Width. With
				// a Width of 300, swatches start at x = 10, 45, up to 255, and the ninth wraps to
				// the next row 35 pixels lower.
				if ((xPos + EdgeLen) > this.Width)
				{
					xPos = 10;
					yPos += EdgeLen + BlockGap;
				}
			}

			// set initial selection
			this.SelectionBox.Text = string.Format(CultureInfo.InvariantCulture, "{0}({1})", this.SelectedColor.VisibleName, this.SelectedColor.EnumValue);
		}

		/// <summary>
		/// Color Panel Click EventHandler
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">EventArgs</param>
		private void PanelClick(object sender, EventArgs e)
		{
			var clickedColor = sender as Panel;
			if (clickedColor == null)
			{
				return;
			}

			// ignore clicks on border panel (between panels)
			if (!(clickedColor.Parent is Panel))
			{
				return;
			}

			// reset borders
			foreach (var borderColorPanel in this.Controls.OfType<Panel>())
			{
				// The colour border panels are the only Panel children of the form, so this clears
				// every selection frame.
				borderColorPanel.BorderStyle = BorderStyle.None;
			}

			// set border for current selection
			var colorObj = clickedColor.Tag;
			this.SelectedColor = colorObj as ColorEnumeration;
			if (this.SelectedColor == null)
			{
				return;
			}

			var borderColorPanel1 = (Panel)clickedColor.Parent;
			// The frame goes on the border panel around the clicked swatch.
			borderColorPanel1.BorderStyle = BorderStyle.FixedSingle;
			this.SelectionBox.Text = string.Format(CultureInfo.InvariantCulture, "{0}({1})", this.SelectedColor.VisibleName, this.SelectedColor.EnumValue);
		}
		#endregion private event handlers

		#region private methods

		/// <summary>
		/// clean up resource after use
		/// </summary>
		/// <param name="disposing">managed resources marked for disposing</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer initialization of the form controls
		/// </summary>
		private void InitializeComponent()
		{
			this.OK = new Button();
			this.Cancel = new Button();
			this.SelectionLabel = new Label();
			this.SelectionBox = new TextBox();
			this.SuspendLayout();

			// OK
			this.OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.OK.DialogResult = DialogResult.OK;
			this.OK.Location = new Point(126, 252);
			this.OK.Name = "OK";
			this.OK.Size = new Size(75, 23);
			this.OK.TabIndex = 0;
			this.OK.Text = "OK";
			this.OK.UseVisualStyleBackColor = true;

			// Cancel
			this.Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.Cancel.DialogResult = DialogResult.Cancel;
			this.Cancel.Location = new Point(207, 252);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new Size(75, 23);
			this.Cancel.TabIndex = 1;
			this.Cancel.Text = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;

			// SelectionLabel
			this.SelectionLabel.AutoSize = true;
			this.SelectionLabel.Location = new Point(123, 225);
			this.SelectionLabel.Name = "SelectionLabel";
			this.SelectionLabel.Size = new Size(54, 13);
			this.SelectionLabel.TabIndex = 2;
			this.SelectionLabel.Text = "Selection:";

			// SelectionBox
			this.SelectionBox.Location = new Point(182, 222);
			this.SelectionBox.Name = "SelectionBox";
			this.SelectionBox.ReadOnly = true;
			this.SelectionBox.Size = new Size(100, 20);
			this.SelectionBox.TabIndex = 3;

			// PointColorPicker
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(294, 287);
			this.Controls.Add(this.SelectionBox);
			this.Controls.Add(this.SelectionLabel);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PointColorPicker";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Recording Point Color";
			this.Load += this.PointColorPickerLoad;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion private methods
	}
	#endregion PointColorPicker

	/// <summary>
	/// cell containing color/value of Recording Point
	/// </summary>
	public class PointCell : DataGridViewTextBoxCell
	{
		#region private fields
		/// <summary>
		/// components container
		/// </summary>
		private IContainer components;
		#endregion private fields

		#region protected methods
		/// <summary>
		/// dispose handler
		/// </summary>
		/// <param name="disposing">clean up managed objects</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion protected methods
		#region public override properties
		/// <summary>
		/// Gets EditType
		/// </summary>
		public override Type EditType
		{
			get
			{
				return typeof(PointCellEditControl);
			}
		}

		/// <summary>
		/// Gets ValueType
		/// </summary>
		public override Type ValueType
		{
			get
			{
				return typeof(BrowseCellPanel);
			}
		}
		#endregion public override properties

		#region public override methods
		/// <summary>
		/// initialize edit control override
		/// </summary>
		/// <param name="rowIndex">current row index</param>
		/// <param name="initialFormattedValue">initial formatted value</param>
		/// <param name="dataGridViewCellStyle">DataGridViewCellStyle</param>
		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

			// check if there's anything to edit
			if (this.Value == null ||
				this.Tag == null)
			{
				// Tag must hold a CellCustomisation; the casts below throw on anything else.
				return;
			}

			if (!(this.DataGridView.EditingControl is PointCellEditControl))
			{
				return;
			}

			PointCellEditControl editControl = (PointCellEditControl)this.DataGridView.EditingControl;
			editControl.Value = this.Value.ToString();
			editControl.Valid = ((CellCustomisation)this.Tag).Valid;

			// set color of point
			int colorCode;
			// Color holds a decimal colour code. Text that does not parse leaves the edit
			// control's colour unchanged.
			if (int.TryParse(((CellCustomisation)this.Tag).Color, out colorCode))
			{
				editControl.PointColor = GetColorFromColorCode(colorCode);
			}
		}

		/// <summary>
		/// custom paint cell method
		/// </summary>
		/// <param name="graphics">Graphics</param>
		/// <param name="clipBounds">clipping bounds</param>
		/// <param name="cellBounds">cell bounds</param>
		/// <param name="rowIndex">row index</param>
		/// <param name="cellState">DataGridViewElementStates</param>
		/// <param name="value">cell value</param>
		/// <param name="formattedValue">formatted value</param>
		/// <param name="errorText">error text</param>
		/// <param name="cellStyle">DataGridViewCellStyle</param>
		/// <param name="advancedBorderStyle">DataGridViewAdvancedBorderStyle</param>
		/// <param name="paintParts">DataGridViewPaintParts</param>
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// The selection colours are set equal to the normal ones, so a selected cell paints
			// like an unselected one.
			cellStyle.SelectionBackColor = cellStyle.BackColor;
			cellStyle.SelectionForeColor = cellStyle.ForeColor;
			// The left margin holds a 16-pixel slot for the invalid icon plus a swatch area twice
			// the row height. A 22-pixel row gives a 44-pixel swatch area and a 60-pixel margin.
			// The text is painted in the remaining width to its right.
			int color_cell_width = cellBounds.Height * 2;
			int margin_width = color_cell_width + 16;
			Rectangle marginCellBounds = new Rectangle(cellBounds.X, cellBounds.Y, margin_width, cellBounds.Height);
			cellBounds = new Rectangle(cellBounds.X + margin_width, cellBounds.Y, cellBounds.Width - margin_width, cellBounds.Height);
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

			// draw margin cell
			using var backgroundBrush = new SolidBrush(SystemColors.Window);
			// The margin lies outside the bounds passed to base.Paint, so it is cleared here and
			// given its own top and bottom border lines.
			graphics.FillRectangle(backgroundBrush, new Rectangle(marginCellBounds.X, marginCellBounds.Y, marginCellBounds.Width, marginCellBounds.Height));
			using var borderPen = new Pen(SystemColors.AppWorkspace);
			Point p1 = new Point(marginCellBounds.X, marginCellBounds.Y - 1);
			Point p2 = new Point(marginCellBounds.X + marginCellBounds.Width, marginCellBounds.Y - 1);
			graphics.DrawLine(borderPen, p1, p2);
			p1 = new Point(marginCellBounds.X, marginCellBounds.Y + marginCellBounds.Height - 1);
			p2 = new Point(marginCellBounds.X + marginCellBounds.Width, marginCellBounds.Y + marginCellBounds.Height - 1);
			graphics.DrawLine(borderPen, p1, p2);
			if (this.Tag == null)
			{
				// Without a Tag, only the empty margin is drawn.
				return;
			}

			// draw color cell
			int colorCode;
			if (!int.TryParse(((CellCustomisation)this.Tag).Color, out colorCode))
			{
				return;
			}

			Color color = GetColorFromColorCode(colorCode);
			// The swatch starts 24 pixels into the margin and 8 below the top, and is 16 narrower
			// and 17 shorter than its area. A 22-pixel row gives a 28 x 5 swatch ending at 52 of
			// the 60-pixel margin.
			Rectangle colorCellBounds = new Rectangle(marginCellBounds.X + 16 + 8, marginCellBounds.Y + 8, color_cell_width - 16, marginCellBounds.Height - 16 - 1);
			using var colorBrush = new SolidBrush(color);
			graphics.FillRectangle(colorBrush, colorCellBounds);
			p1 = new Point(colorCellBounds.X, colorCellBounds.Y);
			p2 = new Point(colorCellBounds.X + colorCellBounds.Width, colorCellBounds.Y);
			var p3 = new Point(colorCellBounds.X + colorCellBounds.Width, colorCellBounds.Y + colorCellBounds.Height);
			var p4 = new Point(colorCellBounds.X, colorCellBounds.Y + colorCellBounds.Height);
			graphics.DrawLine(borderPen, p1, p2);
			graphics.DrawLine(borderPen, p2, p3);
			graphics.DrawLine(borderPen, p3, p4);
			graphics.DrawLine(borderPen, p4, p1);

			// draw invalid rectangle if necessary
			if (((CellCustomisation)this.Tag).SuppressFailedStatus || ((CellCustomisation)this.Tag).Valid)
			{
				// The icon shows only for an invalid point whose failed status is not suppressed.
				return;
			}

			// draw invalid cell image
			int yOffset = marginCellBounds.Top + ((marginCellBounds.Height - 16) / 2);	  // move image to vertical middle
			// The icon is centred vertically: a 22-pixel row puts the 16-pixel icon 3 pixels below
			// the top. It fills the first 16 pixels of the margin, left of the swatch.
			Rectangle imageRect = new Rectangle(marginCellBounds.Left, yOffset, 16, 16);
			graphics.DrawImage(PointCellPanel.InvalidPointImage, imageRect);
		}
		#endregion public override methods

		/// <summary>
		/// get color to mach color code
		/// </summary>
		/// <param name="colorCode">color code</param>
		/// <returns>color to match</returns>
		private static Color GetColorFromColorCode(int colorCode)
		{
			// EnumValue is matched against the code's invariant decimal text, so Color values 03
			// and 3 both match 3. No match gives opaque black, since FromArgb(r, g, b) sets alpha
			// to 255.
			var color = RecordingGroupMgr.ColorTypes.FirstOrDefault(colorType => colorType.EnumValue == colorCode.ToString(CultureInfo.InvariantCulture));
			return color == null ? System.Drawing.Color.FromArgb(0, 0, 0) : System.Drawing.Color.FromArgb(Convert.ToInt32(color.RgbValue, 16));
		}
	}
}
