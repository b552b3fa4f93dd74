namespace BriraLia.CalveBex
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Represents the browse cell edit control.
    /// </summary>
    public class BrowseCellEditControl : BrowseCellPanel, IDataGridViewEditingControl
    {
        private bool valueChanged;

        private int rowIndex;

        /// <summary>
        /// Gets or sets the editing control data grid view.
        /// </summary>
        public DataGridView EditingControlDataGridView { get; set; }

        /// <summary>
        /// Gets or sets the editing control formatted value.
        /// </summary>
        public object EditingControlFormattedValue
        {
            // The formatted value is always empty; the cell value is written directly by the
            // EditingControlValueChanged setter.
            get => string.Empty;
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the editing control row index.
        /// </summary>
        public int EditingControlRowIndex
        {
            get => this.rowIndex;
            set => this.rowIndex = value;
        }

        /// <summary>
        /// Gets or sets the editing control value changed.
        /// </summary>
        public bool EditingControlValueChanged
        {
            get
            {
                return this.valueChanged;
            }

            set
            {
                // Only a real change acts, which is why callers set false and then true to force a
                // write.
                if (this.valueChanged == value)
                {
                    return;
                }

                this.valueChanged = value;
                var dataGrid = this.EditingControlDataGridView;
                // Writes happen only with exactly one selected cell; its column and the editing
                // row pick the target cell.
                if (dataGrid.SelectedCells.Count != 1)
                {
                    return;
                }

                try
                {
                    // Identical text is not written again; a null cell value is overwritten.
                    if (dataGrid.Rows[this.rowIndex].Cells[dataGrid.SelectedCells[0].ColumnIndex].Value?.ToString() !=
                        this.Value)
                    {
                        dataGrid.Rows[this.rowIndex].Cells[dataGrid.SelectedCells[0].ColumnIndex].Value = this.Value;
                    }
                }
                catch (NullReferenceException error)
                {
                    _3S.CoDeSys.Core.SystemInstances.Engine.MessageService.Error(error.Message);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether editing control reposition editing control on value change.
        /// </summary>
        public bool RepositionEditingControlOnValueChange => false;

        public Cursor EditingPanelCursor => this.Cursor;

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Left, Right, Home and End stay in the text box for caret movement; other keys go to
            // the grid whenever it wants them.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                    return true;

                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // selectAll is ignored; the caret is always placed at the end.
            this.SelectTextBoxContents();
        }
    }
}
