// Stand-in for the host IDE: programs (POU), structured-text implementations, text declarations,
// global variable lists and the task configuration, each text kept in a plain text document.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys
{
    public interface ITextDocument
    {
        string Text { get; set; }

        int LineCount { get; }

        string GetLineText(int line);
    }

    public class TextDocument : ITextDocument
    {
        public string Text { get; set; } = string.Empty;

        public int LineCount => Lines.Length;

        public string GetLineText(int line)
        {
            return Lines[line];
        }

        private string[] Lines => Text.Split('\n');
    }
}

namespace _3S.CoDeSys.ImplementationObject
{
    public interface IImplementationObject
    {
    }
}

namespace _3S.CoDeSys.STObject
{
    using _3S.CoDeSys.ImplementationObject;

    public interface ISTImplementationObject : IImplementationObject
    {
        ITextDocument TextDocument { get; }
    }

    [TypeGuid("{3B83B776-FB25-43b8-99F2-3C507C9143FC}")]
    public class STImplementationObject : ISTImplementationObject
    {
        public ITextDocument TextDocument { get; } = new TextDocument();
    }
}

namespace _3S.CoDeSys.VarDeclObject
{
    public interface IVarDeclObject
    {
    }

    public interface ITextVarDeclObject : IVarDeclObject
    {
        ITextDocument TextDocument { get; }
    }

    public class TextVarDeclObject : ITextVarDeclObject
    {
        public ITextDocument TextDocument { get; } = new TextDocument();
    }
}

namespace _3S.CoDeSys.POUObject
{
    using _3S.CoDeSys.ImplementationObject;
    using _3S.CoDeSys.VarDeclObject;

    public enum POULevel
    {
        Program,
        FunctionBlock,
        Function
    }

    public interface IPOUObject : IObject
    {
        POULevel Level { get; set; }

        IImplementationObject Implementation { get; set; }

        IVarDeclObject Interface { get; }

        IEmbeddedObject[] EmbeddedObjects { get; }

        string GetLanguageModel();
    }

    [TypeGuid("{6F9DAC99-8DE1-4efc-8465-68AC443B7D08}")]
    public class POUObject : ObjectBase, IPOUObject
    {
        public POULevel Level { get; set; }

        public IImplementationObject Implementation { get; set; }

        public IVarDeclObject Interface { get; } = new TextVarDeclObject();

        public IEmbeddedObject[] EmbeddedObjects => new IEmbeddedObject[0];

        public string GetLanguageModel()
        {
            return ((ITextVarDeclObject)Interface).TextDocument.Text;
        }
    }
}

namespace _3S.CoDeSys.GVLObject
{
    using _3S.CoDeSys.VarDeclObject;

    public interface IGVLObject : IObject
    {
        IVarDeclObject Interface { get; }
    }

    [TypeGuid("{ffbfa93a-b94d-45fc-a329-229860183b1d}")]
    public class GVLObject : ObjectBase, IGVLObject
    {
        public IVarDeclObject Interface { get; } = new TextVarDeclObject();
    }
}

namespace _3S.CoDeSys.TaskConfig
{
    public interface ITaskConfigObject : IObject
    {
    }

    [TypeGuid("{ae1de277-a207-4a28-9efb-456c06bd52f3}")]
    public class TaskConfigObject : ObjectBase, ITaskConfigObject
    {
    }

    /// <summary>A program call of a task.</summary>
    public class TaskPOU
    {
        public TaskPOU(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public interface ITaskObject : IObject
    {
        string Interval { get; set; }

        IList<TaskPOU> POUs { get; }

        TaskPOU CreatePOU(string name);
    }

    [TypeGuid("{98a2708a-9b18-4f31-82ed-a1465b24fa2d}")]
    public class TaskObject : ObjectBase, ITaskObject
    {
        public string Interval { get; set; } = string.Empty;

        public IList<TaskPOU> POUs { get; } = new List<TaskPOU>();

        public TaskPOU CreatePOU(string name)
        {
            return new TaskPOU(name);
        }
    }
}
