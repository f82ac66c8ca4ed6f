using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using HandyControl.Tools.Extension;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Fenvanex.Framework.Net.UI.WPF.Services
{
	/// <summary>
	/// TWindow's new() constraint allows the window to be created when windowInstance is omitted.
	/// TResult must be a reference type so that an empty result can be null.
	/// </summary>
	public interface IDesktopUIService : IUIService, INotifyPropertyChanged
	{
		/// <summary>
		/// Webとタブレットでの運用を考慮したコンテンツ（画面に表示される情報）をViewModelに持たせる方式を採用する
		/// 例：ListView から詳細 VM を開いて新しい子ウィンドウ（もしくはタブとしてホスト内に表示する子コンテンツ）を開く
		/// 画面領域やライフサイクルは WPF や HC, MD Bootstrap, HTML/任意CSS に任せる前提で、表示する情報・操作を ViewModel に持たせて適切な処理に渡す。
		/// メッセージボックスの内容含む。
		/// コンテントダイアログ（windowを使用しない）の原則はWebでの制約が大きく非推奨
		/// </summary>
		/// <typeparam name="TWindow"></typeparam>
		/// <typeparam name="TResult"></typeparam>
		/// <param name="viewModel"></param>
		/// <param name="onSuccess"></param>
		/// <param name="onCancel"></param>
		void OpenWindow<TWindow, TResult>(IDialogResultable<TResult> viewModel, TWindow? windowInstance = default, bool setOwner = false, Action? onSuccess = default, Action? onCancel = default)
			where TWindow : Window, new()
			where TResult : class;

		/// <summary>
		/// OpenWindowの葉に選択した結果を返す
		/// </summary>
		/// <typeparam name="TWindow"></typeparam>
		/// <typeparam name="TResult"></typeparam>
		/// <param name="viewModel"></param>
		Task<TResult?> OpenWindowDialogAsync<TWindow, TResult>(IDialogResultable<TResult> viewModel, TWindow? windowInstance = default)
			where TWindow : Window, new()
			where TResult : class;

    /// <summary>
    /// Unlike the window methods, the view here is a UserControl instance supplied by the caller.
    /// The result comes from the view model and may be null.
    /// </summary>
    Task<TResult?> ShowDialogAsync<TView, TResult>(IDialogResultable<TResult> viewModel, TView viewInstance, string? token = default)
      where TView : UserControl
			where TResult : class;

		/// <summary>
		/// MessageBoxなどの定型ダイアログ
		/// </summary>
		/// <typeparam name="TView"></typeparam>
		/// <param name="message"></param>
		/// <param name="configure"></param>
		Task<bool> ConfirmAsync<TView>(string message, Action<DesktopValidationViewModelBase<object>>? configure = null)
			where TView : UserControl;

		/// <summary>
		/// Navigation is requested with a view model alone, and no view type is passed.
		/// </summary>
		void NavigateTo(ViewModelBase viewModel);
  }
}
