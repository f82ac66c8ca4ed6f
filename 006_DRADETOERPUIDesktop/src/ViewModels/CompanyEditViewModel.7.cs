using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using GongSolutions.Wpf.DragDrop;
using MapsterMapper;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class CompanyEditViewModel : ERPFormViewModelBase<BAppCompanyToEdit>, IDropTarget
{
    /// <summary>
    /// Vrai une fois tous les chargements de l'écran terminés.
    /// </summary>
    public bool IsLoaded { get; private set; }

    /// <summary>
    /// Loads run one after another; the company record comes first because the numbering, report,
    /// bank account and file loads filter on ItemToEdit.Id.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        // Repeated calls do nothing once initialization has run, so reopening the screen does not
        // reload.
        if (IsLoaded)
            return;

        await base.InitializeAsync();
        await LoadEntityAsync();

        // Not awaited, so this load may still be running while the awaited loads below proceed and
        // even after IsLoaded is set.
        LoadDocumentTypesAsync();
        await LoadDepartementsConfigurationAsync();
        await LoadNumberingsAsync();
        await LoadReportsAsync();
        await LoadRibsAsync();
        await LoadTypesContratsAsync();
        await LoadChorusSettingsAsync();
        await LoadFacturXSettingsAsync();
        await LoadCompanyAppFilesAsync();

        // Set only after every awaited load has finished.
        IsLoaded = true;
    }
}
