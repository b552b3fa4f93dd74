namespace BriraLia.CalveBex
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Grid cell of the selection column: shows a mark on the selected point's row, in the
    /// highlight colour while the page has the focus.
    /// </summary>
    public class SelectionCell : DataGridViewTextBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // A selected cell paints like an unselected one; the mark alone shows the selection.
            cellStyle.SelectionBackColor = cellStyle.BackColor;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            var cellCustomisation = this.Tag as CellCustomisation;
            if (cellCustomisation == null || !cellCustomisation.ShowSelection)
            {
                return;
            }

            // A triangle pointing right, centred in the cell.
            var middle = cellBounds.Top + (cellBounds.Height / 2);
            var left = cellBounds.Left + (cellBounds.Width / 2) - 3;
            var mark = new[] { new Point(left, middle - 5), new Point(left + 6, middle), new Point(left, middle + 5) };
            using (var brush = new SolidBrush(cellCustomisation.HasFocus ? SystemColors.Highlight : SystemColors.GrayText))
            {
                graphics.FillPolygon(brush, mark);
            }
        }
    }
}
