namespace MediaInfoLib {
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Wrapper of the native MediaInfo library (MediaInfo.dll; under Mono the program's config file
    /// maps it to libmediainfo.so.0). Uses the Unicode entry points, whose strings are wchar_t:
    /// two bytes wide on Windows, four elsewhere.
    /// </summary>
    public class MediaInfo {
        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfo_New();

        [DllImport("MediaInfo.dll")]
        private static extern void MediaInfo_Delete(IntPtr handle);

        [DllImport("MediaInfo.dll")]
        private static extern UIntPtr MediaInfo_Open(IntPtr handle, IntPtr fileName);

        [DllImport("MediaInfo.dll")]
        private static extern void MediaInfo_Close(IntPtr handle);

        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfo_Inform(IntPtr handle, UIntPtr reserved);

        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfo_Option(IntPtr handle, IntPtr option, IntPtr value);

        private static readonly Encoding WideEncoding =
            Environment.OSVersion.Platform == PlatformID.Win32NT ? Encoding.Unicode : new UTF32Encoding(false, false);

        private static readonly int WideSize = Environment.OSVersion.Platform == PlatformID.Win32NT ? 2 : 4;

        private readonly IntPtr _handle;

        public MediaInfo() {
            _handle = MediaInfo_New();
        }

        ~MediaInfo() {
            MediaInfo_Delete(_handle);
        }

        /// <summary>
        /// Opens and parses the file; returns the number of files opened (0 when it cannot be read).
        /// </summary>
        public int Open(string fileName) {
            IntPtr name = ToWide(fileName);
            try {
                return (int)MediaInfo_Open(_handle, name);
            }
            finally {
                Marshal.FreeHGlobal(name);
            }
        }

        public void Close() {
            MediaInfo_Close(_handle);
        }

        /// <summary>
        /// The report on the open file, in the form the "Inform" option sets.
        /// </summary>
        public string Inform() {
            return FromWide(MediaInfo_Inform(_handle, UIntPtr.Zero));
        }

        public string Option(string option, string value) {
            IntPtr nativeOption = ToWide(option);
            IntPtr nativeValue = ToWide(value);
            try {
                return FromWide(MediaInfo_Option(_handle, nativeOption, nativeValue));
            }
            finally {
                Marshal.FreeHGlobal(nativeOption);
                Marshal.FreeHGlobal(nativeValue);
            }
        }

        private static IntPtr ToWide(string text) {
            byte[] bytes = WideEncoding.GetBytes(text ?? string.Empty);
            IntPtr result = Marshal.AllocHGlobal(bytes.Length + WideSize);
            Marshal.Copy(bytes, 0, result, bytes.Length);
            for (int i = 0; i < WideSize; i++) {
                Marshal.WriteByte(result, bytes.Length + i, 0);
            }
            return result;
        }

        private static string FromWide(IntPtr text) {
            if (text == IntPtr.Zero) {
                return string.Empty;
            }
            int length = 0;
            while (WideSize == 2 ? Marshal.ReadInt16(text, length) != 0 : Marshal.ReadInt32(text, length) != 0) {
                length += WideSize;
            }
            var bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            return WideEncoding.GetString(bytes);
        }
    }
}
