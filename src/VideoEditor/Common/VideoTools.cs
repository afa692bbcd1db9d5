using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Emgu.CV;
using Emgu.CV.CvEnum;
using MediaInfoLib;
using VideoEditor.Log;
using VideoEditor.Models;
using VideoEditor.Resources;
using Action = System.Action;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Common
{
	/// <summary>
	/// Класс для работы с видеофайлами.
	/// </summary>
	public sealed class VideoTools : IDisposable
	{
		/// <summary>
		/// Результат проверки видеофайла.
		/// </summary>
		public enum CheckResult
		{
			/// <summary>
			/// Видеофайл имеет один из неизвестных форматов.
			/// </summary>
			Other,

			/// <summary>
			/// Требуется полноценное конвертирование видеофайла.
			/// </summary>
			ConversionRequired,

			/// <summary>
			/// Требуется конвертирование видеофайла в формат Flv.
			/// </summary>
			RemuxingRequired,

			/// <summary>
			/// Видеофайл может быть воспроизведён в приложении.
			/// </summary>
			PlayableMedia,

			/// <summary>
			/// Не удаётся использовать кодек для воспроизведения видеопотока.
			/// </summary>
			CaptureError,
		}

		/// <summary>
		/// Культура для разбора числовых значений.
		/// </summary>
		private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

		/// <summary>
		/// Текст сообщения ошибки, возникающей при захвате кадров видеофайла.
		/// </summary>
		public static string CaptureErrorMessage;

		/// <summary>
		/// Модель главного окна.
		/// </summary>
		public MainWindowModel Model;

		/// <summary>
		/// Признак активного процесса отмены текущей операции.
		/// </summary>
		private bool _isCancelling;

		/// <summary>
		/// Создание журнала основного процесса (второго процесса в случае разделения операций на два процесса).
		/// </summary>
		private StringBuilder _logger;

		/// <summary>
		/// Первый процесс для выполнения операций по обработке видеофайла.
		/// </summary>
		private Process _processConvert1;

		/// <summary>
		/// Второй процесс для выполнения операций по обработке видеофайла.
		/// </summary>
		private Process _processConvert2;

		/// <summary>
		/// Признак успешного выполнения текущего шага операции.
		/// </summary>
		private bool _stepResult;

		/// <summary>
		/// Длительность видеофрагмента (в сек.).
		/// </summary>
		private double _videoDuration;

		/// <summary>
		/// Признак неопределённого хода выполнения основного процесса (без отображения процента выполнения).
		/// </summary>
		private bool _isIndeterminate;

		/// <summary>
		/// Текущее значение процентов прогресса операций.
		/// </summary>
		private double _progressValue;

		/// <summary>
		/// Шаблон регулярного выражения для получения информации о хода выполнения основного процесса.
		/// </summary>
		private readonly Regex _progressRegex = new Regex(ReservedStatics.blo(""), RegexOptions.Compiled | RegexOptions.Singleline);

		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="model">Модель главного окна.</param>
		public VideoTools(MainWindowModel model)
		{
			// The model supplies the progress dialog and the main window that every operation
			// below reports to.
			Model = model;
		}

		/// <summary>
		/// Kills any child process still running and releases both Process objects. The finally
		/// blocks clear the references even if Kill or Dispose throws. It is called between steps,
		/// after a confirmed cancel and from the finalizer, so it has to accept fields that are
		/// already null.
		/// </summary>
		public void Dispose()
		{
			if (_processConvert1 != null)
			{
				try
				{
					if (!_processConvert1.HasExited)
					{
						_processConvert1.Kill();
					}
					_processConvert1.Dispose();
				}
				finally
				{
					_processConvert1 = null;
				}
			}

			if (_processConvert2 != null)
			{
				try
				{
					if (!_processConvert2.HasExited)
					{
						_processConvert2.Kill();
					}
					_processConvert2.Dispose();
				}
				finally
				{
					_processConvert2 = null;
				}
			}
		}

		/// <summary>
		/// Выполняет конвертирование видеофайла в формат видеопотока Flv.
		/// </summary>
		/// <param name="sourceFile">Исходный файл.</param>
		/// <param name="destinationFile">Конечный файл.</param>
		/// <returns>Путь к конечному файлу или <see cref="String.Empty"/> при возникновении ошибки.</returns>
		public string ConvertToFlv(string sourceFile, string destinationFile)
		{
			// Per-operation state is reset because one instance can run several operations, and
			// the cancel handler and progress callback read these fields.
			_isCancelling = false;
			_isIndeterminate = false;
			_progressValue = 0;
			// A fresh log collects the first child process's standard-error lines;
			// ConvertVideoHandler writes it out only when that step yields no usable file.
			_logger = new StringBuilder();

			// Defaults for when MediaInfo cannot open the file: video 1000 and audio 128 (kbps
			// after the scaling below), two channels, 25 fps, zero size and zero duration.
			int videoBitrate = 1000;
			int audioBitrate = 128;
			int audioChannels = 2;
			int width = 0;
			int height = 0;
			string audioFormat = string.Empty;
			double frameRate = 25;
			double duration = 0;

			var mediaInfo = new MediaInfo();

			if (mediaInfo.Open(sourceFile) > 0)
			{
				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo(""));
				string resultString = mediaInfo.Inform();
				// TryParse stores 0 on failure, overwriting the default, which is why each value
				// is checked again after parsing.
				int.TryParse(resultString, NumberStyles.Integer, Culture, out videoBitrate);
				// MediaInfo reports bits per second. Multiplying by 0.001 and truncating gives
				// kbps, e.g. 1,536,000 becomes 1536.
				videoBitrate = (int) (videoBitrate*0.001);
				// Пустое или нечитаемое значение даёт 0, и тогда остаётся значение по умолчанию.
				if (videoBitrate <= 0)
				{
					videoBitrate = 1000;
				}

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("~J[VP\u0004\u001AyPMR^K\u001A"));
				audioFormat = mediaInfo.Inform();

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("~J[VP\u0004\u001A}VKm^KZ\u001A"));
				resultString = mediaInfo.Inform();
				// Same pattern as the video bitrate: parse, scale to kbps, and restore 128 when
				// the result is not positive.
				int.TryParse(resultString, NumberStyles.Integer, Culture, out audioBitrate);
				audioBitrate = (int) (audioBitrate*0.001);
				if (audioBitrate <= 0)
				{
					audioBitrate = 128;
				}

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo(""));
				resultString = mediaInfo.Inform();
				// The channel count is used as parsed, with no scaling; non-positive or unparsable
				// values become 2.
				int.TryParse(resultString, NumberStyles.Integer, Culture, out audioChannels);
				if (audioChannels <= 0)
				{
					audioChannels = 2;
				}

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("iV[ZP\u0004\u001AhV[KW\u001A"));
				resultString = mediaInfo.Inform();
				// Width and height have no fallback. A failed parse leaves 0, which selects the
				// lowest bitrate cap below and is passed on as the output size.
				int.TryParse(resultString, NumberStyles.Integer, Culture, out width);

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("iV[ZP\u0004\u001AwZVXWK\u001A"));
				resultString = mediaInfo.Inform();
				int.TryParse(resultString, NumberStyles.Integer, Culture, out height);

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo(""));
				resultString = mediaInfo.Inform();

				// For the one value compared here the frame rate stays 25 without a further query.
				// Otherwise the rate is read, and a non-positive or unparsable result falls back
				// to 25.
				if (resultString == ReservedStatics.blo("iym"))
				{
					frameRate = 25;
				}
				else
				{
					mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo(""));
					resultString = mediaInfo.Inform();
					double.TryParse(resultString, NumberStyles.Float, Culture, out frameRate);
					if (frameRate <= 0)
					{
						frameRate = 25;
					}
				}

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("iV[ZP\u0004\u001A{JM^KVPQ\u001A"));
				resultString = mediaInfo.Inform();
				// Duration arrives in milliseconds and is stored in seconds, e.g. 90500 becomes
				// 90.5.
				double.TryParse(resultString, NumberStyles.Float, Culture, out duration);
				duration *= 0.001;

				// A result under one second, which includes a failed parse giving 0, triggers a
				// second query scaled the same way. If that also fails, duration stays 0, and the
				// progress callback then shows indeterminate progress.
				if (duration < 1)
				{
					mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("xZQZM^S\u0004\u001A{JM^KVPQ\u001A"));
					resultString = mediaInfo.Inform();
					double.TryParse(resultString, NumberStyles.Float, Culture, out duration);
					duration *= 0.001;
				}

				mediaInfo.Close();
			}

			// Caps the video bitrate by frame width: above 1920 to 8000, above 1280 to 6000, above
			// 640 to 2000, above 320 to 500, otherwise 300. A 1280-wide source at 4500 kbps lands
			// in the above-640 band and drops to 2000; bitrates already under the cap pass
			// unchanged.
			if (width > 1920)
			{
				if (videoBitrate > 8000)
				{
					videoBitrate = 8000;
				}
			}
			else if (width > 1280)
			{
				if (videoBitrate > 6000)
				{
					videoBitrate = 6000;
				}
			}
			else if (width > 640)
			{
				if (videoBitrate > 2000)
				{
					videoBitrate = 2000;
				}
			}
			else if (width > 320)
			{
				if (videoBitrate > 500)
				{
					videoBitrate = 500;
				}
			}
			else if (videoBitrate > 300)
			{
				videoBitrate = 300;
			}

			// Two-channel audio is capped at 320 kbps. Six-channel audio in the one format
			// compared here gets -1, which ConvertVideoHandler turns into copying the audio
			// stream; any other channel count keeps its parsed bitrate.
			if (audioChannels == 2)
			{
				if (audioBitrate > 320)
				{
					audioBitrate = 320;
				}
			}
			else if ((audioChannels == 6) && (audioFormat == ReservedStatics.blo("~~|")))
			{
				audioBitrate = -1;
			}

			// The handler runs on a thread-pool thread so that the dialog can be shown here. It is
			// started before the cancel handler is attached, so it may already be working when the
			// subscription is made.
			Func<string, string, Size, double, double, int, int, string> convertVideoHandler = ConvertVideoHandler;
			IAsyncResult funcResult = convertVideoHandler.BeginInvoke(sourceFile, destinationFile, new Size(width, height),
				frameRate, duration, videoBitrate, audioBitrate, null, null);

			Model.ProgressDialogModel.OnCancelled += ProgressDialogModelOnCancelled;
			Model.ProgressDialogModel.Show(LocalizedStrings.VideoConversionDialogTitle,
				LocalizedStrings.VideoConversionConvertingMessage,
				true, true);

			// EndInvoke blocks until the handler returns and rethrows any exception it raised. A
			// confirmed cancel turns the result into an empty string even if the handler finished.
			string result = convertVideoHandler.EndInvoke(funcResult);
			if (Model.ProgressDialogModel.IsCanceled)
			{
				result = string.Empty;
			}

			// Kills and releases any child process still alive before the dialog closes and the
			// cancel handler is detached.
			Dispose();

			Model.ProgressDialogModel.Close();
			Model.ProgressDialogModel.OnCancelled -= ProgressDialogModelOnCancelled;

			// Queued on the main window's dispatcher rather than run directly, so the call works
			// from whichever thread this method runs on.
			Model.MainWindow.Dispatcher.BeginInvoke(new Action(() => Model.MainWindow.Focus()));

			return result;
		}

		/// <summary>
		/// Обработчик фоновой задачи конвертирования видеофайла в видеопоток Flv.
		/// </summary>
		/// <param name="sourceFile">Исходный файл.</param>
		/// <param name="destinationFile">Конечный файл.</param>
		/// <param name="size">Размеры видеоизображения.</param>
		/// <param name="frameRate">Частота кадров.</param>
		/// <param name="duration">Длительность видеофрагмента.</param>
		/// <param name="videoBitrate">Битрейт видеопотока.</param>
		/// <param name="audioBitrate">Битрейт аудиопотока (для значения <i>-1</i> аудиопоток копируется).</param>
		/// <returns>Путь к конечному файлу или <see cref="String.Empty"/> при возникновении ошибки.</returns>
		private string ConvertVideoHandler(string sourceFile, string destinationFile, Size size, double frameRate, double duration, int videoBitrate, int audioBitrate)
		{
			// An empty or null name, e.g. a destination ending in a directory separator, ends the
			// operation before any process starts.
			string fileName = Path.GetFileNameWithoutExtension(destinationFile);
			if (string.IsNullOrEmpty(fileName))
			{
				Model.ProgressDialogModel.Close();
				return string.Empty;
			}

			// Temp file names come from the destination file name. Its 16-byte MD5 digest fits a
			// Guid exactly, and the Guid's text form gives a file-name-safe prefix. The same
			// destination name therefore always maps to the same two temp paths, which is why
			// stale copies are deleted below.
			var md5 = MD5.Create();
			string hash = new Guid(md5.ComputeHash(Encoding.Default.GetBytes(fileName))).ToString();
			md5.Dispose();

			string flvTempPath = Path.Combine(Path.GetTempPath(), hash + ReservedStatics.blo("`\\PQIZMKZ[\u0011YSI"));
			string ffmpegFile = Path.Combine(Path.GetTempPath(), hash + ReservedStatics.blo("`RZK^[^K^\u0011YSI"));

			// Releases processes left from an earlier run before new ones are assigned to the
			// fields.
			Dispose();

			if (File.Exists(flvTempPath))
			{
				File.Delete(flvTempPath);
			}

			if (File.Exists(ffmpegFile))
			{
				File.Delete(ffmpegFile);
			}

			// Stored for the progress callback, which divides the position it reads by this value.
			_videoDuration = duration;
			// Arguments are built from a format template: source, video bitrate, an audio part
			// chosen by the sign of audioBitrate, temp output, and frame size. Width and height
			// are rounded down to even numbers, e.g. 1281x721 becomes 1280x720.
			string options = string.Format(ReservedStatics.blo(""),
				sourceFile, videoBitrate, (audioBitrate < 0) ? ReservedStatics.blo("\u0012^\\P[Z\\\u001F\\POF\u001F") : string.Format(ReservedStatics.blo(""), audioBitrate), flvTempPath,
				size.Width - (size.Width%2), size.Height - (size.Height%2));

			// The second process reads the temporary Flv and writes the metadata file.
			string optionsMeta = string.Format(ReservedStatics.blo(""), flvTempPath, ffmpegFile);

			// Standard error is redirected and read asynchronously, so each line reaches
			// ProcessConvertErrorDataReceived while WaitForExit blocks this thread.
			// BeginErrorReadLine has to follow Start.
			_processConvert1 = new Process();
			_processConvert1.StartInfo.CreateNoWindow = true;
			_processConvert1.StartInfo.UseShellExecute = false;
			_processConvert1.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ReservedStatics.blo("YYROZX\u0011ZGZ"));
			_processConvert1.StartInfo.Arguments = options;
			_processConvert1.StartInfo.RedirectStandardError = true;
			_processConvert1.ErrorDataReceived += ProcessConvertErrorDataReceived;
			_processConvert1.Start();
			_processConvert1.BeginErrorReadLine();
			_processConvert1.WaitForExit();

			// Stops only when the dialog reports cancellation and no confirmation prompt is open.
			// While the prompt is open (_isCancelling true), work goes on and
			// ProgressDialogModelOnCancelled decides.
			if (Model.ProgressDialogModel.IsCanceled && !_isCancelling)
			{
				Model.ProgressDialogModel.Close();
				return string.Empty;
			}

			// The second step reports no percentage, so progress is set to 100 and the dialog
			// switches to indeterminate. During an open prompt only the fields change, and the
			// cancel handler restores the dialog from them if the user declines.
			_isIndeterminate = true;
			_progressValue = 100;
			if (!_isCancelling)
			{
				Model.ProgressDialogModel.IsIndeterminate = true;
			}

			// Success is judged only by the output file: missing or zero length counts as failure.
			_stepResult = true;

			if (!File.Exists(flvTempPath))
			{
				_stepResult = false;
			}
			else
			{
				var fi = new FileInfo(flvTempPath);
				if (fi.Length == 0)
				{
					_stepResult = false;
				}
			}

			if (!_stepResult)
			{
				// The collected standard-error output reaches the log only on this failure path.
				VideoEditorLog.WriteLog(string.Format(ReservedStatics.blo(""), Environment.NewLine, _logger));
				// Dispatcher.Invoke shows the box on the UI thread and blocks this handler until
				// the user closes it.
				Model.MainWindow.Dispatcher.Invoke(new Action(() => MessageBox.Show(Model.MainWindow, LocalizedStrings.VideoConversionInvalidVideoFile,
					LocalizedStrings.VideoConversionDialogTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK)));
				Model.ProgressDialogModel.Close();

				return string.Empty;
			}

			options = optionsMeta;

			// No output is redirected for this process, so nothing updates the percentage and the
			// dialog stays indeterminate while it runs.
			_processConvert2 = new Process();
			_processConvert2.StartInfo.CreateNoWindow = true;
			_processConvert2.StartInfo.UseShellExecute = false;
			_processConvert2.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ReservedStatics.blo("F^R[V\u0011ZGZ"));
			_processConvert2.StartInfo.Arguments = options;
			_processConvert2.Start();
			_processConvert2.WaitForExit();

			if (Model.ProgressDialogModel.IsCanceled && !_isCancelling)
			{
				Model.ProgressDialogModel.Close();
				return string.Empty;
			}

			_stepResult = true;

			// The metadata file is checked the same way: missing or zero length is a failure.
			if (!File.Exists(ffmpegFile))
			{
				_stepResult = false;
			}
			else
			{
				var fi = new FileInfo(ffmpegFile);
				if (fi.Length == 0)
				{
					_stepResult = false;
				}
			}

			if (!_stepResult)
			{
				Model.MainWindow.Dispatcher.Invoke(new Action(() => MessageBox.Show(Model.MainWindow, LocalizedStrings.VideoConversionFailedToWriteMetadata,
					LocalizedStrings.VideoConversionDialogTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK)));
				Model.ProgressDialogModel.Close();

				return string.Empty;
			}

			// Overwrites three metadata attributes in the final file with the source frame rate,
			// the duration in seconds and the localized creator text.
			FlvTools.RewriteMetadataAttribute(ffmpegFile, ReservedStatics.blo("YM^RZM^KZ"), frameRate);
			FlvTools.RewriteMetadataAttribute(ffmpegFile, ReservedStatics.blo("[JM^KVPQ"), duration);
			FlvTools.RewriteMetadataAttribute(ffmpegFile, ReservedStatics.blo("RZK^[^K^\\MZ^KPM"), LocalizedStrings.VideoConversionFlvMetaCreator);

			try
			{
				// An existing destination is overwritten. Any exception is logged and reported
				// with the file-in-use message.
				File.Copy(ffmpegFile, destinationFile, true);
			}
			catch (Exception ex)
			{
				VideoEditorLog.WriteException(ex);
				Model.MainWindow.Dispatcher.Invoke(new Action(() => MessageBox.Show(Model.MainWindow,
					LocalizedStrings.VideoConversionFileInUse,
					LocalizedStrings.VideoConversionDialogTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK)));

				Model.ProgressDialogModel.Close();
				return string.Empty;
			}

			// Temp files are removed only on success. Failure paths leave them, and the next run
			// for the same destination name deletes them before starting.
			File.Delete(flvTempPath);
			File.Delete(ffmpegFile);
			Dispose();

			_isIndeterminate = false;
			Model.ProgressDialogModel.IsIndeterminate = false;

			// If a cancel prompt opened after the copy, this waits for the answer so the dialog is
			// not closed under it. The cancel handler clears _isCancelling on both answers.
			while (_isCancelling)
			{
				Thread.Sleep(10);
			}
			Model.ProgressDialogModel.Close();

			return destinationFile;
		}

		/// <summary>
		/// Выполняет замену контейнера на контейнер видеопотока Flv.
		/// </summary>
		/// <param name="sourceFile">Исходный файл.</param>
		/// <param name="destinationFile">Конечный файл.</param>
		/// <returns>Путь к конечному файлу или <see cref="String.Empty"/> при возникновении ошибки.</returns>
		public string RemuxToFlv(string sourceFile, string destinationFile)
		{
			// Same reset as ConvertToFlv except for the log, so _logger keeps whatever an earlier
			// conversion left, and the callback appends to it when it is not null.
			_isCancelling = false;
			_isIndeterminate = false;
			_progressValue = 0;

			// Defaults used when MediaInfo cannot open the file; audio is re-encoded unless the
			// format check below says otherwise.
			double frameRate = 25;
			double duration = 0;
			int audioBitrate = 0;
			bool encodeAudio = true;

			var mediaInfo = new MediaInfo();

			if (mediaInfo.Open(sourceFile) > 0)
			{
				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo(""));
				string resultString = mediaInfo.Inform();
				// Unlike ConvertToFlv, the frame rate is parsed with no special-value branch;
				// non-positive or unparsable results become 25.
				double.TryParse(resultString, NumberStyles.Float, Culture, out frameRate);
				if (frameRate <= 0)
				{
					frameRate = 25;
				}

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("iV[ZP\u0004\u001A{JM^KVPQ\u001A"));
				resultString = mediaInfo.Inform();
				double.TryParse(resultString, NumberStyles.Float, Culture, out duration);
				// Milliseconds to seconds; a failed parse leaves 0 with no second query here.
				duration *= 0.001;

				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("~J[VP\u0004\u001AyPMR^K\u001A"));
				resultString = mediaInfo.Inform();
				// Audio is not re-encoded when its format equals either compared value or is
				// empty. Otherwise the bitrate is read in kbps and capped at 320, and a failed
				// parse leaves 0 with no fallback.
				if ((resultString == ReservedStatics.blo("~~|")) || (resultString == ReservedStatics.blo("rozx\u001F~J[VP")) || (resultString == string.Empty))
				{
					encodeAudio = false;
				}
				else
				{
					mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("~J[VP\u0004\u001A}VKm^KZ\u001A"));
					resultString = mediaInfo.Inform();
					int.TryParse(resultString, NumberStyles.Integer, Culture, out audioBitrate);
					audioBitrate = (int) (audioBitrate*0.001);
					if (audioBitrate > 320)
					{
						audioBitrate = 320;
					}
				}

				mediaInfo.Close();
			}

			// Same pattern as ConvertToFlv: the handler runs on a thread-pool thread while the
			// dialog is shown, and EndInvoke waits for it.
			Func<string, string, double, double, bool, int, string> remuxToFlvHandler = RemuxToFlvHandler;
			IAsyncResult funcResult = remuxToFlvHandler.BeginInvoke(sourceFile, destinationFile,
				frameRate, duration, encodeAudio, audioBitrate, null, null);

			Model.ProgressDialogModel.OnCancelled += ProgressDialogModelOnCancelled;
			Model.ProgressDialogModel.Show(LocalizedStrings.VideoConversionDialogTitle,
				LocalizedStrings.VideoConversionConvertingMessage,
				true, true);

			string result = remuxToFlvHandler.EndInvoke(funcResult);
			// Here the dialog closes and the cancel handler detaches before the result is checked,
			// and Dispose is not called.
			Model.ProgressDialogModel.Close();
			Model.ProgressDialogModel.OnCancelled -= ProgressDialogModelOnCancelled;

			if (Model.ProgressDialogModel.IsCanceled)
			{
				return string.Empty;
			}

			// The remuxed output is classified again. Anything other than PlayableMedia triggers a
			// full ConvertToFlv from the original source to the same destination. This includes an
			// empty result from a failed handler, which CheckMediaFile reports as Other.
			CheckResult checkResult = CheckMediaFile(result);
			if (checkResult != CheckResult.PlayableMedia)
			{
				result = ConvertToFlv(sourceFile, destinationFile);
			}

			Model.MainWindow.Dispatcher.BeginInvoke(new Action(() => Model.MainWindow.Focus()));

			return result;
		}

		/// <summary>
		/// Обработчик фоновой задачи замены контейнера на контейнер видеопотока Flv.
		/// </summary>
		/// <param name="sourceFile">Исходный файл.</param>
		/// <param name="destinationFile">Конечный файл.</param>
		/// <param name="frameRate">Частота кадров.</param>
		/// <param name="duration">Длительность видеофрагмента.</param>
		/// <param name="encodeAudio">Признак преобразования аудиопотока.</param>
		/// <param name="audioBitrate">Битрейт аудиопотока.</param>
		/// <returns>Путь к конечному файлу или <see cref="String.Empty"/> при возникновении ошибки.</returns>
		private string RemuxToFlvHandler(string sourceFile, string destinationFile, double frameRate, double duration, bool encodeAudio, int audioBitrate)
		{
			// Follows the steps of ConvertVideoHandler. It differs in the first process's
			// arguments, in not calling Dispose before starting, and in not writing the collected
			// error output to the log on failure.
			string fileName = Path.GetFileNameWithoutExtension(destinationFile);
			if (string.IsNullOrEmpty(fileName))
			{
				Model.ProgressDialogModel.Close();
				return string.Empty;
			}
			var md5 = MD5.Create();
			string hash = new Guid(md5.ComputeHash(Encoding.Default.GetBytes(fileName))).ToString();
			md5.Dispose();

			string flvTempPath = Path.Combine(Path.GetTempPath(), hash + ReservedStatics.blo("`\\PQIZMKZ[\u0011YSI"));
			string ffmpegFile = Path.Combine(Path.GetTempPath(), hash + ReservedStatics.blo("`RZK^[^K^\u0011YSI"));

			if (File.Exists(flvTempPath))
			{
				File.Delete(flvTempPath);
			}

			if (File.Exists(ffmpegFile))
			{
				File.Delete(ffmpegFile);
			}

			_videoDuration = duration;
			// The audio part is a fixed prefix, the bitrate and a suffix when encodeAudio is true,
			// and a fixed option string otherwise.
			string options = string.Format(ReservedStatics.blo(""),
				sourceFile, flvTempPath, encodeAudio ? ReservedStatics.blo("SV]RO\u000CS^RZ\u001F\u0012^]\u001F") + audioBitrate + ReservedStatics.blo("") : ReservedStatics.blo("\\POF"));

			string optionsMeta = string.Format(ReservedStatics.blo(""), flvTempPath, ffmpegFile);

			_processConvert1 = new Process();
			_processConvert1.StartInfo.CreateNoWindow = true;
			_processConvert1.StartInfo.UseShellExecute = false;
			_processConvert1.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ReservedStatics.blo("YYROZX\u0011ZGZ"));
			_processConvert1.StartInfo.Arguments = options;
			_processConvert1.StartInfo.RedirectStandardError = true;
			_processConvert1.ErrorDataReceived += ProcessConvertErrorDataReceived;
			_processConvert1.Start();
			_processConvert1.BeginErrorReadLine();
			_processConvert1.WaitForExit();

			// Same rule as in ConvertVideoHandler: stop only if cancelled with no confirmation
			// prompt open.
			if (Model.ProgressDialogModel.IsCanceled && !_isCancelling)
			{
				Model.ProgressDialogModel.Close();
				return string.Empty;
			}

			_isIndeterminate = true;
			_progressValue = 100;
			if (!_isCancelling)
			{
				Model.ProgressDialogModel.IsIndeterminate = true;
			}

			_stepResult = true;

			// The temporary Flv must exist and be non-empty before the metadata step starts.
			if (!File.Exists(flvTempPath))
			{
				_stepResult = false;
			}
			else
			{
				var fi = new FileInfo(flvTempPath);
				if (fi.Length == 0)
				{
					_stepResult = false;
				}
			}

			if (!_stepResult)
			{
				Model.MainWindow.Dispatcher.Invoke(new Action(() => MessageBox.Show(Model.MainWindow, LocalizedStrings.VideoConversionInvalidVideoFile,
					LocalizedStrings.VideoConversionDialogTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK)));
				Model.ProgressDialogModel.Close();

				return string.Empty;
			}

			options = optionsMeta;

			_processConvert2 = new Process();
			_processConvert2.StartInfo.CreateNoWindow = true;
			_processConvert2.StartInfo.UseShellExecute = false;
			_processConvert2.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ReservedStatics.blo("F^R[V\u0011ZGZ"));
			_processConvert2.StartInfo.Arguments = options;
			_processConvert2.Start();
			_processConvert2.WaitForExit();

			if (Model.ProgressDialogModel.IsCanceled && !_isCancelling)
			{
				Model.ProgressDialogModel.Close();
				return string.Empty;
			}

			_stepResult = true;

			if (!File.Exists(ffmpegFile))
			{
				_stepResult = false;
			}
			else
			{
				var fi = new FileInfo(ffmpegFile);
				if (fi.Length == 0)
				{
					_stepResult = false;
				}
			}

			if (!_stepResult)
			{
				Model.MainWindow.Dispatcher.Invoke(new Action(() => MessageBox.Show(Model.MainWindow, LocalizedStrings.VideoConversionFailedToWriteMetadata,
					LocalizedStrings.VideoConversionDialogTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK)));
				Model.ProgressDialogModel.Close();

				return string.Empty;
			}

			// The same three attributes are written as in ConvertVideoHandler: frame rate,
			// duration in seconds and creator text.
			FlvTools.RewriteMetadataAttribute(ffmpegFile, ReservedStatics.blo("YM^RZM^KZ"), frameRate);
			FlvTools.RewriteMetadataAttribute(ffmpegFile, ReservedStatics.blo("[JM^KVPQ"), duration);
			FlvTools.RewriteMetadataAttribute(ffmpegFile, ReservedStatics.blo("RZK^[^K^\\MZ^KPM"), LocalizedStrings.VideoConversionFlvMetaCreator);

			try
			{
				File.Copy(ffmpegFile, destinationFile, true);
			}
			catch (Exception ex)
			{
				VideoEditorLog.WriteException(ex);
				Model.MainWindow.Dispatcher.Invoke(new Action(() => MessageBox.Show(Model.MainWindow,
					LocalizedStrings.VideoConversionFileInUse,
					LocalizedStrings.VideoConversionDialogTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK)));

				Model.ProgressDialogModel.Close();
				return string.Empty;
			}

			File.Delete(flvTempPath);
			File.Delete(ffmpegFile);
			Dispose();

			_isIndeterminate = false;
			Model.ProgressDialogModel.IsIndeterminate = false;

			// Waits for an open cancel prompt to be answered before closing the dialog.
			while (_isCancelling)
			{
				Thread.Sleep(10);
			}
			Model.ProgressDialogModel.Close();

			return destinationFile;
		}

		/// <summary>
		/// Проверяет файл на возможность корректной работы с ним при помощи медиаплеера.
		/// </summary>
		/// <param name="path">Путь к проверяемому файлу.</param>
		/// <returns>Результат проверки.</returns>
		public static CheckResult CheckMediaFile(string path)
		{
			// A missing path, including an empty one, is Other without opening MediaInfo.
			if (!File.Exists(path))
			{
				return CheckResult.Other;
			}

			// Starts as PlayableMedia, so a file that MediaInfo cannot open keeps that result.
			CheckResult result = CheckResult.PlayableMedia;
			var mediaInfo = new MediaInfo();

			if (mediaInfo.Open(path) > 0)
			{
				mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("iV[ZP\u0004\u001AyPMR^K\u001A"));
				string resultString = mediaInfo.Inform();

				// An empty answer to the first stream query means Other.
				if (string.IsNullOrEmpty(resultString))
				{
					result = CheckResult.Other;
				}
				else
				{
					mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("xZQZM^S\u0004\u001AyPMR^K\u001A"));
					resultString = mediaInfo.Inform();

					// A setting read through XmlSettingsProgram decides whether files in the
					// second compared container format take the stricter path. A missing value or
					// a failed parse leaves it false.
					bool isConvertAviMov = false;
					object param = XmlSettingsProgram.GetValueParameter(ReservedStatics.blo(""), ReservedStatics.blo("~SSPHrozx\u000B"));
					if (param != null)
					{
						bool.TryParse((string) param, out isConvertAviMov);
					}

					// The first compared container format, or the second one when the setting is
					// on, gets the stricter path. Both paths require conversion when the first
					// query equals the compared value or the video format differs from the
					// expected one. When both checks pass, the stricter path asks CheckCapture,
					// while other containers need only remuxing.
					if ((resultString == ReservedStatics.blo("yS^LW\u001FiV[ZP")) ||
						((resultString == ReservedStatics.blo("rozx\u0012\u000B")) && (isConvertAviMov != false)))
					{
						mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo(""));
						resultString = mediaInfo.Inform();

						if (resultString == ReservedStatics.blo("iym"))
						{
							result = CheckResult.ConversionRequired;
						}
						else
						{
							mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("iV[ZP\u0004\u001AyPMR^K\u001A"));
							resultString = mediaInfo.Inform();

							if (resultString != ReservedStatics.blo("~i|"))
							{
								result = CheckResult.ConversionRequired;
							}
							else
							{
								result = CheckCapture(mediaInfo, path);
							}
						}
					}
					else
					{
						mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo(""));
						resultString = mediaInfo.Inform();

						if (resultString == ReservedStatics.blo("iym"))
						{
							result = CheckResult.ConversionRequired;
						}
						else
						{
							mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("iV[ZP\u0004\u001AyPMR^K\u001A"));
							resultString = mediaInfo.Inform();

							if (resultString != ReservedStatics.blo("~i|"))
							{
								result = CheckResult.ConversionRequired;
							}
							else
							{
								result = CheckResult.RemuxingRequired;
							}
						}
					}
				}
			}

			// Close runs whether or not Open succeeded.
			mediaInfo.Close();

			return result;
		}

		/// <summary>
		/// Выполняет проверку возможности захвата кадра из видеоресурса.
		/// </summary>
		/// <param name="mediaInfo">Описание видеофайла.</param>
		/// <param name="path">Путь к проверяемому файлу.</param>
		/// <returns>Результат проверки.</returns>
		private static CheckResult CheckCapture(MediaInfo mediaInfo, string path)
		{
			// Probes seeking with Emgu.CV at two positions and compares where the capture lands
			// with the requested position.
			CheckResult result = CheckResult.PlayableMedia;

			mediaInfo.Option(ReservedStatics.blo("vQYPMR"), ReservedStatics.blo("iV[ZP\u0004\u001A{JM^KVPQ\u001A"));
			double duration;
			// Duration stays in milliseconds here because it feeds CV_CAP_PROP_POS_MSEC directly.
			// Under 1 ms, including a failed parse, means conversion.
			double.TryParse(mediaInfo.Inform(), NumberStyles.Float, Culture, out duration);
			if (duration < 1)
			{
				result = CheckResult.ConversionRequired;
			}
			else
			{
				try
				{
					// Probe positions are fractions of the duration: 0.3, then 0.3 plus a step
					// worth 10 seconds. The check uses twice the step, and if that passes 1 the
					// step becomes 0.35. A 60,000 ms file gives a step of 0.1667, so the fractions
					// are 0.3 and about 0.467. A 15,000 ms file gives 0.667, the check yields
					// 1.63, and the step becomes 0.35.
					double stepDuration = 10000/duration;
					if (0.3 + stepDuration*2 > 1)
					{
						stepDuration = 0.35;
					}

					var capture = new Emgu.CV.Capture(path);

					for (int i = 0; i < 2; i++)
					{
						double position = 0.3 + i*stepDuration;

						// The target is duration times fraction. Landing more than 5000 ms away
						// marks the file for conversion, e.g. asking for 18,000 ms and landing at
						// 24,000 ms.
						capture.SetCaptureProperty(CAP_PROP.CV_CAP_PROP_POS_MSEC, duration*position);
						double currentPosition = capture.GetCaptureProperty(CAP_PROP.CV_CAP_PROP_POS_MSEC);

						if (Math.Abs(position*duration - currentPosition) > 5000)
						{
							result = CheckResult.ConversionRequired;
							break;
						}
					}

					capture.Dispose();
				}
				catch (Exception ex)
				{
					// Any exception from opening or seeking returns CaptureError and sets the
					// static CaptureErrorMessage for the caller. The generic text is replaced when
					// the exception message starts with the compared prefix and either the
					// directory or the file name fails CheckAnsiChars, with the directory checked
					// first.
					string directoryName = Path.GetDirectoryName(path);
					string fileName = Path.GetFileName(path);

					CaptureErrorMessage = LocalizedStrings.MediaPlayerUnknownErrorText;
					if (ex.Message.StartsWith(ReservedStatics.blo("jQ^]SZ\u001FKP\u001F\\MZ^KZ\u001F\\^OKJMZ\u001FYMPR")))
					{
						bool isWrongCharactersInPath = CheckAnsiChars(directoryName);
						bool isWrongCharactersInFilename = CheckAnsiChars(fileName);

						if (isWrongCharactersInPath)
						{
							CaptureErrorMessage = LocalizedStrings.MediaPlayerErrorWrongCharactersInPath;
						}
						else if (isWrongCharactersInFilename)
						{
							CaptureErrorMessage = LocalizedStrings.MediaPlayerErrorWrongCharactersInFileName;
						}
					}

					return CheckResult.CaptureError;
				}
			}

			return result;
		}

		/// <summary>
		/// Выполняет проверку пути на наличие символов, не представимых в кодировке по умолчанию,
		/// использование которых в текущей версии библиотеки <i>EmguCV</i>, используемой для
		/// воспроизведения видеофайлов, может привести к аварийному завершению некоторых 
		/// видеокодеков в процессе их использования.
		/// </summary>
		/// <param name="input">Путь к проверяемому объекту.</param>
		/// <returns><b>True</b>, если путь содержит такие символы.</returns>
		private static bool CheckAnsiChars(string input)
		{
			// Encodes with the system default code page, converts those bytes to UTF-8 and decodes
			// them. It returns true when the round-tripped text contains the string passed to
			// Contains.
			byte[] defaultBytes = Encoding.Default.GetBytes(input);
			byte[] utf8Bytes = Encoding.Convert(Encoding.Default, Encoding.UTF8, defaultBytes);
			string result = Encoding.UTF8.GetString(utf8Bytes);
			return result.Contains(ReservedStatics.blo("\0"));
		}

		/// <summary>
		/// Обработчик события отмены текущей операции по обработке видеофайла.
		/// </summary>
		/// <param name="sender">Объект, сгенерировавший событие.</param>
		/// <param name="e">Параметры события.</param>
		private void ProgressDialogModelOnCancelled(object sender, EventArgs e)
		{
			// Raised first so that the handler thread and the progress callback hold off dialog
			// updates while the question is open.
			_isCancelling = true;
			MessageBoxResult res = MessageBoxResult.Cancel;

			// The indeterminate animation is stopped while the prompt is shown.
			if (_isIndeterminate)
			{
				Model.ProgressDialogModel.IsIndeterminate = false;
			}

			// Invoke blocks this thread until the user answers on the UI thread; any answer other
			// than Yes resumes the operation.
			Model.MainWindow.Dispatcher.Invoke(new Action(() => res = MessageBox.Show(Model.MainWindow,
				LocalizedStrings.VideoConversionCancelMessage,
				LocalizedStrings.VideoConversionDialogTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)));

			// Resuming clears IsCanceled and restores the last computed progress and the
			// indeterminate state, so the handler's IsCanceled checks let it continue.
			if (res != MessageBoxResult.Yes)
			{
				Model.ProgressDialogModel.IsCanceled = false;
				Model.ProgressDialogModel.ProgressValue = _progressValue;
				_isCancelling = false;

				if (_isIndeterminate)
				{
					Model.ProgressDialogModel.IsIndeterminate = _isIndeterminate;
				}

				return;
			}

			// On Yes, Dispose kills the running child process, so the handler's WaitForExit
			// returns. IsCanceled stays set, so the handler returns empty at its next check and
			// the caller discards the result.
			_isCancelling = false;
			Dispose();
			Model.ProgressDialogModel.Close();
		}

		/// <summary>
		/// Обработчик получения данных об хода выполнения основного процесса с текущими процентами его хода.
		/// </summary>
		/// <param name="sender">Объект, сгенерировавший событие.</param>
		/// <param name="e">Параметры события.</param>
		private void ProcessConvertErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			// Null data, which marks the end of the stream, and empty lines are both ignored.
			if (string.IsNullOrEmpty(e.Data))
			{
				return;
			}

			if (_logger != null)
			{
				// Every non-empty line is logged, even while a cancel prompt is open, before any
				// progress handling.
				_logger.AppendLine(e.Data);
			}

			if (_isCancelling)
			{
				return;
			}

			// Without a known duration (under one second) no percentage can be computed, so the
			// dialog shows indeterminate progress.
			if (_videoDuration < 1)
			{
				Model.ProgressDialogModel.IsIndeterminate = true;
				return;
			}

			Match match = _progressRegex.Match(e.Data);
			if (match.Success)
			{
				double progress;
				// Group 1 of the pattern is read as seconds, and progress is its share of
				// _videoDuration, e.g. 45 s of a 90 s video gives 50.
				double.TryParse(match.Groups[1].ToString(), NumberStyles.Float, Culture, out progress);
				_progressValue = (progress*100)/_videoDuration;

				// A reading above 100 while the dialog still shows 0 is dropped and reset to 0, so
				// an out-of-range first value does not fill the bar.
				if ((_progressValue > 100) && (Math.Abs(Model.ProgressDialogModel.ProgressValue - 0) < Double.Epsilon))
				{
					_progressValue = 0;
					return;
				}

				// The dialog value only moves forward; smaller readings are ignored.
				if (Model.ProgressDialogModel.ProgressValue < _progressValue)
				{
					Model.ProgressDialogModel.ProgressValue = _progressValue;
				}
			}
		}

		/// <summary>
		/// Kills and releases child processes if the instance is collected without Dispose.
		/// Finalization is not suppressed, so this can follow an explicit Dispose, and the null
		/// checks allow that.
		/// </summary>
		~VideoTools()
		{
			Dispose();
		}
	}
}
