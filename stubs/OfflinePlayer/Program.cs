// Stand-in for the offline AIR player, a separate program the editor ships in its player\ folder.
// The build copies this one program under the three names the editor looks for:
// - player\AirPlayer\airplayer.exe, started by the preview as -avs <project> -flv <video>
//   -shortname [-hideFilePath]: it plays nothing and shows which project and video it was given
//   (only their file names with -hideFilePath);
// - player\Player.OfflineBootstrap.exe, copied as <name>.exe beside a saved presentation's data
//   folder: it starts data\airplayer.exe with the files data\data.xml names;
// - player\AdobeAIRInstaller.exe: it installs nothing.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace OfflinePlayer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int avs = Array.IndexOf(args, "-avs");
            int flv = Array.IndexOf(args, "-flv");
            if (avs >= 0 && avs + 1 < args.Length && flv >= 0 && flv + 1 < args.Length)
            {
                string project = args[avs + 1];
                string video = args[flv + 1];
                if (args.Contains("-hideFilePath"))
                {
                    project = Path.GetFileName(project);
                    video = Path.GetFileName(video);
                }
                MessageBox.Show("Project: " + project + Environment.NewLine + "Video: " + video,
                                "Offline player stand-in (plays nothing)");
                return;
            }

            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            string dataFile = Path.Combine(data, "data.xml");
            if (!File.Exists(dataFile))
            {
                return;
            }
            XElement settings = XDocument.Load(dataFile).Root;
            Process.Start(Path.Combine(data, "airplayer.exe"),
                          string.Format("-avs \"{0}\" -flv \"{1}\"", (string)settings.Element("AvsFile"), (string)settings.Element("VideoFile")));
        }
    }
}
