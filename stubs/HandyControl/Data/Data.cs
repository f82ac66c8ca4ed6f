// Stand-in for HandyControl.Data: the notification description, the typed event arguments and the title placement.
using System.Windows;

namespace HandyControl.Data
{
    /// <summary>Notification to show in a Growl: the message and the token of the Growl receiving it (empty: global).</summary>
    public class GrowlInfo
    {
        public string Message { get; set; }
        public string Token { get; set; } = string.Empty;
    }

    /// <summary>Routed event arguments carrying one value.</summary>
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info) { Info = info; }
        public T Info { get; set; }
    }

    /// <summary>Where a control's title stands against its content.</summary>
    public enum TitlePlacementType
    {
        Left,
        Top
    }
}
