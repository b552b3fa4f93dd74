namespace BriraLia.CalveBex
{
    partial class Page
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Page));
            this.TheToolStrip = new System.Windows.Forms.ToolStrip();
            this.AddToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.RemoveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.ToggleDetailsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.PointsDataGridView = new System.Windows.Forms.DataGridView();
            this.RightHandPanel = new System.Windows.Forms.Panel();
            this.PointNameLabel = new System.Windows.Forms.Label();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.StatusImageList = new System.Windows.Forms.ImageList(this.components);
            this.LeftPanel = new System.Windows.Forms.Panel();
            this.ToggleRecordingPointsGridToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.TheToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PointsDataGridView)).BeginInit();
            this.RightHandPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.LeftPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TheToolStrip
            // 
            this.TheToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddToolStripButton,
            this.RemoveToolStripButton,
            this.ToggleDetailsToolStripButton,
            this.ToggleRecordingPointsGridToolStripButton});
            this.TheToolStrip.Location = new System.Drawing.Point(0, 0);
            this.TheToolStrip.Name = "TheToolStrip";
            this.TheToolStrip.Size = new System.Drawing.Size(800, 25);
            this.TheToolStrip.TabIndex = 6;
            this.TheToolStrip.Text = "toolStrip1";
            // 
            // AddToolStripButton
            // 
            this.AddToolStripButton.Image = global::BriraLia.CalveBex.Properties.Resources.Add;
            this.AddToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AddToolStripButton.Name = "AddToolStripButton";
            this.AddToolStripButton.Size = new System.Drawing.Size(137, 22);
            this.AddToolStripButton.Text = "Add Recording Point";
            this.AddToolStripButton.Click += new System.EventHandler(this.AddClick);
            // 
            // RemoveToolStripButton
            // 
            this.RemoveToolStripButton.Image = global::BriraLia.CalveBex.Properties.Resources.Delete;
            this.RemoveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.RemoveToolStripButton.Name = "RemoveToolStripButton";
            this.RemoveToolStripButton.Size = new System.Drawing.Size(158, 22);
            this.RemoveToolStripButton.Text = "Remove Recording Point";
            this.RemoveToolStripButton.Click += new System.EventHandler(this.RemoveClick);
            // 
            // ToggleDetailsToolStripButton
            // 
            this.ToggleDetailsToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ToggleDetailsToolStripButton.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ToggleDetailsToolStripButton.Image = global::BriraLia.CalveBex.Properties.Resources.RightArrow;
            this.ToggleDetailsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToggleDetailsToolStripButton.Name = "ToggleDetailsToolStripButton";
            this.ToggleDetailsToolStripButton.Size = new System.Drawing.Size(178, 22);
            this.ToggleDetailsToolStripButton.Text = "Hide Recording Point Details";
            this.ToggleDetailsToolStripButton.Click += new System.EventHandler(this.ToggleDetailsToolstripButtonClick);
            // 
            // PointsDataGridView
            // 
            this.PointsDataGridView.AllowUserToAddRows = false;
            this.PointsDataGridView.AllowUserToDeleteRows = false;
            this.PointsDataGridView.AllowUserToResizeRows = false;
            this.PointsDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.PointsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.PointsDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PointsDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.PointsDataGridView.Location = new System.Drawing.Point(0, 0);
            this.PointsDataGridView.MinimumSize = new System.Drawing.Size(100, 0);
            this.PointsDataGridView.MultiSelect = false;
            this.PointsDataGridView.Name = "PointsDataGridView";
            this.PointsDataGridView.RowHeadersVisible = false;
            this.PointsDataGridView.RowTemplate.Height = 24;
            this.PointsDataGridView.Size = new System.Drawing.Size(346, 475);
            this.PointsDataGridView.TabIndex = 7;
            this.PointsDataGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.PointsDataGridViewCellEnter);
            this.PointsDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.PointsDataGridViewCellValueChanged);
            this.PointsDataGridView.Enter += new System.EventHandler(this.PointsDataGridViewEnter);
            this.PointsDataGridView.MouseEnter += new System.EventHandler(this.PointsDataGridViewMouseEnter);
            this.PointsDataGridView.Resize += new System.EventHandler(this.PointsDataGridViewResize);
            // 
            // RightHandPanel
            // 
            this.RightHandPanel.AutoScroll = true;
            this.RightHandPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.RightHandPanel.Controls.Add(this.PointNameLabel);
            this.RightHandPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RightHandPanel.Location = new System.Drawing.Point(0, 0);
            this.RightHandPanel.MinimumSize = new System.Drawing.Size(450, 0);
            this.RightHandPanel.Name = "RightHandPanel";
            this.RightHandPanel.Size = new System.Drawing.Size(450, 475);
            this.RightHandPanel.TabIndex = 12;
            // 
            // PointNameLabel
            // 
            this.PointNameLabel.AutoSize = true;
            this.PointNameLabel.Font = new System.Drawing.Font("Tahoma", 12.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PointNameLabel.Location = new System.Drawing.Point(16, 8);
            this.PointNameLabel.Name = "PointNameLabel";
            this.PointNameLabel.Size = new System.Drawing.Size(55, 21);
            this.PointNameLabel.TabIndex = 16;
            this.PointNameLabel.Text = "Point";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Location = new System.Drawing.Point(0, 25);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.AutoScroll = true;
            this.splitContainer.Panel1.Controls.Add(this.LeftPanel);
            this.splitContainer.Panel1MinSize = 200;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.AutoScroll = true;
            this.splitContainer.Panel2.Controls.Add(this.RightHandPanel);
            this.splitContainer.Panel2MinSize = 450;
            this.splitContainer.Size = new System.Drawing.Size(800, 475);
            this.splitContainer.SplitterDistance = 346;
            this.splitContainer.TabIndex = 13;
            // 
            // StatusImageList
            // 
            this.StatusImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StatusImageList.ImageStream")));
            this.StatusImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.StatusImageList.Images.SetKeyName(0, "Invalid.png");
            // 
            // LeftPanel
            // 
            this.LeftPanel.Controls.Add(this.PointsDataGridView);
            this.LeftPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LeftPanel.Location = new System.Drawing.Point(0, 0);
            this.LeftPanel.Name = "LeftPanel";
            this.LeftPanel.Size = new System.Drawing.Size(346, 475);
            this.LeftPanel.TabIndex = 0;
            // 
            // ToggleRecordingPointsGridToolStripButton
            // 
            this.ToggleRecordingPointsGridToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ToggleRecordingPointsGridToolStripButton.Image = global::BriraLia.CalveBex.Properties.Resources.RightArrow;
            this.ToggleRecordingPointsGridToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToggleRecordingPointsGridToolStripButton.Name = "ToggleRecordingPointsGridToolStripButton";
            this.ToggleRecordingPointsGridToolStripButton.Size = new System.Drawing.Size(77, 22);
            this.ToggleRecordingPointsGridToolStripButton.Text = "Hide Grid";
            this.ToggleRecordingPointsGridToolStripButton.Click += new System.EventHandler(this.ToggleRecordingPointsGridToolStripButtonClick);
            // 
            // Page
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.TheToolStrip);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "Page";
            this.Size = new System.Drawing.Size(800, 500);
            this.Load += new System.EventHandler(this.PageLoad);
            this.Enter += new System.EventHandler(this.PageEnter);
            this.Leave += new System.EventHandler(this.PageLeave);
            this.TheToolStrip.ResumeLayout(false);
            this.TheToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PointsDataGridView)).EndInit();
            this.RightHandPanel.ResumeLayout(false);
            this.RightHandPanel.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.LeftPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip TheToolStrip;
        private System.Windows.Forms.ToolStripButton AddToolStripButton;
        private System.Windows.Forms.ToolStripButton RemoveToolStripButton;
        private System.Windows.Forms.DataGridView PointsDataGridView;
        private System.Windows.Forms.Panel RightHandPanel;
        private System.Windows.Forms.Label PointNameLabel;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ToolStripButton ToggleDetailsToolStripButton;
        private System.Windows.Forms.ImageList StatusImageList;
        private System.Windows.Forms.Panel LeftPanel;
        private System.Windows.Forms.ToolStripButton ToggleRecordingPointsGridToolStripButton;
    }
}
