/*
 * Extends GroupBox with a HeaderActions dependency property that can hold any object, and points
 * the default style key at this class so that WPF looks up a theme style keyed by HeaderedGroupBox
 * rather than by GroupBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Controls;

public class HeaderedGroupBox : GroupBox
{
    static HeaderedGroupBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedGroupBox), new FrameworkPropertyMetadata(typeof(HeaderedGroupBox)));
    }

    /// <summary>
    /// Gets or sets the HeaderActions.
    /// </summary>
    public object HeaderActions
    {
        // The property is registered without metadata, so it reads null until it is set.
        get => (object)GetValue(HeaderActionsProperty);
        set => SetValue(HeaderActionsProperty, (object)value);
    }

    /// <summary>
    /// Identifies the <see cref="HeaderActions" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderActionsProperty = DependencyProperty.Register(nameof(HeaderActions), typeof(object), typeof(HeaderedGroupBox));
}
