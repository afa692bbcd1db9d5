/*
 * Builds a multipart form upload and runs it on a thread-pool thread. AddData and AddFile only
 * record name/value pairs; Send replays them into a MultiPartForm, forwards its progress events,
 * sends it, then reads the server's answer for OnResponse. Any exception in sending, reading or
 * OnResponse is logged and reported through OnFailed, never thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using VideoEditor.Log;

namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// Collects the fields of a MultiPartForm and sends it on a pool thread; the answer of the
    /// server is handed to OnResponse. Failures are logged and handed to OnFailed, as the caller
    /// has already returned.
    /// </summary>
    public abstract class AsyncMultiPartForm : IDisposable
    {
        /// <summary>
        /// The one request serves both for writing the form and for GetResponse.
        /// </summary>
        private readonly HttpWebRequest _request;
        private readonly List<MultiPartFormPair> _formData = new List<MultiPartFormPair>();

        /// <summary>
        /// Raised from the pool thread, so UI handlers must dispatch to their own thread.
        /// </summary>
        public event EventHandler<EventArgs<long>> PositionChanged;
        public event EventHandler<EventArgs<long>> LengthChanged;

        protected AsyncMultiPartForm(HttpWebRequest request)
        {
            _request = request;
        }

        public void AddData(string name, string value)
        {
            _formData.Add(new MultiPartFormPair(name, value, MultiPartFormValueType.Data));
        }

        /// <summary>
        /// Only the path is stored; the file is read when the form is sent.
        /// </summary>
        public void AddFile(string name, string file)
        {
            _formData.Add(new MultiPartFormPair(name, file, MultiPartFormValueType.File));
        }

        /// <summary>
        /// Returns at once; the result arrives later through OnResponse or OnFailed.
        /// </summary>
        public void SendAsync()
        {
            ThreadPool.QueueUserWorkItem(state => Send());
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the whole response body as text, on the pool thread.
        /// </summary>
        protected abstract void OnResponse(string response);

        protected virtual void OnFailed()
        {
        }

        private void Send()
        {
            try
            {
                using (var form = new MultiPartForm(_request))
                {
                    foreach (MultiPartFormPair pair in _formData)
                    {
                        if (pair.Type == MultiPartFormValueType.Data)
                            form.AddData(pair.Name, pair.Value);
                        else
                            form.AddFile(pair.Name, pair.Value);
                    }
                    // Re-raises the form's events with this object as sender, so subscribers never
                    // see the inner MultiPartForm.
                    form.LengthChanged += (s, e) => { if (LengthChanged != null) LengthChanged(this, e); };
                    form.PositionChanged += (s, e) => { if (PositionChanged != null) PositionChanged(this, e); };
                    form.SendForm();
                }

                // The form is disposed before this point, so the request body is complete when the
                // response is requested.
                using (WebResponse response = _request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    OnResponse(reader.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                OnFailed();
            }
        }
    }
}
