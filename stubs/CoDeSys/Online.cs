// Stand-in for the host IDE: the online manager (one online device per PLC), the views of the main
// window and the device navigator, whose nodes mirror the project tree.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.Core.Online
{
    public class OnlineEventArgs : EventArgs
    {
    }

    public interface IOnlineDevice
    {
        bool IsConnected { get; }
    }

    public class OnlineDevice : IOnlineDevice
    {
        public bool IsConnected { get; set; }
    }

    public interface IOnlineManager
    {
        event EventHandler<OnlineEventArgs> AfterDeviceLogin;

        event EventHandler<OnlineEventArgs> AfterDeviceLogout;

        IOnlineDevice GetOnlineDevice(Guid objectGuid);
    }

    public class OnlineManager : IOnlineManager
    {
        private readonly Dictionary<Guid, OnlineDevice> devices = new Dictionary<Guid, OnlineDevice>();

        public event EventHandler<OnlineEventArgs> AfterDeviceLogin;

        public event EventHandler<OnlineEventArgs> AfterDeviceLogout;

        public IOnlineDevice GetOnlineDevice(Guid objectGuid)
        {
            OnlineDevice device;
            if (!devices.TryGetValue(objectGuid, out device))
            {
                device = new OnlineDevice();
                devices[objectGuid] = device;
            }

            return device;
        }

        /// <summary>Host side: logs in to the PLC device.</summary>
        public void Login(Guid objectGuid)
        {
            ((OnlineDevice)GetOnlineDevice(objectGuid)).IsConnected = true;
            // Only the connected flag is set, and no PLC is contacted, unlike a real CODESYS
            // login. The event is raised after the flag is set, so handlers already see
            // IsConnected true, and its arguments carry nothing.
            AfterDeviceLogin?.Invoke(this, new OnlineEventArgs());
        }

        /// <summary>Host side: logs out of the PLC device.</summary>
        public void Logout(Guid objectGuid)
        {
            ((OnlineDevice)GetOnlineDevice(objectGuid)).IsConnected = false;
            AfterDeviceLogout?.Invoke(this, new OnlineEventArgs());
        }
    }
}

namespace _3S.CoDeSys.Core.Views
{
    public interface IView
    {
    }
}

namespace _3S.CoDeSys.NavigatorControl
{
    public interface ISVNode
    {
        Guid ObjectGuid { get; }

        ISVNode Parent { get; }

        Type ObjectType { get; }
    }

    public interface INavigatorControl
    {
        ISVNode[] AllSVNodes { get; }
    }

    public class SVNode : ISVNode
    {
        public SVNode(PSNode node, ISVNode parent)
        {
            ObjectGuid = node.ObjectGuid;
            ObjectType = node.Object.GetType();
            Parent = parent;
        }

        public Guid ObjectGuid { get; }

        public ISVNode Parent { get; }

        public Type ObjectType { get; }
    }

    /// <summary>The device navigator: one node a project object, built from the tree when asked.</summary>
    public class NavigatorView : IView, INavigatorControl
    {
        public static readonly Guid DeviceNavigatorGuid = new Guid("d9b2b2cc-ea99-4c3b-aa42-1e5c49e65b84");

        private readonly int projectHandle;

        public NavigatorView(int projectHandle)
        {
            this.projectHandle = projectHandle;
        }

        public ISVNode[] AllSVNodes
        {
            get
            {
                var structure = (ProjectStructure)((IObjectManager8)SystemInstances.ObjectMgr).GetProjectStructure(projectHandle);
                var nodes = new List<ISVNode>();
                foreach (PSNode top in structure.GetNodes())
                {
                    AddNodes(top, null, nodes);
                }

                return nodes.ToArray();
            }
        }

        private static void AddNodes(PSNode node, ISVNode parent, List<ISVNode> nodes)
        {
            var svNode = new SVNode(node, parent);
            nodes.Add(svNode);
            foreach (var child in node.Children)
            {
                AddNodes(child, svNode, nodes);
            }
        }
    }
}
