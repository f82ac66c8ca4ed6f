// Stand-in for HandyControl.Tools.Extension.IDialogResultable: the contract between a dialog's view model and whoever shows it.
namespace HandyControl.Tools.Extension
{
    /// <summary>View model shown as a dialog: the result it gives and the action that closes its host.</summary>
    public interface IDialogResultable<T>
    {
        T Result { get; set; }
        Action CloseAction { get; set; }
    }
}
