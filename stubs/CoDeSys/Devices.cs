// Stand-in for the host IDE: device objects with connectors and host parameter sets, built from
// the device descriptions (*.devdesc.xml) beside the program, as the host's device repository
// would; the device manager's DeviceUpdated event; the device editor's plug-in interfaces.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IDeviceIdentification
    {
        int Type { get; }

        string Id { get; }
    }

    public class DeviceIdentification : IDeviceIdentification
    {
        public DeviceIdentification(int type, string id)
        {
            Type = type;
            Id = id;
        }

        public int Type { get; }

        public string Id { get; }
    }

    public interface IDeviceObject : IObject
    {
        IDeviceIdentification DeviceIdentification { get; }

        IConnector[] Connectors { get; }
    }

    public class DeviceObject : ObjectBase, IDeviceObject
    {
        public DeviceObject(IDeviceIdentification identification, params Connector[] connectors)
        {
            DeviceIdentification = identification;
            Connectors = connectors;
            foreach (var connector in connectors)
            {
                connector.Device = this;
            }
        }

        public IDeviceIdentification DeviceIdentification { get; }

        public IConnector[] Connectors { get; }
    }

    public interface IConnector
    {
        int ConnectorId { get; }

        int ModuleType { get; }

        IParameterSet HostParameterSet { get; }

        IDeviceObject GetDeviceObject();
    }

    public interface IConnector9 : IConnector
    {
    }

    public class Connector : IConnector9
    {
        public Connector(int connectorId, int moduleType, IEnumerable<Parameter> parameters)
        {
            ConnectorId = connectorId;
            ModuleType = moduleType;
            HostParameterSet = new ParameterSet(parameters);
        }

        public int ConnectorId { get; }

        public int ModuleType { get; }

        public IParameterSet HostParameterSet { get; }

        internal IDeviceObject Device { get; set; }

        public IDeviceObject GetDeviceObject()
        {
            return Device;
        }
    }

    public interface IParameterSet
    {
        IParameter GetParameter(long parameterId);
    }

    public class ParameterSet : IParameterSet
    {
        private readonly Dictionary<long, Parameter> parameters;

        public ParameterSet(IEnumerable<Parameter> parameters)
        {
            this.parameters = parameters.ToDictionary(parameter => parameter.Id);
        }

        /// <summary>Host side: every parameter, by id.</summary>
        public IEnumerable<Parameter> Parameters => parameters.Values.OrderBy(parameter => parameter.Id);

        public IParameter GetParameter(long parameterId)
        {
            Parameter parameter;
            return parameters.TryGetValue(parameterId, out parameter) ? parameter : null;
        }
    }

    /// <summary>An enumeration value of a parameter's type and the name the user sees.</summary>
    public class EnumerationValue
    {
        public EnumerationValue(string value, string visibleName)
        {
            Value = value;
            VisibleName = visibleName;
        }

        public string Value { get; }

        public string VisibleName { get; }
    }

    public interface IParameter
    {
        long Id { get; }

        string Name { get; }

        string Description { get; }

        string DataType { get; }

        string DefaultValue { get; }

        string Value { get; set; }

        /// <summary>The variable an IO channel is mapped to; empty when unmapped.</summary>
        string Mapping { get; set; }

        EnumerationValue[] EnumerationValues { get; }
    }

    public class Parameter : IParameter
    {
        public Parameter(long id, string name, string description, string dataType, string defaultValue, EnumerationValue[] enumerationValues)
        {
            Id = id;
            Name = name;
            Description = description;
            DataType = dataType;
            DefaultValue = defaultValue;
            Value = defaultValue;
            Mapping = string.Empty;
            EnumerationValues = enumerationValues;
        }

        public long Id { get; }

        public string Name { get; }

        public string Description { get; }

        public string DataType { get; }

        public string DefaultValue { get; }

        public string Value { get; set; }

        public string Mapping { get; set; }

        public EnumerationValue[] EnumerationValues { get; }
    }

    /// <summary>
    /// The host's device repository: reads every *.devdesc.xml beside the program. A parameter
    /// with a count stands for that many parameters at consecutive ids; "{0}" in its default
    /// becomes the one-based number.
    /// </summary>
    public static class DeviceRepository
    {
        private static List<XElement> descriptions;

        public static DeviceObject CreateDevice(string deviceId)
        {
            if (descriptions == null)
            {
                descriptions = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.devdesc.xml")
                    .SelectMany(file => XDocument.Load(file).Root.Elements("Device")).ToList();
            }

            var device = descriptions.FirstOrDefault(element => (string)element.Attribute("id") == deviceId);
            if (device == null)
            {
                throw new ArgumentException("No device description for " + deviceId);
            }

            var connectors = device.Elements("Connector").Select(connector => new Connector(
                (int)connector.Attribute("id"), (int)connector.Attribute("moduleType"),
                connector.Elements("Parameter").SelectMany(CreateParameters)));
            return new DeviceObject(new DeviceIdentification((int)device.Attribute("type"), deviceId), connectors.ToArray());
        }

        private static IEnumerable<Parameter> CreateParameters(XElement element)
        {
            var id = (long)element.Attribute("id");
            var count = (int?)element.Attribute("count") ?? 1;
            var values = element.Elements("Value")
                .Select(value => new EnumerationValue((string)value.Attribute("value"), (string)value.Attribute("name"))).ToArray();
            for (var i = 0; i < count; i++)
            {
                yield return new Parameter(id + i, (string)element.Attribute("name"), (string)element.Attribute("description"),
                    (string)element.Attribute("type"),
                    string.Format(CultureInfo.InvariantCulture, (string)element.Attribute("default") ?? string.Empty, i + 1), values);
            }
        }
    }

    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(int projectHandle, Guid objectGuid)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }

        public Guid ObjectGuid { get; }
    }

    public interface IDeviceManager
    {
        event EventHandler<DeviceEventArgs> DeviceUpdated;
    }

    public class DeviceManager : IDeviceManager
    {
        public event EventHandler<DeviceEventArgs> DeviceUpdated;

        /// <summary>Host side: a device of the project was updated.</summary>
        public void RaiseDeviceUpdated(int projectHandle, Guid objectGuid)
        {
            DeviceUpdated?.Invoke(this, new DeviceEventArgs(projectHandle, objectGuid));
        }
    }
}

namespace _3S.CoDeSys.DeviceEditor
{
    using _3S.CoDeSys.DeviceObject;

    public delegate bool HideParameterDelegate(long parameterId, string[] componentPath);

    public interface IEditorPage
    {
        Control Control { get; }

        System.Drawing.Icon Icon { get; }

        string PageName { get; }

        string PageIdentifier { get; }
    }

    public interface IEditorPageAppearance2
    {
        bool HasOnlineMode { get; }
    }

    /// <summary>The editor's container: hands out the connectors of the device being edited.</summary>
    public interface IConnectorEditorFrame
    {
        IConnector GetConnector(int connectorId, bool toModify);
    }

    public class ConnectorEditorFrame : IConnectorEditorFrame
    {
        private readonly IDeviceObject device;

        public ConnectorEditorFrame(IDeviceObject device)
        {
            this.device = device;
        }

        public IConnector GetConnector(int connectorId, bool toModify)
        {
            return device.Connectors.FirstOrDefault(connector => connector.ConnectorId == connectorId);
        }
    }

    public interface IConnectorEditor : IDisposable
    {
        IConnectorEditorFrame ConnectorEditorFrame { get; set; }

        int ConnectorId { get; set; }

        bool HideGenericEditor { get; }

        IEditorPage[] Pages { get; }

        HideParameterDelegate GetParameterFilter();

        void Reload();

        void Save(bool commit);
    }

    public interface IConnectorEditorFactory
    {
        int GetMatch(IDeviceObject deviceObject, IConnector connector);

        IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter);
    }
}
