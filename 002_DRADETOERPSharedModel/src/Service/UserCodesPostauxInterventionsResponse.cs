/*
 * Wraps an optional list of UserCodesPostauxInterventionToList items, outside BaseSearchResponse.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class UserCodesPostauxInterventionsResponse
{
    public List<UserCodesPostauxInterventionToList>? Items { get; set; }
}
