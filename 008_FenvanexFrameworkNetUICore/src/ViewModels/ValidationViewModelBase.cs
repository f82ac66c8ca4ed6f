/*
 * A base view model for a message dialog that can ask a yes/no question, count down to an
 * automatic close, or require the user to type a confirmation word. Prepare fills in default
 * titles and starts the countdown. Validate and Cancel both stop the timer, store a result in
 * BaseResult and then call the subclass's RequestClose. When the countdown runs out, the dialog
 * goes through Cancel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Fenvanex.Framework.Net.Core.Logging;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
    public abstract partial class ValidationViewModelBase<TResult> : ObjectModelBase
        where TResult: class
    {
        [ObservableProperty]
        private bool _isYesNoQuestion = false;

        [ObservableProperty]
        private int _messageTimerInSeconds = 0;

        /// <summary>
        /// Each increment also raises change notifications for TimeLeftInSeconds and
        /// TimeLeftDisplay, so the visible countdown updates on every tick.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(TimeLeftInSeconds), nameof(TimeLeftDisplay))]
        private int _timeEllapsedInSeconds = 0;
        private System.Threading.CancellationTokenSource? _timerCts;

        /// <summary>
        /// Clamped at zero: a 10 second timer with 12 seconds elapsed gives 0, not -2.
        /// </summary>
        public int TimeLeftInSeconds => Math.Max(0, MessageTimerInSeconds - TimeEllapsedInSeconds);
        /// <summary>
        /// Values below 5, including the default 0, mean the dialog has no countdown.
        /// </summary>
        public bool HasTimer => MessageTimerInSeconds >= 5;

        /// <summary>
        /// 1 gives "1 seconde", 0 gives "0 seconde" and 5 gives "5 secondes".
        /// </summary>
        public string TimeLeftDisplay => $"{TimeLeftInSeconds} seconde{(TimeLeftInSeconds > 1 ?  "s" : string.Empty)}";

        [ObservableProperty]
        private string _iconKey = "Question";        

        [ObservableProperty]
        private string _message = string.Empty;

        [ObservableProperty]
        private string _iconValidationKey = "Check";


        [ObservableProperty]
        private string _iconCancellationKey = "Close";

        [ObservableProperty]
        private string _labelForValidation = "J'ai compris !";

        [ObservableProperty]
        private string _labelForCancellation = "Annuler";

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsTextConfirmationRequired))]
        private string? _requiredWordToValidate;

        /// <summary>
        /// Every edit re-evaluates CanValidate, so the Validate button enables as soon as the typed
        /// word matches.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(ValidateCommand))]
        private string? _userInputConfirmation = string.Empty;

        /// <summary>
        /// Set by the first Cancel so a second call, such as a timer expiry racing a click, returns
        /// early.
        /// </summary>
        private bool _isClosing;

        protected abstract TResult? BaseResult { get; set; }
        protected abstract void RequestClose();





        protected ValidationViewModelBase(IAppLogger logger)
            : base(logger)
        {
            IconKey = "Question";
        }

        public void Prepare()
        {
            // The ??= only fills values that are still null, so a title set before Prepare is
            // kept.
            this.Title ??= this.IsYesNoQuestion ? "Confirmation" : "Information";
            this.Subtitle ??= "Merci de prendre en considération le message ci-dessous !";


            // A required confirmation word disables the countdown, so the dialog is not closed
            // while the user is typing.
            if (this.HasTimer && !this.IsTextConfirmationRequired)
            {
                this.StartTimer();
            }
        }

        /// <summary>
        /// Ticks once per second until no time is left or StopTimer cancels the token. A 5 second
        /// timer makes five ticks and then cancels the dialog.
        /// </summary>
        private async void StartTimer()
        {
            _timerCts = new System.Threading.CancellationTokenSource();
            try
            {
                while (this.TimeLeftInSeconds > 0 && !_timerCts.IsCancellationRequested)
                {
                    await Task.Delay(1000, _timerCts.Token);
                    this.TimeEllapsedInSeconds++;
                }

                if (this.TimeLeftInSeconds <= 0)
                {
                    this.Cancel();
                }
            }
            catch (TaskCanceledException) 
            { 
            }
        }
        private void StopTimer()
        {
            _timerCts?.Cancel();
        }


        public bool IsTextConfirmationRequired => !string.IsNullOrWhiteSpace(this.RequiredWordToValidate);

        [RelayCommand]
        protected virtual void Cancel()
        {
            if (_isClosing)
                return;

            _isClosing = true;

            this.StopTimer();
            // The cancellation result is stored before RequestClose so the closing code can read
            // it.
            this.BaseResult = typeof(TResult) == typeof(bool) ? (TResult)(object)false : null;
            this.RequestClose(); 
        }

        [RelayCommand(CanExecute = nameof(CanValidate))]
        protected virtual void Validate()
        {
            this.StopTimer();
            this.BaseResult = this.AssignValidationResultValue();
            this.RequestClose(); 
        }
        private bool CanValidate()
        {
            if (!IsTextConfirmationRequired)
                return true;

            // Only the user input is trimmed, and the comparison ignores case: "  delete " matches
            // "DELETE".
            return string.Equals(UserInputConfirmation?.Trim(), RequiredWordToValidate, StringComparison.OrdinalIgnoreCase);
        }
        protected virtual TResult AssignValidationResultValue()
        {
            // Activator.CreateInstance needs a public parameterless constructor on TResult and
            // throws MissingMethodException otherwise.
            return (typeof(TResult) == typeof(bool)) ? (TResult)(object)true : Activator.CreateInstance<TResult>();
        }

    }
}
