using System;
using System.Collections.Generic;
using System.Windows;
using Emgu.CV;
using Emgu.CV.Structure;

namespace VideoEditor.Components.Markup.AutoTracking
{
	/// <summary>
	/// Holds frames, templates and thresholds for automatic tracking. It owns the Image objects it
	/// disposes.
	/// </summary>
	public sealed class TrackingData : IDisposable
	{
		/// <summary>
		/// Коэффициент кореляции по умолчанию
		/// </summary>
		public double MinCorr = 0.7;

		public Image<Bgr, byte> ObjectImage2 { get; set; }

		public List<Image<Bgr, byte>> Templates { get; set; }

		public Image<Bgr, byte> SelectedTemplate { get; set; }

		/// <summary>
		/// Ширина, высота и центр изображения объекта. Изображение объекта обновляется на каждом шаге, в отличие от шаблона.
		/// </summary>
		public int ObjectWidth0 { get; set; }

		public int ObjectHeight0 { get; set; }

		public Point ObjectPosition0 { get; set; }

		/// <summary>
		/// Координаты центра в предыдущем кадре
		/// </summary>
		public Point[] ObjectFeatures1 { get; set; }

		/// <summary>
		/// Прогнозируемые координаты центра в текущем кадре
		/// </summary>
		public Point[] ObjectFeatures2 { get; set; }

		public int CalcImgSize = 256;

		public double Scale { get; set; }

		public GoodFeaturesTrackerParams GoodFeaturesTrackerParams { get; set; }

		/// <summary>
		/// Целевая зона, в которой происходит трекинг / корекция
		/// </summary>
		public Rect Target { get; set; }

		/// <summary>
		/// Семпл объекта сохраненный для трекинга с поворотами
		/// </summary>
		public List<Image<Bgr, byte>> ObjectSamples { get; set; }

		private Image<Bgr, byte> _frame1;

		public Image<Bgr, byte> Frame1
		{
			get { return _frame1; }
			// Setting a new frame disposes the one it replaces, so a frame that was assigned must
			// not be used after it is replaced.
			set
			{
				if (_frame1 == value) return;
				if (_frame1 != null) _frame1.Dispose();
				_frame1 = value;
			}
		}
		private Image<Bgr, byte> _frame2;

		public Image<Bgr, byte> Frame2
		{
			get { return _frame2; }
			set
			{
				if (_frame2 == value) return;
				if (_frame2 != null) _frame2.Dispose();
				_frame2 = value;
			}
		}
		/// <summary>
		/// Default thresholds and sizes; FrameIndex starts at 1.
		/// </summary>
		public TrackingData()
		{
			GoodFeaturesTrackerParams = new GoodFeaturesTrackerParams();
			FrameIndex = 1;
			MinTemplateSize = 32;
			RunningAverageWindow = 10;
			TemplateCorrThreshold = 0.8;
			TimeStdevCoeff = 5;
			SceneChangeThreshold = 0.7;
		}

		public int RunningAverageWindow;

		public double TemplateCorrThreshold;

		public float TimeStdevCoeff;

		public double SceneChangeThreshold;

		public int MinTemplateSize;

		public int FrameIndex { get; set; }


		public double Mx { get; set; }
		public double My { get; set; }
		public bool MotionDetected { get; set; }

		public bool ObjectDetected { get; set; }

		public double CurrentCorrelation { get; set; }

		/// <summary>
		/// Templates and ObjectSamples are only dropped, not disposed here, and ObjectImage2 is not
		/// released.
		/// </summary>
		public void Dispose()
		{
			if (Frame1 != null) Frame1.Dispose();
			if (Frame2 != null) Frame2.Dispose();

			if (ObjectImage0 != null) ObjectImage0.Dispose();

			ObjectFeatures1 = null;
			ObjectFeatures2 = null;

			Templates = null;
            if (SelectedTemplate != null) SelectedTemplate.Dispose(); 
		}

        public Image<Bgr, byte> ObjectImage0 { get; set; }
    }
}
