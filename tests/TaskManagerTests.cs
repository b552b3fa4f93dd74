/*
 * Checks what DataRecordingTaskManager generates and keeps up to date as the project tree changes.
 * It covers renaming and numbering groups, placing a DataRecordingTask under a task configuration,
 * one hidden PRG_ program per group called by that task, and the DataRecordingGroups list of group
 * handles. Each test starts from a fresh project with only the PLC and Application. The test then
 * adds, removes or renames devices through the stub object manager and reads the generated objects
 * by name.
 */
using System;
using System.Linq;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;
using Xunit;

/// <summary>What DataRecordingTaskManager generates from the project structure's changes (J13-J16).</summary>
public class TaskManagerTests
{
    /// <summary>
    /// Parameter ids read back from the unit's and the group's first connector. The
    /// missing-parameter test's error names 100101.
    /// </summary>
    private const int InstrumentName = 100101;
    private const int GroupNumber = 200001;

    public TaskManagerTests()
    {
        Host.OpenProject();
    }

    /// <summary>
    /// Null when no DataRecordingTask exists yet.
    /// </summary>
    private static ITaskObject Task => (ITaskObject)Host.Find("DataRecordingTask")?.Object;

    [Fact]
    public void AUnitTakesTheQuotedPlcNameAndFollowsItsRename()
    {
        var unit = Host.Add("PLC", "10D5 0083", "DataRecording");
        Assert.Equal("\"PLC\"", Host.Value(unit, InstrumentName));
        Host.Find("PLC").Rename("Line1");
        Assert.Equal("\"Line1\"", Host.Value(unit, InstrumentName));
    }

    [Fact]
    public void AddingGroupsGeneratesTheTaskTheProgramsAndTheHandles()
    {
        Host.Add("PLC", "10D5 0081", "DataRecording");
        var first = Host.Add("DataRecording", "10D5 0082", "Group");
        var second = Host.Add("DataRecording", "10D5 0082", "Group");

        // Both groups are added as "Group" and renamed in order, and each gets its position as
        // group number.
        Assert.Equal(new[] { "Group_1", "Group_2" }, new[] { first.Name, second.Name });
        Assert.Equal(new[] { "1", "2" }, new[] { Host.Value(first, GroupNumber), Host.Value(second, GroupNumber) });
        // With no task configuration present, one is created under the Application to hold the
        // task.
        Assert.Equal("Task Configuration", Host.Find("DataRecordingTask").Parent.Name);
        Assert.Equal("Application", Host.Find("Task Configuration").Parent.Name);
        Assert.Equal("50", Task.Interval);
        Assert.Equal(new[] { "PRG_GROUP_1", "PRG_GROUP_2" }, Task.POUs.Select(pou => pou.Name));
        Assert.IsAssignableFrom<IHiddenObject>(Host.Find("PRG_GROUP_2").Object);
        // The expected text is the program's declaration and body as Host.Text joins them. The
        // call passes the handle that DataRecordingGroups declares for this group.
        Assert.Equal(
            "PROGRAM PRG_GROUP_2\n\n(* Suppressing SA0009: Ignoring return value *)\n{analysis -9}\n"
            + "E_DRM.GroupSampleTask(hGroupNumber:=DataRecordingGroups.hGroup_2);",
            Host.Text("PRG_GROUP_2"));
        Assert.EndsWith(
            "\thGroup_1: E_DRM.GROUP_HANDLE := 1;\n\thGroup_2: E_DRM.GROUP_HANDLE := 2;\n{attribute 'naming' := 'on'}\nEND_VAR\n",
            Host.Text("DataRecordingGroups"));
    }

    [Fact]
    public void TheTaskGoesIntoTheTaskConfigurationThatExists()
    {
        // An existing configuration with a different name is reused, and Single checks that no
        // second one was added.
        var configuration = Host.Objects.AddObject(Host.Handle, Host.Find("Application").ObjectGuid, Guid.NewGuid(), new TaskConfigObject(), "Tasks", -1);
        Host.Add("PLC", "10D5 0081", "DataRecording");
        Host.Add("DataRecording", "10D5 0082", "Group");
        Assert.Equal(configuration, Host.Find("DataRecordingTask").Parent.ObjectGuid);
        Assert.Single(Host.Structure.AllNodes(), node => node.Object is TaskConfigObject);
    }

    [Fact]
    public void RemovingAGroupRenumbersAndTheLastOneTakesTheListAlong()
    {
        Host.Add("PLC", "10D5 0081", "DataRecording");
        var first = Host.Add("DataRecording", "10D5 0082", "Group");
        var second = Host.Add("DataRecording", "10D5 0082", "Group");

        // After the first group goes, the second is renumbered 1, but its program and handle keep
        // the name Group_2 and only the handle's value changes. Removing the last group removes
        // the list too.
        Host.Objects.RemoveObject(Host.Handle, first.ObjectGuid);
        Assert.Equal("1", Host.Value(second, GroupNumber));
        Assert.Null(Host.Find("PRG_GROUP_1"));
        Assert.Equal(new[] { "PRG_GROUP_2" }, Task.POUs.Select(pou => pou.Name));
        Assert.Contains("\thGroup_2: E_DRM.GROUP_HANDLE := 1;\n{", Host.Text("DataRecordingGroups"));

        Host.Objects.RemoveObject(Host.Handle, second.ObjectGuid);
        Assert.Null(Host.Find("DataRecordingGroups"));
        Assert.Null(Host.Find("PRG_GROUP_2"));
    }

    [Fact]
    public void RenamingAGroupRegeneratesItsProgramAndHandle()
    {
        Host.Add("PLC", "10D5 0081", "DataRecording");
        // The program name is the upper-cased group name after PRG_, here PRG_INLET, and the
        // handle name is the group name after h, here hInlet.
        Host.Add("DataRecording", "10D5 0082", "Group").Rename("Inlet");
        Assert.Null(Host.Find("PRG_GROUP_1"));
        Assert.EndsWith("E_DRM.GroupSampleTask(hGroupNumber:=DataRecordingGroups.hInlet);", Host.Text("PRG_INLET"));
        Assert.Contains("\thInlet: E_DRM.GROUP_HANDLE := 1;", Host.Text("DataRecordingGroups"));
    }

    [Fact]
    public void RemovingTheUnitRemovesItsProgramsTaskAndList()
    {
        var unit = Host.Add("PLC", "10D5 0081", "DataRecording");
        Host.Add("DataRecording", "10D5 0082", "Group");
        Host.Objects.RemoveObject(Host.Handle, unit.ObjectGuid);
        Assert.Null(Host.Find("PRG_GROUP_1"));
        Assert.Null(Host.Find("DataRecordingTask"));
        Assert.Null(Host.Find("DataRecordingGroups"));
    }

    [Fact]
    public void ADeviceUpdateOfThePlcRegeneratesTheProgramsWithoutRenaming()
    {
        Host.Add("PLC", "10D5 0081", "DataRecording");
        Host.Add("DataRecording", "10D5 0082", "Group");
        // The program is deleted by hand first. The PLC's device-update event then recreates it
        // and its task call, and leaves the group named Group_1.
        Host.Objects.RemoveObject(Host.Handle, Host.Find("PRG_GROUP_1").ObjectGuid);
        Host.DeviceManager.RaiseDeviceUpdated(Host.Handle, Host.Find("PLC").ObjectGuid);
        Assert.NotNull(Host.Find("PRG_GROUP_1"));
        Assert.Equal(new[] { "PRG_GROUP_1" }, Task.POUs.Select(pou => pou.Name));
        Assert.NotNull(Host.Find("Group_1"));
    }

    [Fact]
    public void AMissingConnectorOrParameterIsReported()
    {
        // A unit with no connector reports the expected module type. One whose connector of that
        // type has no parameters reports the instrument-name id.
        var noConnector = new DeviceObject(new DeviceIdentification(5001, "10D5 0081"));
        Host.Objects.AddObject(Host.Handle, Host.Find("PLC").ObjectGuid, Guid.NewGuid(), noConnector, "Unit1", -1);
        Assert.Equal("Error: No connector of module type 40103 was found.", Host.LastMessage);

        var noParameter = new DeviceObject(new DeviceIdentification(5001, "10D5 0081"), new Connector(1, 40103, new Parameter[0]));
        Host.Objects.AddObject(Host.Handle, Host.Find("PLC").ObjectGuid, Guid.NewGuid(), noParameter, "Unit2", -1);
        Assert.Equal("Error: No parameter 100101 was found.", Host.LastMessage);
    }
}
