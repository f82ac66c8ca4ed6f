/*
 * Holds an editable department record whose properties raise change notifications; assigning a
 * different hex colour also sets a flag recording that the colour was edited, and nothing here
 * clears it.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

/// <summary>
/// BDepartementConfigurationToEdit
/// </summary>
public partial class BDepartementConfigurationToEdit : BObjectWithId
{
    #region On Property Changed
    [ObservableProperty]
    int companyId;
    [ObservableProperty]
    string numDepartement;
    [ObservableProperty]
    string nomDepartement;
    public string HexColor
    {
        get { return _hexColor; }
        set
        {
            if (_hexColor != value)
            {
                SetProperty(ref _hexColor, value);
                // Set only after a real change, so assigning the same string again, such as
                // "#FF0000" over "#FF0000", leaves the flag untouched.
                HexColorModified = true;
            }
        }
    }
    string _hexColor;

    [ObservableProperty]
    bool hexColorModified;
    #endregion

}
