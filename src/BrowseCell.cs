namespace BriraLia.CalveBex
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Grid cell of a variable reference (value to record, enabled, failed), edited through a
    /// <see cref="BrowseCellEditControl"/>; an invalid reference shows the invalid mark.
    /// </summary>
    public class BrowseCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Width of the margin that holds the invalid mark.
        /// </summary>
        private const int MarkWidth = 16;

        public override Type EditType => typeof(BrowseCellEditControl);

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            var cellCustomisation = this.Tag as CellCustomisation;
            var editControl = this.DataGridView.EditingControl as BrowseCellEditControl;
            if (this.Value == null || cellCustomisation == null || editControl == null)
            {
                return;
            }

            // The manager and default come first, so that setting the text checks it.
            editControl.GroupRecordingPointMgr = cellCustomisation.GroupRecordingPointMgr;
            editControl.DefaultValue = cellCustomisation.DefaultValue;
            editControl.Value = this.Value.ToString();
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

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
