using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Helpers;

using HandyControl.Themes;

using NLog;
using NLog.Config;
using NLog.Targets;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fenvanex.Framework.Net.UI.WPF.Extensions;

public static class ApplicationExtensions
{
	/// <summary>
	/// Returns null when there is no running Application, when the key is missing, or when the
	/// resource is not a T.
	/// </summary>
	public static T? GetResource<T>(this string resourceKey) where T : class
	{
		// 1. Check if the application instance is valid
		if (Application.Current != null)
		{
			// TryFindResource is the safety here. It returns null if the key doesn't exist.
			// The 'as T' cast handles the type safety. If the found resource isn't of type T, it returns null.
			if (Application.Current.TryFindResource(resourceKey) is T resource)
			{
				return resource;
			}
		}

		// Return null instead of 'default(T)' for reference types.
		return null;
	}
	/// <summary>
	/// Traverse the application resources dictionaries searching for the key passed by parametter
	/// </summary>
	/// <param name="iconResourceKey">Resource key to find</param>
	/// <param name="freezeIfPosible">true if you want to try to freeze</param>
	/// <returns></returns>
	public static Geometry GetGeometry(this string iconResourceKey, bool freezeIfPosible = false)
	{
		// A missing key or a non-Geometry resource gives the shared Geometry.Empty. This call
		// needs Application.Current.
		if (Application.Current.TryFindResource(iconResourceKey) is not Geometry resource)
		{
			return Geometry.Empty;
		}
		// A freezable geometry is frozen in place, so the shared resource itself becomes read-only
		// and usable across threads. Otherwise a clone is returned, so callers never change the
		// shared instance.
		if (resource.CanFreeze)
		{
			resource.Freeze();
			return resource;
		}
		return resource.Clone();
	}

	/// <summary>
	/// Lazy breadth-first walk: nearer descendants come first, the parent itself is never yielded,
	/// and matches are still searched below. Each enumeration walks the tree again.
	/// </summary>
	public static IEnumerable<T> FindVisualChildren<T>([NotNull] this DependencyObject parent)
		where T : DependencyObject
	{
		ArgumentNullException.ThrowIfNull(parent);

		var queue = new Queue<DependencyObject>();

		queue.Enqueue(parent);

		while (queue.Count > 0)
		{
			DependencyObject visual = queue.Dequeue();
			int count = VisualTreeHelper.GetChildrenCount(visual);

			for (int i = 0; i < count; i++)
			{
				var child = VisualTreeHelper.GetChild(visual, i);

				if (child is T t)
				{
					yield return t;
				}

				queue.Enqueue(child);
			}
		}
	}

	/// <summary>
	/// Starts at the visual parent, so child itself never matches. Returns null when no ancestor is
	/// a T.
	/// </summary>
	public static T? FindParent<T>(this DependencyObject child) where T : DependencyObject
	{
		var parent = VisualTreeHelper.GetParent(child);
		while (parent != null)
		{
			if (parent is T t)
			{
				return t;
			}
			parent = VisualTreeHelper.GetParent(parent);
		}
		return null;
	}

	/// <summary>
	/// An open Popup jumps to its PlacementTarget, so popup content counts as inside the control
	/// that opened it. When there is no visual parent, the logical Parent is used, then the
	/// TemplatedParent.
	/// </summary>
	public static DependencyObject? GetParent(this DependencyObject element, bool recurseIntoPopup = true)
	{
		if (recurseIntoPopup && element is System.Windows.Controls.Primitives.Popup popup && popup.PlacementTarget is not null)
		{
			return popup.PlacementTarget;
		}

		DependencyObject? parent = element is Visual visual ? VisualTreeHelper.GetParent(visual) : null;

		parent ??= element switch
		{
			FrameworkElement frameworkElement =>
				frameworkElement.Parent ?? frameworkElement.TemplatedParent,

			FrameworkContentElement frameworkContentElement =>
				frameworkContentElement.Parent ?? frameworkContentElement.TemplatedParent,

			_ => null
		};

		return parent;
	}

	/// <summary>
	/// Returns true if <paramref name="element"/> is a descendant of <paramref name="parent"/>
	/// or if element == parent
	/// </summary>
	/// <param name="element"></param>
	/// <param name="parent"></param>
	/// <param name="recurseIntoPopup">whether to continue search into popup placement target</param>
	/// <returns></returns>
	public static bool IsDescendantOf(this DependencyObject element, DependencyObject parent, bool recurseIntoPopup = true)
	{
		while (element != null)
		{
			if (element == parent)
				return true;

			element = element.GetParent(recurseIntoPopup);
		}

		return false;
	}

	public static Window GetParentWindow(ViewModelBase vmBase)
	{
		// The fallback MainWindow can be null if the application has not set one.
		return GetWindow(vmBase) ?? Application.Current.MainWindow;
	}
	/// <summary>
	/// A window matches when its DataContext is the same instance or has the same ViewModelKey.
	/// Windows are checked first, then user controls inside windows.
	/// </summary>
	internal static Window? GetWindow(ViewModelBase vmBase)
	{
		return System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w =>
		{
			var windowViewModel = w.DataContext as ViewModelBase;
			return (windowViewModel != null && (windowViewModel == vmBase || (windowViewModel.ViewModelKey == vmBase.ViewModelKey)));
		})
		??
		TryFindFromUserControl(vmBase);
	}
	/// <summary>
	/// Only active windows are searched, so a view model hosted in a UserControl of an inactive
	/// window gives null.
	/// </summary>
	private static Window? TryFindFromUserControl(ViewModelBase vmBase)
	{
		return Application.Current.Windows
			.OfType<Window>()
			.Where(w => w.IsActive) // facultatif : limiter à la fenêtre active
			.FirstOrDefault(win =>
			{
				var userControls = FindVisualChildren<UserControl>(win);

				return userControls.Any(uc =>
				{
					var vm = uc.DataContext as ViewModelBase;
					return vm != null && (vm == vmBase || vm.ViewModelKey == vmBase.ViewModelKey);
				});
			});
	}

	/// <summary>
	/// Activate the window in front
	/// </summary>
	/// <param name="window">the <see cref="Window"/> to get in front</param>
	public static void ActivateWindow(Window window)
	{
		if (!window.IsVisible)
		{
			window.Show();
		}
		// A minimized window is restored to Normal. A maximized window stays maximized.
		window.WindowState = window.WindowState == WindowState.Minimized ? WindowState.Normal : window.WindowState;
		window.Activate();
		// Setting Topmost and then clearing it lifts the window above others without leaving it
		// pinned on top.
		window.Topmost = true;
		window.Topmost = false;
		window.Focus();
	}

	/// <summary>
	/// Returns the application windows, except the debugger adorner window and the given window types
	/// </summary>
	public static List<Window> GetAllNonDebugWindows(Type[]? exceptions = null)
	{
		// Exceptions match the exact runtime type, so subclasses of an excluded type are still
		// returned.
		return Application.Current.Windows
			.OfType<Window>()
			.Where(w => w.GetType().FullName != "Microsoft.VisualStudio.DesignTools.WpfTap.WpfVisualTreeService.Adorners.AdornerWindow"
			&& (exceptions == null || !exceptions.Contains(w.GetType()))).ToList();
	}

	/// <summary>
	/// The HandyControl theme is switched first. A custom colour is always applied. Otherwise the
	/// current PrimaryColor is reapplied only when the theme really changes, because the light
	/// shade is derived differently for dark and light.
	/// </summary>
	public static void AppTheme_SetTheme(bool isDark, Color? customColor = null)
	{
		ApplicationTheme? oldTheme = ThemeManager.Current.ApplicationTheme; // HandyControls
		var newHandyTheme = isDark
			? ApplicationTheme.Dark
			: ApplicationTheme.Light;

		ThemeManager.Current.ApplicationTheme = isDark ? ApplicationTheme.Dark : ApplicationTheme.Light;

		// 1️⃣ Si on force une couleur
		if (customColor.HasValue)
		{
			AppTheme_ApplyCustomBrushes(customColor.Value, isDark);
			return;
		}

		// 2️⃣ Si le thème change, on réapplique la couleur primaire courante
		if (oldTheme != newHandyTheme
			&& Application.Current.Resources["PrimaryColor"] is Color midColor)
			AppTheme_ApplyCustomBrushes(midColor, isDark);
	}

	private static void AppTheme_ApplyCustomBrushes(Color mid, bool isDark)
	{
		var resources = Application.Current.Resources;

		// Couleur claire dérivée
		var light = isDark
			? ColorHelper.Interpolate(mid, Colors.Black, 0.55)
			: ColorHelper.Interpolate(mid, Colors.White, 0.94);

		// Couleur foncée dérivée
		var dark = ColorHelper.Interpolate(mid, Colors.Black, 0.15);

		var colors = new Dictionary<string, Color>
		{
			["PrimaryColor"] = mid,
			["LightPrimaryColor"] = light,
			["DarkPrimaryColor"] = dark,
			["AccentColor"] = mid,
			["DarkAccentColor"] = mid,
			["TitleColor"] = mid,
		};

		// Maj dynamique dans les ressources
		foreach (var (key, value) in colors)
		{
			resources[key] = value; // si SolidColorBrush → déclenchera binding
			// Each colour key gets a matching brush key, e.g. LightPrimaryColor gives
			// LightPrimaryBrush. Brushes are replaced with new frozen instances, not mutated, so
			// DynamicResource users pick up the change.
			var brushKey = key.Replace("Color", "Brush");
			resources[brushKey] = ColorHelper.ToFrozenBrush(value);                // override brush
		}

		// Relies on PrimaryBrush, written in the loop above.
		ThemeManager.Current.AccentColor = (SolidColorBrush)resources["PrimaryBrush"];
	}

	/// <summary>
	/// Opens the first file target only. Its name is rendered with a synthetic Info event, so a
	/// name that depends on other event data may resolve to a different path. A file that is not
	/// there is skipped, and all errors are swallowed.
	/// </summary>
	public static void TryOpenLogFile()
	{
		try
		{
			LoggingConfiguration? config = LogManager.Configuration;
			FileTarget? fileTarget = config?.AllTargets.OfType<FileTarget>().FirstOrDefault();
			if (fileTarget != null)
			{
				string resolved = fileTarget.FileName.Render(new LogEventInfo { Level = LogLevel.Info });
				string fullPath = Path.GetFullPath(resolved);
				if (File.Exists(fullPath))
				{
					Process.Start(new ProcessStartInfo(fullPath) { UseShellExecute = true });
				}
			}
		}
		catch (Exception) { /* Silencieux volontairement pour ne pas perturber l'arrêt du thread */ }
	}
}
