// Stand-in for the host IDE: its engine (messages, projects, frame) and the system instances.
// Plain and in memory; the real host cannot be had here.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.Core
{
    /// <summary>The host's well-known services.</summary>
    public static class SystemInstances
    {
        public static Engine Engine { get; } = new Engine();

        public static IObjectManager ObjectMgr { get; } = new ObjectManager();

        public static ILanguageModelManager LanguageModelMgr { get; } = new LanguageModelManager();

        public static IOnlineManager OnlineMgr { get; } = new OnlineManager();
    }

    public class Engine
    {
        public MessageService MessageService { get; } = new MessageService();

        public Projects Projects { get; } = new Projects();

        public Frame Frame { get; } = new Frame();
    }

    /// <summary>Prints each message to the console and keeps it.</summary>
    public class MessageService
    {
        public List<string> Messages { get; } = new List<string>();

        public void Error(string message)
        {
            Add("Error", message);
        }

        public void Warning(string message)
        {
            Add("Warning", message);
        }

        public void Information(string message)
        {
            Add("Information", message);
        }

        private void Add(string severity, string message)
        {
            var text = severity + ": " + message;
            Messages.Add(text);
            Console.WriteLine(text);
        }
    }

    public delegate void PrimaryProjectSwitchedEventHandler(IProject oldProject, IProject newProject);

    public interface IProject
    {
        int Handle { get; }
    }

    public class Project : IProject
    {
        public Project(int handle)
        {
            Handle = handle;
        }

        public int Handle { get; }
    }

    public class Projects
    {
        private int lastHandle;

        public IProject PrimaryProject { get; private set; }

        public event PrimaryProjectSwitchedEventHandler PrimaryProjectSwitched;

        /// <summary>Host side: opens a new, empty project and makes it the primary one.</summary>
        public IProject OpenProject()
        {
            var oldProject = PrimaryProject;
            var project = new Project(++lastHandle);
            ((ObjectManager)SystemInstances.ObjectMgr).CreateProject(project.Handle);
            PrimaryProject = project;
            PrimaryProjectSwitched?.Invoke(oldProject, project);
            return project;
        }
    }

    /// <summary>The main window's views.</summary>
    public class Frame
    {
        public IView[] GetViews(Guid viewTypeGuid)
        {
            return viewTypeGuid == NavigatorControl.NavigatorView.DeviceNavigatorGuid
                ? new IView[] { new NavigatorControl.NavigatorView(SystemInstances.Engine.Projects.PrimaryProject.Handle) }
                : new IView[0];
        }
    }

    [Serializable]
    public class InvalidProjectHandleException : Exception
    {
        public InvalidProjectHandleException(int handle)
            : base("Invalid project handle " + handle)
        {
        }
    }
}
