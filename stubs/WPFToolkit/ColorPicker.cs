// Stand-in for the toolkit's ColorPicker (xmlns http://schemas.xceed.com/wpf/xaml/toolkit): a button
// that shows the selected colour and its name, and lets the user pick another in the system colour dialog.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
  public enum ColorMode
  {
    ColorPalette,
    ColorCanvas
  }

  public class ColorPicker : Button
  {
    public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
      "SelectedColor", typeof(Color?), typeof(ColorPicker),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).ShowColor()));

    public Color? SelectedColor
    {
      get { return (Color?)GetValue(SelectedColorProperty); }
      set { SetValue(SelectedColorProperty, value); }
    }

    /// <summary>
    /// Plain properties here, where the toolkit has dependency properties, so XAML bindings on them
    /// fail in this stub; only ColorMode (full dialog) and DisplayColorAndName (read when
    /// SelectedColor changes) have any effect.
    /// </summary>
    public bool IsOpen { get; set; }
    public bool DisplayColorAndName { get; set; }
    public bool ShowStandardColors { get; set; }
    public bool ShowAvailableColors { get; set; }
    public bool ShowDropDownButton { get; set; }
    public bool ShowRecentColors { get; set; }
    public ColorMode ColorMode { get; set; }

    protected override void OnClick()
    {
      base.OnClick();
      var color = SelectedColor ?? Colors.White;
      using (var dialog = new System.Windows.Forms.ColorDialog { FullOpen = ColorMode == ColorMode.ColorCanvas })
      {
        dialog.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
          SelectedColor = Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
      }
    }

    private void ShowColor()
    {
      var color = SelectedColor;
      var swatch = new Border { Width = 16, Height = 12, Background = new SolidColorBrush(color ?? Colors.Transparent), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
      var panel = new StackPanel { Orientation = Orientation.Horizontal };
      panel.Children.Add(swatch);
      if (DisplayColorAndName && color.HasValue)
        panel.Children.Add(new TextBlock { Text = color.Value.ToString(), Margin = new Thickness(3, 0, 0, 0) });
      Content = panel;
    }
  }
}
