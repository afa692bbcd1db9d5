/*
 * Smooths tracked positions. Every point goes into a history, and after each Add the mean and
 * standard deviation are recomputed over the last RunningAverageWindow points. Check accepts a
 * point only if it lies within TimeStdevCoeff standard deviations of that mean on both axes;
 * otherwise it returns the mean.
 */
namespace VideoEditor.Components.Markup.AutoTracking
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public sealed class Verifier
    {
        #region Data members

        private readonly float _k;

        private readonly int _n;

        /// <summary>
        /// Grows with every Add. Only the last _n entries are used in the statistics.
        /// </summary>
        private readonly List<Point> _positions;

        private Point _movingAverage;

        private Point _stdev;

        #endregion

        #region Constructors and Destructors

        public Verifier(TrackingData data)
        {
            _positions = new List<Point>();
            _n = data.RunningAverageWindow;
            _k = data.TimeStdevCoeff;
        }

        #endregion

        #region Public methods

        public void Add(Point point)
        {
            _positions.Add(point);
            UpdateMovingAverage();
        }

        private void UpdateMovingAverage()
        {
            // The window is filled from its end with the newest points. When fewer than _n points
            // exist, the leading slots stay zero.
            var x = new double[_n];
            var y = new double[_n];
            
            int i, k; 
            for (i = _positions.Count - 1, k = 1; i >= 0 && k <= _n; --i, ++k)
            {
                x[_n - k] = _positions[i].X;
                y[_n - k] = _positions[i].Y;
            }

            // The zero padding is dropped here, which also drops any real coordinate equal to 0. X
            // and Y are filtered separately, so their counts can differ.
            x = x.Where(p => p != 0).ToArray();
            y = y.Where(p => p != 0).ToArray();

            double cx, cy;
            double stdx = Calc.Stdev(x, out cx);
            double stdy = Calc.Stdev(y, out cy);
            _movingAverage = new Point(cx, cy);
            _stdev = new Point(stdx, stdy);

            // A single point gives no spread. The mean is the point itself, and the deviation is
            // set to a fixed 10 on each axis.
            if (_positions.Count == 1)
            {
                _movingAverage = _positions[0];
                _stdev = new Point(10, 10);
            }
        }

        public Point Check(Point point)
        {
            double deviationX = Calc.Abs(point.X - _movingAverage.X);
            double deviationY = Calc.Abs(point.Y - _movingAverage.Y);

            // The limits are strict. For example, with mean (100, 50), deviation (4, 2) and k = 2,
            // point (105, 52) passes because 5 < 8 and 2 < 4, while (110, 52) fails and (100, 50)
            // is returned. A zero deviation rejects every point.
            if (deviationX < _k * _stdev.X && deviationY < _k * _stdev.Y)
            {
                return point;
            }

            return _movingAverage;
        }

        #endregion
    }
}
