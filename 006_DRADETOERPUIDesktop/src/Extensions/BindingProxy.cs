/*
 * Holds one object in the Data dependency property. CreateInstanceCore returns a new BindingProxy,
 * which the Freezable cloning mechanism requires of each subclass.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Extensions
{
  public class BindingProxy : Freezable
  {
    protected override Freezable CreateInstanceCore()
    {
      return new BindingProxy();
    }

    public object Data
    {
      get { return GetValue(DataProperty); }
      set { SetValue(DataProperty, value); }
    }

    public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
        "Data",
        typeof(object),
        typeof(BindingProxy),
        new UIPropertyMetadata(null));
  }
}
