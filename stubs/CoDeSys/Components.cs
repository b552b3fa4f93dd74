// Stand-in for the host IDE: its component manager and the attributes that plug-in types carry.
// Plain and in memory; the real host cannot be had here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace _3S.CoDeSys.Core.Components
{
    /// <summary>Marks a type with the GUID under which the host creates it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        public Guid Guid { get; }
    }

    /// <summary>Marks a type that the host creates once as a system instance.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SystemInterfaceAttribute : Attribute
    {
        public SystemInterfaceAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class StorageVersionAttribute : Attribute
    {
        public StorageVersionAttribute(string version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class DefaultSerializationAttribute : Attribute
    {
        public DefaultSerializationAttribute(string name)
        {
        }
    }

    public enum DuplicationMethod
    {
        Deep,
        Shallow
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class DefaultDuplicationAttribute : Attribute
    {
        public DefaultDuplicationAttribute(DuplicationMethod method)
        {
        }
    }

    public interface IInstanceFactory
    {
        object GetSystemInstance(string typeName);
    }

    /// <summary>
    /// The host's component manager: system instances by type name, and instances of the types
    /// whose TypeGuid matches, found in the loaded assemblies.
    /// </summary>
    public class ComponentManager : IInstanceFactory
    {
        private readonly Dictionary<string, object> systemInstances = new Dictionary<string, object>();

        public static ComponentManager Singleton { get; } = new ComponentManager();

        public IInstanceFactory InstanceFactory => this;

        public event EventHandler AllSystemInstancesCreated;

        public object GetSystemInstance(string typeName)
        {
            object instance;
            return systemInstances.TryGetValue(typeName, out instance) ? instance : null;
        }

        /// <summary>Host side: registers a system instance under the full name of its interface.</summary>
        public void RegisterSystemInstance(Type interfaceType, object instance)
        {
            systemInstances[interfaceType.FullName] = instance;
        }

        /// <summary>Host side: tells the plug-ins that every system instance exists.</summary>
        public void RaiseAllSystemInstancesCreated()
        {
            AllSystemInstancesCreated?.Invoke(this, EventArgs.Empty);
        }

        public object CreateInstance(Guid typeGuid)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic)
                .SelectMany(LoadableTypes)
                .FirstOrDefault(candidate => candidate.GetCustomAttributes(typeof(TypeGuidAttribute), false)
                    .Cast<TypeGuidAttribute>().Any(attribute => attribute.Guid == typeGuid));
            if (type == null)
            {
                throw new ArgumentException("No type is registered under " + typeGuid);
            }

            return Activator.CreateInstance(type);
        }

        private static IEnumerable<Type> LoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(type => type != null);
            }
        }
    }
}
