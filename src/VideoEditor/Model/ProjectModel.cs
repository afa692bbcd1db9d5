using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using VideoEditor.Common;
using VideoEditor.IO;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.Model
{
    /// <summary>
    /// The project the editor works on: its videos, active objects and scenarios, and the .avsx
    /// file it is kept in.
    /// </summary>
    public sealed class ProjectModel : ModelBase
    {
        public ProjectModel()
        {
            AvsFormat = AvsFormat.Format410;
            Author = string.Empty;
            Description = string.Empty;
            MarkerUrl = string.Empty;
            ActiveObjects = new ItemsList<ActiveObject>();
            Videos = new ItemsList<VideoFile>();
            Scenarios = new ItemsList<Scenario>();
            ActiveObjects.CollectionChanged += ItemsChanged;
            Videos.CollectionChanged += ItemsChanged;
            Scenarios.CollectionChanged += ItemsChanged;
        }

        #region Properties

        /// <summary>
        /// The format Load reads and Save writes.
        /// </summary>
        public AvsFormat AvsFormat { get; set; }

        /// <summary>
        /// The project's GUID.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The id the web portal gave the project at its last upload.
        /// </summary>
        public string WebProjectId { get; set; }

        /// <summary>
        /// The file name shown for the project, also before it is first saved.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The path the project was loaded from or last saved to; empty until then.
        /// </summary>
        public string LocalFile { get; private set; }

        public string Author { get; set; }

        public string Description { get; set; }

        public int MarkerId { get; set; }

        public string MarkerUrl { get; set; }

        public bool UseCustomMarker { get; set; }

        public bool IsLocked { get; set; }

        /// <summary>
        /// True once videos, objects or scenarios were added or removed since the last load or
        /// save.
        /// </summary>
        public bool IsChanged { get; private set; }

        public ItemsList<ActiveObject> ActiveObjects { get; private set; }

        public ItemsList<VideoFile> Videos { get; private set; }

        public ItemsList<Scenario> Scenarios { get; private set; }

        /// <summary>
        /// The id for a new active object: one above the highest in use.
        /// </summary>
        public int ActiveObjectId
        {
            get { return ActiveObjects.Count == 0 ? 1 : ActiveObjects.Max(a => a.ID) + 1; }
        }

        /// <summary>
        /// The z-index for a new active object, which puts it in front of all others.
        /// </summary>
        public int ZIndex
        {
            get { return ActiveObjects.Count == 0 ? 0 : ActiveObjects.Max(a => a.ZIndex) + 1; }
        }

        /// <summary>
        /// The id for a new video: one above the highest in use.
        /// </summary>
        public int VideoFileId
        {
            get { return Videos.Count == 0 ? 1 : Videos.Max(v => v.ID) + 1; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the project from an .avsx file into this (empty) project.
        /// </summary>
        public bool Load(string path)
        {
            if (!AvsReader.Read(this, path))
            {
                return false;
            }
            LocalFile = path;
            FileName = Path.GetFileName(path);
            CheckProject();
            IsChanged = false;
            return true;
        }

        /// <summary>
        /// Writes the project to an .avsx file. With setLocalFile the file becomes the project's
        /// own; otherwise (a preview or export copy) the project keeps its file.
        /// </summary>
        public bool Save(string path, bool setLocalFile)
        {
            if (!AvsWriter.Write(this, path))
            {
                return false;
            }
            if (setLocalFile)
            {
                LocalFile = path;
                FileName = Path.GetFileName(path);
                IsChanged = false;
            }
            return true;
        }

        /// <summary>
        /// Completes a new or loaded project: gives it a GUID, selects its first video and makes
        /// sure it has a selected scenario for scenario commands to go to. None of this counts as a
        /// change.
        /// </summary>
        public void CheckProject()
        {
            bool isChanged = IsChanged;
            if (string.IsNullOrEmpty(ID))
            {
                ID = Guid.NewGuid().ToString();
            }
            if (Videos.SelectedItem == null)
            {
                Videos.SelectedItem = Videos.FirstOrDefault();
            }
            if (Scenarios.Count == 0)
            {
                Scenarios.Add(new Scenario(1) { Title = "Scenario 1", VideoFile = Videos.SelectedItem });
            }
            if (Scenarios.SelectedItem == null)
            {
                Scenarios.SelectedItem = Scenarios[0];
            }
            IsChanged = isChanged;
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsChanged = true;
        }

        #endregion
    }
}
