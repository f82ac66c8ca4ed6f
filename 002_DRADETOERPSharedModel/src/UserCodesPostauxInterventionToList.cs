namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Classe regroupant les code postaux affectés d'un utilisateur pour tous les site donc une intervention est à finir de toutes dates confondu
      /// </summary>
      public class UserCodesPostauxInterventionToList
      {
            /// <summary>
            /// Identifiant utilsiateur
            /// </summary>
            public int UserId { get; set; }


            /// <summary>
            /// Liste des code postaux des sites associées à des interventions à finir
            /// </summary>
            public List<string> CodePostaux { get; set; }
      }

}
