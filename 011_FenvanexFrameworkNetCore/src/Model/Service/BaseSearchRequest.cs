/*
 * Common paging, sorting and filtering inputs for searches, defaulting to page 1 of 50 items in
 * ascending order.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public abstract class BaseSearchRequest
    {
        public string? SearchTerm { get; set; }
        public List<string>? AlphaGroup { get; set; }
        public bool IsAscending { get; set; } = true;
        /// <summary>
        /// Turns the flag into a sort keyword, e.g. false gives "DESC".
        /// </summary>
        public string SortOrder => IsAscending ? "ASC" : "DESC";
        public bool? IsActive { get; set; }
        public int? PageNumber { get; set; } = 1;
        public int? PageSize { get; set; } = 50;
        public string? SortMember { get; set; }
    }
}
