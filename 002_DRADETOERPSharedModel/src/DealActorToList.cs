/*
 * Describes one actor row: a client by nullable id and name, an actor type and an optional
 * turnover.
 */
namespace DRADETO.ERP.Shared.Model;

public class DealActorToList
{
    public int Id { get; set; }

    public int? ClientId { get; set; }

    public string ClientName { get; set; }
    public string ActorType { get; set; }

    public decimal? Turnover { get; set; }
}
