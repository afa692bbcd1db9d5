using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Protection;

namespace VideoEditor
{
    /// <summary>
    /// The program: creates the main window and its model at start-up.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>The project file named on the command line, made absolute, opened at start-up.</summary>
        public static string StartupProjectPath { get; private set; }

        /// <summary>The portal user; MainWindowModel.User is the same object.</summary>
        public static ActioUser CurrentUser { get; set; }

        /// <summary>The portal's page for buying a licence.</summary>
        public static string BuyUrl
        {
            get { return SettingsProject.Instance.PortalAddress + "/buy"; }
        }

        public static string CurrentVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            StartupProjectPath = e.Args.Select(Path.GetFullPath).FirstOrDefault();
            var window = new MainWindow();
            var model = new MainWindowModel(window);
            window.DataContext = model;
            MainWindow = window;
            window.Show();
            VideoEditorData.Instance.CheckSerial(false, window, CurrentUser);
        }
    }
}
