/*
 * Pairs a sort member path with its display label; the label falls back to the path when it is
 * null or blank, e.g. ("Name", " ") shows "Name".
 */
using System.ComponentModel;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
    public class SortMemberValue : INotifyPropertyChanged
    {
        public string SortMemberPath { get; }
        public string SortMemberDisplay { get; }

        public SortMemberValue(string sortMemberPath, string? sortMemberDisplay = null)
        {
            SortMemberPath = sortMemberPath;
            SortMemberDisplay = !String.IsNullOrWhiteSpace(sortMemberDisplay) ? sortMemberDisplay : sortMemberPath;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
