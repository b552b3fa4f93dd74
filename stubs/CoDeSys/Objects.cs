// Stand-in for the host IDE: its object manager, a project tree of objects kept in memory, and
// the project structure whose Changed event reports additions, removals and renames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IUniqueIdGenerator
    {
    }

    public interface IEmbeddedObject
    {
    }

    /// <summary>Marks an object that the host keeps out of the user's view.</summary>
    public interface IHiddenObject
    {
    }

    public interface IObject
    {
        IMetaObject MetaObject { get; set; }

        Guid Namespace { get; }

        IUniqueIdGenerator UniqueIdGenerator { get; }

        bool CanRename { get; }

        bool AcceptsChildObject(Type childObjectType);

        bool AcceptsParentObject(IObject parentObject);

        bool CheckName(string name);

        int CheckRelationships(IObject parentObject, IObject[] childObjects);

        string GetContentString(ref long position, ref int length, bool wordGranularity);

        string GetPositionText(long position);

        void HandleRenamed();
    }

    /// <summary>Base of the host's object classes.</summary>
    public abstract class GenericObject2
    {
    }

    /// <summary>Plain object behaviour shared by the stand-in's object classes.</summary>
    public abstract class ObjectBase : GenericObject2, IObject
    {
        public IMetaObject MetaObject { get; set; }

        public Guid Namespace => Guid.Empty;

        public IUniqueIdGenerator UniqueIdGenerator => null;

        public bool CanRename => true;

        public bool AcceptsChildObject(Type childObjectType) => true;

        public bool AcceptsParentObject(IObject parentObject) => true;

        public bool CheckName(string name) => !string.IsNullOrWhiteSpace(name);

        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;

        public string GetContentString(ref long position, ref int length, bool wordGranularity) => string.Empty;

        public string GetPositionText(long position) => string.Empty;

        public void HandleRenamed()
        {
        }
    }

    /// <summary>An application under a PLC device; programs and lists live under it.</summary>
    public class ApplicationObject : ObjectBase
    {
    }

    public interface IMetaObject
    {
        Guid ObjectGuid { get; }

        IObject Object { get; }

        bool IsToModify { get; }
    }

    public class MetaObject : IMetaObject
    {
        public MetaObject(Guid objectGuid, IObject theObject, bool toModify)
        {
            ObjectGuid = objectGuid;
            Object = theObject;
            IsToModify = toModify;
        }

        public Guid ObjectGuid { get; }

        public IObject Object { get; }

        public bool IsToModify { get; }
    }

    public interface IMetaObjectStub
    {
        string Name { get; }

        Guid ObjectGuid { get; }

        Guid ParentObjectGuid { get; }

        Guid[] SubObjectGuids { get; }

        Type ObjectType { get; }
    }

    public class MetaObjectStub : IMetaObjectStub
    {
        public MetaObjectStub(PSNode node)
        {
            Name = node.Name;
            ObjectGuid = node.ObjectGuid;
            ParentObjectGuid = node.ParentNode?.ObjectGuid ?? Guid.Empty;
            SubObjectGuids = node.Children.Select(child => child.ObjectGuid).ToArray();
            ObjectType = node.Object.GetType();
        }

        public string Name { get; }

        public Guid ObjectGuid { get; }

        public Guid ParentObjectGuid { get; }

        public Guid[] SubObjectGuids { get; }

        public Type ObjectType { get; }
    }

    public class ProjectClosingEventArgs : EventArgs
    {
    }

    public interface IObjectManager
    {
        event EventHandler<ProjectClosingEventArgs> ProjectClosing;

        Guid[] GetAllObjects(int handle);

        IMetaObjectStub GetMetaObjectStub(int handle, Guid objectGuid);

        IMetaObject GetObjectToRead(int handle, Guid objectGuid);

        IMetaObject GetObjectToModify(int handle, Guid objectGuid);

        void SetObject(IMetaObject metaObject, bool commit, object context);

        Guid AddObject(int handle, Guid parentGuid, Guid objectGuid, IObject theObject, string name, int index);

        void RemoveObject(int handle, Guid objectGuid);
    }

    public interface IObjectManager8 : IObjectManager
    {
        IProjectStructure GetProjectStructure(int handle);
    }

    /// <summary>
    /// One project structure per project handle. Objects are live: a checkout hands out the object
    /// itself, and SetObject has nothing left to write.
    /// </summary>
    public class ObjectManager : IObjectManager8
    {
        private readonly Dictionary<int, ProjectStructure> projects = new Dictionary<int, ProjectStructure>();

        public event EventHandler<ProjectClosingEventArgs> ProjectClosing;

        /// <summary>Host side: a new project; the previous ones close.</summary>
        public void CreateProject(int handle)
        {
            foreach (var open in projects.Keys.ToList())
            {
                ProjectClosing?.Invoke(this, new ProjectClosingEventArgs());
                projects.Remove(open);
            }

            projects[handle] = new ProjectStructure();
        }

        public IProjectStructure GetProjectStructure(int handle)
        {
            ProjectStructure structure;
            return projects.TryGetValue(handle, out structure) ? structure : null;
        }

        public Guid[] GetAllObjects(int handle)
        {
            return Structure(handle).AllNodes().Select(node => node.ObjectGuid).ToArray();
        }

        public IMetaObjectStub GetMetaObjectStub(int handle, Guid objectGuid)
        {
            return objectGuid == Guid.Empty ? null : new MetaObjectStub(Structure(handle).Find(objectGuid));
        }

        public IMetaObject GetObjectToRead(int handle, Guid objectGuid)
        {
            return new MetaObject(objectGuid, Structure(handle).Find(objectGuid).Object, false);
        }

        public IMetaObject GetObjectToModify(int handle, Guid objectGuid)
        {
            return new MetaObject(objectGuid, Structure(handle).Find(objectGuid).Object, true);
        }

        public void SetObject(IMetaObject metaObject, bool commit, object context)
        {
        }

        public Guid AddObject(int handle, Guid parentGuid, Guid objectGuid, IObject theObject, string name, int index)
        {
            var structure = Structure(handle);
            var parent = parentGuid == Guid.Empty ? null : structure.Find(parentGuid);
            theObject.MetaObject = new MetaObject(objectGuid, theObject, false);
            structure.Add(new PSNode(structure, objectGuid, name, theObject), parent, index);
            return objectGuid;
        }

        public void RemoveObject(int handle, Guid objectGuid)
        {
            var structure = Structure(handle);
            structure.Remove(structure.Find(objectGuid));
        }

        private ProjectStructure Structure(int handle)
        {
            ProjectStructure structure;
            if (!projects.TryGetValue(handle, out structure))
            {
                throw new InvalidProjectHandleException(handle);
            }

            return structure;
        }
    }

    public enum PSChangeAction
    {
        Added,
        Removed,
        Renamed
    }

    public class PSChange
    {
        public PSChange(IPSNode affectedNode, PSChangeAction action)
        {
            AffectedNode = affectedNode;
            Action = action;
        }

        public IPSNode AffectedNode { get; }

        public PSChangeAction Action { get; }
    }

    public class PSChangedEventArgs : EventArgs
    {
        public PSChangedEventArgs(params PSChange[] changes)
        {
            Changes = changes;
        }

        public PSChange[] Changes { get; }
    }

    public interface IProjectStructure
    {
        event EventHandler<PSChangedEventArgs> Changed;

        IPSNode[] GetNodes();
    }

    public interface IPSNode
    {
        Guid ObjectGuid { get; }

        IPSNode ParentNode { get; }

        IPSNode[] GetNodes();

        IObject GetObject(bool toModify);

        string GetName(bool withoutNamespace);

        string GetDottedFullName();

        void Rename(string newName);
    }

    public class ProjectStructure : IProjectStructure
    {
        private readonly List<PSNode> topNodes = new List<PSNode>();

        public event EventHandler<PSChangedEventArgs> Changed;

        public IPSNode[] GetNodes()
        {
            return topNodes.ToArray<IPSNode>();
        }

        public IEnumerable<PSNode> AllNodes()
        {
            return topNodes.SelectMany(node => node.SelfAndDescendants());
        }

        public PSNode Find(Guid objectGuid)
        {
            var found = AllNodes().FirstOrDefault(node => node.ObjectGuid == objectGuid);
            if (found == null)
            {
                throw new ArgumentException("No object " + objectGuid + " in the project");
            }

            return found;
        }

        public void Add(PSNode node, PSNode parent, int index)
        {
            var siblings = parent == null ? topNodes : parent.Children;
            node.Parent = parent;
            siblings.Insert(index < 0 || index > siblings.Count ? siblings.Count : index, node);
            Raise(node, PSChangeAction.Added);
        }

        /// <summary>The removed node keeps its parent and object, for the handlers to read.</summary>
        public void Remove(PSNode node)
        {
            (node.Parent == null ? topNodes : node.Parent.Children).Remove(node);
            Raise(node, PSChangeAction.Removed);
        }

        internal void Raise(PSNode node, PSChangeAction action)
        {
            Changed?.Invoke(this, new PSChangedEventArgs(new PSChange(node, action)));
        }
    }

    public class PSNode : IPSNode
    {
        private readonly ProjectStructure structure;

        public PSNode(ProjectStructure structure, Guid objectGuid, string name, IObject theObject)
        {
            this.structure = structure;
            ObjectGuid = objectGuid;
            Name = name;
            Object = theObject;
        }

        public Guid ObjectGuid { get; }

        public string Name { get; private set; }

        public IObject Object { get; }

        public PSNode Parent { get; set; }

        public List<PSNode> Children { get; } = new List<PSNode>();

        public IPSNode ParentNode => Parent;

        public IPSNode[] GetNodes()
        {
            return Children.ToArray<IPSNode>();
        }

        public IObject GetObject(bool toModify)
        {
            return Object;
        }

        public string GetName(bool withoutNamespace)
        {
            return Name;
        }

        public string GetDottedFullName()
        {
            return Parent == null ? Name : Parent.GetDottedFullName() + "." + Name;
        }

        public void Rename(string newName)
        {
            Name = newName;
            structure.Raise(this, PSChangeAction.Renamed);
        }

        public IEnumerable<PSNode> SelfAndDescendants()
        {
            return new[] { this }.Concat(Children.SelectMany(child => child.SelfAndDescendants()));
        }
    }
}
