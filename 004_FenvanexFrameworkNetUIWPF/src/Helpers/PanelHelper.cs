using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Fenvanex.Framework.Net.UI.WPF.Helpers;

/// <summary>
/// Attached Spacing for panels. StackPanel children get a trailing gap except the last one.
/// WrapPanel children all get a right and a bottom gap.
/// </summary>
public static class PanelHelper
{
	public static readonly DependencyProperty SpacingProperty =
		DependencyProperty.RegisterAttached(
			"Spacing",
			typeof(double),
			typeof(PanelHelper),
			new PropertyMetadata(0d, OnSpacingChanged));

	public static void SetSpacing(DependencyObject obj, double value) =>
		obj.SetValue(SpacingProperty, value);

	public static double GetSpacing(DependencyObject obj) =>
		(double)obj.GetValue(SpacingProperty);

	/// <summary>
	/// Hooks UpdateSpacing to Loaded, and for a StackPanel to every LayoutUpdated, so children
	/// added later get the margin too. Non-panels ignore the value.
	/// </summary>
	private static void OnSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// On ne traite que les panels
		if (d is not Panel panel) return;

		// Quand le panel est chargé, on applique le spacing
		panel.Loaded += (s, _) => UpdateSpacing(panel);

		// Si c'est un StackPanel, on gère aussi les changements de layout
		if (panel is StackPanel)
		{
			panel.LayoutUpdated += (s, _) => UpdateSpacing(panel);
		}
	}
	private static void UpdateSpacing(Panel panel)
	{
		var spacing = GetSpacing(panel);

		// On convertit les enfants en liste pour pouvoir vérifier l’index
		var children = panel.Children.OfType<FrameworkElement>().ToList();

		for (int i = 0; i < children.Count; i++)
		{
			var child = children[i];
			bool isLast = i == children.Count - 1;

			if (panel is StackPanel sp)
			{
				// Applique uniquement aux enfants non-derniers
				if (!isLast)
				{
					// The whole Margin is replaced, so a margin set on the child itself is lost.
					child.Margin = sp.Orientation == Orientation.Vertical
						? new Thickness(0, 0, 0, spacing)
						: new Thickness(0, 0, spacing, 0);
				}
			}
			else if (panel is WrapPanel)
			{
				// Pour WrapPanel tous les enfants ont une marge
				child.Margin = new Thickness(0, 0, spacing, spacing);
			}
		}
	}
}
