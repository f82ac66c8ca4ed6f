using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Controls;

/// <summary>
/// A status icon driven by four independent flags; which icon appears when several are set is left
/// to the control's style.
/// </summary>
public class MultipleIcon : Control
{
    static MultipleIcon()
    {
        // Makes WPF look up a style keyed on this type; without a matching theme style the control
        // has no template and renders nothing.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MultipleIcon), new FrameworkPropertyMetadata(typeof(MultipleIcon)));
    }

    /// <summary>
    /// Gets or sets the IsOK.
    /// </summary>
    public bool IsOK
    {
        get => (bool)GetValue(IsOKProperty);
        set => SetValue(IsOKProperty, (object)value);
    }

    /// <summary>
    /// Identifies the <see cref="IsOK" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsOKProperty = DependencyProperty.Register(nameof(IsOK), typeof(bool), typeof(MultipleIcon), new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets the IsWarning.
    /// </summary>
    public bool IsWarning
    {
        get => (bool)GetValue(IsWarningProperty);
        set => SetValue(IsWarningProperty, (object)value);
    }

    /// <summary>
    /// Identifies the <see cref="IsWarning" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsWarningProperty = DependencyProperty.Register(nameof(IsWarning), typeof(bool), typeof(MultipleIcon), new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets the IsError.
    /// </summary>
    public bool IsError
    {
        get => (bool)GetValue(IsErrorProperty);
        set => SetValue(IsErrorProperty, (object)value);
    }

    /// <summary>
    /// Identifies the <see cref="IsError" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsErrorProperty = DependencyProperty.Register(nameof(IsError), typeof(bool), typeof(MultipleIcon), new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets the IsNoCE.
    /// </summary>
    public bool IsNoCE
    {
        get => (bool)GetValue(IsNoCEProperty);
        set => SetValue(IsNoCEProperty, (object)value);
    }

    /// <summary>
    /// Identifies the <see cref="IsNoCE" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsNoCEProperty = DependencyProperty.Register(nameof(IsNoCE), typeof(bool), typeof(MultipleIcon), new PropertyMetadata(false));
}
