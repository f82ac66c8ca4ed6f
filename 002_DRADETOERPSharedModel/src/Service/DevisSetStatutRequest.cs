/*
 * Positional record that sets one quote's status and status date as a single immutable value with
 * value equality.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public record DevisSetStatutRequest(int DevisId, StatutDevis Statut, DateTime StatutDate);
