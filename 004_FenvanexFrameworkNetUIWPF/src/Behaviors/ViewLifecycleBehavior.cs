/*
 * Runs view-model commands at view lifecycle points. InitializeCommand runs when a Window first
 * renders its content, or when any other element loads. UnloadCommand runs when the element
 * unloads. The change handlers only subscribe to events, and the handlers read the current command
 * at event time. ExecuteCommand awaits IAsyncRelayCommand implementations and calls Execute on
 * plain commands.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace Fenvanex.Framework.Net.UI.WPF.Behaviors
{
	/// <summary>
	/// ViewのLoaded/UnloadedをコマンドとしてVMにバインドする
	/// </summary>
	public static class ViewLifecycleBehavior
	{
		public static readonly DependencyProperty InitializeCommandProperty =
			DependencyProperty.RegisterAttached(
				"InitializeCommand", typeof(ICommand), typeof(ViewLifecycleBehavior),
				new PropertyMetadata(null, OnInitializeCommandChanged));

		public static void SetInitializeCommand(DependencyObject element, ICommand value)
			=> element.SetValue(InitializeCommandProperty, value);

		public static ICommand GetInitializeCommand(DependencyObject element)
			=> (ICommand)element.GetValue(InitializeCommandProperty);

		private static void OnInitializeCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not FrameworkElement fe) return;
			// Windows use ContentRendered, so the command starts after the first frame is drawn
			// rather than before the window appears.
			if (d is Window window)
			{
				// Removing before adding keeps one subscription, so rebinding the command does not
				// make it run twice.
				window.ContentRendered -= OnWindowContentRendered;
				window.ContentRendered += OnWindowContentRendered;
			}
			else
			{
				fe.Loaded -= OnElementLoaded;
				fe.Loaded += OnElementLoaded;
			}
    }

		public static readonly DependencyProperty UnloadCommandProperty =
			DependencyProperty.RegisterAttached(
				"UnloadCommand", typeof(ICommand), typeof(ViewLifecycleBehavior),
				new PropertyMetadata(null, OnUnloadCommandChanged));

    public static void SetUnloadCommand(DependencyObject element, ICommand value)
			=> element.SetValue(UnloadCommandProperty, value);

		public static ICommand GetUnloadCommand(DependencyObject element)
			=> (ICommand)element.GetValue(UnloadCommandProperty);

		private static void OnUnloadCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not FrameworkElement fe) return;
			// The handler stays attached even when the command is set to null. The null check in
			// ExecuteCommand then makes it do nothing.
			fe.Unloaded -= OnElementUnloaded;
			fe.Unloaded += OnElementUnloaded;
		}

		private static void OnWindowContentRendered(object sender, EventArgs e)
			=> ExecuteCommand(GetInitializeCommand((DependencyObject)sender));

		private static void OnElementLoaded(object sender, RoutedEventArgs e)
			=> ExecuteCommand(GetInitializeCommand((DependencyObject)sender));

		private static void OnElementUnloaded(object sender, RoutedEventArgs e)
			=> ExecuteCommand(GetUnloadCommand((DependencyObject)sender));

		private static async void ExecuteCommand(ICommand command)
		{
			// Both calls pass null as the parameter, so commands that need an argument cannot be
			// driven from here.
			if (command?.CanExecute(null) == true)
			{
				// 非同期コマンド（AsyncRelayCommand）の場合は待機して実行
				if (command is IAsyncRelayCommand asyncCommand)
				{
					// The wait happens inside an async void method, so the event that triggered it
					// returns before the command finishes.
					await asyncCommand.ExecuteAsync(null);
				}
				else
				{
					command.Execute(null);
				}
			}
		}
	}
}
