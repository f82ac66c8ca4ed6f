using System.Windows;
using System.Windows.Controls;

namespace Fenvanex.Framework.Net.UI.WPF.Controls
{
	/// <summary>
	/// Used to display Growl notifications. It must be added to the main window along with the <see cref="HandyControl.Controls.Growl"/>.
	/// <code>
	/// <handyControls:Growl Token="GrowlMessageToken" />
	/// <GrowlPanel MessageToken="GrowlMessageToken" />
	/// </code>
	/// </summary>
	public class GrowlPanel : ContentControl
	{
		/// <summary>
		/// Must match the Token of the Growl that it is paired with, as the usage example above
		/// shows.
		/// </summary>
		public static readonly DependencyProperty MessageTokenProperty =
			DependencyProperty.Register(nameof(MessageToken), typeof(string), typeof(GrowlPanel), new PropertyMetadata(null));

		public string MessageToken
		{
			get => (string)GetValue(MessageTokenProperty);
			set => SetValue(MessageTokenProperty, value);
		}

		static GrowlPanel()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(GrowlPanel), new FrameworkPropertyMetadata(typeof(GrowlPanel)));
		}
	}
}
