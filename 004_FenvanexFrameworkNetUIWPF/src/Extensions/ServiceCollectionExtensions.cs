using System;
using System.Linq;
using System.Reflection;

using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using NLog;

namespace Fenvanex.Framework.Net.UI.WPF.Extensions;

public static class ServiceCollectionExtensions
{
	/// <summary>
	/// Scan les assemblies données pour trouver les classes héritant d'ObjectModelBase et les enregistre comme Transient.
	/// Exclut les classes abstraites.
	/// </summary>
	public static IServiceCollection AddFenvanexViewModels(this IServiceCollection services)
	{
		var assembliesArray = new Assembly?[]
		{
			Assembly.GetEntryAssembly(), // l'app qui consomme la lib
            typeof(ViewModelBase).Assembly, // la lib elle-même
            typeof(DesktopViewModelBase).Assembly // tout autre endroit
        };

		// A null entry assembly is skipped, and Distinct avoids scanning the same assembly twice
		// when these entries coincide.
		foreach (var assembly in assembliesArray
			.Where(a => a != null)
			.Distinct())
		{
			// Prendre toutes les classes concrètes dérivées d'ObjectModelBase
			var types = assembly!.GetTypes()
				.Where(t => t.IsClass && !t.IsAbstract &&
						IsSubclassOf(t, "ObjectModelBase"));

			foreach (var type in types)
			{
				// TryAddTransient keeps an existing registration of the same type, so earlier or
				// repeated calls add no duplicates.
				services.TryAddTransient(type);
			}
		}

		return services;

		// Compares the simple type name only, so a base named ObjectModelBase in any namespace
		// qualifies. A concrete class of that name matches itself as well.
		static bool IsSubclassOf(Type type, string baseName)
		{
			Type? current = type;
			while (current != null)
			{
				if (current.Name == baseName) return true;
				current = current.BaseType;
			}
			return false;
		}
	}
	public static void ListRegisteredViewModels(this IServiceCollection services)
	{
		var viewModelDescriptors = services
			.Where(sd => sd.ServiceType.IsSubclassOf(typeof(ObjectModelBase)))
			.Select(sd => sd.ServiceType.FullName)
			.ToList();
	}
}
