/*
 * Builds a multipart request body and streams it to an HttpWebRequest. The constructor derives a
 * boundary from an MD5 hash and sets the request's method, content type, keep-alive flag and user
 * agent. Callers queue fields with AddData and files with AddFile, then call SendForm. SendForm
 * first sizes the whole body with GetRequestSize and declares that size as ContentLength. It then
 * writes each part in the order it was added, followed by a footer. Progress is reported through
 * LengthChanged, PositionChanged and DataSended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace VideoEditor.ServerInteraction
{
  public sealed class MultiPartForm : IDisposable
  {
    private const string templateData = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n";
    private const string templateFile = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n";
    private const string templateEnd = "--{0}--\r\n\r\n";

    #region Events

    public event EventHandler<EventArgs<long>> PositionChanged;
    public event EventHandler<EventArgs<long>> LengthChanged;
    public event EventHandler<EventArgs> DataSended;

    #endregion

    #region Properties

    public long Length
    {
      get { return _length; }
    }
    public long Position
    {
      get { return _position; }
    }

    #endregion

    #region Fields

    private readonly HttpWebRequest _request;
    private readonly string _boundary;
    /// <summary>
    /// Keyed by file extension. GetMimeType looks entries up here and falls back to a fixed default
    /// when none matches.
    /// </summary>
    private readonly Dictionary<string, string> _mimeTypes = new Dictionary<string, string>
                                                               {
                                                                 {ReservedStatics.blo("\u0011^IL"), ReservedStatics.blo("^OOSV\\^KVPQ\u0010P\\KZK\u0012LKMZ^R")},
                                                                 {ReservedStatics.blo("\u0011^ILG"), ReservedStatics.blo("KZGK\u0010GRS")},
                                                                 {ReservedStatics.blo("\u0011GRS"), ReservedStatics.blo("KZGK\u0010GRS")},
                                                                 {ReservedStatics.blo("\u0011KGK"), ReservedStatics.blo("KZGK\u0010OS^VQ")},
                                                                 {ReservedStatics.blo("\u0011ZGZ"), ReservedStatics.blo("^OOSV\\^KVPQ\u0010P\\KZK\u0012LKMZ^R")},
                                                                 {ReservedStatics.blo("\u0011EVO"), ReservedStatics.blo("^OOSV\\^KVPQ\u0010G\u0012\\PROMZLLZ[")},
                                                                 {ReservedStatics.blo("\u0011UOX"), ReservedStatics.blo("VR^XZ\u0010UOZX")},
                                                                 {ReservedStatics.blo("\u0011]RO"), ReservedStatics.blo("VR^XZ\u0010]RO")},
                                                                 {ReservedStatics.blo("\u0011OQX"), ReservedStatics.blo("VR^XZ\u0010OQX")},
                                                                 {ReservedStatics.blo("\u0011XVY"), ReservedStatics.blo("VR^XZ\u0010XVY")},
                                                                 {ReservedStatics.blo("\u0011YSI"), ReservedStatics.blo("IV[ZP\u0010G\u0012YSI")},
                                                                 {ReservedStatics.blo("\u0011^IV"), ReservedStatics.blo("IV[ZP\u0010^IV")},
                                                                 {ReservedStatics.blo("\u0011ROX"), ReservedStatics.blo("IV[ZP\u0010ROZX")},
                                                                 {ReservedStatics.blo("\u0011RO\u000B"), ReservedStatics.blo("IV[ZP\u0010RO\u000B")}
                                                               };
    private readonly List<MultiPartFormPair> _formData = new List<MultiPartFormPair>();
    private long _length;
    private long _position;

    #endregion

    #region Methods

    public MultiPartForm(HttpWebRequest request)
    {
      _request = request;
      // The boundary is built by formatting GetMd5's output, so each instance gets its own
      // boundary.
      _boundary = string.Format(ReservedStatics.blo("D\u000FB"), GetMd5());

      request.Method = ReservedStatics.blo("oplk");
      request.ContentType = string.Format(ReservedStatics.blo("RJSKVO^MK\u0010YPMR\u0012[^K^\u0004\u001F]PJQ[^MF\u0002D\u000FB"), _boundary);
      request.KeepAlive = true;
      request.UserAgent = ReservedStatics.blo("|SV\\T}ZMMF\u001Fz[VKPM");
    }

    public void Dispose()
    {
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Only records the pair; nothing is encoded until SendForm runs. This call always returns
    /// true.
    /// </summary>
    public bool AddData(string name, string value)
    {
      _formData.Add(new MultiPartFormPair(name, value, MultiPartFormValueType.Data));
      return true;
    }
    public bool AddFile(string name, string file)
    {
      // A missing file is rejected here with false and never queued. The file is opened again
      // later, so it must still exist when SendForm runs.
      if (File.Exists(file))
      {
        _formData.Add(new MultiPartFormPair(name, file, MultiPartFormValueType.File));
        return true;
      }
      return false;
    }

    public void SendForm()
    {
      // Sizing must come first. With write-stream buffering off the body is streamed, so
      // ContentLength must be set before GetRequestStream and must equal the bytes actually
      // written.
      GetRequestSize();
      _position = 0;
      _request.ContentLength = _length;
      _request.AllowWriteStreamBuffering = false;

      using Stream requestStream = _request.GetRequestStream();
      foreach (MultiPartFormPair pair in _formData)
      {
        switch (pair.Type)
        {
          case MultiPartFormValueType.Data:
            byte[] data = Encoding.UTF8.GetBytes(string.Format(ReservedStatics.blo(""), _boundary, pair.Name, pair.Value));
            requestStream.Write(data, 0, data.Length);
            _position += data.Length;
            if (PositionChanged != null)
            {
              PositionChanged(this, new EventArgs<long>(_position));
            }
            break;

          case MultiPartFormValueType.File:
            using (var file = new FileStream(pair.Value, FileMode.Open, FileAccess.Read))
            {
              file.Seek(0, SeekOrigin.Begin);

              byte[] header = Encoding.UTF8.GetBytes(string.Format(ReservedStatics.blo(""),
                                                                    _boundary,
                                                                    pair.Name,
                                                                    Path.GetFileName(pair.Value),
                                                                    GetMimeType(pair.Value)));
              requestStream.Write(header, 0, header.Length);

              _position += header.Length;

              var buffer = new byte[65536];
              int bytesRead;
              // Files are copied in 64 KiB chunks, with a flush and a PositionChanged after each
              // one. For example, a 1,000,000-byte file gives 15 full chunks of 65,536 bytes and
              // one of 16,960, so 16 events.
              while ((bytesRead = file.Read(buffer, 0, 65536)) > 0)
              {
                requestStream.Write(buffer, 0, bytesRead);
                requestStream.Flush();
                _position += bytesRead;
                if (PositionChanged != null)
                {
                  PositionChanged(this, new EventArgs<long>(_position));
                }
              }
              // Each file's bytes are followed by newLine, which matches the newLine.Length that
              // GetRequestSize counts for every file.
              var newLine = Encoding.UTF8.GetBytes(ReservedStatics.blo("25"));
              requestStream.Write(newLine, 0, newLine.Length);
              _position += newLine.Length;
            }
            break;
        }
      }
      {
        // The footer closes the body. A final PositionChanged then reports the full position, and
        // DataSended fires only after everything has been flushed.
        byte[] footer = Encoding.UTF8.GetBytes(string.Format(ReservedStatics.blo(""), _boundary));
        requestStream.Write(footer, 0, footer.Length);
        _position += footer.Length;
        requestStream.Flush();
        if (PositionChanged != null)
        {
          PositionChanged(this, new EventArgs<long>(_position));
        }
        if (DataSended != null)
        {
          DataSended(this, EventArgs.Empty);
        }
      }
    }

    private void GetRequestSize()
    {
      // Mirrors SendForm byte for byte: each data part's encoded text, each file's encoded header
      // plus its size on disk plus newLine, and the footer. Changing the formatting in one method
      // without the other makes ContentLength disagree with the body.
      _length = 0;

      var newLine = Encoding.UTF8.GetBytes(ReservedStatics.blo("25"));
      foreach (MultiPartFormPair pair in _formData)
      {
        switch (pair.Type)
        {
          case MultiPartFormValueType.Data:
            _length += Encoding.UTF8.GetBytes(string.Format(ReservedStatics.blo(""), _boundary, pair.Name, pair.Value)).Length;
            break;

          case MultiPartFormValueType.File:
            // The file size is read at this point, so a file that grows or shrinks before sending
            // no longer matches the declared byte count.
            _length += Encoding.UTF8.GetBytes(string.Format(ReservedStatics.blo(""), _boundary, pair.Name, Path.GetFileName(pair.Value), GetMimeType(pair.Value))).Length + (new FileInfo(pair.Value).Length + newLine.Length);
            break;
        }
      }
      _length += Encoding.UTF8.GetBytes(string.Format(ReservedStatics.blo(""), _boundary)).Length;
      // LengthChanged is raised only when the total is positive.
      if (_length > 0L)
      {
        if (LengthChanged != null)
        {
          LengthChanged(this, new EventArgs<long>(_length));
        }
      }
    }
    private string GetMimeType(string file)
    {
      string ext = Path.GetExtension(file);
      // Path.GetExtension keeps the leading dot and returns empty when there is no extension.
      // Lowercasing means .MP4 and .mp4 give the same result.
      if (!string.IsNullOrEmpty(ext) && _mimeTypes.ContainsKey(ext.ToLower()))
      {
        return _mimeTypes[ext.ToLower()];
      }
      return ReservedStatics.blo("");
    }

    private static string GetMd5()
    {
      // Hashes the text of one random double with MD5, then concatenates all 16 hash bytes, each
      // formatted with the same format string.
      var rnd = new Random();

      var md5 = new MD5CryptoServiceProvider();
      byte[] bytes = Encoding.UTF8.GetBytes(rnd.NextDouble().ToString());
      byte[] hash = md5.ComputeHash(bytes);

      return hash.Aggregate(string.Empty, (current, currentByte) => current + currentByte.ToString(ReservedStatics.blo("G\r")));
    }

    #endregion

  }
}
