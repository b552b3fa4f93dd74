// Stand-in for the host IDE: its language model (the variables that the host declares, with
// their types, and the libraries still waiting to load) and a small variable browser dialog.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace _3S.CoDeSys.Core.LanguageModel
{
    public class Variable
    {
        public Variable(string path, string type)
        {
            Path = path;
            Type = type;
        }

        /// <summary>Full dotted path, e.g. Application.PLC_PRG.rTemperature.</summary>
        public string Path { get; }

        public string Type { get; }
    }

    public interface ILanguageModelManager
    {
        Variable FindVariable(string path);
    }

    public interface ILanguageModelManager10 : ILanguageModelManager
    {
        int PendingLibrariesInLoadQueue { get; }

        event EventHandler AfterLazyLibraryLoad;
    }

    public class LanguageModelManager : ILanguageModelManager10
    {
        private readonly Dictionary<string, Variable> variables = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);

        public int PendingLibrariesInLoadQueue { get; set; }

        public IEnumerable<Variable> Variables => variables.Values;

        public event EventHandler AfterLazyLibraryLoad;

        /// <summary>Host side: declares a variable.</summary>
        public void Declare(string path, string type)
        {
            variables[path] = new Variable(path, type);
        }

        public Variable FindVariable(string path)
        {
            Variable variable;
            return path != null && variables.TryGetValue(path.Trim(), out variable) ? variable : null;
        }

        /// <summary>Host side: the pending libraries have loaded.</summary>
        public void FinishLibraryLoading()
        {
            PendingLibrariesInLoadQueue = 0;
            AfterLazyLibraryLoad?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The host's variable browser: a dialog listing the declared variables.</summary>
    public static class VariableBrowser
    {
        /// <summary>Returns the chosen variable's path, or null when the dialog is cancelled.</summary>
        public static string Browse(IWin32Window owner)
        {
            var manager = (LanguageModelManager)SystemInstances.LanguageModelMgr;
            using (var dialog = new Form { Text = "Variables", ClientSize = new Size(360, 260), StartPosition = FormStartPosition.CenterParent })
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(manager.Variables.Select(variable => (object)(variable.Path + " : " + variable.Type)).ToArray());
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                list.DoubleClick += (sender, e) => ok.PerformClick();
                dialog.Controls.Add(list);
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                if (dialog.ShowDialog(owner) != DialogResult.OK || list.SelectedIndex < 0)
                {
                    return null;
                }

                return manager.Variables.ElementAt(list.SelectedIndex).Path;
            }
        }
    }
}
