// The example host: does the host IDE's part and no more. It creates the plug-in's system
// instances, opens a project with a PLC and its Application, declares sample variables, and then
// reads commands, one a line, on standard input (see README.md) while its window stays responsive.
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Printing;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.GVLObject;
using _3S.CoDeSys.POUObject;
using _3S.CoDeSys.STObject;
using _3S.CoDeSys.TaskConfig;
using _3S.CoDeSys.VarDeclObject;

/// <summary>
/// Runs the host's side only, on the UI thread: Main sets up the project and window, a reader
/// thread passes each input line to Run on the UI thread, and Edit and Print share the editor that
/// is currently open.
/// </summary>
internal static class Program
{
    /// <summary>
    /// Registered in Main as the IDeviceManager system instance, and used by the update command to
    /// raise a device update.
    /// </summary>
    private static readonly DeviceManager DeviceManager = new DeviceManager();
    /// <summary>
    /// Every type in the plug-in's assembly: Main creates those marked as system interfaces, and
    /// Edit searches them for editor factories.
    /// </summary>
    private static readonly Type[] PluginTypes = typeof(BriraLia.CalveBex.EditorFactory).Assembly.GetTypes();
    private static Form window;
    /// <summary>
    /// The open connector editor, replaced and disposed by Edit; Print reads its first page.
    /// </summary>
    private static IConnectorEditor editor;

    /// <summary>
    /// Read again on each use, and only meaningful after Main has opened the project.
    /// </summary>
    private static int Handle => SystemInstances.Engine.Projects.PrimaryProject.Handle;

    private static ObjectManager Objects => (ObjectManager)SystemInstances.ObjectMgr;

    /// <summary>
    /// Fetched again on each access, so the tree and name lookups see the latest adds, removes and
    /// renames.
    /// </summary>
    private static ProjectStructure Structure => (ProjectStructure)Objects.GetProjectStructure(Handle);

    [STAThread]
    private static void Main()
    {
        // The device manager is registered directly; each plug-in type marked as a system
        // interface is then only constructed, and nothing here keeps the instance.
        ComponentManager.Singleton.RegisterSystemInstance(typeof(IDeviceManager), DeviceManager);
        foreach (var type in PluginTypes.Where(type => type.IsDefined(typeof(SystemInterfaceAttribute), false)))
        {
            Activator.CreateInstance(type);
        }

        // Raised once, after every instance has been created.
        ComponentManager.Singleton.RaiseAllSystemInstancesCreated();
        SystemInstances.Engine.Projects.OpenProject();
        // An empty parent id puts the PLC at the top of the project, and the Application is then
        // added under it.
        var plc = Objects.AddObject(Handle, Guid.Empty, Guid.NewGuid(), new DeviceObject(new DeviceIdentification(4096, "PLC")), "PLC", -1);
        Objects.AddObject(Handle, plc, Guid.NewGuid(), new ApplicationObject(), "Application", -1);
        var languageModel = (LanguageModelManager)SystemInstances.LanguageModelMgr;
        // Declares sample variables in the language model, where the recording editor's lookups
        // find them by their full dotted names.
        languageModel.Declare("Application.PLC_PRG.rTemperature", "REAL");
        languageModel.Declare("Application.PLC_PRG.rPressure", "REAL");
        languageModel.Declare("Application.PLC_PRG.iCount", "INT");
        languageModel.Declare("Application.PLC_PRG.xPumpOn", "BOOL");
        languageModel.Declare("Application.PLC_PRG.xSensorFault", "BOOL");
        languageModel.Declare("Application.E_DRM.GVL.gxAlwaysTrue", "BOOL");
        // One library is left pending until the libraries command calls FinishLibraryLoading.
        languageModel.PendingLibrariesInLoadQueue = 1;

        window = new Form { Text = "Example host", ClientSize = new Size(900, 560) };
        // The reader thread starts only once the window is shown, so that its Invoke calls have a
        // window handle; as a background thread it doesn't keep the process alive after the window
        // closes.
        window.Shown += (sender, e) => new Thread(ReadCommands) { IsBackground = true }.Start();
        Console.WriteLine("Ready: type 'help' for the commands.");
        Application.Run(window);
    }

    private static void ReadCommands()
    {
        string line;
        // Reading stops at the end of input or at a line that trims to quit.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Invoke runs each command on the UI thread and waits for it, so commands run one at a
            // time and in input order; runs of spaces are dropped, and an empty line gives no
            // words.
            window.Invoke((Action)(() => Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))));
        }

        // Close is queued to the UI thread; closing the window ends Application.Run and so Main.
        window.BeginInvoke((Action)window.Close);
    }

    private static void Run(string[] words)
    {
        try
        {
            // An empty line gives an empty command and falls to the help text.
            switch (words.Length > 0 ? words[0] : string.Empty)
            {
                case "tree":
                    foreach (var node in Structure.AllNodes())
                    {
                        // Indentation is two spaces per dot in the dotted full name, so a name
                        // with two dots is indented four spaces.
                        var depth = node.GetDottedFullName().Count(c => c == '.');
                        Console.WriteLine(new string(' ', 2 * depth) + node.Name + " [" + node.Object.GetType().Name + "]");
                    }

                    break;
                case "show":
                    // A missing argument makes words[1] throw IndexOutOfRangeException, which the
                    // catch below prints.
                    Show(Find(words[1]).Object);
                    break;
                case "add":
                    // group selects "10D5 0082"; a unit with a fifth word of 100 selects "10D5
                    // 0083"; any other unit, with 400 or with nothing, selects "10D5 0081". For
                    // example, add unit PLC U1 100 picks "10D5 0083".
                    var deviceId = words[1] == "group" ? "10D5 0082" : words.Length > 4 && words[4] == "100" ? "10D5 0083" : "10D5 0081";
                    // The third word names the parent and the fourth the new object.
                    Objects.AddObject(Handle, Find(words[2]).ObjectGuid, Guid.NewGuid(), DeviceRepository.CreateDevice(deviceId), words[3], -1);
                    break;
                case "remove":
                    Objects.RemoveObject(Handle, Find(words[1]).ObjectGuid);
                    break;
                case "rename":
                    Find(words[1]).Rename(words[2]);
                    break;
                case "update":
                    DeviceManager.RaiseDeviceUpdated(Handle, Find(words[1]).ObjectGuid);
                    break;
                case "edit":
                    // A non-device object makes this cast throw InvalidCastException, which is
                    // reported like a bad argument.
                    Edit((IDeviceObject)Find(words[1]).Object);
                    break;
                // Login and logout always address the object named PLC.
                case "login":
                    ((OnlineManager)SystemInstances.OnlineMgr).Login(Find("PLC").ObjectGuid);
                    break;
                case "logout":
                    ((OnlineManager)SystemInstances.OnlineMgr).Logout(Find("PLC").ObjectGuid);
                    break;
                case "libraries":
                    ((LanguageModelManager)SystemInstances.LanguageModelMgr).FinishLibraryLoading();
                    break;
                case "print":
                    // With no prefix the files are named page-1.png, page-2.png and so on.
                    Print(words.Length > 1 ? words[1] : "page");
                    break;
                default:
                    Console.WriteLine("Commands: tree | show NAME | add unit PLC NAME [400|100] | add group UNIT NAME | remove NAME | "
                        + "rename NAME NEW | update NAME | edit GROUP | login | logout | libraries | print [PREFIX] | quit");
                    break;
            }
        }
        catch (Exception ex) when (ex is ArgumentException || ex is IndexOutOfRangeException || ex is InvalidCastException)
        {
            // Only these three exception types are printed; any other is not caught here.
            Console.WriteLine("error: " + ex.Message);
        }
    }

    private static PSNode Find(string name)
    {
        // With duplicate names the first node in AllNodes order wins; no match throws
        // ArgumentException, which Run prints.
        return Structure.AllNodes().FirstOrDefault(node => node.Name == name) ?? throw new ArgumentException("No object named " + name);
    }

    private static void Show(IObject theObject)
    {
        switch (theObject)
        {
            case IDeviceObject device:
                Console.WriteLine("Parameters that differ from the device description:");
                // Lists only parameters whose value differs from their default or that are mapped
                // to a variable.
                foreach (var parameter in device.Connectors.SelectMany(connector => ((ParameterSet)connector.HostParameterSet).Parameters)
                    .Where(parameter => parameter.Value != parameter.DefaultValue || parameter.Mapping.Length > 0))
                {
                    Console.WriteLine("  {0} {1} = {2}{3}", parameter.Id, parameter.Name, parameter.Value,
                        parameter.Mapping.Length > 0 ? " -> " + parameter.Mapping : string.Empty);
                }

                break;
            case IPOUObject pou:
                // A POU prints its declaration text first, then its ST implementation.
                Console.WriteLine(((ITextVarDeclObject)pou.Interface).TextDocument.Text);
                Console.WriteLine(((ISTImplementationObject)pou.Implementation).TextDocument.Text);
                break;
            case IGVLObject gvl:
                Console.WriteLine(((ITextVarDeclObject)gvl.Interface).TextDocument.Text);
                break;
            case ITaskObject task:
                Console.WriteLine("Interval: " + task.Interval + ", programs: " + string.Join(", ", task.POUs.Select(pou => pou.Name)));
                break;
            default:
                Console.WriteLine(theObject.GetType().Name);
                break;
        }
    }

    /// <summary>Opens the editor that the plug-in's factories match best on the device's connectors.</summary>
    private static void Edit(IDeviceObject device)
    {
        // New factory instances are created on every Edit call.
        var factories = PluginTypes.Where(type => typeof(IConnectorEditorFactory).IsAssignableFrom(type) && !type.IsAbstract)
            .Select(type => (IConnectorEditorFactory)Activator.CreateInstance(type)).ToList();
        // Each connector and factory pair is scored; the highest score wins, and ties go to the
        // earlier pair because the ordering is stable. For example, scores of -1, 0 and 5 pick the
        // pair scoring 5.
        var match = device.Connectors.SelectMany(connector => factories.Select(factory => new { connector, factory, value = factory.GetMatch(device, connector) }))
            .OrderByDescending(candidate => candidate.value).FirstOrDefault();
        // No match exists when the device has no connectors or no factory types were found; a best
        // score below zero means no factory accepts the device.
        if (match == null || match.value < 0)
        {
            Console.WriteLine("No editor matches this device.");
            return;
        }

        // The previous editor is disposed and its page removed before the new one is shown.
        editor?.Dispose();
        window.Controls.Clear();
        editor = match.factory.Create(device, match.connector, null);
        // The frame and the connector id are set before Reload is called.
        editor.ConnectorEditorFrame = new ConnectorEditorFrame(device);
        editor.ConnectorId = match.connector.ConnectorId;
        editor.Reload();
        // Only the first page is shown, filling the window.
        if (editor.Pages.Length > 0)
        {
            editor.Pages[0].Control.Dock = DockStyle.Fill;
            window.Controls.Add(editor.Pages[0].Control);
            Console.WriteLine("Opened " + editor.Pages[0].PageName);
        }
    }

    /// <summary>Prints the open page to PNG files, one a page.</summary>
    private static void Print(string prefix)
    {
        // With no editor open, or a first page that isn't printable, nothing is printed.
        var printable = editor?.Pages.FirstOrDefault() as IPrintableEx;
        if (printable == null)
        {
            Console.WriteLine("No page is open.");
            return;
        }

        var painter = printable.CreatePrintPainter(0, 0);
        var more = true;
        // At least one page is always printed, because more starts true; printing goes on until
        // PrintPage returns false.
        for (var page = 1; more; page++)
        {
            // An 850 by 1100 pixel page with 50-pixel margins leaves the 750 by 1000 area that is
            // drawn into: 50 + 750 + 50 = 850 and 50 + 1000 + 50 = 1100.
            using (var bitmap = new Bitmap(850, 1100))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                more = painter.PrintPage(new PrintContext(graphics, new Rectangle(50, 50, 750, 1000)), out _);
                bitmap.Save(prefix + "-" + page + ".png");
                Console.WriteLine("Printed " + prefix + "-" + page + ".png");
            }
        }
    }
}
