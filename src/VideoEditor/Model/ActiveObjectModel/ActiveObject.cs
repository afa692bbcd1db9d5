using System;
using VideoEditor.Common;
using VideoEditor.Components.Markup.Types;

namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// An object of the project shown over the video: a hotspot or an on-time object, with its
    /// content and its markup timeline.
    /// </summary>
    public abstract class ActiveObject : ModelBase, ICloneable
    {
        /// <summary>
        /// The property name PropertyChanged reports when the object is locked or unlocked.
        /// </summary>
        public const string IsLockedPropertyName = "IsLocked";

        private ActiveContent _content;
        private ActiveObjectType _contentType = ActiveObjectType.None;
        private bool _isBlocked;
        private string _title = string.Empty;
        private int _zIndex;

        protected ActiveObject(int id)
        {
            ID = id;
        }

        public int ID { get; private set; }

        public abstract ActiveObjectKind Kind { get; }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                    return;
                _title = value;
                OnPropertyChanged("Title");
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The newer name of Title.
        /// </summary>
        public string Name
        {
            get { return Title; }
            set { Title = value; }
        }

        public bool IsBlocked
        {
            get { return _isBlocked; }
            set
            {
                if (_isBlocked == value)
                    return;
                _isBlocked = value;
                OnPropertyChanged("IsBlocked");
                OnPropertyChanged(IsLockedPropertyName);
            }
        }

        /// <summary>
        /// The newer name of IsBlocked.
        /// </summary>
        public bool IsLocked
        {
            get { return IsBlocked; }
            set { IsBlocked = value; }
        }

        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                if (_zIndex == value)
                    return;
                _zIndex = value;
                OnPropertyChanged("ZIndex");
            }
        }

        /// <summary>
        /// Setting another type gives the object new, empty content of that type.
        /// </summary>
        public ActiveObjectType ContentType
        {
            get { return _contentType; }
            set
            {
                if (_contentType == value)
                    return;
                _contentType = value;
                Content = CreateContent(value);
                OnPropertyChanged("ContentType");
            }
        }

        public ActiveContent Content
        {
            get { return _content; }
            set
            {
                if (_content == value)
                    return;
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// The timeline of the object's markup sections.
        /// </summary>
        public TimelineContainer Markup { get; set; }

        /// <summary>
        /// A copy with its own content; the markup timeline is shared.
        /// </summary>
        public virtual object Clone()
        {
            var clone = (ActiveObject)MemberwiseClone();
            if (_content != null)
            {
                clone._content = (ActiveContent)_content.Clone();
            }
            return clone;
        }

        /// <summary>
        /// Copies what a property dialog edits onto the target object.
        /// </summary>
        public virtual void CopyTo(ActiveObject target)
        {
            target.Title = Title;
            target.IsBlocked = IsBlocked;
            target.ZIndex = ZIndex;
            target.ContentType = ContentType;
            target.Content = _content == null ? null : (ActiveContent)_content.Clone();
        }

        private static ActiveContent CreateContent(ActiveObjectType type)
        {
            switch (type)
            {
                case ActiveObjectType.Image:
                    return new ActiveContentImage();
                case ActiveObjectType.Popup:
                    return new ActiveContentPopup();
                case ActiveObjectType.Sidebar:
                    return new ActiveContentSidebar();
                case ActiveObjectType.Link:
                    return new ActiveContentLink();
                default:
                    return null;
            }
        }
    }
}
