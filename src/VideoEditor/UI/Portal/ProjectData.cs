namespace VideoEditor.UI.Portal
{
    /// <summary>
    /// A project of the user on the video portal, as the projects window lists it.
    /// </summary>
    public sealed class ProjectData
    {
        public string GUID { get; set; }

        /// <summary>The project file on the portal.</summary>
        public string AvsxPath { get; set; }

        /// <summary>The video on the portal.</summary>
        public string FlvPath { get; set; }

        /// <summary>Size in megabytes, as text.</summary>
        public string SizeMb { get; set; }
    }
}
