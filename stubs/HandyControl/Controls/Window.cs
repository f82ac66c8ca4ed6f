// Stand-in for HandyControl.Controls.Window: the application's windows derive from it; it is a plain WPF window.
namespace HandyControl.Controls
{
    public class Window : System.Windows.Window
    {
    }
}
