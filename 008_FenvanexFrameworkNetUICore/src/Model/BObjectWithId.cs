/*
 * Observable base model whose nullable Id raises change notifications through generated code.
 */
using CommunityToolkit.Mvvm.ComponentModel;


namespace Fenvanex.Framework.Net.UI.Core.Model
{

    public abstract partial class BObjectWithId : ObservableObject
    {
       
        [ObservableProperty] private int? _id;
    }
}
