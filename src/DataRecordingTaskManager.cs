/*
 * Keeps a PLC project's generated data-recording objects in step with its device tree: when a
 * recording unit or one of its group devices is added, removed or renamed, it rebuilds a
 * per-device task, one generated program per group and a global variable list of group handles.
 * The constructor subscribes to device updates and, once all system instances exist, to
 * primary-project switches, which in turn attach ProjectStructureChanged to the current project's
 * structure. That handler passes each change batch to the rename, unit-add, unit-remove or
 * group-change paths. The group path removes the generated POUs and the task, renumbers the groups
 * on their connectors, optionally renames a new group, then recreates the task and POUs and
 * rewrites the variable list. Objects are found by scanning every project object and walking
 * parent GUIDs up to the owning device, and each edit pairs GetObjectToModify with SetObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BriraLia.CalveBex.Properties;
using _3S.CoDeSys;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.GVLObject;
using _3S.CoDeSys.ImplementationObject;
using _3S.CoDeSys.POUObject;
using _3S.CoDeSys.STObject;
using _3S.CoDeSys.TaskConfig;
using _3S.CoDeSys.VarDeclObject;

namespace BriraLia.CalveBex
{
    /// <summary>
    /// Registered with the component system under a type GUID and system interface name; all of its
    /// behaviour is reached through the event handlers subscribed in its constructor.
    /// </summary>
    [TypeGuid("{50206C60-B99E-4A7F-84F1-5170ED967ACF}"), SystemInterface("BriraLia.CalveBex.DataRecordingTaskManager")]
    public class DataRecordingTaskManager
    {
        #region Device Service

        /// <summary>
        /// Looked up from the component manager's instance factory on every access rather than
        /// cached, by the interface's full type name.
        /// </summary>
        private static IDeviceManager DeviceManager
        {
            get { return (IDeviceManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IDeviceManager).FullName); }
        }

        /// <summary>
        /// Locates the updated device's node in that project's structure, then its first child
        /// whose device ID marks a recording unit; the refresh starts from that unit's first group
        /// and does nothing when the unit has no group, because RefreshAllDataRecordingObjects
        /// returns on null.
        /// </summary>
        private static void DeviceManagerDeviceUpdated(object sender, DeviceEventArgs e)
        {
            // GetProjectStructure is only reachable through the IObjectManager8 cast; a project
            // without a structure is ignored.
            var projectStructure = ((IObjectManager8)SystemInstances.ObjectMgr).GetProjectStructure(e.ProjectHandle);
            if (projectStructure == null) return;
            var node = projectStructure.GetNodes().FirstOrDefault(n => n.ObjectGuid == e.ObjectGuid);
            if(node == null) return;
            var ipsNode = node.GetNodes().FirstOrDefault(IsDataRecordingNode);
            // On a device update, objects are refreshed without renaming, through the unit's first group.
            if (ipsNode != null) RefreshAllDataRecordingObjects(ipsNode.GetNodes().FirstOrDefault(IsDataRecordingGroupNode), false);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Device updates are subscribed here directly, while project-switch handling is attached
        /// later, from AllSystemInstancesCreated.
        /// </summary>
        public DataRecordingTaskManager()
        {
            ComponentManager.Singleton.AllSystemInstancesCreated += AllSystemInstancesCreated;
            DeviceManager.DeviceUpdated += DeviceManagerDeviceUpdated;
        }

        #endregion

        #region General utility functions

        /// <summary>
        /// For example, a group named "Grp_a" gives "PRG_GRP_A"; upper-casing uses the invariant
        /// culture, so the result does not depend on the machine's locale.
        /// </summary>
        private static string GetGroupPouName(string groupName)
        {
            return String.Format(CultureInfo.InvariantCulture, "PRG_{0}", groupName.ToUpper(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets a parameter value on a recording group connector (e.g. 400/100 series unit).
        /// </summary>
        private static void SetParameterValueOnConnector(IDeviceObject device, int moduleId, int parameterId, string parameterValue)
        {
            // Every lookup failure throws RecordingGroupException with a resource message, which
            // callers catch, report through the message service and answer with a false success
            // flag; the connector used is the first whose ModuleType equals moduleId, and the
            // value is assigned as text.
            if (device == null) {
                throw new RecordingGroupException(Resources.SetParameterNodeviceProvidedException);
            }
            var connector = device.Connectors.Cast<IConnector>().FirstOrDefault(connector2 => connector2.ModuleType == moduleId);
            if (connector == null) {
                throw new RecordingGroupException(string.Format(CultureInfo.InvariantCulture, Resources.SetParameterModuleIdNotFound, moduleId));
            }
            var parameter = connector.HostParameterSet.GetParameter(parameterId);
            if (parameter == null) {
                throw new RecordingGroupException(string.Format(CultureInfo.InvariantCulture, Resources.SetParameterParameterIdNotFound, parameterId));
            }
            parameter.Value = parameterValue;
        }

        /// <summary>
        /// Retrieves the text value of a given parameter (e.g. 400/100 series unit).
        /// </summary>
        private static string GetParameterValueOnConnector(IDeviceObject device, int moduleId, int parameterId)
        {
            // Performs the same three lookups as SetParameterValueOnConnector, raising the same
            // messages, but reads the parameter's text value instead of writing it.
            if (device == null) {
                throw new RecordingGroupException(Resources.SetParameterNodeviceProvidedException);
            }
            var connector = device.Connectors.Cast<IConnector>().FirstOrDefault(connector2 => connector2.ModuleType == moduleId);
            if (connector == null) {
                throw new RecordingGroupException(string.Format(CultureInfo.InvariantCulture, Resources.SetParameterModuleIdNotFound, moduleId));
            }
            var parameter = connector.HostParameterSet.GetParameter(parameterId);
            if (parameter == null) {
                throw new RecordingGroupException(string.Format(CultureInfo.InvariantCulture, Resources.SetParameterParameterIdNotFound, parameterId));
            }
            return parameter.Value;
        }

        /// <summary>
        /// Writes the name of the unit's parent device into a parameter on the unit's own
        /// connector; the object is opened for modification, and the finally block hands it back
        /// with the success flag even when the write failed and was reported.
        /// </summary>
        private static void SetRecordingGroupInstrumentName(IPSNode ipsNode)
        {
            const int moduleType = 40103;
            const int parameterId = 100101;
            // The dotted full name is wrapped in double quotes, so a parent named "Device" is
            // stored as "\"Device\"".
            var deviceName = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", ipsNode.ParentNode.GetDottedFullName());
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            var metaObject = SystemInstances.ObjectMgr.GetObjectToModify(handle, ipsNode.ObjectGuid);
            var success = true;
            try {
                var device = metaObject.Object as IDeviceObject;
                SetParameterValueOnConnector(device, moduleType, parameterId, deviceName);
            } catch (RecordingGroupException ex) {
                SystemInstances.Engine.MessageService.Error(ex.Message);
                success = false;
            } finally {
                if (metaObject != null && metaObject.IsToModify) SystemInstances.ObjectMgr.SetObject(metaObject, success, null);
            }
        }

        /// <summary>
        /// True only when a device ancestor exists and the name of the nearest one equals
        /// deviceName exactly.
        /// </summary>
        private static bool BelongsToGvlParentDevice(IMetaObjectStub mosGvl, string deviceName)
        {
            var mosParentNodeDevice = GetParentNodeDeviceStub(mosGvl);
            return mosParentNodeDevice != null && mosParentNodeDevice.Name == deviceName;
        }

        /// <summary>
        /// Climbs ParentObjectGuid links starting at mos's parent, so mos itself is never tested,
        /// and stops at the first stub whose type name is DeviceObject; null means the walk reached
        /// a null stub without meeting a device.
        /// </summary>
        private static IMetaObjectStub GetParentNodeDeviceStub(IMetaObjectStub mos)
        {
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            IMetaObjectStub mosParentNodeDevice = null;
            var activeMos = SystemInstances.ObjectMgr.GetMetaObjectStub(handle, mos.ParentObjectGuid);
            while(activeMos != null)
            {
                if(activeMos.ObjectType.Name == DeviceObjectName)
                {
                    mosParentNodeDevice = activeMos;
                    break;
                }
                activeMos = SystemInstances.ObjectMgr.GetMetaObjectStub(handle, activeMos.ParentObjectGuid);
            }
            return mosParentNodeDevice;
        }

        #endregion

        #region Task Config Object

        /// <summary>
        /// Type names are compared against ObjectType.Name when scanning, and DataRecordingTask and
        /// GlobalVariableListName are also the names used to find previously created objects again,
        /// so changing either makes existing generated objects invisible to the lookups.
        /// </summary>
        private const string ApplicationObjectName = "ApplicationObject";
        private const string TaskConfigurationName = "TaskConfigObject";
        private const string DeviceObjectName = "DeviceObject";
        private const string TaskConfiguration = "Task Configuration";
        private const string DataRecordingTask = "DataRecordingTask";
        private const string GlobalVariableListName = "DataRecordingGroups";
        /// <summary>
        /// These two names, together with GlobalVariableListName, form the call text written into
        /// every generated program body, the "E_DRM.GroupSampleTask" prefix that RemoveAllPous
        /// searches for, and the E_DRM types named in the variable list.
        /// </summary>
        private const string DataRecordingNamespace = "E_DRM";
        private const string GroupSampleTask = "GroupSampleTask";
        /// <summary>
        /// Stored on the task as the text "50".
        /// </summary>
        private const int DefaultTaskInterval = 50;

        /// <summary>
        /// Class GUIDs handed to ComponentManager.CreateInstance to build the task, task
        /// configuration, POU, implementation and global variable list objects.
        /// </summary>
        private static readonly Guid GuidTaskObject = new Guid("{98a2708a-9b18-4f31-82ed-a1465b24fa2d}");
        private static readonly Guid GuidTaskConfigObject = new Guid("{ae1de277-a207-4a28-9efb-456c06bd52f3}");
        private static readonly Guid GuidPouObject = new Guid("{6F9DAC99-8DE1-4efc-8465-68AC443B7D08}");
        private static readonly Guid GuidImplementationObject = new Guid("{3B83B776-FB25-43b8-99F2-3C507C9143FC}");
        private static readonly Guid GuidGlobalVarListObject = new Guid("{ffbfa93a-b94d-45fc-a329-229860183b1d}");
        /// <summary>
        /// The first two IDs are accepted by IsDataRecordingNode as a recording unit; the third is
        /// the only ID accepted by IsDataRecordingGroupNode as a group.
        /// </summary>
        const string DataRecordingDeviceId400 = "10D5 0081";
        const string DataRecordingDeviceId100 = "10D5 0083";
        const string DataRecordingGroupDeviceId = "10D5 0082";

        /// <summary>
        /// Adds an empty task configuration, named "Task Configuration", under the first
        /// application whose nearest device ancestor is named deviceName; an invalid project handle
        /// or a missing application leaves the project unchanged.
        /// </summary>
        private static void CreateTaskConfigObject(string deviceName)
        {
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] guids;
            try { guids = SystemInstances.ObjectMgr.GetAllObjects(handle); }
            catch (InvalidProjectHandleException) { return; }
            IMetaObjectStub applicationMos = null;
            // Every object's stub in the project is fetched and filtered by type name; the same
            // full scan recurs in most lookups below.
            foreach (var mos in guids.Select(guid1 => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid1)).Where(mos1 => mos1.ObjectType.Name == ApplicationObjectName))
            {
                var mosParentNodeDevice = GetParentNodeDeviceStub(mos);
                if(mosParentNodeDevice.Name != deviceName) continue;
                applicationMos = mos;
                break;
            }
            if(applicationMos == null) return;
            var taskConfigObj = (ITaskConfigObject)ComponentManager.Singleton.CreateInstance(GuidTaskConfigObject);
            var taskConfigGuid = Guid.NewGuid();
            SystemInstances.ObjectMgr.AddObject(handle, applicationMos.ObjectGuid, taskConfigGuid, taskConfigObj, TaskConfiguration, -1);
        }

        /// <summary>
        /// Reads the node's object without opening it for modification and matches its device
        /// identification against the two unit IDs; nodes that are null or not devices give false.
        /// </summary>
        private static bool IsDataRecordingNode(IPSNode node)
        {
            if (node == null) return false;
            var device = node.GetObject(false) as IDeviceObject;
            if (device == null) return false;
            return device.DeviceIdentification.Id == DataRecordingDeviceId400 ||
                   device.DeviceIdentification.Id == DataRecordingDeviceId100;
        }

        private static bool IsDataRecordingGroupNode(IPSNode node)
        {
            if (node == null) return false;
            var device = node.GetObject(false) as IDeviceObject;
            if (device == null) return false;
            return device.DeviceIdentification.Id == DataRecordingGroupDeviceId;
        }

        #endregion

        #region Group POU

        private static void FormatPouImplementationText(string groupName, IPOUObject pouObj, bool includeLicensingCodeInPou)
        {
            if(pouObj == null) return;
            var pouImplObj = pouObj.Implementation as ISTImplementationObject;
            if(pouImplObj == null) return;
            var implementationText = "(* Suppressing SA0009: Ignoring return value *)\n";
            implementationText += "{analysis -9}\n";
            if (includeLicensingCodeInPou)
            {
                implementationText += "Licensing.ValidLicense();\n";
            }
            // The handle name "h" plus the group name has to match the variable that
            // GenerateGlobalVariableListContent declares for the same group.
            implementationText += String.Format(CultureInfo.InvariantCulture, "{0}.{1}(hGroupNumber:={2}.{3});",
                DataRecordingNamespace, GroupSampleTask, GlobalVariableListName,
                string.Format(CultureInfo.InvariantCulture, "h{0}", groupName));
            pouImplObj.TextDocument.Text = implementationText;
        }

        /// <summary>
        /// Creates a program object with a fresh implementation; the declaration and body are
        /// filled in only when the interface is a text declaration, and the result is wrapped in
        /// HiddenPouObject in either case.
        /// </summary>
        private static IObject CreateGroupPou(string groupName, string pouName, bool includeLicensingCodeInPou)
        {
            var pouObject = (IPOUObject)ComponentManager.Singleton.CreateInstance(GuidPouObject);
            pouObject.Implementation = (IImplementationObject)ComponentManager.Singleton.CreateInstance(GuidImplementationObject);
            var declarationObj = pouObject.Interface as ITextVarDeclObject;
            if (declarationObj == null) return new HiddenPouObject(pouObject);
            declarationObj.TextDocument.Text = FormatPouTextDocumentText(pouName, includeLicensingCodeInPou);
            FormatPouImplementationText(groupName, pouObject, includeLicensingCodeInPou);
            return new HiddenPouObject(pouObject);
        }

        /// <summary>
        /// With the flag off, "PRG_GRP" gives just "PROGRAM PRG_GRP\n"; with it on, a VAR block
        /// declaring a Licensing instance follows, which the body's Licensing.ValidLicense() call
        /// relies on.
        /// </summary>
        private static string FormatPouTextDocumentText(string pouName, bool includeLicensingCodeInPou)
        {
            var pouTextDocumentText = string.Format(CultureInfo.InvariantCulture, "PROGRAM {0}\n", pouName);
            if (includeLicensingCodeInPou)
            {
                pouTextDocumentText += "VAR\n";
                pouTextDocumentText += "   Licensing : E_DRM.Licensing;\n";
                pouTextDocumentText += "END_VAR";
            }
            return pouTextDocumentText;
        }

        #endregion

        #region Task

        /// <summary>
        /// Uses the first task configuration whose nearest device is named deviceName, or which has
        /// no device ancestor, and returns its first child named DataRecordingTask, opened for
        /// modification or only for reading; when no configuration exists, one is created and null
        /// is returned, so even a read from RemoveDataRecordingTask can add a configuration.
        /// </summary>
        private static IMetaObject GetDefaultGroupTaskMetaObjectIfExists(string deviceName, bool modifiable)
        {
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] guids;
            try { guids = SystemInstances.ObjectMgr.GetAllObjects(handle); }
            catch (InvalidProjectHandleException) { return null; }
            IMetaObjectStub taskConfigObjMos = null;
            foreach (var mos in guids.Select(guid1 => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid1)).Where(mos1 => mos1.ObjectType.Name == TaskConfigurationName))
            {
                var mosParentNodeDevice = GetParentNodeDeviceStub(mos);
                if(mosParentNodeDevice != null && mosParentNodeDevice.Name != deviceName) continue;
                taskConfigObjMos = mos;
                break;
            }
            if (taskConfigObjMos == null)
            {
                CreateTaskConfigObject(deviceName);
                return null;
            }
            // The default naming is "task1" but can be changed so we need to check if the object at least has one child with proper name
            return taskConfigObjMos.SubObjectGuids.Select(guid => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid))
                .Where(metaObjectStub => metaObjectStub.Name == DataRecordingTask)
                .Select(metaObjectStub => modifiable ? SystemInstances.ObjectMgr.GetObjectToModify(handle, metaObjectStub.ObjectGuid) : SystemInstances.ObjectMgr.GetObjectToRead(handle, metaObjectStub.ObjectGuid)).FirstOrDefault();
        }

        /// <summary>
        /// The existence check runs before the project's objects are listed, so a task
        /// configuration created by that check is already part of the scan, and the task is added
        /// under it in the same call.
        /// </summary>
        private static void CreateGroupTask(string deviceName)
        {
            if(GetDefaultGroupTaskMetaObjectIfExists(deviceName, false) != null) return;
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] guids;
            try { guids = SystemInstances.ObjectMgr.GetAllObjects(handle); }
            catch (InvalidProjectHandleException) { return; }
            var taskObj = (ITaskObject)ComponentManager.Singleton.CreateInstance(GuidTaskObject);
            // A new task gets the default interval of 50, and is added under the first matching
            // configuration with the name that GetDefaultGroupTaskMetaObjectIfExists searches for.
            taskObj.Interval = DefaultTaskInterval.ToString(CultureInfo.InvariantCulture);
            var taskObjGuid = Guid.NewGuid();
            foreach(var mos in guids.Select(guid1 => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid1)).Where(mos1 => mos1.ObjectType.Name == TaskConfigurationName))
            {
                var mosParentNodeDevice = GetParentNodeDeviceStub(mos);
                if(mosParentNodeDevice != null && mosParentNodeDevice.Name != deviceName) continue;
                SystemInstances.ObjectMgr.AddObject(handle, mos.ObjectGuid, taskObjGuid, taskObj, DataRecordingTask, -1);
                break;
            }
        }

        /// <summary>
        /// An index outside groupNodes does nothing; otherwise the group's name becomes both the
        /// handle suffix and the base of the program name, and the program is created without
        /// licensing code.
        /// </summary>
        private static void AddPouToGroupTask(ITaskObject taskObj, string deviceName, int groupNodeIndex, IList<IPSNode> groupNodes)
        {
            if(groupNodeIndex < 0 || groupNodeIndex >= groupNodes.Count) return;
            var fullPouName = groupNodes[groupNodeIndex].GetName(true);
            var pouName = GetGroupPouName(fullPouName);
            IObject pouObj = CreateGroupPou(fullPouName, pouName, false);

            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] guids;
            try { guids = SystemInstances.ObjectMgr.GetAllObjects(handle); }
            catch (InvalidProjectHandleException) { return; }
            foreach(var mos in guids.Select(guid1 => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid1)).Where(mos1 => mos1.ObjectType.Name == ApplicationObjectName))
            {
                var mosParentNodeDevice = GetParentNodeDeviceStub(mos);
                if(mosParentNodeDevice != null && mosParentNodeDevice.Name != deviceName) continue;
                var pouGuid = Guid.NewGuid();
                // The program is added under the first matching application, and a call to it is
                // then appended to the task's POU list; the loop ends after that first application
                // whether or not CreatePOU succeeded, and the caller commits the task edit.
                SystemInstances.ObjectMgr.AddObject(handle, mos.ObjectGuid, pouGuid, pouObj, pouName, -1);
                var pouObject = taskObj.CreatePOU(pouName);
                if(pouObject == null) break;
                taskObj.POUs.Add(pouObject);
                break;
            }
        }

        #endregion

        #region Groups
        /// <summary>
        /// Updates the numbers of all connected recording groups to the input index, 
        /// correctly reflecting their order in the PLC editor.
        /// </summary>
        private static void UpdateGroupNumbers(IPSNode dataRecordingNode)
        {
            // Numbers follow the order of the unit's children: the first group gets "1", the third
            // "3"; a group that fails is reported and left with its old value while the loop
            // continues with the next one.
            const int moduleId = 40104;
            const int groupNumberParameterId = 200001;
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            var groupNodes = dataRecordingNode.GetNodes().ToList();
            for (var i = 0; i < groupNodes.Count; i++)
            {
                var metaObject = SystemInstances.ObjectMgr.GetObjectToModify(handle, groupNodes[i].ObjectGuid);
                var success = true;
                try
                {
                    var device = metaObject.Object as IDeviceObject;
                    // GenerateGlobalVariableListContent assigns i + 1 over the same child order,
                    // which keeps each handle constant equal to its group's connector number.
                    SetParameterValueOnConnector(device, moduleId, groupNumberParameterId, (i + 1).ToString(CultureInfo.InvariantCulture));
                }
                catch (RecordingGroupException ex)
                {
                    SystemInstances.Engine.MessageService.Error(ex.Message);
                    success = false;
                }
                finally
                {
                    if (metaObject != null && metaObject.IsToModify) SystemInstances.ObjectMgr.SetObject(metaObject, success, null);
                }
            }
        }

        #endregion

        #region Control functions
        /// <summary>
        /// Removes all POUs from within the ProjectStructure that were automatically generated
        /// because of a recording group object addition
        /// </summary>
        private static void RemoveAllPous(IPSNode deviceNode)
        {
            // Finds the application under the device named deviceNode.GetName(true), then removes
            // each of its direct children that is a program with a structured-text body whose last
            // line starts with "E_DRM.GroupSampleTask"; any program meeting that test is removed,
            // whatever its name.
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] guids;
            try { guids = SystemInstances.ObjectMgr.GetAllObjects(handle); }
            catch (InvalidProjectHandleException) { return; }
            // new Guid() equals Guid.Empty, which marks the case where no application was found.
            var applicationGuid = new Guid();
            foreach (var mos in guids.Select(guid1 => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid1))
                .Where(mos1 => mos1.ObjectType.Name == ApplicationObjectName))
            {
                var mosParentNodeDevice = GetParentNodeDeviceStub(mos);
                if(mosParentNodeDevice.Name != deviceNode.GetName(true)) continue;
                applicationGuid = mos.ObjectGuid;
                break;
            }
            if(applicationGuid == Guid.Empty) return;
            foreach (var mos in guids.Select(guid1 => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid1))
                .Where(mos1 => mos1.ParentObjectGuid == applicationGuid))
            {
                var pouObj = SystemInstances.ObjectMgr.GetObjectToRead(handle, mos.ObjectGuid).Object as IPOUObject;
                if(pouObj == null || !(pouObj.Implementation is ISTImplementationObject)) continue;
                var implementationObj = pouObj.Implementation as ISTImplementationObject;
                if (implementationObj.TextDocument.LineCount <= 0) continue;
                // A generated body ends without a newline, so its last line is the sample call
                // written by FormatPouImplementationText.
                var lastLineOfCode = implementationObj.TextDocument.GetLineText(implementationObj.TextDocument.LineCount - 1);
                if (string.IsNullOrEmpty(lastLineOfCode) || lastLineOfCode.IndexOf("E_DRM.GroupSampleTask", StringComparison.Ordinal) != 0) continue;
                SystemInstances.ObjectMgr.RemoveObject(handle, mos.ObjectGuid);
            }
        }
        /// <summary>
        /// The task is opened for modification, its program calls are cleared and committed, and
        /// only then is the task object itself removed; when the object is not a task, it is
        /// returned with success false and is not removed.
        /// </summary>
        private static void RemoveDataRecordingTask(IPSNode deviceNode)
        {
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            var metaObject = GetDefaultGroupTaskMetaObjectIfExists(deviceNode.GetName(true), true);
            if (metaObject == null) return;
            var success = true;
            try
            {
                var taskObj = metaObject.Object as ITaskObject;
                if (taskObj == null)
                {
                    success = false;
                    return;
                }
                taskObj.POUs.Clear();
            }
            finally
            {
                if (metaObject.IsToModify)
                {
                    SystemInstances.ObjectMgr.SetObject(metaObject, success, null);
                }
            }

            SystemInstances.ObjectMgr.RemoveObject(handle, metaObject.ObjectGuid);
        }
        #endregion

        #region Global Variable List

        private static string GenerateGlobalVariableListContent(IPSNode dataRecordingNode)
        {
            var groupNodes = dataRecordingNode.GetNodes().ToList();
            var gvlContent = "(* Suppress SA0012: Variable could be declared as a constant *)\n";
            gvlContent += "{attribute 'analysis' := '-12'}\n";
            gvlContent += "VAR_GLOBAL\n";

            gvlContent += "{attribute 'naming' := 'off'}\n";
            gvlContent += String.Format("\t// {0}\n", Resources.AutomaticGVLGenerationWarning);
            for (var i = 0; i < groupNodes.Count; i++)
            {
                gvlContent += String.Format(CultureInfo.InvariantCulture, "\th{0}: E_DRM.GROUP_HANDLE := {1};", groupNodes[i].GetName(true), i + 1);
                // No newline follows the last entry; the single newline added after the loop ends
                // it.
                gvlContent += i < groupNodes.Count - 1 ? "\n" : "";
            }
            gvlContent += "\n";
            gvlContent += "{attribute 'naming' := 'on'}";
            gvlContent += "\nEND_VAR\n";
            return gvlContent;
        }

        // Add and update GVL
        private static void UpdateGlobalVariableList(IPSNode dataRecordingNode)
        {
            // The device name is the unit's parent's name; when groups exist and no child of the
            // application carries the list name, a new list is added before GetGvlStub runs, so
            // GetGvlStub then finds it by name and device ancestry.
            if (dataRecordingNode == null) return;
            var deviceName = dataRecordingNode.ParentNode.GetName(false);
            var applicationStub = GetApplicationStub(deviceName);
            if (applicationStub == null) return;
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            if (dataRecordingNode.GetNodes().Length > 0)
            {
                // Add GVL if no exist
                if (applicationStub.SubObjectGuids.Select(guid => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid)).All(mos => mos.Name != GlobalVariableListName))
                {
                    var globalVarListObj = (IGVLObject) ComponentManager.Singleton.CreateInstance(GuidGlobalVarListObject);
                    var globalVarListGuid = Guid.NewGuid();
                    SystemInstances.ObjectMgr.AddObject(handle, applicationStub.ObjectGuid, globalVarListGuid,
                        globalVarListObj, GlobalVariableListName, -1);
                }
            }
            var gvlStub = GetGvlStub(deviceName, dataRecordingNode, applicationStub);
            if (gvlStub == null) return;
            // With no groups left, the list is removed instead of rewritten.
            if (dataRecordingNode.GetNodes().Length == 0)
            {
                // If no group nodes exist, remove GVL and return
                SystemInstances.ObjectMgr.RemoveObject(handle, gvlStub.ObjectGuid);
                return;
            }
            // The whole declaration text is replaced by freshly generated content on every call
            // and committed through SetObject in the finally block.
            var metaObject = SystemInstances.ObjectMgr.GetObjectToModify(handle, gvlStub.ObjectGuid);
            var success = true;
            try
            {
                var globalVariableListObj = metaObject.Object as IGVLObject;
                if(globalVariableListObj == null) return;
                var inter = globalVariableListObj.Interface as ITextVarDeclObject;
                if (inter != null) inter.TextDocument.Text = GenerateGlobalVariableListContent(dataRecordingNode);
            }
            catch(RecordingGroupException ex)
            {
                SystemInstances.Engine.MessageService.Error(ex.Message);
                success = false;
            }
            finally
            {
                if (metaObject != null && metaObject.IsToModify) SystemInstances.ObjectMgr.SetObject(metaObject, success, null);
            }
        }

        // Remove GVL (called when Device is removed)
        private static void RemoveGlobalVariableList(IPSNode deviceNode)
        {
            // Here deviceNode is the device itself, not the recording unit; the list is located by
            // that device's name and removed if found.
            if(deviceNode == null) return;
            var deviceName = deviceNode.GetName(false);
            var applicationStub = GetApplicationStub(deviceName);
            if(applicationStub == null) return;
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            var gvlStub = GetGvlStub(deviceName, deviceNode, applicationStub);
            if(gvlStub == null) return;
            SystemInstances.ObjectMgr.RemoveObject(handle, gvlStub.ObjectGuid);
        }

        /// <summary>
        /// Returns the first application whose nearest device ancestor is named deviceName, or
        /// which has no device ancestor at all; null when the handle is invalid or nothing matches.
        /// </summary>
        private static IMetaObjectStub GetApplicationStub(string deviceName)
        {
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] guids;
            try { guids = SystemInstances.ObjectMgr.GetAllObjects(handle); }
            catch (InvalidProjectHandleException) { return null; }
            IMetaObjectStub applicationStub = null;
            foreach (var mos in guids.Select(guid => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid)))
            {
                if(mos.ObjectType.Name != ApplicationObjectName) continue;
                var mosParentNodeDevice = GetParentNodeDeviceStub(mos);
                if(mosParentNodeDevice != null && mosParentNodeDevice.Name != deviceName) continue;
                applicationStub = mos;
                break;
            }
            return applicationStub;
        }

        /// <summary>
        /// Looks for the first object named DataRecordingGroups whose nearest device is named
        /// deviceName; when none exists and the passed node has children, a list is created under
        /// mosApplication and its stub is read back through the GUID that AddObject returns.
        /// </summary>
        private static IMetaObjectStub GetGvlStub(string deviceName, IPSNode dataRecordingNode, IMetaObjectStub mosApplication)
        {
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] guids;
            try { guids = SystemInstances.ObjectMgr.GetAllObjects(handle); }
            catch (InvalidProjectHandleException) { return null; }
            var gvlMoss = guids.Select(guid => SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid))
                .Where(mos2 => mos2.Name == GlobalVariableListName);

            var mos = gvlMoss.FirstOrDefault(mos2 => mos2.Name == GlobalVariableListName &&
                BelongsToGvlParentDevice(mos2, deviceName));

            if(mos == null && dataRecordingNode.GetNodes().Length > 0)
            {
                var globalVarListObj = (IGVLObject)ComponentManager.Singleton.CreateInstance(GuidGlobalVarListObject);
                var globalVarListGuid = Guid.NewGuid();
                var guid = SystemInstances.ObjectMgr.AddObject(handle, mosApplication.ObjectGuid,
                    globalVarListGuid, globalVarListObj, GlobalVariableListName, -1);
                mos = SystemInstances.ObjectMgr.GetMetaObjectStub(handle, guid);
            }
            return mos;
        }
        #endregion

        #region PS handling

        /// <summary>
        /// Set while a structure change is being handled; the handlers add, rename and remove
        /// objects, which raise Changed again, and those nested events are ignored while it is set.
        /// </summary>
        private bool handlingStructureChange;

        /// <summary>
        /// A rename of a root node, one without a parent, is taken as a PLC device rename, and the
        /// instrument name on its first recording unit is rewritten; it returns true for any such
        /// rename, even without a unit, which stops further dispatch of the batch.
        /// </summary>
        private static bool PlcDeviceRenamedHandled(PSChangedEventArgs e)
        {
            var c = e.Changes.FirstOrDefault(change2 => change2.AffectedNode.ParentNode == null &&
                                                        change2.Action == PSChangeAction.Renamed);
            if (c == null) return false;
            var ipsNode = c.AffectedNode.GetNodes().FirstOrDefault(IsDataRecordingNode);
            if (ipsNode != null) SetRecordingGroupInstrumentName(ipsNode);
            return true;
        }

        /// <summary>
        /// Appends the group number read from the group's connector and then "_1" until no sibling
        /// carries the name: "Group" numbered 2 becomes "Group_2", or "Group_2_1" if "Group_2" is
        /// taken; the number is only current when UpdateGroupNumbers ran first.
        /// </summary>
        private static void SetNodeName(IPSNode node)
        {
            const int instrumentGroupDeviceIdType = 40104;
            const int groupNumberParameterId = 200001;
            var nodeName = node.GetName(true);
            var handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            var metaObject = SystemInstances.ObjectMgr.GetObjectToRead(handle, node.ObjectGuid);
            var device = metaObject.Object as IDeviceObject;
            var groupNumberValue = GetParameterValueOnConnector(device, instrumentGroupDeviceIdType, groupNumberParameterId);
            nodeName = nodeName + "_" + groupNumberValue;
            while (node.ParentNode.GetNodes().Any(node2 => node2.GetName(true) == nodeName))
            {
                nodeName += "_1";
            }
            node.Rename(nodeName);
        }

        /// <summary>
        /// Handles the first added node that is a recording unit by writing its parent device's
        /// name into it; returning true keeps the group-change path from also running for this
        /// batch.
        /// </summary>
        private static bool DataRecordingAdditionHandled(PSChangedEventArgs e)
        {
            var c = e.Changes.FirstOrDefault(change2 => change2.Action == PSChangeAction.Added &&
                                                        IsDataRecordingNode(change2.AffectedNode));
            if (c == null) return false;
            if (c.AffectedNode == null || c.AffectedNode.ParentNode == null) return false;
            SetRecordingGroupInstrumentName(c.AffectedNode);
            return true;
        }

        /// <summary>
        /// On removal of a recording unit, the generated programs, the task and the variable list
        /// are removed from its parent device, in that order.
        /// </summary>
        private static bool DataRecordingRemovalHandled(PSChangedEventArgs e)
        {
            var c = e.Changes.FirstOrDefault(change2 => change2.Action == PSChangeAction.Removed &&
                                                IsDataRecordingNode(change2.AffectedNode));
            if (c == null) return false;
            if(c.AffectedNode == null || c.AffectedNode.ParentNode == null) return false;
            RemoveAllPous(c.AffectedNode.ParentNode);
            RemoveDataRecordingTask(c.AffectedNode.ParentNode);
            RemoveGlobalVariableList(c.AffectedNode.ParentNode);
            return true;
        }

        /// <summary>
        /// Runs only when the batch contains an add, remove or rename, then uses the first change
        /// whose node is a group, whatever its action; only an addition causes the group to be
        /// renamed.
        /// </summary>
        private static void HandleDataRecordingGroupChangeEvent(PSChangedEventArgs e)
        {
            if (!e.Changes.Any(c => c.Action == PSChangeAction.Added ||
                                    c.Action == PSChangeAction.Removed ||
                                    c.Action == PSChangeAction.Renamed)) return;
            var c = e.Changes.FirstOrDefault(change2 => change2.AffectedNode != null &&
                                                        IsDataRecordingGroupNode(change2.AffectedNode));
            if(c == null || c.AffectedNode == null) return;                 
            RefreshAllDataRecordingObjects(c.AffectedNode, c.Action == PSChangeAction.Added);
            // The variable list is rewritten from the unit's current children after the task and
            // programs have been rebuilt.
            UpdateGlobalVariableList(c.AffectedNode.ParentNode);
        }

        private static void RefreshAllDataRecordingObjects(IPSNode groupNode, bool updateNodeName)
        {
            // groupNode.ParentNode is the recording unit and its parent the device; both must
            // exist, because programs and the task live under the device while numbering reads the
            // unit's children.
            if(groupNode == null) return;
            if(groupNode.ParentNode == null || groupNode.ParentNode.ParentNode == null) return;
            // Remove all POUs belonging to a previous structure
            RemoveAllPous(groupNode.ParentNode.ParentNode);
            // Remove default task
            RemoveDataRecordingTask(groupNode.ParentNode.ParentNode);
            // Update the group numbers
            UpdateGroupNumbers(groupNode.ParentNode);
            // Sets node name if required
            if (updateNodeName) SetNodeName(groupNode);
            // Rebuilds the task and one program per current group; the variable list is not
            // touched here.
            AddPous(groupNode.ParentNode);
        }

        /// <summary>
        /// CreateGroupTask ensures the configuration and task exist, the task is then opened for
        /// modification, a program is added for every group in tree order, and the task is
        /// committed once in the finally block.
        /// </summary>
        private static void AddPous(IPSNode dataRecordingNode)
        {
            if(dataRecordingNode == null) return;
            var deviceName = dataRecordingNode.ParentNode.GetName(false);
            CreateGroupTask(deviceName);
            var metaObject = GetDefaultGroupTaskMetaObjectIfExists(deviceName, true);
            if(metaObject == null) return;
            var task = metaObject.Object as ITaskObject;
            if(task == null) return;
            var success = true;
            try
            {
                var groupNodes = dataRecordingNode.GetNodes().ToList();
                for (var i = 0; i < groupNodes.Count; i++)
                {
                    AddPouToGroupTask(task, deviceName, i, groupNodes);
                }
            }
            catch (RecordingGroupException ex)
            {
                SystemInstances.Engine.MessageService.Error(ex.Message);
                success = false;
            }
            finally
            {
                if (metaObject.IsToModify) SystemInstances.ObjectMgr.SetObject(metaObject, success, null);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Project switching is subscribed only now, once the engine's project collection can be
        /// reached through SystemInstances.
        /// </summary>
        private void AllSystemInstancesCreated(object sender, EventArgs e)
        {
            SystemInstances.Engine.Projects.PrimaryProjectSwitched += PrimaryProjectSwitched;
        }

        private void PrimaryProjectSwitched(IProject oldProject, IProject newProject)
        {
            // The old project's structure is left, so that its changes no longer edit the primary one.
            var oldStructure = oldProject == null ? null : ((IObjectManager8)SystemInstances.ObjectMgr).GetProjectStructure(oldProject.Handle);
            if (oldStructure != null) oldStructure.Changed -= ProjectStructureChanged;
            if (newProject == null) return;
            var projectStructure = ((IObjectManager8)SystemInstances.ObjectMgr).GetProjectStructure(newProject.Handle);
            // Removing before adding keeps a project that was already subscribed from receiving
            // the handler twice.
            projectStructure.Changed -= ProjectStructureChanged;
            projectStructure.Changed += ProjectStructureChanged;
        }

        /// <summary>
        /// Runs at most one handler per batch, in order: device rename, unit addition, unit
        /// removal, group change; the first one that claims the batch ends the dispatch, and the
        /// reentrancy flag is cleared in finally even when a handler throws.
        /// </summary>
        private void ProjectStructureChanged(object sender, PSChangedEventArgs e)
        {
            if(handlingStructureChange) return;
            handlingStructureChange = true;
            try
            {
                if (e.Changes == null) return;
                // Batches with more than three changes are ignored entirely.
                if (e.Changes.Count() > 3) return;
                if (PlcDeviceRenamedHandled(e)) return;
                if (DataRecordingAdditionHandled(e)) return;
                if (DataRecordingRemovalHandled(e)) return;
                // If the library instance is a data recording group then tasks and POUs need to be
                // updated after the addition or removal of new data recording objects
                HandleDataRecordingGroupChangeEvent(e);
            }
            catch (RecordingGroupException ex)
            {
                // Only RecordingGroupException is reported here; any other exception leaves the
                // handler after the flag is reset.
                SystemInstances.Engine.MessageService.Error(ex.Message);
            }
            finally
            {
                handlingStructureChange = false;
            }
        }

        #endregion
    }
}
