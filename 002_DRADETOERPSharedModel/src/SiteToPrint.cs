using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Site header for printouts. The client fields are copied in flat, so a sheet can print the
      /// site and client without loading the client itself.
      /// </summary>
      public class SiteToPrint: ObjectWithId
      {
            /// <summary>
            /// Est actif
            /// </summary>
            public bool IsActive { get; set; }

            /// <summary>
            /// Nom site
            /// </summary>
            public string? Nom_Site { get; set; }


            /// <summary>
            /// Tel Mairie
            /// </summary>
            public string? Tel_Mairie { get; set; }


            /// <summary>
            /// Périodes ouvertures
            /// </summary>
            public string? Ouverte { get; set; }


            /// <summary>
            /// Lieu des clefs
            /// </summary>
            public string? Clefs { get; set; }




            // Client du site
            /// <summary>
            /// Identifiant du client
            /// </summary>
            public int? Client_Id { get; set; }

            /// <summary>
            /// Nom du cient
            /// </summary>
            public string? NomClient { get; set; }

            /// <summary>
            /// Code Postal du client
            /// </summary>
            public string? CodePostalClient { get; set; }


            /// <summary>
            /// Identifiant du type de client
            /// </summary>
            public int? Client_Type_Id { get; set; }

            /// <summary>
            /// Nom du type de client
            /// </summary>
            public string? Client_Type_Nom { get; set; }




      }


}
