/*
 * Adapts the core validation view model to HandyControl dialogs: Result and BaseResult share one
 * value, and closing runs CloseAction, which the dialog-showing code assigns after opening the
 * view.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using HandyControl.Tools.Extension;
using System;

namespace Fenvanex.Framework.Net.UI.WPF.ViewModels;

public class DesktopValidationViewModelBase<TResult>
    : ValidationViewModelBase<TResult>, IDialogResultable<TResult>
	where TResult : class
{
    #region IDialogResultable Implementation
    /// <summary>
    /// The value read here is what a dialog caller receives; ConfirmAsync treats null as a refusal.
    /// </summary>
    public TResult? Result
    {
        get => BaseResult;
        set => BaseResult = value;
    }

    public Action? CloseAction { get; set; }
    #endregion

    #region Abstract Properties
    protected override TResult? BaseResult { get; set; }
    #endregion

    public DesktopValidationViewModelBase(IAppLogger? logger) : base(logger) { }
	protected DesktopValidationViewModelBase() : this(null) { }

    #region Abstract Behaviors
    /// <summary>
    /// Before CloseAction is assigned, closing does nothing.
    /// </summary>
    protected override void RequestClose() => CloseAction?.Invoke();
	#endregion



}
