/*
 * Editable user model built on CommunityToolkit source-generated observable properties, so each
 * annotated field becomes a property that raises change notifications. Changing the signature also
 * notifies HasSignature. Assigning a new memberships list sets each membership's Parent to this
 * user and refreshes the checked count. Later IsInGroup toggles inside the list are not observed
 * here, so callers must invoke NotifyMembershipsCountChanged.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit {

#pragma warning disable MVVMTK0045 // Using [ObservableProperty] on fields is not AOT compatible for WinRT
    public partial class BERPUserToEdit : BObjectWithId {

        [NotifyPropertyChangedFor(nameof(HasSignature))]
        [ObservableProperty] private byte[]? userSignature;
        /// <summary>
        /// An empty array counts as no signature, the same as null.
        /// </summary>
        public bool HasSignature => UserSignature != null && UserSignature.Length > 0;

        [ObservableProperty] private string firstName;
        [ObservableProperty] private string lastName;
        [ObservableProperty] private string email;
        [ObservableProperty] private string? primaryHexColor;
        [ObservableProperty] private bool isActive = true;
        [ObservableProperty] private string securityIdentifier;

        // Identifiant de connexion de l'utilisateur dans le système
        [ObservableProperty] private string userName;

        [ObservableProperty] private DateTime? lockedOutTS;

        /// <summary>
        /// Nombre de tentatives de connexion qui ont échouées
        /// </summary>
        [ObservableProperty] private int loginFailedAttempts;

        // Autres 
        [ObservableProperty] private bool mustChangePassword;        
        [ObservableProperty] private List<BAppUserMembershipToEdit>? userMemberships;
        [ObservableProperty] private string? userCodePostauxIntervention;
        [ObservableProperty] private bool isTechnicien = false;


        // Nombre de UserMemberships cochées (IsInGroup = true)
        public int? UserMembershipsCheckedCount => UserMemberships?.Count(o => o.IsInGroup);

        // A appeler si changement sur une des UserMemberships.IsInGroup a posteriori
        public void NotifyMembershipsCountChanged()
            => OnPropertyChanged(nameof(UserMembershipsCheckedCount));

        /// <summary>
        /// Runs only when the generated setter stores a different list, so adding items to the
        /// current list skips it.
        /// </summary>
        partial void OnUserMembershipsChanged(List<BAppUserMembershipToEdit>? value)
        {
            // With a null list the loop is skipped and UserMembershipsCheckedCount reports null.
            if (value is not null)
                foreach (var m in value)
                    m.Parent = this;

            OnPropertyChanged(nameof(UserMembershipsCheckedCount)); // maj initiale de l’affichage
        }
    }
#pragma warning restore MVVMTK0045
}
