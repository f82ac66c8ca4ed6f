using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Contract type row. Every field except Id is nullable, so consumers must treat null flags
      /// as "not set" rather than as false.
      /// </summary>
      public class TypeContratToList: ObjectWithId
      {
            /// <summary>
            /// Identifiant de l'entreprise
            /// </summary>
            public int? CompanyId { get; set; }


            /// <summary>
            /// Nom
            /// </summary>
            public string? Nom { get; set; }

            /// <summary>
            /// Description
            /// </summary>
            public string? Description { get; set; }

            /// <summary>
            /// Nombres d'interventions par an
            /// </summary>
            public int? NbInterventionsAn { get; set; }

            /// <summary>
            /// Contrat Cloche
            /// </summary>
            public bool? ContratCloche { get; set; }

            /// <summary>
            /// Contrat Paratonnerre
            /// </summary>
            public bool? ContratParatonnerre { get; set; }


            /// <summary>
            /// Est actif
            /// </summary>
            public bool? IsActive { get; set; }


      }
}
