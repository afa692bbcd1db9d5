using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VideoEditor.UI.Service;

namespace VideoEditor.UI.Controls
{
    /// <summary>
    /// HTML editor of the property windows: a WebBrowser whose page body is editable. Html is the
    /// content shown; the user's edits go back to Html cleaned by HtmlSanitizer, and ImageSource
    /// renders what the browser shows.
    /// </summary>
    public class Browser : ContentControl
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(
            "Html", typeof(string), typeof(Browser),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHtmlChanged));

        private readonly DispatcherTimer _timer;
        private string _documentHtml;
        private bool _isReading;

        public Browser()
        {
            InitialSource = "about:blank";
            WebBrowser = new WebBrowser();
            WebBrowser.LoadCompleted += (sender, e) => OnDocumentLoaded();
            Content = WebBrowser;
            // The edits in the page raise no WPF events, so the page is read a few times a second.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            _timer.Tick += (sender, e) =>
            {
                // A page that is still loading may refuse to answer; the next tick reads it again.
                try
                {
                    ReadDocument();
                }
                catch (TargetInvocationException)
                {
                }
                catch (COMException)
                {
                }
            };
            Loaded += (sender, e) =>
            {
                ShowHtml();
                _timer.Start();
            };
            Unloaded += (sender, e) => _timer.Stop();
        }

        protected WebBrowser WebBrowser { get; private set; }

        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        /// <summary>
        /// The page shown while there is no Html.
        /// </summary>
        public string InitialSource { get; set; }

        /// <summary>
        /// A picture of the page as the browser shows it; null before the page is shown.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                var view = Document as IViewObject;
                var width = (int)WebBrowser.ActualWidth;
                var height = (int)WebBrowser.ActualHeight;
                if (view == null || width <= 0 || height <= 0)
                    return null;
                using (var bitmap = new Bitmap(width, height))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        var hdc = graphics.GetHdc();
                        var bounds = new Rect32 { Right = width, Bottom = height };
                        view.Draw(1, -1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, hdc, ref bounds, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                        graphics.ReleaseHdc(hdc);
                    }
                    return AnimatedGif.ConvertToBitmapSource(bitmap);
                }
            }
        }

        /// <summary>
        /// The page's document (a COM object), null while none is loaded.
        /// </summary>
        protected object Document
        {
            get { return WebBrowser.Document; }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                WebBrowser.Focus();
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var browser = (Browser)d;
            if (!browser._isReading && browser.IsLoaded)
                browser.ShowHtml();
        }

        private void ShowHtml()
        {
            if (string.IsNullOrEmpty(Html))
                WebBrowser.Navigate(new Uri(InitialSource));
            else
                WebBrowser.NavigateToString(Html);
        }

        private void OnDocumentLoaded()
        {
            var body = Body;
            if (body == null)
                return;
            SetProperty(body, "contentEditable", "true");
            // What the page shows now is the Html it was given; only later edits go back.
            _documentHtml = (string)GetProperty(body, "innerHTML");
        }

        /// <summary>
        /// Puts the page's body into Html when the user changed it.
        /// </summary>
        protected virtual void ReadDocument()
        {
            var body = Body;
            if (body == null || _documentHtml == null)
                return;
            var html = (string)GetProperty(body, "innerHTML") ?? string.Empty;
            if (html == _documentHtml)
                return;
            _documentHtml = html;
            _isReading = true;
            SetCurrentValue(HtmlProperty, HtmlSanitizer.Sanitize(html));
            _isReading = false;
        }

        private object Body
        {
            get { return Document == null ? null : GetProperty(Document, "body"); }
        }

        protected static object GetProperty(object target, string name)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }

        protected static void SetProperty(object target, string name, object value)
        {
            target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new[] { value });
        }

        protected static object Invoke(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Rect32
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// The OLE interface through which the page draws itself into a device context.
        /// </summary>
        [ComImport, Guid("0000010d-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IViewObject
        {
            [PreserveSig]
            int Draw(int drawAspect, int index, IntPtr aspect, IntPtr targetDevice, IntPtr hdcTargetDev, IntPtr hdcDraw,
                [In] ref Rect32 bounds, IntPtr windowBounds, IntPtr continueCallback, IntPtr continueArgument);
        }
    }
}
