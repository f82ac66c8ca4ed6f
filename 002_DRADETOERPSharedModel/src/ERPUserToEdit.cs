/*
 * Extends the framework's AppUserToEdit with a signature image, intervention postal codes and a
 * technician flag. The empty constructor serves serializers. The other constructor copies selected
 * base fields from an existing AppUserToEdit and sets the three extras.
 */
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.DTO;
using System.ComponentModel.DataAnnotations;

namespace DRADETO.ERP.Shared.Model
{
    public class ERPUserToEdit : AppUserToEdit
    {
        public byte[]? UserSignature { get; set; }
        /// <summary>
        /// Stored as one string rather than a list of codes.
        /// </summary>
        public string? UserCodePostauxIntervention { get; set; }
  

		public bool IsTechnicien { get; set; }
        // Parameterless constructor for serialization/deserialization
        public ERPUserToEdit() : base()
        {
        }

        /// <summary>
        /// Assigns base properties one by one. Any base property not assigned below keeps its
        /// default value on the new object.
        /// </summary>
        public ERPUserToEdit(AppUserToEdit user, byte[]? userSignature, string? userCodePostauxIntervention, bool IsTechnicien)
        {
            this.Id = user.Id;
            this.FirstName = user.FirstName;
            this.LastName = user.LastName;
            this.Email = user.Email;
            this.PrimaryHexColor = user.PrimaryHexColor;
            this.SecurityIdentifier = user.SecurityIdentifier;
            this.UserName = user.UserName;
            this.IsActive = user.IsActive;
            this.LockedOutTS = user.LockedOutTS;
            this.LoginFailedAttempts = user.LoginFailedAttempts;
            this.MustChangePassword = user.MustChangePassword;
            this.UserMemberships = user.UserMemberships;
            
            this.UserSignature = userSignature;
            this.UserCodePostauxIntervention = userCodePostauxIntervention;
            // The parameter shares the property's name, so "this." is what makes the assignment
            // target the property instead of the parameter itself.
            this.IsTechnicien = IsTechnicien;
        }
    }
}
