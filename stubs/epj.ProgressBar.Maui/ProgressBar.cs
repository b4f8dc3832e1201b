// Stand-in for the epj.ProgressBar.Maui package (not served): a ProgressBar that keeps the values
// MainPage.xaml and MainPage.xaml.cs set (a range band animated by LowerRangeValue/UpperRangeValue)
// and draws nothing.
namespace epj.ProgressBar.Maui;

public class ProgressBar : View
{
    public bool UseRange { get; set; }

    public bool UseGradient { get; set; }

    public Color ProgressColor { get; set; }

    public Color GradientColor { get; set; }

    public float LowerRangeValue { get; set; }

    public float UpperRangeValue { get; set; }
}
