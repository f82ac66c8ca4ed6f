// Stand-in for HandyControl.Controls.CheckComboBox: a drop-down list where several items are ticked (ListBox with
// multiple selection; its template is in Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;

namespace HandyControl.Controls
{
    public class CheckComboBox : ListBox
    {
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(CheckComboBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static CheckComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckComboBox), new FrameworkPropertyMetadata(typeof(CheckComboBox)));
            SelectionModeProperty.OverrideMetadata(typeof(CheckComboBox), new FrameworkPropertyMetadata(SelectionMode.Multiple));
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }
    }
}
