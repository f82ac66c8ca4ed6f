using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Classe permettant l'afffichage d'un groupe d'utilisateurs dans la liste des groupes
      /// </summary>
      public class UserGroupToList : ObjectWithId
      {
            /// <summary>
            /// Nom du groupe
            /// </summary>
            public string Name { get; set; } = string.Empty;

            /// <summary>
            /// Description
            /// </summary>
            public string? Description { get; set; }

            /// <summary>
            /// Est actif
            /// </summary>
            public bool IsActive { get; set; }

            /// <summary>
            /// Nombre d'utilisateurs dans le group
            /// </summary>
            public int MemberCount { get; set; }
      }
}
