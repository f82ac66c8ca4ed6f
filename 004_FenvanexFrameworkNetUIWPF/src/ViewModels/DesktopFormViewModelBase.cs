using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;

namespace Fenvanex.Framework.Net.UI.WPF.ViewModels;

/// <summary>
/// ViewModel de base spécialisé pour la gestion de formulaires en mode Desktop.
/// <para>
/// Cette classe crée le "pont" entre la logique universelle (<see cref="FormViewModelBase{T}"/>)
/// et l'environnement WPF / HandyControl. Elle résout les problèmes d'architecture en :
/// <list type="bullet">
///     <item>Injectant automatiquement l'implémentation Desktop de <see cref="IUIService"/> dans le parent.</item>
///     <item>Implémentant <see cref="IDialogResultable{TResult}"/> via un principe de délégation (Forwarding),
///     ce qui permet un accès typé aux propriétés spécifiques (ex: MapPeer) tout en fonctionnant 
///     nativement avec l'interface attendue par HandyControl.</item>
/// </list>
/// </para>
/// </summary>
/// <typeparam name="T">Type de l'entité à éditer.</typeparam>
public abstract class DesktopFormViewModelBase<T> : FormViewModelBase<T>, IDialogResultable<object>
	where T : BObjectWithId, new()
{
	private readonly IDesktopUIService? _uiService;

	/// <summary>
	/// Service d'interface utilisateur (implémentation Desktop).
	/// </summary>
	protected override IUIService UI => _uiService!;

	#region Composition pour HandyControl

	/// <summary>
	/// Implémentation explicite de la propriété Result pour respecter l'interface non générique.
	/// Elle délègue l'appel au type parent <see cref="FormViewModelBase{T}.Result"/> qui contient la logique métier.
	/// </summary>
	object? IDialogResultable<object>.Result
	{
		// Reads the parent's Result, so HandyControl and the UI service see the same value the
		// form sets.
		get => base.Result;
		// Writes through this interface are ignored; the result is owned by the parent class.
		set { }
	}

	/// <inheritdoc />
	/// <remarks>
	/// Le <see cref="IDialogResultable{TResult}.CloseAction"/> n'est pas gérée dans le ViewModel
	/// car elle dépend de la View, ici le ViewModel delegue à la View a sa création.
	/// </remarks>
	System.Action? IDialogResultable<object>.CloseAction
	{
		// Forwarded to the parent so the action assigned by the UI service is the one the form
		// invokes when it closes.
		get => base.CloseAction;
		set => base.CloseAction = value;
	}

	#endregion

	/// <summary>
	/// Constructeur principal pour l'utilisation avec Injection de Dépendances.
	/// </summary>
	/// <param name="logger">Service de journalisation universel.</param>
	/// <param name="uiService">Service d'interaction UI spécifique à Desktop.</param>
	public DesktopFormViewModelBase(IAppLogger? logger, IDesktopUIService uiService)
		: base(logger, uiService, default)
	{
		// Ties the messaging token to this instance's ViewModelKey.
		MessageToken = ViewModelKey;
		// UI reads this field, so it stays null when built through the designer constructor.
		_uiService = uiService;
	}
	
	/// <summary>
	/// Constructeur vide utilisé principalement pour le support du Designer XAML (Visual Studio).
	/// </summary>
	protected DesktopFormViewModelBase() : this(null, null!) { }


}
