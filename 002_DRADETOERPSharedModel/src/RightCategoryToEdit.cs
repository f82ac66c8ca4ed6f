/*
 * Groups RightToEdit entries under a category name; the constructor keeps a reference to the given
 * list, so later changes to it show here.
 */
using System.Collections.Generic;

namespace DRADETO.ERP.Shared.Model
{
    public class RightCategoryToEdit
    {
        public RightCategoryToEdit(string categoryName, List<RightToEdit> rights)
        {
            CategoryName = categoryName;
            Rights = rights;
        }

        public string CategoryName { get; set; }
        public List<RightToEdit> Rights { get; set; }
    }
}
