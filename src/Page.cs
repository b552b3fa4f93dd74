/*
 * Hosts a WinForms editor page for a recording group: a grid on the left lists recording points
 * with a name, a value-to-record variable and Enabled and Failed boolean variables, and a panel on
 * the right shows the editable parameters of the selected point. All data lives in a
 * RecordingGroupMgr that SetEditor creates; grid rows are built, added and removed in step with
 * its PointList, so row i shows point i. Grid and panel events validate edits, write them to the
 * manager and recolour cells through CellCustomisation tags that the custom cells draw from. Two
 * flags guard against re-entry: gridFilling mutes the cell-value handler while code fills cells,
 * and selectionChanging mutes combo write-back while the detail panel is refreshed. The expected
 * order is constructor, SetEditor, then Reload and the Load event, which hooks library-load,
 * login, logout and project-closing events; variable references are only checked once libraries
 * are loaded.
 */
using _3S.CoDeSys;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Printing;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.NavigatorControl;
using BriraLia.BriraLiaRecordingPoint;
using _3S.CoDeSys.Core.Objects;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace BriraLia.CalveBex
{
    /// <summary>
    /// Data recording group class that is the UI component of the data recording groups.
    /// </summary>
    public partial class Page : UserControl, IEditorPage, IEditorPageAppearance2, IPrintableEx
    {
        /// <summary>
        /// Labels of the right-hand panel, one per parameter row in parameter order;
        /// DisplayParamControls compares their count with the new parameter list to decide whether
        /// the cached controls can be reused.
        /// </summary>
        private readonly List<Label> paramLabels = new List<Label>();
        /// <summary>
        /// Edit controls of the right-hand panel in display order; a color parameter adds a text
        /// box, an ellipsis button and a color swatch panel, so this list can be longer than
        /// paramLabels and CreateParameterControls indexes it with an offset.
        /// </summary>
        private readonly List<Control> paramControls = new List<Control>();
        /// <summary>
        /// Grid row, and so PointList index, whose details are shown; -1 means none, and handlers
        /// that use it check it against RowCount first.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Must equal the number of columns InitializePointsGrid adds; DoAddClick stops filling a
        /// new row whose cell count differs.
        /// </summary>
        private const int NumberOfColumns = 5;
        /// <summary>
        /// These indices follow the order in which InitializePointsGrid adds the columns, so
        /// reordering the columns there requires changing these constants too.
        /// </summary>
        private const int SelectionColumnIndex = 0;
        private const int DescriptorColumnIndex = 1;
        private const int RecordingPointColumnIndex = 2;
        private const int EnabledColumnIndex = 3;
        private const int FailedColumnIndex = 4;
        /// <summary>
        /// DoAddClick refuses to add a point once the grid holds this many rows.
        /// </summary>
        private const int MaxPointsAllowed = 127;
        /// <summary>
        /// Characters DoTextBoxLeave keeps for the three message parameters; longer input is cut,
        /// e.g. "ABCDEFGHIJ" becomes "ABCDEFGH".
        /// </summary>
        private const int MaxTextEntryLength = 8;
        /// <summary>
        /// Variable reference stored for an Enabled cell set to the word True or left empty, so
        /// every shown point has an Enabled mapping; GetEnabledCellValueString shows this reference
        /// back as the word True.
        /// </summary>
        private const string AlwaysTrueVariableRef = "Application.E_DRM.GVL.gxAlwaysTrue";

        /// <summary>
        /// Passed unchanged to RecordingGroupMgr in SetEditor; SystemIsOnline also uses the frame
        /// and connectorId to find this connector's device.
        /// </summary>
        private readonly IConnectorEditorFrame frame;
        private readonly int connectorId;
        /// <summary>
        /// True while the detail panel is refreshed by code; DoComboSelectedValueChanged returns
        /// early then, so selecting combo items to show stored values does not write them back to
        /// the manager.
        /// </summary>
        private bool selectionChanging;
        /// <summary>
        /// True while code writes grid cells; DoPointsDataGridViewCellValueChanged ignores changes
        /// then, so filling or restoring cells is not taken as user input. Every setter clears it
        /// again in a finally block or right after the write.
        /// </summary>
        private bool gridFilling;
        /// <summary>
        /// Created in SetEditor, not in the constructor; it is null until then, so SetEditor must
        /// run before Load, Reload or any grid event.
        /// </summary>
        private RecordingGroupMgr recordingGroupMgr;
        /// <summary>
        /// Alternates the default-value prompt in DoPointsDataGridViewCellValueChanged: after the
        /// prompt is shown, the next qualifying change only clears this flag instead of showing it
        /// again.
        /// </summary>
        private bool messageJustDisplayedFromInsideCellValueChanged;

        /// <summary>
        /// Result of the cell checks. Only Invalid stops a value from being applied; NotExist lets
        /// an unresolved reference through so it is stored and then shown as invalid.
        /// </summary>
        enum DataTypeCheckResult
        {
            Valid = 0,
            Invalid = 1,
            NotExist = 2
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public Page(IConnectorEditorFrame theFrame, int theConnectorId, bool hasOnlineMode)
        {
            frame = theFrame;
            connectorId = theConnectorId;
            HasOnlineMode = hasOnlineMode;

            // InitializeComponent must run first, because InitializePointsGrid adds columns to the
            // grid it creates and reads its StatusImageList.
            InitializeComponent();
            InitializePointsGrid();
        }

        #region Properties

        /// <summary>
        /// Gets a <see cref="System.Windows.Forms.Control"></see> with a main UI for the editor, implementing <see cref="IEditorPage"></see>.
        /// </summary>
        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// The Icon of this editor, implementing IEditorPage.
        /// </summary>
        public Icon Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the name of the page, implementing <see cref="IEditorPage"></see>.
        /// </summary>
        public String PageName
        {
            get { return Properties.Resources.PageName; }
        }

        /// <summary>
        /// Gets the page identifier for e.g. Tabulator order "pageOrder" or workspace load layout.
        /// </summary>
        public String PageIdentifier
        {
            get { return "BriraLia_DataRecordingGroup"; }
        }

        /// <summary>
        /// Gets the GroupRecordingPointMgr.
        /// </summary>
        public RecordingGroupMgr GroupRecordingPointMgr
        {
            // Null until SetEditor has run.
            get { return recordingGroupMgr; }
        }

        /// <summary>
        /// Gets a value indicating whether the device has an online mode. Set by the constructor.
        /// </summary>
        public bool HasOnlineMode { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the grid panel is in a collapsed state.
        /// </summary>
        /// <value> Returns <see langword="true"/> when the grid panel is in a collapsed state. </value>
        private bool GridPanelCollapsed
        {
            get
            {
                // Both collapse properties read the split container directly, so they reflect the
                // state whichever toolbar button changed it.
                return splitContainer.Panel1Collapsed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the recording point details panel is in a panel is in a collapsed state.
        /// </summary>
        /// <value> Returns <see langword="true"/> when the details panel is in a collapsed state. </value>
        private bool RecordingPointDetailsCollapsed
        {
            get
            {
                return splitContainer.Panel2Collapsed;
            }
        }

        #endregion

        #region IPrintable Members

        ///<summary>
        /// This method is called when the editor must be printed.
        /// It creates a PrintPainter which can handle the printing of this editor.
        /// </summary>
        /// <param name="nPosition">Where in the product file our documented portion starts.  Not used.</param>
        /// <param name="nLength">How much there is of our documented portion.  Not used.</param>
        /// <returns>An IPrintPainterEx object.  See <see cref="IPrintPainterEx"/></returns>
        public IPrintPainterEx CreatePrintPainter(long nPosition, int nLength)
        {
            // Both arguments are ignored; the painter receives the whole manager and so prints the
            // group's current points.
            return new PrintPainter(recordingGroupMgr);
        }

        #endregion

        #region Document Manager attachment

        /// <summary>
        /// Initializes the specified object.
        /// Called after the page creation.
        /// All methods called here are called when an onject is created from this page.
        /// The call of SetObject and the creation of the IDeviceObjectUI is done before this call.
        /// </summary>
        internal void SetEditor()
        {
            // RefreshRequired from the manager redraws the detail panel for the currently selected
            // row.
            recordingGroupMgr = new RecordingGroupMgr(frame, connectorId);
            recordingGroupMgr.RefreshRequired += RecordingGroupMgrRefreshRequired;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reloads this instance.
        /// </summary>
        internal bool Reload()
        {
            // DisplayRecordingPoints rebuilds every row from the manager and returns false only
            // when it caught a NullReferenceException; the error is shown and the page reports
            // failure.
            if (!DisplayRecordingPoints())
            {
                SystemInstances.Engine.MessageService.Error(Properties.Resources.NotPossibleToLoadPlugin);
                return false;
            }

            // With no points there is nothing to show on the right, which still counts as a
            // successful reload.
            if (PointsDataGridView.RowCount <= 0)
            {
                return true;
            }

            // DisplayRecordingPoints has just set selectedIndex to 0, so row 0 is detailed;
            // selectionChanging keeps the combo boxes from writing those values back while they
            // are set.
            selectionChanging = true;

            DisplayParamControls(PointsDataGridView.Rows[0].Index);

            selectionChanging = false;
            return true;
        }

        /// <summary>
        /// Signals that the library loading is complete, so now we can verify the referenced variables.
        /// </summary>
        void LanguageModelManagerAfterLazyLibraryLoad(object sender, EventArgs e)
        {
            // Subscribed in PageLoad when libraries were still pending; once loading ends,
            // references can be resolved, so the flag is set and the whole grid is revalidated.
            recordingGroupMgr.LibrariesLoaded = true;
            ValidateAllVariableRefsInGrid();
        }

        /// <summary>
        /// The event handlers below only forward to the Do methods that hold the logic.
        /// </summary>
        void RemoveClick(object sender, EventArgs e)
        {
            DoRemoveClick();
        }

        void TextBoxLeave(object sender, EventArgs e)
        {
            DoTextBoxLeave(sender);
        }

        void PointsDataGridViewCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            DoPointsDataGridViewCellEnter(e);
        }

        void ComboSelectedValueChanged(object sender, EventArgs e)
        {
            DoComboSelectedValueChanged(sender);
        }

        void AddClick(object sender, EventArgs e)
        {
            DoAddClick();
        }

        void PointsDataGridViewCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DoPointsDataGridViewCellValueChanged(e);
        }

        /// <summary>
        /// Adjusts column widths when the grid is resized.
        /// </summary>
        /// <param name="sender"><see cref="DataGridView"/> that was resized.</param>
        /// <param name="e">Not used.</param>
        void PointsDataGridViewResize(object sender, EventArgs e)
        {
            // Splits the width, less the 20-pixel selection column, over the four data columns and
            // subtracts a scroll bar width and one pixel. Example: width 346 with a 17-pixel
            // scroll bar gives 326 / 4 = 81 by integer division, then 81 - 17 - 1 = 63 pixels per
            // column.
            int colWidth = (this.PointsDataGridView.Width - 20) / 4 - SystemInformation.VerticalScrollBarWidth - 1;
            // Starts at column 1, so the fixed-width selection column keeps its 20 pixels.
            for (int col = 1; col < PointsDataGridView.Columns.Count; col++)
            {
                PointsDataGridView.Columns[col].Width = colWidth;
            }
        }

        /// <summary>
        /// Toggles the details for the selected recording point data object.
        /// </summary>
        /// <param name="sender"><see cref="System.Windows.Forms.ToolStripButton"/> that was clicked.</param>
        /// <param name="e">Not used.</param>
        void ToggleDetailsToolstripButtonClick(object sender, EventArgs e)
        {
            // Showing the details only uncollapses panel 2. Hiding them first shows the grid if it
            // was collapsed, so the page never ends with both panels hidden and both toolbar
            // buttons describe the real state.
            if (RecordingPointDetailsCollapsed)
            {
                HideRecordingPointDetails(false);
            }
            else
            {
                if (GridPanelCollapsed)
                {
                    HideGrid(false);
                }
                HideRecordingPointDetails(true);
            }
        }

        void EllipsisButtonClick(object sender, EventArgs e)
        {
            DoEllipsisButtonClick(sender);
        }

        void PageEnter(object sender, EventArgs e)
        {
            DoPageActive(true);
        }

        void PageLeave(object sender, EventArgs e)
        {
            DoPageActive(false);
        }

        void PointsDataGridViewMouseEnter(object sender, EventArgs e)
        {
            DoPointsDataGridViewCellMouseEnter();
        }

        /// <summary>
        /// Display recording points when the grid loads.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        void PageLoad(object sender, EventArgs e)
        {
            // Library state can only be read through ILanguageModelManager10; when the language
            // model does not implement it, LibrariesLoaded is left unchanged here.
            var languageModelManager10 = 
                SystemInstances.LanguageModelMgr as ILanguageModelManager10;

            if (languageModelManager10 != null)
            {
                // Loaded means nothing is pending in the load queue: 0 pending validates the grid
                // now, while 3 pending waits for AfterLazyLibraryLoad.
                recordingGroupMgr.LibrariesLoaded =
                    languageModelManager10.PendingLibrariesInLoadQueue == 0;

                if (recordingGroupMgr.LibrariesLoaded)
                {
                    ValidateAllVariableRefsInGrid();
                }
                else
                {
                    // Removing before adding keeps exactly one subscription even when Load fires
                    // more than once for this page.
                    languageModelManager10.AfterLazyLibraryLoad -=
                        LanguageModelManagerAfterLazyLibraryLoad;

                    languageModelManager10.AfterLazyLibraryLoad +=
                        LanguageModelManagerAfterLazyLibraryLoad;
                }
            }

            // The same remove-then-add pattern is used for the global project and online events;
            // ObjectMgrProjectClosing undoes all of them.
            SystemInstances.ObjectMgr.ProjectClosing
                -= ObjectMgrProjectClosing;
                        
            SystemInstances.ObjectMgr.ProjectClosing
                += ObjectMgrProjectClosing;

            SystemInstances.OnlineMgr.AfterDeviceLogin 
                -= OnlineMgrAfterDeviceLogin;
            
            SystemInstances.OnlineMgr.AfterDeviceLogin 
                += OnlineMgrAfterDeviceLogin;

            SystemInstances.OnlineMgr.AfterDeviceLogout 
                -= OnlineMgrAfterDeviceLogout;

            SystemInstances.OnlineMgr.AfterDeviceLogout 
                += OnlineMgrAfterDeviceLogout;
        }
                
        void OnlineMgrAfterDeviceLogout(object sender, OnlineEventArgs e)
        {
            // After logout the controls are re-enabled and the grid is rebuilt from the manager,
            // so cell state built while online is replaced.
            UpdateControlsOnLoginStatusChange();
            DisplayRecordingPoints();
        }

        void OnlineMgrAfterDeviceLogin(object sender, OnlineEventArgs e)
        {
            // Login only disables editing; the grid contents stay as they are.
            UpdateControlsOnLoginStatusChange();
        }

        void ObjectMgrProjectClosing(object sender, ProjectClosingEventArgs e)
        {
            // Unhooks every global handler PageLoad added, this one included, so the global
            // managers stop holding references to this page once the project closes.
            var languageModelManager10 = 
                SystemInstances.LanguageModelMgr as ILanguageModelManager10;

            if (languageModelManager10 != null)
            {
                languageModelManager10.AfterLazyLibraryLoad -=
                    LanguageModelManagerAfterLazyLibraryLoad;
            }

            SystemInstances.ObjectMgr.ProjectClosing
                -= ObjectMgrProjectClosing;

            SystemInstances.OnlineMgr.AfterDeviceLogin
                -= OnlineMgrAfterDeviceLogin;

            SystemInstances.OnlineMgr.AfterDeviceLogout 
                -= OnlineMgrAfterDeviceLogout;
        }

        /// <summary>
        /// Initialize the points grid cell selection when control is entered.
        /// </summary>
        /// <param name="sender">Grid.</param>
        /// <param name="e">Not used.</param>
        void PointsDataGridViewEnter(object sender, EventArgs e)
        {
            // Selects the first cell of row 0 when focus enters the grid; with no rows or no
            // columns there is nothing to select.
            if ((PointsDataGridView.RowCount > 0) && (PointsDataGridView.ColumnCount > 0))
            {
                PointsDataGridView.Rows[0].Cells[0].Selected = true;
            }
        }

        void RecordingGroupMgrRefreshRequired(object sender, EventArgs e)
        {
            // Rebuilds the detail panel for the current row whenever the manager raises
            // RefreshRequired.
            DisplayParamControls(selectedIndex);
        }

        /// <summary>
        /// Toggles the data recording points panel.
        /// </summary>
        /// <param name="sender"><see cref="System.Windows.Forms.ToolStripButton"/> that was clicked.</param>
        /// <param name="e">Not used.</param>
        void ToggleRecordingPointsGridToolStripButtonClick(object sender, EventArgs e)
        {
            // Mirror of ToggleDetailsToolstripButtonClick: hiding the grid first shows the details
            // panel if it was collapsed, so one panel always stays visible.
            if (GridPanelCollapsed)
            {
                HideGrid(false);
            }
            else
            {
                if (RecordingPointDetailsCollapsed)
                {
                    HideRecordingPointDetails(false);
                }
                HideGrid(true);
            }
        }

        /// <summary>
        /// Toggles the display of the recording points panel.
        /// </summary>
        /// <param name="hide"><see langword="true"/> if the recording point panel should not be shown.</param>
        private void HideGrid(bool hide)
        {
            splitContainer.Panel1Collapsed = hide;

            // Text and arrow follow the state: a collapsed grid offers the show text with a left
            // arrow, a visible grid the hide text with a right arrow.
            ToggleRecordingPointsGridToolStripButton.Text = hide ? Properties.Resources.ShowGrid : Properties.Resources.HideGrid;

            ToggleRecordingPointsGridToolStripButton.Image = hide ? Properties.Resources.LeftArrow : Properties.Resources.RightArrow;
        }

        /// <summary>
        /// Toggles the display of the recording point details panel.
        /// </summary>
        /// <param name="hide"><see langword="true"/> if the recording point details panel should not be shown.</param>
        private void HideRecordingPointDetails(bool hide)
        {
            // Works like HideGrid for the details panel, keeping its button's text and arrow in
            // step with the collapsed state.
            splitContainer.Panel2Collapsed = hide;

            ToggleDetailsToolStripButton.Text = hide ? Properties.Resources.ShowPointDetails : Properties.Resources.HidePointDetails;
            
            ToggleDetailsToolStripButton.Image = hide ? Properties.Resources.LeftArrow : Properties.Resources.RightArrow;
        }

        /// <summary>
        /// Sets a color control to display the color name and color code.
        /// </summary>
        /// <param name="paramEditData">Parameter data object.</param>
        /// <param name="paramControl">Control to display the color name and code.</param>
        private static void SetColorControlText(ParameterEditData paramEditData, Control paramControl)
        {
            // Looks up the display name whose EnumValue equals the stored value; e.g. stored "3"
            // and an entry with EnumValue "3" named "Red" give "Red (3)". When nothing matches,
            // the control's text is left as it was.
            var colorType = RecordingGroupMgr.ColorTypes
                .Where(type => type.EnumValue == paramEditData.Value)
                .Select(type => type.VisibleName).FirstOrDefault() ?? string.Empty;

            if (!string.IsNullOrEmpty(colorType))
            {
                paramControl.Text = string.Format(CultureInfo.InvariantCulture,
                        "{0} ({1})", colorType, paramEditData.Value);
            }
        }

        /// <summary>
        /// Selects an option from a combo box.
        /// </summary>
        /// <param name="paramControl">Combo box control. </param>
        /// <param name="enumText">Enumeration text. </param>
        private static void SelectComboBoxItem(Control paramControl, string enumText)
        {
            // Finds the first item whose text equals enumText; when none matches, the combo keeps
            // its current selection. Setting SelectedIndex raises SelectedValueChanged, which is
            // why callers hold selectionChanging during this call.
            var selectedIndex = -1;
            
            var comboBox = paramControl as ComboBox;
            
            if (comboBox == null)
                return;

            for (var index = 0; index < comboBox.Items.Count; index++)
            {
                if (comboBox.Items[index].ToString() != enumText)
                    continue;

                selectedIndex = index;
                break;
            }

            // After the search this only rejects the -1 not-found value, since any found index
            // lies within Items.
            if (selectedIndex < 0 || selectedIndex >= comboBox.Items.Count)
                return;

            comboBox.SelectedIndex = selectedIndex;
            comboBox.SelectedItem = comboBox.Items[selectedIndex];
        }

        /// <summary>
        /// Validates a parameter value against its data type.
        /// </summary>
        /// <param name="parameterDataType">Data type of the recording point parameter.</param>
        /// <param name="parameterValue">Recording point parameter value to validate.</param>
        /// <returns><see langword="true"/> if the value is valid.</returns>
        private static bool ValidateAgainstDataType(string parameterDataType, string parameterValue)
        {
            // Only STRING, WSTRING, USINT, REAL and LREAL are handled; any other data type name,
            // such as "INT", leaves validType false and rejects every value.
            var validType = false;
            var dataTypeRange = string.Empty;

            // A type like "USINT(0..100)" is split at its parentheses into the base name "USINT"
            // and the range "0..100". The opening parenthesis must not be the first character, so
            // "(0..9)" stays one name and matches no case.
            var startIndex = parameterDataType.IndexOf('(');
            var endIndex = parameterDataType.IndexOf(')');

            if (startIndex > 0 && endIndex > 0 && endIndex > startIndex)
            {
                dataTypeRange = parameterDataType.Substring(startIndex + 1, endIndex - startIndex - 1);
                parameterDataType = parameterDataType.Substring(0, startIndex).TrimEnd();
            }

            switch (parameterDataType)
            {
                // String types accept any text; a length such as the 20 in "STRING(20)" is only
                // cut off and not checked.
                case "STRING":
                case "WSTRING":
                    validType = true;
                    break;
                case "USINT":
                    uint lowLimit;
                    uint highLimit;
                    uint usintValue;
                    // Example: "USINT(10..20)" with "15" gives limits 10 and 20 and is valid,
                    // while "25" is not; plain "USINT" with "300" passes the full uint range but
                    // not the 255 cap. Negative or non-numeric text fails uint.TryParse and stays
                    // invalid.
                    if (GetUnsignedIntegerLimits(dataTypeRange, out lowLimit, out highLimit) &&
                        uint.TryParse(parameterValue, out usintValue))
                    {
                        // USINT values are checked against the parsed range and never exceed 255,
                        // with or without a range. A malformed range rejects every value.
                        validType = usintValue >= lowLimit && usintValue <= highLimit && usintValue <= byte.MaxValue;
                    }
                    break;
                case "REAL":
                case "LREAL":
                    double dValue;
                    // NumberStyles.Any with the invariant culture accepts signs, exponents,
                    // thousands separators and a decimal point, e.g. "-1.5e3" or "1,000.25"; the
                    // parsed number is only used to decide validity.
                    validType = double.TryParse(parameterValue, NumberStyles.Any, CultureInfo.InvariantCulture, out dValue);
                    break;

                default: 
                    break;
            }

            return validType;
        }

        /// <summary>
        /// Gets low and high limits from an unsigned integer.
        /// </summary>
        /// <param name="range">Unsigned integer with low and high limit values.</param>
        /// <param name="lowLimit"> Low limit.</param>
        /// <param name="highLimit">High limit.</param>
        /// <returns><see langword="true"/> the operation succeeded.</returns>
        private static bool GetUnsignedIntegerLimits(string range, 
            out uint lowLimit, out uint highLimit)
        {
            // Example: "0..100" finds ".." at index 1, parses "0" and "100" and returns limits 0
            // and 100 with true. No ".." at all, or ".." at position 0 as in "..5", gives the full
            // range 0 to uint.MaxValue and true, and so does an empty range string.
            const string sepToken = "..";
            var index = range.IndexOf(sepToken, StringComparison.Ordinal);
            if (index <= 0)
            {
                lowLimit = 0;
                highLimit = uint.MaxValue;
                return true;
            }

            var result = true;
            
            var firstPart = range.Substring(0, index);
            
            // The second part is everything after the first "..", so "5..9.." yields "9..", which
            // fails to parse and returns limits 0 and 0 with false.
            var secondPart = range.Substring(index + sepToken.Length,
                range.Length - (index + sepToken.Length));
            uint i;
            uint j;

            if (uint.TryParse(firstPart, out i) && uint.TryParse(secondPart, out j))
            {
                lowLimit = i;
                highLimit = j;
            }
            else
            {
                lowLimit = 0;
                highLimit = 0;
                result = false;
            }
            
            return result; // Parsed range or default range
        }

        /// <summary>
        /// Gets a predefined color for a given RGB value that matches one in the color enumeration definitions.
        /// </summary>
        /// <param name="colorCode">Index matching a color definition.</param>
        /// <returns><see cref="Color"/> that corresponds with the color code.</returns>
        private static Color GetColorFromColorCode(string colorCode)
        {
            // The code is matched against the EnumValue strings of RecordingGroupMgr.ColorTypes;
            // the matching entry's RgbValue is parsed as a hexadecimal integer and passed to
            // Color.FromArgb. Unknown codes fall back to opaque black.
            var selectedColor = RecordingGroupMgr.ColorTypes.FirstOrDefault(
                colorType => colorType.EnumValue == colorCode);

            if (selectedColor != null)
            {
                return Color.FromArgb(Convert.ToInt32(selectedColor.RgbValue, 16));
            }

            // Default color is black.
            return Color.FromArgb(0, 0, 0);
        }

        /// <summary>
        /// Adds a new row to the cat recording points grid.
        /// </summary>
        private void DoAddClick()
        {
            // The limit is checked on grid rows, which are added together with manager points.
            if (PointsDataGridView.RowCount >= MaxPointsAllowed)
            {
                SystemInstances.Engine.MessageService.Warning(Properties.Resources.MaxPointsAllocated);
                return;
            }

            // The manager gets the point first, so the row added next has a PointList entry at the
            // same index for the Set helpers to read.
            recordingGroupMgr.AddRecordingPoint(string.Empty);
            // rowIndex starts at the current last row and, incremented after the add, becomes the
            // new row's index: 3 rows give 2, then the add makes it 3.
            int rowIndex = PointsDataGridView.RowCount - 1;

            PointsDataGridView.Rows.Add(new DataGridViewRow());
            rowIndex++;

            if (PointsDataGridView.Rows[rowIndex].Cells.Count != NumberOfColumns)
            {
                return;
            }

            // Mutes the cell-value handler while the new row's cells are filled by code.
            gridFilling = true;

            try // because there is a lot of things going on and they could have an issue
            {
                // ReSharper disable LoopCanBeConvertedToQuery
                foreach (CellCustomisation cellCustomisation in PointsDataGridView.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[SelectionColumnIndex].Tag).OfType<CellCustomisation>())  /* ReSharper restore LoopCanBeConvertedToQuery */
                {
                    // Clears the selection marker on every existing row, so only the new row shows
                    // one.
                    cellCustomisation.ShowSelection = false;
                }

                // The new row's marker is shown only when the group has more than one point, and
                // it is given focus.
                PointsDataGridView.Rows[rowIndex].Cells[SelectionColumnIndex].Tag = new CellCustomisation();
                (PointsDataGridView.Rows[rowIndex].Cells[SelectionColumnIndex].Tag as CellCustomisation).ShowSelection = 
                    recordingGroupMgr.PointList.Count > 1;
                (PointsDataGridView.Rows[rowIndex].Cells[SelectionColumnIndex].Tag as CellCustomisation).HasFocus = true;

                // Each value setter runs before its customisation, because the customisation reads
                // the cell's Value to decide Valid.
                SetDescriptorCellValue(rowIndex);

                SetDescriptorCellCustomizaton(rowIndex);

                SetRecordingPointCellValue(rowIndex);

                SetRecordingPointCellCustomization(rowIndex);

                SetEnabledCellValue(rowIndex);

                SetEnabledCellCustomization(rowIndex);

                SetFailedCellValue(rowIndex);

                SetFailedCellCustomization(rowIndex);

                // The new row becomes the selected one and is scrolled into view before its
                // parameters are shown.
                selectedIndex = PointsDataGridView.RowCount - 1;
                PointsDataGridView.FirstDisplayedScrollingRowIndex = selectedIndex;

                selectionChanging = true;

                DisplayParamControls(selectedIndex);

                selectionChanging = false;
            }
            catch (NullReferenceException ex)
            {
                // A null reference while filling is reported as an error; the finally block still
                // clears gridFilling so later edits are handled.
                SystemInstances.Engine.MessageService.Error(ex.Message);
            }
            finally
            {
                gridFilling = false;
            }
        }

        /// <summary>
        /// Fired when a data type enum value (format type or data type) is changed.
        /// </summary>
        /// <param name="sender">The control with the selection that has changed.</param>
        private void DoComboSelectedValueChanged(object sender)
        {
            // Ignores combo changes made by code while the panel is being refreshed.
            if (selectionChanging)
                return;

            var paramEditData = ((Control)sender).Tag as ParameterEditData;
            if (paramEditData == null)
                return;

            // A selected row is needed to know which point to update.
            if (selectedIndex < 0 || selectedIndex >= PointsDataGridView.RowCount)
                return;

            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // The chosen text is mapped back to its enum value; SingleOrDefault requires
                // visible names to be unique within FormatTypes and ScaleTypes, or it throws. An
                // output format change also updates which message boxes are visible.
                if (paramEditData.ParameterStartId == ParameterEditData.OutputFormatTypeParameterId)
                {
                    FormatEnumeration formatType =
                        recordingGroupMgr.FormatTypes.SingleOrDefault(type => type.VisibleName == (string) comboBox.SelectedItem);

                    if (formatType != null)
                    {
                        paramEditData.Value = formatType.EnumValue;
                        UpdateControlsForPvFormat();
                    }
                }
                else if (paramEditData.ParameterStartId == ParameterEditData.HourMeterScaleTypeParameterId)
                {
                    FormatEnumeration formatType = 
                        recordingGroupMgr.ScaleTypes.SingleOrDefault(type => type.VisibleName == (string)comboBox.SelectedItem);

                    if (formatType != null)
                    {
                        paramEditData.Value = formatType.EnumValue;
                    }
                }
            }

            // Reached for any tagged sender with a valid selection; when no entry matched, the
            // edit data keeps its previous Value and that is what the manager receives.
            recordingGroupMgr.UpdatePointParameterValue(selectedIndex, paramEditData);
        }

        /// <summary>
        /// Launches a windows color picker when the ellipses button is pressed.
        /// </summary>
        /// <param name="sender">Ellipses button object.</param>
        private void DoEllipsisButtonClick(object sender)
        {
            // Only stored values that parse as an integer open the picker; the dialog starts on
            // the matching color or, when none matches, on the first entry of ColorTypes.
            if (selectedIndex < 0 || selectedIndex >= PointsDataGridView.RowCount)
                return;

            var paramEditData = ((Button)sender).Tag as ParameterEditData;

            if (paramEditData == null)
                return;

            int colorNumber;

            if (!int.TryParse(paramEditData.Value, out colorNumber))
            {
                return;
            }

            var defaultColor = RecordingGroupMgr.ColorTypes
                .FirstOrDefault(colorType => colorType.EnumValue == colorNumber.ToString(CultureInfo.InvariantCulture))
                ?? RecordingGroupMgr.ColorTypes[0];

            using var colorDialog = new PointColorPicker { SelectedColor = defaultColor };

            if (colorDialog.ShowDialog() != DialogResult.OK)
                return;

            // The chosen enum value goes into the edit data, the manager's parameter and the
            // point's PointColorInfo, so the detail panel, the swatch and the grid all read the
            // same color.
            paramEditData.Value = colorDialog.SelectedColor.EnumValue;
            
            var colorParamEditData = paramEditData;
            

            if (recordingGroupMgr != null)
            {
                recordingGroupMgr.UpdatePointParameterValue(selectedIndex, colorParamEditData);
                recordingGroupMgr.PointList[selectedIndex].PointColorInfo.ParameterValue = colorParamEditData.Value;
            }

            // The color text box gets "Name (value)", the same form SetColorControlText produces
            // when the panel is refreshed.
            var control =
                paramControls.FirstOrDefault(
                    theControl =>theControl.Tag == null ||  paramEditData.ParameterStartId ==
                    ((ParameterEditData) theControl.Tag).ParameterStartId);

            if (control != null)
            {
                control.Text = string.Format(CultureInfo.InvariantCulture,
                           "{0} ({1})", colorDialog.SelectedColor.VisibleName, colorDialog.SelectedColor.EnumValue);
            }

            // The swatch is found by the "ColorPanel" name prefix CreateParameterControls gave it
            // and is recolored from the stored value.
            control = paramControls.FirstOrDefault(theControl => theControl.Name.Contains("ColorPanel"));

            if (control != null)
            {
                if (recordingGroupMgr != null)
                    control.BackColor = GetColorFromColorCode(
                        recordingGroupMgr.PointList[selectedIndex].PointColorInfo.ParameterValue);
            }

            // The descriptor cell's customisation carries the color the grid draws; Invalidate
            // repaints it with the new color.
            var cellCustomisation = PointsDataGridView.Rows[selectedIndex].Cells[DescriptorColumnIndex].Tag 
                as CellCustomisation;

            if (cellCustomisation == null) 
                return;

            cellCustomisation.Color = colorDialog.SelectedColor.EnumValue;

            PointsDataGridView.Invalidate();
        }

        /// <summary>
        /// The UI when online is restricted.
        /// </summary>
        private void UpdateControlsOnLoginStatusChange()
        {
            // Editing is disabled while the device is online; grid, toolbar and details panel all
            // follow the same result.
            PointsDataGridView.Enabled = !SystemIsOnline();
            TheToolStrip.Enabled = !SystemIsOnline();
            RightHandPanel.Enabled = !SystemIsOnline();
        }

        /// <summary>
        /// Checks to see if the system is online and gets the status. 
        /// </summary>
        /// <returns>Returns <see langword="true"/> if the system is connected.</returns>
        private bool SystemIsOnline()
        {
            // Searches the views registered under this GUID and uses the first one that has any
            // nodes.
            var viewGuid = new Guid("d9b2b2cc-ea99-4c3b-aa42-1e5c49e65b84");
            try
            {
                IView[] views = SystemInstances.Engine.Frame.GetViews(viewGuid);
                var navigatorControl = views.OfType<INavigatorControl>().FirstOrDefault(view => view.AllSVNodes.Length > 0);

                if (navigatorControl == null)
                    return false;

                var connector = frame.GetConnector(connectorId, false);

                if (!(connector is IConnector9))
                    return false;

                // Finds the navigator node of this connector's device object, then walks up while
                // the parent's object type name contains "DeviceObject", so the topmost device of
                // a nested chain is the one whose connection is checked.
                var svNode = navigatorControl.AllSVNodes.FirstOrDefault(node => node.ObjectGuid == (connector.GetDeviceObject()).MetaObject.ObjectGuid);

                if (svNode == null)
                    return false;

                while (svNode.Parent != null && (svNode.Parent != null && (svNode.Parent.ObjectType.Name.Contains("DeviceObject"))))
                {
                    svNode = svNode.Parent;
                }
                
                // A null reference anywhere on the way, such as a missing connector, device or
                // online device, is caught below and counts as offline.
                return svNode != null && SystemInstances.OnlineMgr.GetOnlineDevice(svNode.ObjectGuid).IsConnected;
            }
            catch (NullReferenceException)
            {

                return false;
            }
        }

        /// <summary>
        /// Does the page active.
        /// </summary>
        /// <param name="active">if set to <see langword="true"/> [active].</param>
        private void DoPageActive(bool active)
        {
            // Sets HasFocus on each row's selection marker to the page's focus state and repaints;
            // a row without a marker ends the method at that point.
            foreach (CellCustomisation cellCust in PointsDataGridView.Rows.Cast<DataGridViewRow>().Select(gridRow => gridRow.Cells[SelectionColumnIndex].Tag as CellCustomisation))
            {
                if (cellCust == null)
                {
                    return;
                }
                cellCust.HasFocus = active;
            }

            PointsDataGridView.Invalidate();
        }

        /// <summary>
        /// Does the points data grid view cell enter.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellEventArgs"/> instance containing the event data.</param>
        private void DoPointsDataGridViewCellEnter(DataGridViewCellEventArgs e)
        {
            // Header cells report row -1 and are ignored.
            if (e.RowIndex < 0)
                return;

            selectedIndex = e.RowIndex;
            // BrowseCellPanel.EditControl is a shared setting and is pointed at the page whose
            // grid was entered most recently.
            BrowseCellPanel.EditControl = this;

            foreach (CellCustomisation gridRow in PointsDataGridView.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[SelectionColumnIndex].Tag as CellCustomisation))
            {
                if (gridRow != null)
                {
                    gridRow.ShowSelection = false;
                }
            }

            var customisation = PointsDataGridView.Rows[e.RowIndex].Cells[SelectionColumnIndex].Tag as CellCustomisation;

            if (customisation != null)
            {
                // Same marker rule as DoAddClick: only the entered row shows it, and only when the
                // group has more than one point.
                customisation.ShowSelection = recordingGroupMgr.PointList.Count > 1;
            }

            PointsDataGridView.Invalidate();
            selectionChanging = true;

            DisplayParamControls(selectedIndex);

            selectionChanging = false;
        }

        /// <summary>
        /// Does the points data grid view cell value changed.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellEventArgs"/> instance containing the event data.</param>
        private void DoPointsDataGridViewCellValueChanged(DataGridViewCellEventArgs e)
        {
            // Changes written by code under gridFilling are not user edits.
            if (gridFilling)
            {
                return;
            }

            var cellCustomisation = 
                PointsDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as CellCustomisation;

            // Cells without a CellCustomisation tag are ignored.
            if (cellCustomisation == null)
                return;

            var value = PointsDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            // The resource words True and False are recognised case-insensitively, so "TRUE" and
            // "false" count as well.
            var isTrue = value.ToLower(CultureInfo.CurrentCulture) == Properties.Resources.True.ToLower(CultureInfo.CurrentCulture);
            var isFalse = value.ToLower(CultureInfo.CurrentCulture) == Properties.Resources.False.ToLower(CultureInfo.CurrentCulture);

            if (isTrue || isFalse)
            {
                // False in Enabled or True in Failed is not stored: the prompt names the column
                // and its default, and the value is emptied below, which resets the cell to that
                // default in ApplyCellValueToParameter.
                if ((isFalse && e.ColumnIndex == EnabledColumnIndex) || (isTrue && e.ColumnIndex == FailedColumnIndex))
                {
                    if (messageJustDisplayedFromInsideCellValueChanged)
                    {
                        messageJustDisplayedFromInsideCellValueChanged = false;
                    }
                    else
                    {
                        SystemInstances.Engine.MessageService.Information(
                            string.Format(Properties.Resources.DefaultBooleanPrompt,
                                (e.ColumnIndex == EnabledColumnIndex) ? Properties.Resources.Enabled : Properties.Resources.Failed,
                                (e.ColumnIndex == EnabledColumnIndex) ? Properties.Resources.True : Properties.Resources.False));

                        messageJustDisplayedFromInsideCellValueChanged = true;
                    }
                }

                // True in Enabled becomes AlwaysTrueVariableRef; any other boolean word becomes
                // empty, which removes the mapping. Example: "true" typed into Failed turns into
                // "", and the Failed cell is reset to False.
                if (isTrue && e.ColumnIndex == EnabledColumnIndex)
                {
                    value = AlwaysTrueVariableRef;
                }
                else
                {
                    value = string.Empty;
                }
            }

            // Make sure the mapping data type is valid and the user is not trying to enter a duplicate point name.
            if (CheckVariableDataType(value, e.ColumnIndex, e.RowIndex) != DataTypeCheckResult.Invalid &&
                CheckForDuplicatePointName(value, e.ColumnIndex, e.RowIndex) != DataTypeCheckResult.Invalid)
            {
                // Reached for valid values and for unresolved references; a rejected value has
                // already been restored by the failing check.
                ApplyCellValueToParameter(e, value, cellCustomisation);
            }

            if (PointsDataGridView == null) 
                return;

            // The descriptor cell summarises the row: it is valid only when the recording point,
            // Enabled and Failed cells are all valid, and shows a tooltip otherwise. The casts
            // expect those three cells to carry tags, which the Set customisation helpers provide.
            var cellCust = 
                PointsDataGridView.Rows[e.RowIndex].Cells[DescriptorColumnIndex].Tag as CellCustomisation;

            if (cellCust != null)
            {
                cellCust.Valid = ((CellCustomisation)PointsDataGridView.Rows[e.RowIndex].Cells[RecordingPointColumnIndex].Tag).Valid
                                    && ((CellCustomisation)PointsDataGridView.Rows[e.RowIndex].Cells[EnabledColumnIndex].Tag).Valid
                                    && ((CellCustomisation)PointsDataGridView.Rows[e.RowIndex].Cells[FailedColumnIndex].Tag).Valid;

                PointsDataGridView.Rows[e.RowIndex].Cells[DescriptorColumnIndex].ToolTipText = cellCust.Valid ?
                    string.Empty : Properties.Resources.MissingOrUnknownVariable;
            }

            PointsDataGridView.Invalidate();
        }

        /// <summary>
        /// Does the points data grid view cell mouse enter.
        /// </summary>
        private void DoPointsDataGridViewCellMouseEnter()
        {
            // Every mouse entry into the grid revalidates all references, which does nothing until
            // libraries are loaded.
            ValidateAllVariableRefsInGrid();
        }

        private void ValidateAllVariableRefsInGrid()
        {
            // References can only be resolved once libraries are loaded; before that the check is
            // skipped and failed status stays suppressed.
            if (!recordingGroupMgr.LibrariesLoaded)
                return;

            foreach (var cellCust in PointsDataGridView.Rows
                .Cast<DataGridViewRow>()
                .SelectMany(row => row.Cells
                .Cast<DataGridViewCell>()
                .Where(cell => cell.Tag is CellCustomisation).Select(cell => cell.Tag)
                .OfType<CellCustomisation>()))
            {
                // Lifts the suppression DisplayRecordingPoints set, so unresolved references now
                // show as failed.
                cellCust.SuppressFailedStatus = false;
            }

            // The manager re-resolves every reference, then UpdateRecordingPoints rebuilds each
            // row's customisations from the new results.
            recordingGroupMgr.RefreshRecordingPointVariableRefs();

            UpdateRecordingPoints();

            PointsDataGridView.Invalidate();
        }

        /// <summary>
        /// The click event for removing a point from the grid.
        /// </summary>
        private void DoRemoveClick()
        {
            // Nothing happens without a valid selection.
            if (selectedIndex < 0 || selectedIndex >= PointsDataGridView.RowCount)
            {
                return;
            }

            // The group must keep at least one point, so removing the only row shows a message
            // instead.
            if (PointsDataGridView.RowCount <= 1)
            {
                SystemInstances.Engine.MessageService.Information(Properties.Resources.MinPointsAllocated);
                return;
            }

            // The manager and grid rows are removed at the same index, which keeps PointList and
            // the grid rows aligned. All index-based access depends on that alignment, so the
            // current cell is cleared first: removing its row would otherwise enter a cell, and
            // show its point, while the two are out of step.
            PointsDataGridView.CurrentCell = null;
            recordingGroupMgr.RemoveRecordingPoint(selectedIndex);
            PointsDataGridView.Rows.RemoveAt(selectedIndex);

            // Removing the last row moves the selection up; otherwise the following row slides
            // into the same index. Example: with 3 rows, removing index 2 leaves 2 rows and
            // selects 1, while removing index 0 selects the row that was at 1.
            if (selectedIndex == PointsDataGridView.RowCount)
            {
                selectedIndex--;
            }

            ((CellCustomisation)PointsDataGridView.Rows[selectedIndex].Cells[SelectionColumnIndex].Tag).ShowSelection = recordingGroupMgr.PointList.Count > 1;

            PointsDataGridView.Invalidate();

            selectionChanging = true;

            DisplayParamControls(selectedIndex);

            selectionChanging = false;
        }

        /// <summary>
        /// Does the text box leave event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void DoTextBoxLeave(object sender)
        {
            // Only tagged, editable text boxes are handled; the color text box is read-only and
            // changes only through the picker.
            var paramEditData = ((Control)sender).Tag as ParameterEditData;
            if (paramEditData == null)
                return;

            var textBox = (TextBox)sender;
            if (textBox.ReadOnly)
                return;

            if (paramEditData.ParameterStartId == ParameterEditData.ImportantMessageParameterId
                || paramEditData.ParameterStartId == ParameterEditData.HourMeterStartupPostMessageParameterId
                || paramEditData.ParameterStartId == ParameterEditData.HourMeterReadyPostMessageParameterId)
            {
                // Take keeps the first MaxTextEntryLength characters, so the box itself is
                // shortened before the value is checked.
                textBox.Text = string.Join(string.Empty, textBox.Text.Take(MaxTextEntryLength));
            }

            // WSTRING values are stored inside double quotes, so the text is quoted before
            // comparing: abc becomes "abc". An unchanged value returns without any update.
            string value = paramEditData.DataType == "WSTRING" ?
                string.Format(CultureInfo.InvariantCulture, "\"{0}\"", textBox.Text) : textBox.Text;

            if (string.CompareOrdinal(value, paramEditData.Value) == 0)
                return;

            // An invalid value shows a warning naming the data type and puts the stored value back
            // into the box.
            if (!ValidateAgainstDataType(paramEditData.DataType, value))
            {
                SystemInstances.Engine.MessageService.Warning(
                    string.Format(CultureInfo.CurrentCulture, Properties.Resources.IllegalTypeWarning, paramEditData.DataType));
                textBox.Text = paramEditData.Value;
                return;
            }

            // The quoted or plain text becomes the new value and is pushed to the manager for the
            // selected point.
            paramEditData.Value = paramEditData.DataType == "WSTRING" ?
                string.Format(CultureInfo.InvariantCulture, "\"{0}\"", textBox.Text) : textBox.Text;

            recordingGroupMgr.UpdatePointParameterValue(selectedIndex, paramEditData);
        }

        /// <summary>
        /// Displays the parameter controls in the recording points grid for the selected row.
        /// </summary>
        /// <param name="index">The index.</param>
        private void DisplayParamControls(int index)
        {
            Collection<ParameterEditData> parameterEditList = recordingGroupMgr.GetParameterEditList(index, true);

            // A change in parameter count means the cached controls no longer match, so every
            // control but the point name label is dropped from the panel and rebuilt. The list is
            // copied first, since removing a control while enumerating the panel skips the next.
            if (parameterEditList.Count != paramLabels.Count)
            {
                paramLabels.Clear();
                paramControls.Clear();

                foreach (var control in RightHandPanel.Controls.Cast<Control>().Where(control => control != null && control != PointNameLabel).ToList())
                {
                    RightHandPanel.Controls.Remove(control);
                }
            }

            // Creates only the missing controls and retags the rest, then writes values, the point
            // name and PV-format visibility in that order; the visibility step reads the tags set
            // here.
            CreateParameterControls(parameterEditList);

            DisplayPanelParameterValues();

            DisplayPointNameLabel();

            UpdateControlsForPvFormat();
        }

        /// <summary>
        /// Displays the panel parameter values.
        /// </summary>
        private void DisplayPanelParameterValues()
        {
            foreach (Control paramControl in paramControls)
            {
                // Buttons only carry the ellipsis action; their text stays fixed.
                if (paramControl is Button)
                {
                    continue;
                }

                var paramEditData = paramControl.Tag as ParameterEditData;

                if (paramEditData == null)
                    continue;

                // Combo boxes select the visible name matching the stored enum value; an unmatched
                // value leaves the selection as it was.
                if (paramEditData.ParameterStartId == ParameterEditData.OutputFormatTypeParameterId)
                {
                    FormatEnumeration formatType = recordingGroupMgr.FormatTypes
                        .SingleOrDefault(type => type.EnumValue == paramEditData.Value);

                    if (formatType != null)
                    {
                        SelectComboBoxItem(paramControl, formatType.VisibleName);
                    }
                }
                else if (paramEditData.ParameterStartId == ParameterEditData.HourMeterScaleTypeParameterId)
                {
                    FormatEnumeration formatType = recordingGroupMgr.ScaleTypes.SingleOrDefault(type => type.EnumValue == paramEditData.Value);

                    if (formatType != null)
                    {
                        SelectComboBoxItem(paramControl, formatType.VisibleName);
                    }
                }
                else if (paramEditData.ParameterStartId == ParameterEditData.ReportColorParameterId)
                {
                    SetColorControlText(paramEditData, paramControl);
                }
                else
                {
                    // WSTRING values are shown without quotes: "abc" becomes " abc " and is
                    // trimmed to abc; quotes inside the text also turn into spaces.
                    paramControl.Text = paramEditData.DataType == "WSTRING" ?
                        paramEditData.Value.Replace('"', ' ').Trim() : paramEditData.Value;
                }
            }
        }

        /// <summary>
        /// Creates the parameter controls.
        /// </summary>
        /// <param name="parameterEditList"> List of <see cref="ParameterEditData"/> items.</param>
        private void CreateParameterControls(Collection<ParameterEditData> parameterEditList)
        {
            int extraControlAdded = 0; // Keep track of controls added, but we didn't explicity add.

            // Labels sit at top 53 + 28 × index and edit controls at 50 + 28 × index; index 2 puts
            // its label at 109 and its control at 106.
            for (int index = 0; index < parameterEditList.Count; index++)
            {
                // A label is created only for indices beyond the cached ones; cached labels are
                // reused as they are.
                if (index == paramLabels.Count)
                {
                    var label = new Label
                    {
                        Parent = RightHandPanel,
                        Name = "ParamNameLabel" + (index + 1),
                        Text = parameterEditList[index].Description + ":",
                        Left = 20,
                        Top = 30 + 20 + index * 28 + 3,
                        AutoSize = true
                    };
                    paramLabels.Add(label);
                }

                Control control;

                // paramControls holds two extra entries for each color parameter before this
                // index. Example: parameters A, Color, B give [A box, Color box, button, swatch, B
                // box], and B at index 2 with two extras sits at 2 + 2 = 4. Equality with Count
                // means no control exists yet for this index.
                if (index + extraControlAdded == paramControls.Count)
                {
                    control = CreateEditControl(parameterEditList, index, 300, 100, 50, 28);
                    paramControls.Add(control);

                    if (parameterEditList[index].ParameterStartId == ParameterEditData.ReportColorParameterId)
                    {
                        // The color text box moves from 300 to 308 and narrows from 100 to 92,
                        // leaving room for the 8-pixel swatch at 300; the ellipsis button at 410
                        // follows the box's right edge at 400.
                        control.Left += 8;
                        control.Width -= 8;

                        var button = new Button
                        {
                            Text = Properties.Resources.Ellipsis,
                            Parent = RightHandPanel,
                            Name = "ParamExtraEditControl" + (index + 1),
                            Left = 410,
                            Width = 25,
                            Top = 30 + 20 + index * 28,
                            Tag = parameterEditList[index]
                        };
                        button.Click += EllipsisButtonClick;
                        paramControls.Add(button);

                        ++extraControlAdded;

                        // The swatch takes its color from the selected point's PointColorInfo, so
                        // selectedIndex must be a valid PointList index here.
                        var panel = new Panel
                        {
                            Parent = RightHandPanel,
                            Name = "ColorPanel" + (index + 1),
                            BorderStyle = BorderStyle.FixedSingle,
                            Left = 300,
                            BackColor = GetColorFromColorCode(recordingGroupMgr.PointList[selectedIndex].PointColorInfo.ParameterValue),
                            Width = 8,
                            Height = control.Height,
                            Top = 30 + 20 + index * 28
                        };

                        paramControls.Add(panel);
                        ++extraControlAdded;
                    }

                    if (parameterEditList[index].ParameterStartId == ParameterEditData.HourMeterStartupPostMessageParameterId
                        || parameterEditList[index].ParameterStartId == ParameterEditData.HourMeterReadyPostMessageParameterId)
                    {
                        // The two hour meter message rows get an extra label at left 300; it is
                        // added to the panel but to neither cached list.
                        var label = new Label();
                        label.Text = Properties.Resources.ThreeDashes;
                        label.Parent = RightHandPanel;
                        label.Left = 300;
                        label.Top = 30 + 20 + index * 28 + 3;
                    }
                }
                else
                {
                    // A reused control is retagged with the new point's data; its value is written
                    // later by DisplayPanelParameterValues.
                    control = paramControls[index + extraControlAdded];
                    control.Tag = parameterEditList[index];

                    // For a color parameter the button gets the same tag as the text box, and the
                    // swatch is recolored for the selected point.
                    if (parameterEditList[index].ParameterStartId == ParameterEditData.ReportColorParameterId)
                    {
                        // Skip ahead past the button in the sequence.
                        ++extraControlAdded;
                        control = paramControls[index + extraControlAdded];
                        control.Tag = parameterEditList[index];

                        // Skip ahead past the extra panel in the sequence.
                        ++extraControlAdded;
                        control = paramControls[index + extraControlAdded];

                        control.BackColor = GetColorFromColorCode(
                            recordingGroupMgr.PointList[selectedIndex].PointColorInfo.ParameterValue);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the edit control.
        /// </summary>
        /// <param name="parameterEditList"> List of <see cref="ParameterEditData"/> items.</param>
        /// <param name="index">Index of the item in the list.</param>
        /// <param name="offsetLeft">Left value offset position.</param>
        /// <param name="controlWidth">Width of the control.</param>
        /// <param name="offsetTop">Top value offset position.</param>
        /// <param name="rowSpace">Space between rows.</param>
        /// <returns>Returns the edit control.</returns>
        private Control CreateEditControl(Collection<ParameterEditData> parameterEditList, int index, 
            int offsetLeft, int controlWidth, int offsetTop, int rowSpace)
        {
            Control control;

            // Output format and hour meter scale get drop-down lists filled with the visible names
            // of their enum lists; every other parameter gets a text box, read-only for the color
            // parameter so it changes only through the picker.
            switch (parameterEditList[index].ParameterStartId)
            {
                case ParameterEditData.OutputFormatTypeParameterId:
                    var comboBox1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                    foreach (FormatEnumeration formatType in recordingGroupMgr.FormatTypes)
                    {
                        comboBox1.Items.Add(formatType.VisibleName);
                    }
                    comboBox1.SelectedValueChanged += ComboSelectedValueChanged;
                    control = comboBox1;
                    break;

                case ParameterEditData.HourMeterScaleTypeParameterId:
                    var comboBox2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                    foreach (FormatEnumeration formatType in recordingGroupMgr.ScaleTypes)
                    {
                        comboBox2.Items.Add(formatType.VisibleName);
                    }
                    comboBox2.SelectedValueChanged += ComboSelectedValueChanged;
                    control = comboBox2;
                    break;

                default:
                    var textBox = new TextBox { ReadOnly = parameterEditList[index].ParameterStartId == ParameterEditData.ReportColorParameterId };
                    textBox.Leave += TextBoxLeave;
                    control = textBox;
                    break;
            }

            // Each control is tagged with its ParameterEditData, which every handler reads back to
            // know which parameter to update.
            control.Parent = RightHandPanel;
            control.Name = "ParamEditControl" + (index + 1);
            control.Left = offsetLeft;
            control.Width = controlWidth;
            control.Top = offsetTop + index * rowSpace;
            control.Tag = parameterEditList[index];

            return control;
        }

        /// <summary>
        /// Update controls based on the PV data format type.
        /// </summary>
        private void UpdateControlsForPvFormat()
        {
            // With no output format control isCustom stays false and the message boxes stay
            // visible; otherwise any value other than "1" hides them, e.g. "1" shows them and "2"
            // hides them. When several format controls exist, the last one decides.
            var isCustom = false;

            // ReSharper disable LoopCanBeConvertedToQuery
            foreach (Control control in paramControls.Where(control => control.Tag != null && ((ParameterEditData)control.Tag).ParameterStartId == ParameterEditData.OutputFormatTypeParameterId))
            {
                isCustom = ((ParameterEditData)control.Tag).Value != "1";
            }            
            
            foreach (Control control in paramControls.Where(control => control.Tag != null && ((((ParameterEditData)control.Tag).ParameterStartId == ParameterEditData.HourMeterStartupPostMessageParameterId) || (((ParameterEditData)control.Tag).ParameterStartId == ParameterEditData.HourMeterReadyPostMessageParameterId))))  /* ReSharper restore LoopCanBeConvertedToQuery */
            {
                control.Visible = !isCustom;
            }
        }

        /// <summary>
        /// Adds points grid column headings and display profile configuration.
        /// </summary>
        private void InitializePointsGrid()
        {
            // Columns are added in the order the index constants expect: selection, descriptor,
            // recording point, Enabled and Failed.
            var selectionColumn = new DataGridViewColumn();
            var nameColumn = new DataGridViewColumn();
            var recordingPointColumn = new DataGridViewColumn();
            var enableColumn = new DataGridViewColumn();
            var failColumn = new DataGridViewColumn();
            var nameCell = new PointCell();
            var recordingPointCell = new BrowseCell();
            var selectionCell = new SelectionCell();

            selectionColumn.CellTemplate = selectionCell;
            selectionColumn.ReadOnly = true;
            selectionColumn.Name = string.Empty;
            // The 20-pixel selection column is fixed; PointsDataGridViewResize subtracts those 20
            // pixels and sizes only the other columns.
            selectionColumn.Width = 20;
            selectionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            selectionColumn.Resizable = DataGridViewTriState.False;
            PointsDataGridView.Columns.Add(selectionColumn);

            nameColumn.CellTemplate = nameCell;
            nameColumn.ReadOnly = false;
            nameColumn.Name = Properties.Resources.RecordingPoint;
            PointsDataGridView.Columns.Add(nameColumn);

            recordingPointColumn.CellTemplate = recordingPointCell;
            recordingPointColumn.ReadOnly = false;
            recordingPointColumn.Name = Properties.Resources.ValueToRecord;
            PointsDataGridView.Columns.Add(recordingPointColumn);

            // Enabled and Failed use the same BrowseCell template object as the recording point
            // column.
            enableColumn.CellTemplate = recordingPointCell;
            enableColumn.ReadOnly = false;
            enableColumn.Name = Properties.Resources.Enabled;
            PointsDataGridView.Columns.Add(enableColumn);

            failColumn.CellTemplate = recordingPointCell;
            failColumn.ReadOnly = false;
            failColumn.Name = Properties.Resources.Failed;
            PointsDataGridView.Columns.Add(failColumn);

            // The first image of the status list becomes the shared image PointCellPanel uses for
            // invalid points.
            if (StatusImageList.Images.Count > 0)
            {
                PointCellPanel.InvalidPointImage = StatusImageList.Images[0];
            }
        }

        /// <summary>
        /// Add the descriptor to the large display panel on the right.
        /// </summary>
        private void DisplayPointNameLabel()
        {
            if (selectedIndex < 0 || selectedIndex >= PointsDataGridView.RowCount)
                return;

            // Uses the formatted value, so the label shows the name as the grid displays it.
            var value = PointsDataGridView.Rows[selectedIndex].Cells[DescriptorColumnIndex].FormattedValue;

            if (value != null)
                PointNameLabel.Text = value.ToString();
        }

        /// <summary>
        /// Checks for duplicate point names.
        /// </summary>
        /// <param name="pointName">Name of the point.</param>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="rowIndex">Index of the row.</param>
        /// <returns>Returns <see langword="true"/> when the name is unique.</returns>
        private DataTypeCheckResult CheckForDuplicatePointName(string pointName, int columnIndex, int rowIndex)
        {
            // Null is rejected; every column other than the descriptor passes without a check.
            if (pointName == null)
                return DataTypeCheckResult.Invalid;

            if (columnIndex != DescriptorColumnIndex)
                return DataTypeCheckResult.Valid;

            // Compares with == against the other rows' values, so matching is exact and
            // case-sensitive: "Pump" and "pump" can coexist. On a duplicate the cell is put back
            // to the stored name.
            if (PointsDataGridView.Rows.Cast<DataGridViewRow>().Any(row => row.Index != rowIndex && row.Cells[columnIndex].Value.ToString() == pointName))
            {
                SystemInstances.Engine.MessageService.Warning(Properties.Resources.PointNamesMustBeUnique);
                RestoreCellContents(columnIndex, rowIndex);
                return DataTypeCheckResult.Invalid;
            }

            return DataTypeCheckResult.Valid;
        }

        /// <summary>
        /// Validate the variable data type.
        /// </summary>
        /// <param name="value">Value to check.</param>
        /// <param name="columnIndex">Index of the column to check variable data type.</param>
        /// <param name="rowIndex">Index of row to check for variable data type</param>
        /// <returns>Returns <see langword="true"/> when the location has the expected data type.</returns>
        private DataTypeCheckResult CheckVariableDataType(string value, int columnIndex, int rowIndex)
        {
            // Only check booleans.
            if (columnIndex != EnabledColumnIndex && columnIndex != FailedColumnIndex)
                return DataTypeCheckResult.Valid;

            // Valid object path given?
            if (!recordingGroupMgr.VariableRefExists(value))
            {
                // An unknown path is not a type error; the value is applied and later shown as
                // invalid.
                return DataTypeCheckResult.NotExist;
            }

            // Data type is valid?
            if (recordingGroupMgr.IsVariableBoolean(value))
                return DataTypeCheckResult.Valid;
            
            // An existing variable that is not boolean is rejected and the cell is restored from
            // the manager.
            SystemInstances.Engine.MessageService.Warning(Properties.Resources.BoolVariableTypeRequired);
            RestoreCellContents(columnIndex, rowIndex);
            return DataTypeCheckResult.Invalid;
        }

        /// <summary>
        /// Restores the contents of the cell.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="rowIndex">Index of the row.</param>
        private void RestoreCellContents(int columnIndex, int rowIndex)
        {
            // Writes back under gridFilling, so the restore does not re-enter the change handler.
            gridFilling = true;

            try
            {
                string value = string.Empty;

                switch (columnIndex)
                {
                    case DescriptorColumnIndex:
                        // Each column is restored from the manager: the descriptor without quotes,
                        // Enabled through GetEnabledCellValueString, and Failed as its reference
                        // or the word False when empty.
                        value = recordingGroupMgr.PointList[rowIndex].PointDescriptorInfo.ParameterValue.Replace('"', ' ').Trim();
                        break;
                    case RecordingPointColumnIndex:
                        value = recordingGroupMgr.PointList[rowIndex].RecordingPointInfo.VariableRef;
                        break;
                    case EnabledColumnIndex:
                        value = GetEnabledCellValueString(rowIndex);
                        break;
                    case FailedColumnIndex:
                        value = recordingGroupMgr.PointList[rowIndex].PointFailedInfo.VariableRef.Length > 0
                                  ? recordingGroupMgr.PointList[rowIndex].PointFailedInfo.VariableRef
                                  : Properties.Resources.False;
                        break;
                    default:
                        break;
                }
                PointsDataGridView.Rows[rowIndex].Cells[columnIndex].Value = value;

                // Moves the selection to the row's selection cell once the value is restored.
                PointsDataGridView.Rows[rowIndex].Cells[SelectionColumnIndex].Selected = true;
            }
            finally
            {
                gridFilling = false;
            }
        }

        /// <summary>
        /// Get the enabled cell value string.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <returns>Returns <c>TRUE</c> enabled.</returns>
        private string GetEnabledCellValueString(int rowIndex)
        {
            string value = string.Empty;
            // An empty reference is replaced in the manager by AlwaysTrueVariableRef, so reading
            // the Enabled value can change the model; both cases show the word True, and any other
            // reference is shown as it is.
            if (string.IsNullOrEmpty(recordingGroupMgr.PointList[rowIndex].PointEnabledInfo.VariableRef) ||
                recordingGroupMgr.PointList[rowIndex].PointEnabledInfo.VariableRef ==
                AlwaysTrueVariableRef)
            {
                recordingGroupMgr.SetEnabledMappingRef(rowIndex, AlwaysTrueVariableRef);
                value = Properties.Resources.True;
            }
            else
            {
                value = recordingGroupMgr.PointList[rowIndex].PointEnabledInfo.VariableRef;
            }
            return value;
        }

        /// <summary>
        /// Applies the cell value to parameter.
        /// </summary>
        /// <param name="e">The <see cref="DataGridViewCellEventArgs"/> instance containing the event data.</param>
        /// <param name="value">The value.</param>
        /// <param name="cellCustomisation">The cell customisation.</param>
        private void ApplyCellValueToParameter(DataGridViewCellEventArgs e, string value, CellCustomisation cellCustomisation)
        {
            // Non-empty values are written to the manager and each cell's Valid comes from the
            // manager's resolution; Enabled and Failed also count as valid when their reference is
            // empty.
            if (!string.IsNullOrEmpty(value))
            {
                switch (e.ColumnIndex)
                {
                    case DescriptorColumnIndex:
                        // The cell is then refilled from the manager's stored name under
                        // gridFilling, so it shows the name exactly as stored, without quotes.
                        recordingGroupMgr.UpdatePointName(e.RowIndex, value);

                        gridFilling = true;
                        try
                        {
                            SetDescriptorCellValue(e.RowIndex);
                        }
                        finally
                        {
                            gridFilling = false;
                        }
                        break;
                    case RecordingPointColumnIndex:
                        recordingGroupMgr.SetRecordingPointMappingRef(e.RowIndex, value);
                        cellCustomisation.Valid = recordingGroupMgr.PointList[e.RowIndex].RecordingPointInfo.VariableRefValid;
                        break;
                    case EnabledColumnIndex:
                        recordingGroupMgr.SetEnabledMappingRef(e.RowIndex, value);
                        cellCustomisation.Valid = string.IsNullOrEmpty(recordingGroupMgr.PointList[e.RowIndex].PointEnabledInfo.VariableRef)
                        || recordingGroupMgr.PointList[e.RowIndex].PointEnabledInfo.VariableRefValid;
                        break;
                    case FailedColumnIndex:
                        recordingGroupMgr.SetFailedMappingRef(e.RowIndex, value);
                        cellCustomisation.Valid = string.IsNullOrEmpty(recordingGroupMgr.PointList[e.RowIndex].PointFailedInfo.VariableRef)
                        || recordingGroupMgr.PointList[e.RowIndex].PointFailedInfo.VariableRefValid;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Empty input: a blank name is undone by restoring the stored name, an empty
                // recording point removes its mapping, and empty Enabled or Failed removes the
                // mapping and resets the cell to True or False.
                switch (e.ColumnIndex)
                {
                    case DescriptorColumnIndex:
                        gridFilling = true;
                        PointsDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value =
                            recordingGroupMgr.PointList[e.RowIndex].PointDescriptorInfo.ParameterValue.Replace('"', ' ').Trim();
                        gridFilling = false;
                        break;
                    case RecordingPointColumnIndex:
                        recordingGroupMgr.RemoveRecordingPointMappingRef(e.RowIndex);
                        break;
                    case EnabledColumnIndex:
                        recordingGroupMgr.RemoveEnabledMappingRef(e.RowIndex);
                        PointsDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Properties.Resources.True;
                        break;
                    case FailedColumnIndex:
                        recordingGroupMgr.RemoveFailedMappingRef(e.RowIndex);
                        PointsDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Properties.Resources.False;
                        break;
                    default:
                        break;
                }
                // Only the recording point column becomes invalid when empty: clearing it gives
                // Valid false, while clearing Enabled or Failed gives Valid true.
                cellCustomisation.Valid = !(e.ColumnIndex == RecordingPointColumnIndex);
            }
        }

        /// <summary>
        /// Displays the recording points.
        /// </summary>
        private bool DisplayRecordingPoints()
        {
            // Rebuilds every row from scratch under gridFilling; rows follow PointList order, so
            // row i shows point i.
            gridFilling = true;
            try
            {
                PointsDataGridView.Rows.Clear();
                for (int rowIndex = 0; rowIndex < recordingGroupMgr.PointList.Count; rowIndex++)
                {
                    PointsDataGridView.Rows.Add(new DataGridViewRow());

                    // Only row 0 starts with the selection marker, and only when the group has
                    // more than one point.
                    PointsDataGridView.Rows[rowIndex].Cells[SelectionColumnIndex].Tag = new CellCustomisation();
                    (PointsDataGridView.Rows[rowIndex].Cells[SelectionColumnIndex].Tag as CellCustomisation).ShowSelection = rowIndex == 0 && recordingGroupMgr.PointList.Count > 1;

                    // The manager reconciles the mapped data type before the row's cells are read.
                    ValidateMappedDataType(rowIndex);

                    SetDescriptorCellValue(rowIndex);

                    SetDescriptorCellCustomizaton(rowIndex);

                    SetRecordingPointCellValue(rowIndex);

                    SetRecordingPointCellCustomization(rowIndex);

                    SetEnabledCellValue(rowIndex);

                    SetEnabledCellCustomization(rowIndex);

                    SetFailedCellValue(rowIndex);

                    SetFailedCellCustomization(rowIndex);

                    // ReSharper disable LoopCanBeConvertedToQuery
                    foreach (CellCustomisation customisation in PointsDataGridView.Rows[rowIndex].Cells.OfType<DataGridViewCell>().Where(cell => cell.Tag is CellCustomisation).Select(cell => cell.Tag).OfType<CellCustomisation>())  /* ReSharper restore LoopCanBeConvertedToQuery */
                    {
                        // Failed status is suppressed on every tagged cell of the row until
                        // ValidateAllVariableRefsInGrid runs with libraries loaded.
                        customisation.SuppressFailedStatus = true;
                    }
                }

                // With points present the first row is selected; with none, selectedIndex keeps
                // its previous value.
                if (PointsDataGridView.RowCount > 0)
                {
                    selectedIndex = 0;
                }
            }
            catch (NullReferenceException ex)
            {
                // The error is reported and false returned, which Reload turns into its load error
                // message.
                SystemInstances.Engine.MessageService.Error(ex.Message);
                return false;
            }
            finally
            {
                gridFilling = false;
            }

            return true;
        }

        /// <summary>
        /// Updates the recording points.
        /// </summary>
        private void UpdateRecordingPoints()
        {
            // Recomputes only the customisations after references are refreshed; cell values stay
            // as they are. The descriptor goes last because it combines the Valid flags of the
            // three cells just rebuilt.
            gridFilling = true;
            try
            {
                for (int rowIndex = 0; rowIndex < recordingGroupMgr.PointList.Count; rowIndex++)
                {
                    ValidateMappedDataType(rowIndex);
                    SetRecordingPointCellCustomization(rowIndex);
                    SetEnabledCellCustomization(rowIndex);
                    SetFailedCellCustomization(rowIndex);
                    SetDescriptorCellCustomizaton(rowIndex);
                }
            }
            catch (NullReferenceException ex)
            {
                SystemInstances.Engine.MessageService.Error(ex.Message);
            }
            finally
            {
                gridFilling = false;
            }
        }

        /// <summary>
        /// Sets the failed cell value.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private void SetFailedCellValue(int rowIndex)
        {
            // Like the other row setters, this checks the row exists in both the grid and
            // PointList and skips points whose info object is null.
            if (!ValidateRowIndex(rowIndex))
                return;

            if (recordingGroupMgr.PointList[rowIndex].PointFailedInfo == null)
                return;

            // An empty Failed reference shows the word False.
            PointsDataGridView.Rows[rowIndex].Cells[FailedColumnIndex].Value = 
                !string.IsNullOrEmpty(recordingGroupMgr.PointList[rowIndex].PointFailedInfo.VariableRef) 
                ? recordingGroupMgr.PointList[rowIndex].PointFailedInfo.VariableRef : Properties.Resources.False;
        }

        /// <summary>
        /// Sets the failed cell customization.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private void SetFailedCellCustomization(int rowIndex)
        {
            if (!ValidateRowIndex(rowIndex))
                return;

            if (recordingGroupMgr.PointList[rowIndex].PointFailedInfo == null)
                return;

            // The customisation is replaced, not updated; Valid needs a resolved reference and a
            // non-empty cell, so this must run after SetFailedCellValue has filled the cell. Its
            // default value is False.
            PointsDataGridView.Rows[rowIndex].Cells[FailedColumnIndex].Tag = new CellCustomisation();
            (PointsDataGridView.Rows[rowIndex].Cells[FailedColumnIndex].Tag as CellCustomisation).Valid = recordingGroupMgr.PointList[rowIndex].PointFailedInfo.VariableRefValid && !string.IsNullOrEmpty(PointsDataGridView.Rows[rowIndex].Cells[FailedColumnIndex].Value.ToString());
            (PointsDataGridView.Rows[rowIndex].Cells[FailedColumnIndex].Tag as CellCustomisation).GroupRecordingPointMgr = recordingGroupMgr;
            (PointsDataGridView.Rows[rowIndex].Cells[FailedColumnIndex].Tag as CellCustomisation).DefaultValue = Properties.Resources.False;
        }

        /// <summary>
        /// Sets the enabled cell value.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private void SetEnabledCellValue(int rowIndex)
        {
            if (!ValidateRowIndex(rowIndex))
                return;

            if (recordingGroupMgr.PointList[rowIndex].PointEnabledInfo == null) 
                return;

            PointsDataGridView.Rows[rowIndex].Cells[EnabledColumnIndex].Value = GetEnabledCellValueString(rowIndex);
        }

        /// <summary>
        /// Sets the enabled cell customization.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private void SetEnabledCellCustomization(int rowIndex)
        {
            if (!ValidateRowIndex(rowIndex))
                return;

            if (recordingGroupMgr.PointList[rowIndex].PointEnabledInfo == null)
                return;

            // Same rule for Enabled, which must run after SetEnabledCellValue and has True as its
            // default value.
            PointsDataGridView.Rows[rowIndex].Cells[EnabledColumnIndex].Tag = new CellCustomisation();
            (PointsDataGridView.Rows[rowIndex].Cells[EnabledColumnIndex].Tag as CellCustomisation).Valid = recordingGroupMgr.PointList[rowIndex].PointEnabledInfo.VariableRefValid && !string.IsNullOrEmpty(PointsDataGridView.Rows[rowIndex].Cells[EnabledColumnIndex].Value.ToString());
            (PointsDataGridView.Rows[rowIndex].Cells[EnabledColumnIndex].Tag as CellCustomisation).GroupRecordingPointMgr = recordingGroupMgr;
            (PointsDataGridView.Rows[rowIndex].Cells[EnabledColumnIndex].Tag as CellCustomisation).DefaultValue = Properties.Resources.True;
        }

        /// <summary>
        /// Sets the recording point cell value.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private void SetRecordingPointCellValue(int rowIndex)
        {
            if (!ValidateRowIndex(rowIndex))
                return;

            if (recordingGroupMgr.PointList[rowIndex].RecordingPointInfo == null)
                return;

            PointsDataGridView.Rows[rowIndex].Cells[RecordingPointColumnIndex].Value = recordingGroupMgr.PointList[rowIndex].RecordingPointInfo.VariableRef;
        }

        /// <summary>
        /// Lets the manager reconcile the point's mapped data type with its variable reference;
        /// rows without recording point info are skipped.
        /// </summary>
        private void ValidateMappedDataType(int rowIndex)
        {
            if (!ValidateRowIndex(rowIndex))
                return;

            if (recordingGroupMgr.PointList[rowIndex].RecordingPointInfo == null)
                return;

            recordingGroupMgr.ReconcileMappedDataTypeAgainstVariableRef(rowIndex);
        }

        /// <summary>
        /// Sets the recording point cell customization.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private void SetRecordingPointCellCustomization(int rowIndex)
        {
            if (!ValidateRowIndex(rowIndex))
                return;

            if (recordingGroupMgr.PointList[rowIndex].RecordingPointInfo == null)
                return;

            // Valid needs a resolved reference and a non-empty cell; the recording point has no
            // default value, so an empty cell is shown as invalid.
            PointsDataGridView.Rows[rowIndex].Cells[RecordingPointColumnIndex].Tag = new CellCustomisation();
            (PointsDataGridView.Rows[rowIndex].Cells[RecordingPointColumnIndex].Tag as CellCustomisation).Valid = recordingGroupMgr.PointList[rowIndex].RecordingPointInfo.VariableRefValid && !string.IsNullOrEmpty(PointsDataGridView.Rows[rowIndex].Cells[RecordingPointColumnIndex].Value.ToString());
            (PointsDataGridView.Rows[rowIndex].Cells[RecordingPointColumnIndex].Tag as CellCustomisation).GroupRecordingPointMgr = recordingGroupMgr;
            (PointsDataGridView.Rows[rowIndex].Cells[RecordingPointColumnIndex].Tag as CellCustomisation).DefaultValue = string.Empty;
        }

        /// <summary>
        /// Sets the descriptor cell value.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private void SetDescriptorCellValue(int rowIndex)
        {
            if (!ValidateRowIndex(rowIndex))
                return;

            // Quotes in the stored name are replaced by spaces and the result trimmed, as in the
            // detail panel.
            PointsDataGridView.Rows[rowIndex].Cells[DescriptorColumnIndex].Value =
                recordingGroupMgr.PointList[rowIndex].PointDescriptorInfo.ParameterValue.Replace('"', ' ').Trim();
        }

        /// <summary>
        /// Sets the descriptor cell customizaton.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        private void SetDescriptorCellCustomizaton(int rowIndex)
        {
            if (!ValidateRowIndex(rowIndex))
                return;

            // Rows without color info get no descriptor customisation.
            if (recordingGroupMgr.PointList[rowIndex].PointColorInfo == null)
                return;

            PointsDataGridView.Rows[rowIndex].Cells[DescriptorColumnIndex].Tag = new CellCustomisation();
            (PointsDataGridView.Rows[rowIndex].Cells[DescriptorColumnIndex].Tag as CellCustomisation).Color = recordingGroupMgr.PointList[rowIndex].PointColorInfo.ParameterValue;

            // A missing tag counts as invalid, so the descriptor is valid only when all three
            // cells carry customisations that are valid; otherwise the tooltip reports a missing
            // or unknown variable.
            var pointFailValid = PointsDataGridView.Rows[rowIndex].Cells[FailedColumnIndex].Tag is CellCustomisation 
                && (PointsDataGridView.Rows[rowIndex].Cells[FailedColumnIndex].Tag as CellCustomisation).Valid;

            var pointEnbValid = PointsDataGridView.Rows[rowIndex].Cells[EnabledColumnIndex].Tag is CellCustomisation
                && (PointsDataGridView.Rows[rowIndex].Cells[EnabledColumnIndex].Tag as CellCustomisation).Valid;

            var pointRecValid = PointsDataGridView.Rows[rowIndex].Cells[RecordingPointColumnIndex].Tag is CellCustomisation
                && (PointsDataGridView.Rows[rowIndex].Cells[RecordingPointColumnIndex].Tag as CellCustomisation).Valid;

            (PointsDataGridView.Rows[rowIndex].Cells[DescriptorColumnIndex].Tag as CellCustomisation).Valid = pointFailValid && pointEnbValid && pointRecValid;
            PointsDataGridView.Rows[rowIndex].Cells[DescriptorColumnIndex].ToolTipText = (PointsDataGridView.Rows[rowIndex].Cells[DescriptorColumnIndex].Tag as CellCustomisation).Valid ? string.Empty : Properties.Resources.MissingOrUnknownVariable;
        }

        /// <summary>
        /// Validate the row index.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <returns><see langword="true"/> when the row is valid.</returns>
        private bool ValidateRowIndex(int rowIndex)
        {
            // Bounds both lists, so a row is touched only when the grid and PointList both have
            // it.
            return rowIndex >= 0 && rowIndex < PointsDataGridView.Rows.Count && rowIndex < recordingGroupMgr.PointList.Count;
        }

        #endregion
    }
}
