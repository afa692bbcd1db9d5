/*
 * Locates the tracked object in the second frame by correlating every template against it and
 * keeping the best-scoring match. The result is written back to the shared TrackingData, which
 * holds the score, the matching template, the cropped object image and a feature list that starts
 * with the match location. Initialize runs object setup before matching.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;


namespace VideoEditor.Components.Markup.AutoTracking
{
	public sealed partial class Detector
	{
		#region Fields
		private readonly TrackingData _data;
		#endregion // Fields


		#region Ctor
		public Detector(TrackingData trackingData)
		{
			_data = trackingData;
		}
		#endregion // Ctor


		#region Initialize()
		public void Initialize()
		{
			InitializeObject();
		}
		#endregion // Initialize()


		#region MatchObject()
		public void MatchObject()
		{
			ConcurrentDictionary<double, Rect> rectangles = new ConcurrentDictionary<double, Rect>();
			// Each template is correlated on its own thread, so results land in a concurrent
			// dictionary keyed by score.
			Parallel.ForEach(_data.Templates, (template) =>
			{
				MatchResult match = Calc.Correlation(_data.Frame2, template);
				Rect rect = new Rect(match.Location.X, match.Location.Y, template.Width, template.Height);
				// TryAdd ignores a second template with the same score, so ties keep whichever
				// finished first.
				rectangles.TryAdd(match.Correlation, rect);
			});
			// Max throws when there are no templates, since the dictionary is then empty.
			double correlation = rectangles.Max(p => p.Key);
			Rect rectangle = rectangles[correlation];
			_data.CurrentCorrelation = correlation;
			// The winning template is found again by its size, so Single throws unless exactly one
			// template has those dimensions.
			_data.SelectedTemplate = _data.Templates.Single(p => p.Width == rectangle.Width && p.Height == rectangle.Height);
			_data.ObjectImage2 = _data.Frame2.Copy(Calc.ToRectangleInteger(rectangle));

			// The match location goes first, followed by earlier features that are not equal to
			// it.
			List<Point> goodPoints = new List<Point> { rectangle.Location };
			if (_data.ObjectFeatures2 != null)
				goodPoints.AddRange(_data.ObjectFeatures2.Where(p => !goodPoints.Contains(p)));
			_data.ObjectFeatures2 = goodPoints.ToArray();
			_data.ObjectDetected = true;
		}
		#endregion // MatchObject()
	}
}
