// Stand-in for Syncfusion.SfGauge.XForms (SfLinearGauge, LinearScale, LinearTickSettings, SymbolPointer): a linear
// gauge that holds its scales, ticks and pointer values.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    /// <summary>
    /// Shape drawn for a symbol pointer.
    /// </summary>
    public enum MarkerShape
    {
        Image
    }

    /// <summary>
    /// A horizontal gauge of one or more scales.
    /// </summary>
    public class SfLinearGauge : View
    {
        /// <summary>The scales of the gauge.</summary>
        public ObservableCollection<LinearScale> Scales { get; } = new ObservableCollection<LinearScale>();
    }

    /// <summary>
    /// A scale from MinimumValue to MaximumValue, labelled every Interval, with its pointers.
    /// </summary>
    public class LinearScale : BindableObject
    {
        /// <summary>Bindable MinimumValue.</summary>
        public static readonly BindableProperty MinimumValueProperty =
            BindableProperty.Create(nameof(MinimumValue), typeof(double), typeof(LinearScale), 0d);

        /// <summary>Bindable MaximumValue.</summary>
        public static readonly BindableProperty MaximumValueProperty =
            BindableProperty.Create(nameof(MaximumValue), typeof(double), typeof(LinearScale), 100d);

        /// <summary>Bindable Interval.</summary>
        public static readonly BindableProperty IntervalProperty =
            BindableProperty.Create(nameof(Interval), typeof(double), typeof(LinearScale), 10d);

        /// <summary>Start of the scale.</summary>
        public double MinimumValue
        {
            get { return (double)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        /// <summary>End of the scale.</summary>
        public double MaximumValue
        {
            get { return (double)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        /// <summary>Distance between labels.</summary>
        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        /// <summary>Colour of the scale bar.</summary>
        public Color ScaleBarColor { get; set; } = Color.Default;

        /// <summary>Colour of the labels.</summary>
        public Color LabelColor { get; set; } = Color.Default;

        /// <summary>Major ticks.</summary>
        public LinearTickSettings MajorTickSettings { get; set; } = new LinearTickSettings();

        /// <summary>Minor ticks.</summary>
        public LinearTickSettings MinorTickSettings { get; set; } = new LinearTickSettings();

        /// <summary>Pointers on the scale.</summary>
        public ObservableCollection<SymbolPointer> Pointers { get; } = new ObservableCollection<SymbolPointer>();
    }

    /// <summary>
    /// Look of a scale's ticks.
    /// </summary>
    public class LinearTickSettings
    {
        /// <summary>Line thickness.</summary>
        public double Thickness { get; set; } = 1;

        /// <summary>Line colour.</summary>
        public Color Color { get; set; } = Color.Default;

        /// <summary>Tick length.</summary>
        public double Length { get; set; } = 10;
    }

    /// <summary>
    /// A pointer drawn as a symbol at Value.
    /// </summary>
    public class SymbolPointer : BindableObject
    {
        /// <summary>Bindable Value.</summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SymbolPointer), 0d);

        /// <summary>Position on the scale.</summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>Distance from the scale bar.</summary>
        public double Offset { get; set; }

        /// <summary>Shape of the symbol.</summary>
        public MarkerShape MarkerShape { get; set; }

        /// <summary>Image file of an Image marker.</summary>
        public string ImageSource { get; set; }
    }
}
