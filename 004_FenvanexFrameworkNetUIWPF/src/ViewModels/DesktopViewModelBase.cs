using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Fenvanex.Framework.Net.UI.Core.ViewModels;

namespace Fenvanex.Framework.Net.UI.WPF.ViewModels;

/// <summary>
/// ViewModel de base spécialisé pour l'environnement WPF / Desktop.
/// Exploite pleinement la portabilité de la Core UI en instanciant automatiquement
/// les services implémentés spécifiquement pour le Desktop.
/// </summary>
public abstract class DesktopViewModelBase : ViewModelBase
{
	/// <inheritdoc cref="ViewModelBase.UI" />
	public new IDesktopUIService UI { get; }

	/// <summary>
	/// Constructeur principal pour l'utilisation avec Injection De Dépendances (DI).
	/// </summary>
	public DesktopViewModelBase(IAppLogger? logger, IDesktopUIService? uiService)
		: base(logger, uiService)
	{
		// Ties the messaging token to this instance's ViewModelKey.
		MessageToken = ViewModelKey;
		// Hides the base UI with the Desktop-typed service; it is null under the designer
		// constructor.
		UI = uiService!;
	}

	/// <summary>
	/// Constructeur vide utilisé principalement pour le support du Designer XAML (Visual Studio).
	/// Permet à l'IDE d'instancier la vue sans planter à cause de dépendances manquantes.
	/// </summary>
	protected DesktopViewModelBase() : this(null!, null!) { }

	/// <inheritdoc />
	/// <remarks>
	/// Dans l'implémentation Desktop WPF, il n'y a pas de boutons de barre d'action type AppBar.
	/// L'appel est donc simulé/ignoré par principe de transparence.
	/// </remarks>
	protected override void RefreshCommandsState() { }
}
