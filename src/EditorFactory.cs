namespace BriraLia.CalveBex
{
    using _3S.CoDeSys.Core.Components;
    using _3S.CoDeSys.DeviceEditor;
    using _3S.CoDeSys.DeviceObject;

    /// <summary>
    /// Defines factory methods for device editor.
    /// </summary>
    [TypeGuid("{8DF37F29-6E3E-4933-A750-0FBF6E71F480}")]
    public class EditorFactory : IConnectorEditorFactory
    {
        /// <summary>
        /// Create an editor object.
        /// </summary>
        /// <param name="deviceObject"> The device object.</param>
        /// <param name="connector"> The connector.</param>
        /// <param name="paramFilter"> The filter delegate.</param>
        /// <returns> Editor instance.</returns>
        public IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter)
        {
            // The arguments are not used; every editor starts without a page and builds it on its
            // first Reload.
            return new Editor();
        }

        /// <summary>
        /// Gets the matching parameter.
        /// </summary>
        /// <param name="deviceObject"> The device object.</param>
        /// <param name="connector"> The connector.</param>
        /// <returns> Match value of the editor.</returns>
        public int GetMatch(IDeviceObject deviceObject, IConnector connector)
        {
            // Match value 100 only when both the device type and the connector module type equal
            // these exact values; any other pair returns -1, so this factory does not claim the
            // connector.
            return deviceObject.DeviceIdentification.Type == 5000 && connector.ModuleType == 40104 ? 100 : -1;
        }
    }
}
