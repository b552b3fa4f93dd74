/*
 * Tests the recording-group editor by driving its grid, toolstrip buttons, detail controls and
 * dialogs, then reading what landed in the group's host parameters and the host's message list.
 * xUnit builds a new instance for each test, so each test runs the constructor and gets its own
 * project: a DataRecording unit under the PLC, one group under the unit, and the group's editor
 * open in a shown form. Most tests read the stored parameters back through Host.Value and
 * Host.Mapping. Dispose closes that form after the test.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriraLia.BriraLiaRecordingPoint;
using BriraLia.CalveBex;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Printing;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Xunit;

/// <summary>The group editor (J1-J12), driven through its controls.</summary>
public class EditorTests : IDisposable
{
    /// <summary>
    /// Parameter id of the first point's name. Later points follow it by index: the second point's
    /// name is at Descriptor + 1, as the add and remove tests show.
    /// </summary>
    private const int Descriptor = ParameterEditData.DescriptorParameterId;
    private readonly PSNode group;
    private readonly Form form;

    /// <summary>
    /// The order matters. OpenProject must run first because Add finds each parent by name in the
    /// current project. The editor opens last, so it loads the group with its single starting
    /// point.
    /// </summary>
    public EditorTests()
    {
        Host.OpenProject();
        Host.Add("PLC", "10D5 0081", "DataRecording");
        group = Host.Add("DataRecording", "10D5 0082", "Group");
        form = Host.OpenEditor(group);
    }

    /// <summary>
    /// The grid is looked up by control name on each use rather than held in a field.
    /// </summary>
    private DataGridView Grid => Host.Grid(form);

    public void Dispose()
    {
        form.Dispose();
    }

    [Fact]
    public void FactoryMatchesOnlyTheGroupConnector()
    {
        var unit = (IDeviceObject)Host.Find("DataRecording").Object;
        var factory = new EditorFactory();
        // The factory gives -1 for the unit's own connector, while Host.OpenEditor asserts 100 for
        // the group's connector. Create still builds an Editor for the unit's connector.
        Assert.Equal(-1, factory.GetMatch(unit, unit.Connectors[0]));
        Assert.IsType<Editor>(factory.Create(unit, unit.Connectors[0], null));
    }

    [Fact]
    public void OpeningListsThePointsAndShowsTheSelectedPointsParameters()
    {
        var row = Grid.Rows.Cast<DataGridViewRow>().Single();
        // Skip(1) leaves out the first cell. The rest are a new point's name, its empty value to
        // record, and the Enabled and Failed defaults TRUE and FALSE.
        Assert.Equal(new object[] { "Point1", string.Empty, "TRUE", "FALSE" }, row.Cells.Cast<DataGridViewCell>().Skip(1).Select(cell => cell.Value));
        Assert.Equal("Point1", Host.Control<Label>(form, "PointNameLabel").Text);
        Assert.Equal("Red (1)", Host.Control<TextBox>(form, "ParamEditControl1").Text);
        Assert.Equal("Decimal", Host.Control<ComboBox>(form, "ParamEditControl2").SelectedItem);
    }

    [Fact]
    public void AFailedLoadReportsItAndGivesNoPage()
    {
        var device = (IDeviceObject)group.Object;
        var editor = new EditorFactory().Create(device, device.Connectors[0], null);
        editor.ConnectorEditorFrame = new ConnectorEditorFrame(device);
        // 99 is no connector of the group, so Reload yields no page and logs the load error
        // instead of throwing.
        editor.ConnectorId = 99;
        editor.Reload();
        Assert.Empty(editor.Pages);
        Assert.Equal("Error: " + "The recording group could not be loaded.", Host.LastMessage);
    }

    [Fact]
    public void AddingAPointWritesItWithAUniqueDefaultName()
    {
        Host.Click(form, "AddToolStripButton");
        Assert.Equal(2, Grid.RowCount);
        Assert.Equal("Point2", Grid.Rows[1].Cells[1].Value);
        // Adding a point updates the point count, and the new name is stored as a quoted string
        // literal.
        Assert.Equal("2", Host.Value(group, ParameterEditData.PointCountParameterId));
        Assert.Equal("\"Point2\"", Host.Value(group, Descriptor + 1));
    }

    [Fact]
    public void TheGroupHoldsAtMost127Points()
    {
        // The loop adds 126 points to the starting one, reaching 127. The following click is the
        // 128th point and is refused with a warning.
        for (var i = 1; i < 127; i++)
        {
            Host.Click(form, "AddToolStripButton");
        }

        Host.Click(form, "AddToolStripButton");
        Assert.Equal(127, Grid.RowCount);
        Assert.Equal("Warning: A group holds at most 127 recording points.", Host.LastMessage);
    }

    [Fact]
    public void RemovingTheSelectedPointMovesTheLaterPointsUp()
    {
        Host.Click(form, "AddToolStripButton");
        Host.Click(form, "AddToolStripButton");
        // The third point gets a mapping, and the second row is made current so that it is the one
        // removed. Point3 then moves to index 1, so its name is read at Descriptor + 1 and its
        // mapping at ValueToRecordParameterId + 1.
        Grid.Rows[2].Cells[2].Value = "Application.PLC_PRG.rTemperature";
        Grid.CurrentCell = Grid.Rows[1].Cells[0];
        Host.Click(form, "RemoveToolStripButton");
        Assert.Equal(new object[] { "Point1", "Point3" }, Grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[1].Value));
        Assert.Equal("\"Point3\"", Host.Value(group, Descriptor + 1));
        Assert.Equal("Application.PLC_PRG.rTemperature", Host.Mapping(group, ParameterEditData.ValueToRecordParameterId + 1));
        Assert.Equal("2", Host.Value(group, ParameterEditData.PointCountParameterId));

        // The new third point's default name is taken, so it gets the next free one.
        Host.Click(form, "AddToolStripButton");
        Assert.Equal("Point4", Grid.Rows[2].Cells[1].Value);
    }

    [Fact]
    public void TheLastPointStays()
    {
        // The group holds only its starting point, so the remove is refused.
        Host.Click(form, "RemoveToolStripButton");
        Assert.Equal(1, Grid.RowCount);
        Assert.Equal("Information: The last recording point cannot be removed.", Host.LastMessage);
    }

    [Fact]
    public void RenamingWritesTheNameAndADuplicateIsRefused()
    {
        // Row 0 is the selected point, so the rename also updates the details label.
        Grid.Rows[0].Cells[1].Value = "Inlet";
        Assert.Equal("\"Inlet\"", Host.Value(group, Descriptor));
        Assert.Equal("Inlet", Host.Control<Label>(form, "PointNameLabel").Text);

        Host.Click(form, "AddToolStripButton");
        // A second "Inlet" is refused. Both the cell and the stored value keep "Point2".
        Grid.Rows[1].Cells[1].Value = "Inlet";
        Assert.Equal("Warning: Recording point names must be unique.", Host.LastMessage);
        Assert.Equal("Point2", Grid.Rows[1].Cells[1].Value);
        Assert.Equal("\"Point2\"", Host.Value(group, Descriptor + 1));
    }

    [Fact]
    public void MappingTheValueToRecordAndMarkingAnUnknownVariable()
    {
        // Loading is finished first so that the unknown variable below is flagged at once. In the
        // later test it stays suppressed while loading.
        Host.LanguageModel.FinishLibraryLoading();
        Grid.Rows[0].Cells[2].Value = "Application.PLC_PRG.rTemperature";
        Assert.Equal("Application.PLC_PRG.rTemperature", Host.Mapping(group, ParameterEditData.ValueToRecordParameterId));
        // The cell's Tag holds its validation state, and the error text shows as the tooltip of
        // the row's name cell.
        Assert.True(((CellCustomisation)Grid.Rows[0].Cells[2].Tag).Valid);
        Assert.Equal(string.Empty, Grid.Rows[0].Cells[1].ToolTipText);

        Grid.Rows[0].Cells[2].Value = "Application.PLC_PRG.rMissing";
        Assert.False(((CellCustomisation)Grid.Rows[0].Cells[2].Tag).Valid);
        Assert.Equal("A variable is missing or unknown.", Grid.Rows[0].Cells[1].ToolTipText);
    }

    [Fact]
    public void TheValueToRecordIsTypedOrBrowsedInItsEditControl()
    {
        // Making the cell current opens its browse edit control. Setting that control's text box
        // writes the mapping without ending the edit.
        Grid.CurrentCell = Grid.Rows[0].Cells[2];
        var editControl = (BrowseCellEditControl)Grid.EditingControl;
        editControl.Controls.OfType<TextBox>().Single().Text = "Application.PLC_PRG.xPumpOn";
        Assert.Equal("Application.PLC_PRG.xPumpOn", Host.Mapping(group, ParameterEditData.ValueToRecordParameterId));

        // The handler is registered before the click because the browse button shows its dialog
        // modally, so PerformClick returns only after the timer has picked the first entry and
        // closed it with OK.
        Host.WhenDialogOpens("Variables", browser =>
        {
            browser.Controls.OfType<ListBox>().Single().SelectedIndex = 0;
            browser.DialogResult = DialogResult.OK;
        });
        editControl.Controls.OfType<Button>().Single().PerformClick();
        Assert.Equal("Application.PLC_PRG.rTemperature", Host.Mapping(group, ParameterEditData.ValueToRecordParameterId));
        Assert.Equal("Application.PLC_PRG.rTemperature", Grid.Rows[0].Cells[2].Value);
    }

    [Fact]
    public void EnabledAndFailedTakeBoolVariablesOnly()
    {
        // Entering the cell gives its new edit control the cell's TRUE, with no error.
        Grid.CurrentCell = Grid.Rows[0].Cells[3];
        // Messages were cleared when the project opened, so null here means entering the cell
        // logged nothing.
        Assert.Null(Host.LastMessage);

        Grid.Rows[0].Cells[3].Value = "Application.PLC_PRG.xPumpOn";
        Assert.Equal("Application.PLC_PRG.xPumpOn", Host.Mapping(group, ParameterEditData.EnabledParameterId));

        // A REAL variable is refused for Failed: the cell goes back to its default FALSE and no
        // mapping is stored.
        Grid.Rows[0].Cells[4].Value = "Application.PLC_PRG.rTemperature";
        Assert.Equal("Warning: Enabled and Failed take a BOOL variable only.", Host.LastMessage);
        Assert.Equal("FALSE", Grid.Rows[0].Cells[4].Value);
        Assert.Equal(string.Empty, Host.Mapping(group, ParameterEditData.FailedParameterId));
    }

    [Fact]
    public void TrueAndFalseAreTypedAsWords()
    {
        Grid.Rows[0].Cells[3].Value = "Application.PLC_PRG.xPumpOn";
        // Lower-case "true" is accepted. Enabled's TRUE is stored as a mapping to the always-true
        // global variable rather than as a literal.
        Grid.Rows[0].Cells[3].Value = "true";
        Assert.Equal("Application.E_DRM.GVL.gxAlwaysTrue", Host.Mapping(group, ParameterEditData.EnabledParameterId));

        Grid.Rows[0].Cells[4].Value = "Application.PLC_PRG.xPumpOn";
        // FALSE in Failed clears the mapping, and the cell shows the upper-case word.
        Grid.Rows[0].Cells[4].Value = "FALSE";
        Assert.Equal(string.Empty, Host.Mapping(group, ParameterEditData.FailedParameterId));
        Assert.Equal("FALSE", Grid.Rows[0].Cells[4].Value);

        // A literal that is not the column's default tells the user the default and keeps it.
        Grid.Rows[0].Cells[3].Value = "FALSE";
        Assert.StartsWith("Information: Enabled takes a variable", Host.LastMessage);
        Assert.Equal("TRUE", Grid.Rows[0].Cells[3].Value);
    }

    [Theory]
    [InlineData("ParamEditControl4", "4", "4", null)]
    [InlineData("ParamEditControl4", "9", "2", "Warning: The value does not fit the data type USINT(0..6).")]
    [InlineData("ParamEditControl5", "fast", "1.0", "Warning: The value does not fit the data type REAL.")]
    [InlineData("ParamEditControl6", "OVERHEATED", "\"OVERHEAT\"", null)]
    public void DetailTextsAreCheckedAgainstTheirDataType(string control, string typed, string stored, string message)
    {
        var textBox = Host.Control<TextBox>(form, control);
        // Focus is moved to another detail box and events are pumped, so the typed box loses focus
        // and its text is checked and stored. The box's Tag carries the parameter id to read back.
        textBox.Focus();
        textBox.Text = typed;
        Host.Control<TextBox>(form, "ParamEditControl1").Focus();
        Application.DoEvents();
        var startId = ((ParameterEditData)textBox.Tag).ParameterStartId;
        Assert.Equal(stored, Host.Value(group, startId));
        Assert.Equal(message, Host.LastMessage);
    }

    [Fact]
    public void TheOutputFormatShowsTheHourMeterMessagesAndTheScaleIsStored()
    {
        var startupMessage = Host.Control<TextBox>(form, "ParamEditControl7");
        // The startup message box stays hidden until Hour meter is chosen, and choosing it stores
        // index 1.
        Assert.False(startupMessage.Visible);
        Host.Control<ComboBox>(form, "ParamEditControl2").SelectedItem = "Hour meter";
        Assert.Equal("1", Host.Value(group, ParameterEditData.OutputFormatTypeParameterId));
        Assert.True(startupMessage.Visible);

        Host.Control<ComboBox>(form, "ParamEditControl3").SelectedItem = "Minutes";
        Assert.Equal("1", Host.Value(group, ParameterEditData.HourMeterScaleTypeParameterId));
    }

    [Fact]
    public void TheColourIsPickedInTheColourDialog()
    {
        // The timer answers the modal picker by choosing the fourth colour type and pressing OK.
        // The index 3 is then stored and shown in the text box and the colour panel.
        Host.WhenDialogOpens("Recording Point Color", picker =>
        {
            ((PointColorPicker)picker).SelectedColor = RecordingGroupMgr.ColorTypes[3];
            Host.Control<Button>(picker, "OK").PerformClick();
        });
        Host.Control<Button>(form, "ParamExtraEditControl1").PerformClick();
        Assert.Equal("3", Host.Value(group, ParameterEditData.ReportColorParameterId));
        Assert.Equal("Blue (3)", Host.Control<TextBox>(form, "ParamEditControl1").Text);
        Assert.Equal(Color.FromArgb(unchecked((int)0xFF0000FF)), Host.Control<Panel>(form, "ColorPanel1").BackColor);
    }

    [Fact]
    public void TheGridAndTheDetailsAreHiddenAndShown()
    {
        var split = Host.Control<SplitContainer>(form, "splitContainer");
        // In this sequence, hiding the grid while the details are hidden also shows the details
        // again, so the two panels are not both collapsed.
        Host.Click(form, "ToggleDetailsToolStripButton");
        Assert.True(split.Panel2Collapsed);
        Host.Click(form, "ToggleRecordingPointsGridToolStripButton");
        Assert.True(split.Panel1Collapsed);
        Assert.False(split.Panel2Collapsed);
        Host.Click(form, "ToggleRecordingPointsGridToolStripButton");
        Assert.False(split.Panel1Collapsed);
    }

    [Fact]
    public void LoggingInDisablesTheEditorAndLoggingOutEnablesAndReloadsIt()
    {
        // The cast reaches the stub-only Login and Logout. Logging in to the PLC, the group's
        // ancestor, disables the grid and toolstrip. Logging out re-enables them and reloads the
        // point list.
        var online = (OnlineManager)SystemInstances.OnlineMgr;
        online.Login(Host.Find("PLC").ObjectGuid);
        Assert.False(Grid.Enabled);
        Assert.False(Host.Control<ToolStrip>(form, "TheToolStrip").Enabled);

        online.Logout(Host.Find("PLC").ObjectGuid);
        Assert.True(Grid.Enabled);
        Assert.Equal("Point1", Grid.Rows.Cast<DataGridViewRow>().Single().Cells[1].Value);
    }

    [Fact]
    public void ReferencesAreValidatedOnceTheLibrariesHaveLoaded()
    {
        // The project opened with a library still queued, so the bad reference is marked invalid
        // but its failed status is suppressed. After loading finishes the Tag is read again and
        // the suppression is gone.
        Grid.Rows[0].Cells[2].Value = "Application.PLC_PRG.rMissing";
        var cell = (CellCustomisation)Grid.Rows[0].Cells[2].Tag;
        Assert.False(cell.Valid);
        Assert.True(cell.SuppressFailedStatus);

        Host.LanguageModel.FinishLibraryLoading();
        cell = (CellCustomisation)Grid.Rows[0].Cells[2].Tag;
        Assert.False(cell.Valid);
        Assert.False(cell.SuppressFailedStatus);
    }

    [Fact]
    public void PrintingLaysOutEveryPointOverAsManyPagesAsNeeded()
    {
        Host.Click(form, "AddToolStripButton");
        Host.Click(form, "AddToolStripButton");
        // The editor page, the form's first control, is printable. Three points on a 750 by 1000
        // page take two pages. The loop stops at 20 pages in case the painter keeps asking for
        // more.
        var painter = ((IPrintableEx)form.Controls[0]).CreatePrintPainter(0, 0);
        var pages = 0;
        bool more;
        using (var bitmap = new Bitmap(850, 1100))
        using (var graphics = Graphics.FromImage(bitmap))
        {
            do
            {
                more = painter.PrintPage(new PrintContext(graphics, new Rectangle(50, 50, 750, 1000)), out var consumed);
                Assert.InRange(consumed, 1, 1000);
                pages++;
            }
            while (more && pages < 20);
        }

        // A point takes 8 parameter rows and 3 IO rows with their titles and headers.
        Assert.Equal(2, pages);
    }

    [Fact]
    public void APointEndingOnThePagesLastRowLeavesTheNextPointWholeForTheNextPage()
    {
        var printable = (IPrintableEx)form.Controls[0];
        using (var bitmap = new Bitmap(850, 1100))
        using (var graphics = Graphics.FromImage(bitmap))
        {
            // A 10000-high page holds the single point, so onePoint is the height of one point.
            // With a second point and a page exactly that high, the first call prints only the
            // first point and reports more. The second call prints the other point and ends, and
            // each call consumes onePoint.
            printable.CreatePrintPainter(0, 0).PrintPage(new PrintContext(graphics, new Rectangle(0, 0, 750, 10000)), out var onePoint);
            Host.Click(form, "AddToolStripButton");
            var painter = printable.CreatePrintPainter(0, 0);
            var page = new PrintContext(graphics, new Rectangle(0, 0, 750, onePoint));
            Assert.True(painter.PrintPage(page, out var first));
            Assert.False(painter.PrintPage(page, out var second));
            Assert.Equal(new[] { onePoint, onePoint }, new[] { first, second });
        }
    }
}
