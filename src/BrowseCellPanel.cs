/*
 * A panel that edits one text value through a text box and an ellipsis button, and serves as the
 * base of the grid's browse cell editor. Typed text and a variable picked with the button both end
 * in valueText. Typed text is checked through GroupRecordingPointMgr and drawn red when invalid.
 * After each change the handlers set EditingControlValueChanged on this object as a
 * BrowseCellEditControl, and that setter writes Value into the grid cell. The static EditControl
 * is shared by every instance and must be set before the button is used; otherwise the
 * NullReferenceException is caught and reported through the message service.
 */
namespace BriraLia.CalveBex
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Represents the base cell panel class to set edit control
    /// </summary>
    public class BrowseCellPanel : Panel
    {
        /// <summary>
        /// Gets or sets the page edit control.
        /// </summary>
        public static Page EditControl { get; set; }

        /// <summary>
        /// Gets or sets the browse cell default value
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Space reserved at the right edge for the button; OnPaint narrows the text box by this
        /// amount.
        /// </summary>
        private const int ButtonWidth = 22;

        private readonly Button ellipsisButton;

        private const int ButtonHeight = 19;

        private readonly TextBox textBox;

        /// <summary>
        /// Backing store for Value; starts empty rather than null.
        /// </summary>
        private string valueText = string.Empty;

        /// <summary>
        /// Gets or sets recording point manager reference
        /// </summary>
        public BriraLia.BriraLiaRecordingPoint.RecordingGroupMgr GroupRecordingPointMgr { get; set; }

        /// <summary>
        /// Starts false, so the text is drawn red until OnTextChanged first validates it with a
        /// manager set.
        /// </summary>
        private bool textEditValid;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseCellPanel" /> class.
        /// </summary>
        public BrowseCellPanel()
        {
            this.textBox = new TextBox { Parent = this, Text = string.Empty, Visible = true };
            this.textBox.Leave += this.OnLeave;
            this.textBox.TextChanged += this.OnTextChanged;
            this.ellipsisButton = new Button
                { Parent = this, Text = "...", Visible = true, Height = ButtonHeight, Width = ButtonWidth, Top = 1 };
            this.ellipsisButton.Font = new Font(
                this.ellipsisButton.Font.Name,
                this.ellipsisButton.Font.Size,
                FontStyle.Bold,
                this.ellipsisButton.Font.Unit);
            this.ellipsisButton.Click += this.EllipsisButtonClick;
        }

        /// <summary>
        /// Gets or sets the value text
        /// </summary>
        public string Value
        {
            get
            {
                return this.valueText;
            }

            set
            {
                this.valueText = value;
                this.textBox.Text = this.valueText;
            }
        }

        // Perform specific Paint Event for this panel
        protected override void OnPaint(PaintEventArgs e)
        {
            // The colour is set before the base paint so the current validity shows.
            this.textBox.ForeColor = !this.textEditValid ? Color.Firebrick : SystemColors.WindowText;
            base.OnPaint(e);

            // Layout is redone on every paint; for example, a 150-pixel panel gives a 128-pixel
            // text box with the button starting at 128.
            this.textBox.Left = 0;
            this.textBox.Width = this.Width - ButtonWidth;
            this.ellipsisButton.Left = this.textBox.Width;
        }

        /// <summary>
        /// The select text box contents.
        /// </summary>
        protected void SelectTextBoxContents()
        {
            // Puts the caret after the last character and selects no text.
            this.textBox.SelectionStart = this.textBox.Text.Length;
            this.textBox.Select();
        }

        /// <summary>
        /// Event handler for ellipsis button.
        /// </summary>
        /// <param name="sender">Control</param>
        /// <param name="e">Event arguments</param>
        private void EllipsisButtonClick(object sender, EventArgs e)
        {
            try
            {
                // An empty or null result means nothing was chosen, and the current value stays.
                string variable = EditControl.GroupRecordingPointMgr.BrowseForVariableRef((UserControl)EditControl);
                if (string.IsNullOrEmpty(variable))
                {
                    return;
                }

                BrowseCellEditControl cellEdit = (BrowseCellEditControl)(object)this;
                // The setter does nothing when the flag is unchanged, so it is reset first;
                // setting it to true afterwards then always runs the write to the cell.
                cellEdit.EditingControlValueChanged = false;
                this.valueText = variable;
                this.textBox.Text = this.valueText;
                cellEdit.EditingControlValueChanged = true;
            }
            catch (ArgumentException error)
            {
                _3S.CoDeSys.Core.SystemInstances.Engine.MessageService.Error(error.Message);
            }
            catch (NullReferenceException referenceError)
            {
                _3S.CoDeSys.Core.SystemInstances.Engine.MessageService.Error(referenceError.Message);
            }
        }

        /// <summary>
        /// Event handler for text box TextChanged.
        /// </summary>
        /// <param name="sender">Textbox</param>
        /// <param name="eventArguments">Event arguments</param>
        private void OnTextChanged(object sender, EventArgs eventArguments)
        {
            try
            {
                if (!(sender is TextBox textBoxController))
                {
                    return;
                }

                if (!(this is BrowseCellEditControl cellEdit)) return;
                // The value is stored before validation, so even invalid text is kept and written
                // to the cell.
                this.valueText = textBoxController.Text;
                if (this.GroupRecordingPointMgr != null)
                {
                    cellEdit.EditingControlValueChanged = false;
                    // Because && binds tighter than ||, the text is valid when libraries are not
                    // loaded, or when it equals a non-empty DefaultValue, or when the manager
                    // accepts it; an empty DefaultValue never counts as a match.
                    this.textEditValid = !this.GroupRecordingPointMgr.LibrariesLoaded ||
                                         this.valueText == this.DefaultValue &&
                                         !string.IsNullOrEmpty(this.DefaultValue) ||
                                         this.GroupRecordingPointMgr.ValidateVariableRef(this.valueText);
                    // Requests a repaint so OnPaint applies the new colour.
                    this.Invalidate();
                    cellEdit.EditingControlValueChanged = true;
                }

                // Keeps keyboard focus in the text box after each edit.
                textBoxController.Focus();
            }
            catch (ArgumentException argumentError)
            {
                _3S.CoDeSys.Core.SystemInstances.Engine.MessageService.Error(argumentError.Message);
            }
            catch (NullReferenceException nullError)
            {
                _3S.CoDeSys.Core.SystemInstances.Engine.MessageService.Error(nullError.Message);
            }
        }

        /// <summary>
        /// Event handler for textbox Leave.
        /// </summary>
        /// <param name="sender">Textbox</param>
        /// <param name="eventArguments">Event arguments</param>
        private void OnLeave(object sender, EventArgs eventArguments)
        {
            if (!(sender is TextBox textBoxControl))
            {
                return;
            }

            // Unlike OnTextChanged, this does not reset the flag first, so when it is already true
            // the setter returns early and the cell is not written again.
            this.valueText = textBoxControl.Text;
            ((BrowseCellEditControl)(object)this).EditingControlValueChanged = true;
        }
    }
}
