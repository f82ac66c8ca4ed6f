/*
 * Declares a request type with no members, so callers set nothing on it.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class UserCodesPostauxInterventionsRequest;
