/*
 * Lets buttons type their caption into the text box that last had keyboard focus. The focus
 * handler records that box, and the click handler inserts the caption there; only string content
 * is inserted.
 */
using DRADETO.ERP.UI.Desktop.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class CompanyEditView
{
    /// <summary>
    /// Null until a text box gains focus, so earlier clicks insert nothing. Only another text box
    /// taking focus replaces it, so it keeps pointing at the box when focus moves to a button.
    /// </summary>
    private TextBox _lastFocusedTextBox;

    public CompanyEditView()
    {
        InitializeComponent();
    }

    private void InsertTextInTextBox_Click(object sender, RoutedEventArgs e)
    {
        if (sender != null)
        {
            if (sender is Button button && button.HasContent)
            {
                if (button.Content is string txt && _lastFocusedTextBox != null)
                {
                    _lastFocusedTextBox.InsertText(txt);
                }
            }
        }
    }

    private void TB_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (sender != null)
        {
            if (sender is TextBox textBox)
            {
                _lastFocusedTextBox = textBox;
            }
        }
    }
}
