/*
 * Groups per-company counters and HT and TTC amounts under three regions. Every figure is
 * nullable, so an unset value stays distinct from zero.
 */
namespace DRADETO.ERP.Shared.Model;

public class StatFacturationToList
{
    public int CompanyId { get; set; }
    
    #region DevisAttenteAcceptation
        public int? NbDevisAttenteAcceptation { get; set; }
    #endregion

    #region FacturesRetard
        public int? NbFacturesRetard { get; set; }
        public decimal? MontantFacturesRetardHT { get; set; }
        public decimal? MontantFacturesRetardTTC { get; set; }
    #endregion

    #region FacturesARelancer
        public int? NbFacturesARelancer { get; set; }
        public decimal? MontantFacturesARelancerHT { get; set; }
        public decimal? MontantFacturesARelancerTTC { get; set; }
    #endregion
    
}
