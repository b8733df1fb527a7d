using Eto.Forms;

namespace RadialMenu.Application.View
{
    // A plug-in window: owned by a Rhino window, reading its storage through the given services.
    public class BaseForm : Form
    {
        protected Window? RhinoWindow { get; private set; }

        protected string WorkingDirectory { get; private set; } = string.Empty;

        /// <summary>
        /// Holds a null! placeholder until Create sets it; it is only valid from Initialize onward.
        /// </summary>
        protected ViewModelDependencySet Dependencies { get; private set; } = null!;

        /// <summary>
        /// Build forms through this so that Initialize runs after the owner, Rhino window, working
        /// directory and dependencies are all set.
        /// </summary>
        public static T Create<T>(Window? owner, Window? rhinoWindow, string workingDirectory, ViewModelDependencySet dependencies)
            where T : BaseForm, new()
        {
            T form = new T
            {
                Owner = owner,
                RhinoWindow = rhinoWindow,
                WorkingDirectory = workingDirectory,
                Dependencies = dependencies
            };
            form.Initialize();
            return form;
        }

        // Gives the keyboard focus back to Rhino's window.
        public void SetRhinoWindowFocus()
        {
            RhinoWindow?.Focus();
        }

        protected virtual void Initialize()
        {
        }
    }
}
