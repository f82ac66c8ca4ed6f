/*
 * HandyControl window for editing one company file; the constructor only loads its XAML.
 */
using System.Windows;
using HandyControl.Controls;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class CompanyFileEditView : HandyControl.Controls.Window
{
    public CompanyFileEditView()
    {
        InitializeComponent();
    }
}
