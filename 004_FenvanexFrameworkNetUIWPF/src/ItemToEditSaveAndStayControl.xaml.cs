using System.Windows.Controls;

namespace Fenvanex.Framework.Net.UI.WPF;

/// <summary>
/// Logique d'interaction pour ItemToEditSaveAndStayControl.xaml
/// </summary>
public partial class ItemToEditSaveAndStayControl : UserControl
{
	public ItemToEditSaveAndStayControl()
	{
		// Loads the XAML markup; the control declares no content of its own.
		InitializeComponent();
	}
}
