/*
 * Pairs a display title with an AccessRights value and a checked state. Title has a private
 * setter, so outside code sets it only through the constructor.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model
{
    public class RightToEdit
    {
        public RightToEdit(string title, AccessRights rightValue, bool isChecked)
        {
            Title = title;
            RightValue = rightValue;
            IsChecked = isChecked;
        }

        public string Title { get; private set; }
        public AccessRights RightValue { get; set; }
        public bool IsChecked { get; set; }
    }
}
