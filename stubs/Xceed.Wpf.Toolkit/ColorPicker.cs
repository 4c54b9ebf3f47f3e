// STAND-IN for the Xceed WPF toolkit's ColorPicker (the toolkit is not served here): a drop-down of the
// named colours, with a two-way bindable SelectedColor, under the toolkit's XAML namespace.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        /// <summary>
        /// Only the named WPF colours are offered here, plus any colour set from code, unlike
        /// Xceed's ColorPicker, which also has an advanced mode for choosing any colour.
        /// </summary>
        private readonly ObservableCollection<Color> colors = new ObservableCollection<Color>(
            typeof(Colors).GetProperties().Select(property => (Color)property.GetValue(null, null)).Distinct());

        public ColorPicker()
        {
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(FrameworkElement.WidthProperty, 40.0);
            swatch.SetValue(FrameworkElement.HeightProperty, 12.0);
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            swatch.SetBinding(Shape.FillProperty, new Binding { Converter = new ColorBrushConverter() });
            ItemTemplate = new DataTemplate { VisualTree = swatch };
            ItemsSource = colors;
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
                SelectedColor = (Color)SelectedItem;
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            var color = (Color?)e.NewValue;
            if (color.HasValue && !picker.colors.Contains(color.Value))
                picker.colors.Add(color.Value);
            picker.SelectedItem = color;
        }
    }
}
