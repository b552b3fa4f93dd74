/*
 * Lets a PointCellPanel act as the editing control of a DataGridView cell. Rather than handing a
 * formatted value to the grid, which always receives an empty string, it writes the panel's Value
 * straight into the edited cell whenever the changed flag flips. The grid assigns the row index
 * and the grid reference before that write can work.
 */
using System.Windows.Forms;
using System;

namespace BriraLia.CalveBex
{
    public class PointCellEditControl : PointCellPanel, IDataGridViewEditingControl
    {
        private bool valueChanged;
        private int rowIndex;

        public object EditingControlFormattedValue
        {
            // Always empty, and assignments are ignored; the real value reaches the grid only
            // through the write in EditingControlValueChanged.
            get { return String.Empty; }
            set { }
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            // The cell write runs on each real change of the flag, whether to true or false.
            set
            {
                if (valueChanged == value)
                    return;
                valueChanged = value;
                // The target column comes from the selection, so with zero or several selected
                // cells nothing is written.
                if (EditingControlDataGridView.SelectedCells.Count != 1) return;
                // Compares as text and writes only on a difference, which avoids redundant cell
                // updates; a null cell value is overwritten.
                if (EditingControlDataGridView.Rows[rowIndex].Cells[EditingControlDataGridView.SelectedCells[0].ColumnIndex].Value?.ToString() !=
                    Value)
                {
                    EditingControlDataGridView.Rows[rowIndex].Cells[
                        EditingControlDataGridView.SelectedCells[0].ColumnIndex].Value = Value;
                }
            }
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursor; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>
        /// Only the font is taken from the cell style; colors and alignment are left as they are.
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {  
            Font = dataGridViewCellStyle.Font;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Masking with KeyCode drops modifiers, so Shift+Left or Ctrl+End also stay with the
            // control for moving inside the text.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.End:
                case Keys.Home:
                case Keys.Right:
                    return true;
                default:
                    // Any other key goes to the control only when the grid does not want it.
                    return !dataGridViewWantsInputKey;
            }
        }


        /// <summary>
        /// Ignores selectAll and always selects the text box contents.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            SelectTextBoxContents();
        }
    }
}
