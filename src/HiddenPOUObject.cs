/*
 * Wraps an existing POU object and forwards every member to it, so the wrapper behaves like that
 * POU while also carrying the IHiddenObject interface. The wrapped object is the only state: the
 * setters for Level, Implementation and MetaObject write through to it, and the getters read from
 * it. Because each member dereferences the wrapped object, an instance is usable only after that
 * field has been filled, either by the one-argument constructor or by deserialization.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.POUObject;

namespace BriraLia.CalveBex
{
    [StorageVersion("0.0.0.1")]
    [TypeGuid("{3466239C-A2B6-482B-986D-A28471FBCF38}")]
    public class HiddenPouObject : GenericObject2, IPOUObject, IHiddenObject
    {
        /// <summary>
        /// The single piece of state; it is serialized under the name BasePouObject and is never
        /// reassigned after construction.
        /// </summary>
        [StorageVersion("0.0.0.1")]
        [DefaultSerialization("BasePouObject")]
        [DefaultDuplication(DuplicationMethod.Shallow)]
        private readonly IPOUObject basePouObject;

        /// <summary>
        /// Leaves the wrapped object unset; any member called before it is filled will dereference
        /// null.
        /// </summary>
        public HiddenPouObject()
        {
        }

        /// <summary>
        /// The passed object is stored as is, not copied, so changes made through this wrapper are
        /// visible to every other holder of that object.
        /// </summary>
        public HiddenPouObject(IPOUObject pouObject)
        {
            this.basePouObject = pouObject;
        }

        public POULevel Level
        {
            get { return this.basePouObject.Level; }
            set { this.basePouObject.Level = value; }
        }

        public _3S.CoDeSys.ImplementationObject.IImplementationObject Implementation
        {
            get { return this.basePouObject.Implementation; }
            set { this.basePouObject.Implementation = value; }
        }

        /// <summary>
        /// Read-only here; no setter is forwarded, unlike Level and Implementation.
        /// </summary>
        public _3S.CoDeSys.VarDeclObject.IVarDeclObject Interface
        {
            get { return this.basePouObject.Interface; }
        }

        public IEmbeddedObject[] EmbeddedObjects
        {
            get { return basePouObject.EmbeddedObjects; }
        }
        
        public IMetaObject MetaObject
        {
            get { return basePouObject.MetaObject; }
            set { basePouObject.MetaObject = value; }
        }
        
        public Guid Namespace
        {
            get { return basePouObject.Namespace; }
        }
        
        public IUniqueIdGenerator UniqueIdGenerator
        {
            get { return basePouObject.UniqueIdGenerator; }
        }
        
        public bool CanRename
        {
            get { return basePouObject.CanRename; }
        }

        public bool AcceptsChildObject(Type childObjectType)
        {
            return basePouObject.AcceptsChildObject(childObjectType);
        }

        public bool AcceptsParentObject(IObject parentObject)
        {
            return basePouObject.AcceptsParentObject(parentObject);
        }

        public bool CheckName(string name)
        {
            return basePouObject.CheckName(name);
        }

        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            return basePouObject.CheckRelationships(parentObject, childObjects);
        }

        /// <summary>
        /// Forwards both ref arguments, so any adjustment the wrapped object makes to position and
        /// length reaches the caller.
        /// </summary>
        public string GetContentString(ref long position, ref int length, bool wordGranularity)
        {
            return basePouObject.GetContentString(ref position, ref length, wordGranularity);
        }

        public string GetPositionText(long position)
        {
            return basePouObject.GetPositionText(position);
        }

        public void HandleRenamed()
        {
            basePouObject.HandleRenamed();
        }

        public string GetLanguageModel()
        {
            return basePouObject.GetLanguageModel();
        }
    }
}
