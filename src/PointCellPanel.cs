namespace BriraLia.CalveBex
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Represents the base cell panel class to set edit control for PointNumber
    /// </summary>
    public class PointCellPanel : Panel
    {
        /// <summary>
        /// Gets or sets the page edit control.
        /// </summary>
        public static Page EditControl { get; set; }

        /// <summary>
        /// Gets or sets the point color
        /// </summary>
        public System.Drawing.Color PointColor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the point is valid
        /// </summary>
        public bool Valid { get; set; }

        /// <summary>
        /// The color select box padding.
        /// </summary>
        public const int ColorBoxPadding = 8;

        /// <summary>
        /// The size of the invalid symbol image.
        /// </summary>
        private const int ImageSize = 16;

        /// <summary>
        /// Gets or sets the invalid symbol image
        /// </summary>
        public static System.Drawing.Image InvalidPointImage { get; set; }

        private readonly TextBox textBox;

        private string valueText = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="PointCellPanel" /> class.
        /// </summary>
        public PointCellPanel()
        {
            // The text box is a child of this panel; its left edge and width are set on every
            // paint, not here.
            this.textBox = new TextBox { Parent = this, Text = string.Empty, Visible = true };
            this.textBox.Leave += this.OnLeave;
            // Leave and TextChanged keep valueText equal to what the user typed.
            this.textBox.TextChanged += this.OnTextChanged;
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
                // Setting Text raises TextChanged, which writes the same value back into
                // valueText.
                this.valueText = value;
                this.textBox.Text = value;
            }
        }

        // Perform specific Paint Event for this panel
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The indicator area is twice the panel height plus one; for example, a height of
            // 21 gives 44, and adding 8 padding on each side puts the text box 60 pixels in.
            var colorboxIndicatorWidth = (this.ClientRectangle.Height + 1) * 2;
            var debinandlabPadding = colorboxIndicatorWidth + ColorBoxPadding * 2;
            this.textBox.Left = debinandlabPadding;
            this.textBox.Width = this.Width - debinandlabPadding;
            // All sizes come from the panel bounds, not from the clip rectangle of a partial
            // repaint.
            var backgroundRectangle = new System.Drawing.Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y, debinandlabPadding, this.ClientRectangle.Height);

            // Fill the background
            using var backgroundBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.Window);
            e.Graphics.FillRectangle(backgroundBrush, new System.Drawing.Rectangle(backgroundRectangle.X, backgroundRectangle.Y, backgroundRectangle.Width, backgroundRectangle.Height));

            // Draw the top border line
            using var borderPen = new System.Drawing.Pen(System.Drawing.SystemColors.AppWorkspace);
            // The top border is drawn one pixel above the rectangle and the bottom border on its
            // last row.
            var borderLinePoint1 = new System.Drawing.Point(backgroundRectangle.X, backgroundRectangle.Y - 1);
            var borderLinePoint2 = new System.Drawing.Point(backgroundRectangle.X + backgroundRectangle.Width, backgroundRectangle.Y - 1);
            e.Graphics.DrawLine(borderPen, borderLinePoint1, borderLinePoint2);

            // Draw the bottom border line
            borderLinePoint1 = new System.Drawing.Point(backgroundRectangle.X, backgroundRectangle.Y + backgroundRectangle.Height - 1);
            borderLinePoint2 = new System.Drawing.Point(backgroundRectangle.X + backgroundRectangle.Width, backgroundRectangle.Y + backgroundRectangle.Height - 1);
            e.Graphics.DrawLine(borderPen, borderLinePoint1, borderLinePoint2);

            // Compute the color box rectangle.
            var cylinderRect = new System.Drawing.Rectangle(backgroundRectangle.X + ImageSize + ColorBoxPadding, backgroundRectangle.Y + ColorBoxPadding, colorboxIndicatorWidth - ImageSize, backgroundRectangle.Height - (ColorBoxPadding * 2));

            // Fill the color box with the point color
            using var spotBrush = new System.Drawing.SolidBrush(this.PointColor);
            // The colour box starts after the 16-pixel image slot plus padding; with a 44-pixel
            // indicator it is 28 wide, and a height of 21 leaves it 5 high.
            e.Graphics.FillRectangle(spotBrush, cylinderRect);
            var cylinderPoint1 = new System.Drawing.Point(cylinderRect.X, cylinderRect.Y);
            var cylinderPoint2 = new System.Drawing.Point(cylinderRect.X + cylinderRect.Width, cylinderRect.Y);
            var cylinderPoint3 = new System.Drawing.Point(cylinderRect.X + cylinderRect.Width, cylinderRect.Y + cylinderRect.Height);
            var cylinderPoint4 = new System.Drawing.Point(cylinderRect.X, cylinderRect.Y + cylinderRect.Height);

            e.Graphics.DrawLine(borderPen, cylinderPoint1, cylinderPoint2);
            e.Graphics.DrawLine(borderPen, cylinderPoint2, cylinderPoint3);
            e.Graphics.DrawLine(borderPen, cylinderPoint3, cylinderPoint4);
            e.Graphics.DrawLine(borderPen, cylinderPoint4, cylinderPoint1);

            // Valid points end here; only invalid points get the image.
            if (this.Valid)
            {
                return;
            }

            // The image is centred vertically and moved down one pixel; for a height of 21, top is
            // offset by 3.
            var invalidTop = backgroundRectangle.Top + ((backgroundRectangle.Height - ImageSize) / 2) + 1;
            var invalidImagePoint = new System.Drawing.Rectangle(backgroundRectangle.Left, invalidTop, ImageSize, ImageSize);
            // InvalidPointImage is static and shared by all panels, and it has to be set before an
            // invalid point is painted.
            e.Graphics.DrawImage(InvalidPointImage, invalidImagePoint);
        }

        /// <summary>
        /// The select text box contents.
        /// </summary>
        protected void SelectTextBoxContents()
        {
            // The caret goes to the end of the text with nothing selected.
            this.textBox.SelectionStart = this.textBox.Text.Length;
            this.textBox.Select();
        }

        /// <summary>
        /// Event handler for text box TextChanged.
        /// </summary>
        /// <param name="sender">Textbox</param>
        /// <param name="eventArguments">Event arguments</param>
        private void OnTextChanged(object sender, EventArgs eventArguments)
        {
            if (!(sender is TextBox textBoxcontrol))
            {
                return;
            }

            this.valueText = textBoxcontrol.Text;
            // The text box keeps focus after every change.
            textBoxcontrol.Focus();
        }

        /// <summary>
        /// Event handler for textbox.
        /// </summary>
        /// <param name="sender">Textbox</param>
        /// <param name="eventArguments">Event arguments</param>
        private void OnLeave(object sender, EventArgs eventArguments)
        {
            // The text is stored and the edit control is flagged as changed; the cast below only
            // succeeds when this panel is a PointCellEditControl.
            this.valueText = ((TextBox)sender).Text;
            ((PointCellEditControl)(object)this).EditingControlValueChanged = true;
        }
    }
}
