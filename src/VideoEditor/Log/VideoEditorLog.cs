namespace VideoEditor.Log
{
    using System;
    using System.IO;

    /// <summary>Appends errors and messages to the program's log file.</summary>
    public static class VideoEditorLog
    {
        private static readonly object Sync = new object();

        public static string FilePath
        {
            // The folder SettingsProject.CreateFolderCalmeno() makes; named here while
            // SettingsProject (which needs ServerInteractionModule) is not in the build yet.
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TordeNiaEditor");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "VideoEditor.log");
            }
        }

        public static void WriteException(Exception exception)
        {
            WriteLog(exception.ToString());
        }

        public static void WriteLog(string message)
        {
            try
            {
                lock (Sync)
                    File.AppendAllText(FilePath, DateTime.Now.ToString("u") + " " + message + Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }
    }
}
