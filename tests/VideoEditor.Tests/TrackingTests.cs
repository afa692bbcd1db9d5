using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using VideoEditor.Components.Markup.AutoTracking;
using VideoEditor.Components.Markup.Components.AutoMarkup;
using Xunit;
using Point = System.Windows.Point;

public class TrackingTests
{
    // A 320x240 black frame with a filled orange disc of radius 15 centred at (x, y).
    private static Image<Bgr, byte> Frame(int x, int y)
    {
        var frame = new Image<Bgr, byte>(new Size(320, 240));
        frame.Draw(new CircleF(new PointF(x, y), 15), new Bgr(0, 160, 255), 0);
        return frame;
    }

    [Fact]
    public void TrackedBoxFollowsMovingShapeUntilItIsGone()
    {
        // As the program starts it (ObjectDetection cannot load under Mono): the tracker is made with
        // the sensitivity of the options' default (10 / 66.7); Start auto-tracking runs
        // ObjectDetection.Initialize, which sets the sensitivity and takes the selected box; then
        // ProcessNext per frame.
        var tracker = new ObjectTracker(10 / 66.7);
        tracker.Settings.Sensitivity = 10 / 66.7;
        using (var first = Frame(60, 100))
            tracker.Initialize(first, new Rectangle(40, 80, 40, 40));

        for (int i = 1; i <= 8; i++)
        {
            int x = 60 + 15 * i, y = 100 + 6 * i;
            using (var frame = Frame(x, y))
                tracker.ProcessNext(frame);

            System.Windows.Rect box = tracker.BoundingRect;
            Assert.False(tracker.HasError);
            Assert.InRange(box.X + box.Width / 2, x - 4, x + 4);
            Assert.InRange(box.Y + box.Height / 2, y - 4, y + 4);
        }

        using (var empty = new Image<Bgr, byte>(new Size(320, 240)))
            tracker.ProcessNext(empty);
        Assert.True(tracker.HasError);
    }

    [Fact]
    public void CorrelationFindsTemplateComparesOtherSizesAndIgnoresPlainOnes()
    {
        using (var frame = Frame(200, 70))
        using (var patch = frame.Copy(new Rectangle(180, 50, 40, 40)))
        using (var larger = patch.PyrUp())
        using (var plain = new Image<Bgr, byte>(patch.Size))
        {
            MatchResult found = Calc.Correlation(frame, patch);
            Assert.Equal(new Point(180, 50), found.Location);
            Assert.True(found.Correlation > 0.99);

            // A template larger than the image is scaled to it and compared as a whole.
            Assert.True(Calc.Correlation(patch, larger).Correlation > 0.9);
            // A template of one colour correlates with nothing.
            Assert.Equal(0, Calc.Correlation(patch, plain).Correlation);
        }
    }

    [Fact]
    public void CalcStatistics()
    {
        Assert.Equal(1, new double[] { 2, 4 }.Stdev());
        var values = new double[] { 7, 1, 5, 3 };
        Assert.Equal(4, values.Median());
        Assert.Equal(7, values[0]);
        Assert.Equal(1, 0.0.Sinc());

        Point center = new[] { new Point(10, 10), new Point(30, 10), new Point(10, 30), new Point(30, 30) }
            .CenterMass(new System.Windows.Size(50, 50));
        Assert.Equal(20, center.X, 1);
        Assert.Equal(20, center.Y, 1);
    }

    /// <summary>
    /// Places are checked against the running average of all stored places (here (130, 110), with
    /// deviations of about 24.5 and 8.2): a place that keeps to the motion is kept, a far one falls
    /// back to the average.
    /// </summary>
    [Fact]
    public void VerifierKeepsNearPlacesAndFallsBackOnFarOnes()
    {
        var verifier = new Verifier(new TrackingData());
        verifier.Add(new Point(100, 100));
        verifier.Add(new Point(130, 110));
        verifier.Add(new Point(160, 120));

        Assert.Equal(new Point(170, 125), verifier.Check(new Point(170, 125)));
        Assert.Equal(new Point(130, 110), verifier.Check(new Point(300, 110)));
    }
}
