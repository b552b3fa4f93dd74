namespace BriraLia.CalveBex
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Grid cell of a variable reference (value to record, enabled, failed), edited through a
    /// <see cref="BrowseCellEditControl"/>; an invalid reference shows the invalid mark. It is not
    /// a text-box cell, whose own initialisation may put a text box in place of that control.
    /// </summary>
    public class BrowseCell : DataGridViewCell
    {
        /// <summary>
        /// Width of the invalid mark at the cell's right end.
        /// </summary>
        private const int MarkWidth = 16;

        public override Type EditType => typeof(BrowseCellEditControl);

        public override Type FormattedValueType => typeof(string);

        /// <summary>
        /// The edit control writes the cell value itself and its formatted value is always empty,
        /// so ending an edit keeps the value the cell holds.
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            return this.Value;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            var cellCustomisation = this.Tag as CellCustomisation;
            var editControl = this.DataGridView.EditingControl as BrowseCellEditControl;
            if (this.Value == null || cellCustomisation == null || editControl == null)
            {
                return;
            }

            // The edit control writes its text into the selected cell, so this cell is selected
            // first, and the control is given its grid, which a new control may not have yet; the
            // manager and default come before the text, so that setting it checks it.
            this.Selected = true;
            editControl.EditingControlDataGridView = this.DataGridView;
            editControl.GroupRecordingPointMgr = cellCustomisation.GroupRecordingPointMgr;
            editControl.DefaultValue = cellCustomisation.DefaultValue;
            editControl.Value = this.Value.ToString();
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            var selected = (cellState & DataGridViewElementStates.Selected) != 0;
            using (var brush = new SolidBrush(selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
            {
                graphics.FillRectangle(brush, cellBounds);
            }

            this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            var textBounds = new Rectangle(cellBounds.X + 2, cellBounds.Y, cellBounds.Width - MarkWidth - 4, cellBounds.Height);
            TextRenderer.DrawText(graphics, formattedValue as string, cellStyle.Font, textBounds,
                selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);

            var cellCustomisation = this.Tag as CellCustomisation;
            if (cellCustomisation == null || cellCustomisation.Valid || cellCustomisation.SuppressFailedStatus || PointCellPanel.InvalidPointImage == null)
            {
                return;
            }

            var top = cellBounds.Top + ((cellBounds.Height - MarkWidth) / 2);
            graphics.DrawImage(PointCellPanel.InvalidPointImage, new Rectangle(cellBounds.Right - MarkWidth - 2, top, MarkWidth, MarkWidth));
        }
    }
}
