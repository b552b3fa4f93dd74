namespace BriraLia.CalveBex
{
    using System;

    using _3S.CoDeSys.DeviceEditor;

    /// <summary>
    /// Defines the connector editor for the device editor dialog.
    /// </summary>
    public class Editor : IConnectorEditor
    {
        /// <summary>
        /// Container frame of the editor control.
        /// </summary>
        private IConnectorEditorFrame frame;

        /// <summary>
        /// The connector id.
        /// </summary>
        private int connectorId;

        /// <summary>
        /// Editor content.
        /// </summary>
        private Page page;

        /// <summary>
        /// Gets or sets the parent frame of the editor.
        /// </summary>
        public IConnectorEditorFrame ConnectorEditorFrame
        {
            get => this.frame;

            set => this.frame = value;
        }

        /// <summary>
        /// Gets or sets the connector id.
        /// </summary>
        public int ConnectorId
        {
            get => this.connectorId;

            set => this.connectorId = value;
        }

        /// <summary>
        /// Gets a value indicating whether the generic connector editor is to be hidden.
        /// </summary>
        public bool HideGenericEditor => false;

        /// <summary>
        /// Gets the collection of connector editor pages.
        /// </summary>
        /// <returns> Collection of connector editor pages.</returns>
        public IEditorPage[] Pages => this.page != null ? new IEditorPage[] { this.page } : new IEditorPage[0];

        /// <summary>
        /// Gets the parameter filter.
        /// </summary>
        /// <returns> Always null.</returns>
        public HideParameterDelegate GetParameterFilter()
        {
            return null;
        }

        /// <summary>
        /// Read data from device.
        /// </summary>
        public void Reload()
        {
            // The page is built once, on the first reload, and reused by later reloads.
            if (this.page == null)
            {
                this.page = new Page(this.frame, this.connectorId, true);
                // SetEditor is called right after construction and before the page's first Reload.
                this.page.SetEditor();
            }

            // A false result disposes and drops the page, so Pages returns an empty array and the
            // next Reload builds a new page.
            if (!this.page.Reload())
            {
                this.page.Dispose();
                this.page = null;
            }
        }

        /// <summary>
        /// Save is not required for this editor.
        /// </summary>
        /// <param name="commit"> The commit.</param>
        public void Save(bool commit)
        {
        }

        /// <summary>
        /// Dispose method for editor.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="disposing"> <c> true </c> if the managed objects should be disposed; otherwise, <c> false </c>. </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the page is released, and only on an explicit Dispose call; nothing happens if
            // no page was ever built.
            if (!disposing || this.page == null)
            {
                return;
            }

            this.page.Dispose();
        }
    }
}
