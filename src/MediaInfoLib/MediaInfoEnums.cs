namespace MediaInfoLib {
    using System.IO;

    /// <summary>
    /// Kinds of Stream
    /// </summary>
    public enum StreamKind {
        /// <summary>
        /// Member order fixes the underlying integers, which the native MediaInfo calls rely on, so
        /// never reorder or insert.
        /// </summary>
        General,
        Video,
        Audio,
        Text,
        Chapters,
        Image,
    }
    /// <summary>
    /// Kinds of Information
    /// </summary>
    public enum InfoKind {
        Name,
        Text,
        Measure,
        Options,
        NameText,
        MeasureText,
        Info,
        HowTo,
    }
    /// <summary>
    /// Which information is wanted
    /// </summary>
    public enum InfoOptions {
        ShowInInform,
        Support,
        ShowInSupported,
        TypeOfValue,
    }
    /// <summary>
    /// Options of file opening
    /// </summary>
    public enum InfoFileOptions {
        /// <summary>
        /// Values are bit flags meant to be combined with bitwise OR, so new members need a free
        /// power of two.
        /// </summary>
        FileOption_Nothing = 0x00, //Nothing
        FileOption_NoRecursive = 0x01, //Don't recurse sub-directories when parsing a directory
        FileOption_CloseAll = 0x02, //Close previously opened file, if present
        FileOption_Max = 0x04 //For internal use
    }
}
