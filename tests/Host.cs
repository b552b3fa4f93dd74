/*
 * Stands in for the IDE host in the tests: it registers the plug-in's device manager, creates
 * DataRecordingTaskManager, announces that all system instances exist, and declares three
 * variables, all once per test run. For each test, OpenProject creates a PLC with its Application.
 * Add then places devices by parent name, Value and Mapping read a device's first-connector
 * parameters, and OpenEditor shows a group's editor in a form. The rest finds controls by name,
 * clicks toolstrip buttons and answers modal dialogs from a timer.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BriraLia.CalveBex;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the host's part for the tests, as the example host does: the plug-in's system instance,
/// a new project a test with a PLC and its Application, and editors opened through the factory.
/// </summary>
internal static class Host
{
    internal static readonly DeviceManager DeviceManager = new DeviceManager();

    /// <summary>
    /// Runs once for the whole test run. The device manager is registered before the task manager
    /// is created and before all instances are announced. The declared variables are those the
    /// editor tests map: a REAL, a BOOL, and the always-true BOOL used for TRUE.
    /// </summary>
    static Host()
    {
        ComponentManager.Singleton.RegisterSystemInstance(typeof(IDeviceManager), DeviceManager);
        Activator.CreateInstance(typeof(DataRecordingTaskManager));
        ComponentManager.Singleton.RaiseAllSystemInstancesCreated();
        LanguageModel.Declare("Application.PLC_PRG.rTemperature", "REAL");
        LanguageModel.Declare("Application.PLC_PRG.xPumpOn", "BOOL");
        LanguageModel.Declare("Application.E_DRM.GVL.gxAlwaysTrue", "BOOL");
    }

    internal static LanguageModelManager LanguageModel => (LanguageModelManager)SystemInstances.LanguageModelMgr;

    internal static ObjectManager Objects => (ObjectManager)SystemInstances.ObjectMgr;

    /// <summary>
    /// Read anew on each use, so after OpenProject it refers to the newly opened project.
    /// </summary>
    internal static int Handle => SystemInstances.Engine.Projects.PrimaryProject.Handle;

    internal static ProjectStructure Structure => (ProjectStructure)Objects.GetProjectStructure(Handle);

    /// <summary>
    /// Null when nothing has been logged since the last clear.
    /// </summary>
    internal static string LastMessage => SystemInstances.Engine.MessageService.Messages.LastOrDefault();

    /// <summary>A new project holding PLC / Application, with the libraries still loading.</summary>
    internal static void OpenProject()
    {
        SystemInstances.Engine.Projects.OpenProject();
        // The PLC goes at the root through Guid.Empty, and the Application goes under it. One
        // pending library keeps reference checks suppressed until a test finishes loading.
        // Messages are cleared last so that setup leaves no LastMessage.
        var plc = Objects.AddObject(Handle, Guid.Empty, Guid.NewGuid(), new DeviceObject(new DeviceIdentification(4096, "PLC")), "PLC", -1);
        Objects.AddObject(Handle, plc, Guid.NewGuid(), new ApplicationObject(), "Application", -1);
        LanguageModel.PendingLibrariesInLoadQueue = 1;
        SystemInstances.Engine.MessageService.Messages.Clear();
    }

    internal static PSNode Add(string parent, string deviceId, string name)
    {
        // The node is looked up again by guid from a fresh structure because the added device may
        // be renamed on insertion, for example "Group" to "Group_1".
        var guid = Objects.AddObject(Handle, Find(parent).ObjectGuid, Guid.NewGuid(), DeviceRepository.CreateDevice(deviceId), name, -1);
        return Structure.Find(guid);
    }

    internal static PSNode Find(string name)
    {
        // Gives the first node in tree order with that name, or null if none has it.
        return Structure.AllNodes().FirstOrDefault(node => node.Name == name);
    }

    internal static string Text(string name)
    {
        var theObject = Find(name).Object;
        // The declaration comes from a GVL or a POU; any other object fails the cast. For a POU
        // with a structured-text body, the declaration and body are joined by one newline.
        var declaration = theObject is _3S.CoDeSys.GVLObject.IGVLObject gvl ? gvl.Interface : ((_3S.CoDeSys.POUObject.IPOUObject)theObject).Interface;
        var text = ((_3S.CoDeSys.VarDeclObject.ITextVarDeclObject)declaration).TextDocument.Text;
        var implementation = (theObject as _3S.CoDeSys.POUObject.IPOUObject)?.Implementation as _3S.CoDeSys.STObject.ISTImplementationObject;
        return implementation == null ? text : text + "\n" + implementation.TextDocument.Text;
    }

    internal static string Value(PSNode device, long parameterId)
    {
        return ((IDeviceObject)device.Object).Connectors[0].HostParameterSet.GetParameter(parameterId).Value;
    }

    internal static string Mapping(PSNode device, long parameterId)
    {
        return ((IDeviceObject)device.Object).Connectors[0].HostParameterSet.GetParameter(parameterId).Mapping;
    }

    /// <summary>Opens the group's editor, as the host does, in a shown window.</summary>
    internal static Form OpenEditor(PSNode group)
    {
        var device = (IDeviceObject)group.Object;
        var connector = device.Connectors[0];
        var factory = new EditorFactory();
        // The group connector must match at 100 for the host to open this editor.
        Assert.Equal(100, factory.GetMatch(device, connector));
        var editor = factory.Create(device, connector, null);
        // The frame and connector id must be set before Reload. Single then requires exactly one
        // page.
        editor.ConnectorEditorFrame = new ConnectorEditorFrame(device);
        editor.ConnectorId = connector.ConnectorId;
        editor.Reload();
        var page = editor.Pages.Single().Control;
        page.Dock = DockStyle.Fill;
        var form = new Form { Width = 900, Height = 560 };
        form.Controls.Add(page);
        // The form is shown and events pumped so handles and layout exist before tests touch
        // controls.
        form.Show();
        Application.DoEvents();
        return form;
    }

    /// <summary>Answers the next dialog with this title once it shows.</summary>
    internal static void WhenDialogOpens(string title, Action<Form> answer)
    {
        // A Windows Forms timer ticks through the message loop, which keeps running inside a modal
        // ShowDialog. It polls every 50 ms for a visible form with the title and stops once one is
        // found, before answering it.
        var timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.Text == title && open.Visible);
            if (dialog != null)
            {
                timer.Stop();
                answer(dialog);
            }
        };
        timer.Start();
    }

    internal static T Control<T>(Control parent, string name) where T : Control
    {
        // Searches all descendants. Single throws if no control, or more than one, has the name.
        return (T)parent.Controls.Find(name, true).Single();
    }

    internal static DataGridView Grid(Form form) => Control<DataGridView>(form, "PointsDataGridView");

    internal static void Click(Form form, string buttonName)
    {
        // Events are pumped after the click so work it queued runs before the test asserts.
        Control<ToolStrip>(form, "TheToolStrip").Items[buttonName].PerformClick();
        Application.DoEvents();
    }
}
