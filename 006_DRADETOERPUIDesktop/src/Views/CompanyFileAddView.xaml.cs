/*
 * Window for adding several files at once; picking a file type in the bulk combo box copies it
 * onto each pending entry that has an item to edit.
 */
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels;
using HandyControl.Controls;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class CompanyFileAddView : Window
{
    public CompanyFileAddView()
    {
        InitializeComponent();
    }

    // Appliquer à tous
    private void BulkFileTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var vm = this.DataContext as CompanyFileAddViewModel;
        if (vm == null)
            return;

        if (sender is not System.Windows.Controls.ComboBox cmb)
            return;

        // A selection cleared to null, or a value of another type, fails this pattern and leaves
        // every file unchanged.
        if (cmb.SelectedValue is not Enums.FileType fileType)
            return;

        foreach (var f in vm.FilesToAdd)
        {
            // Entries with no item to edit are skipped rather than failing the loop.
            if (f.ItemToEdit != null)
            {
                f.ItemToEdit.FileType = fileType;
            }
        }
    }
}
