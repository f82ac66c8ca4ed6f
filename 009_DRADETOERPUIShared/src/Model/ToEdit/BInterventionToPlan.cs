/*
 * Holds the editable state of one intervention being planned, as observable properties generated
 * by the MVVM toolkit, and derives display strings from them. The site and client colours feed
 * HexColor_Display, and the text colour is then picked from that colour's brightness.
 * Intervention_Terminee maps one completion flag onto Date_Intervention and A_Finir in both
 * directions. RaiseSelectedUsersChanged makes bound views refresh after the user list has been
 * changed in place.
 */
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BInterventionToPlan : BObjectWithId
    {
        #region Properties
        [ObservableProperty]
        private bool isActive;

        /// <summary>
        /// Site, HexColorSite and HexColorClient are all read by HexColor_Display, so changing any
        /// of them also raises a change for that property.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HexColor_Display))]
        private SiteToList site;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HexColor_Display))]
        private string hexColorSite;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HexColor_Display))]
        private string hexColorClient;

        /// <summary>
        /// User for selected intervention in the calendar
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SelectedUsers_Display))]
        private List<InterventionUserToList> selectedUsers;

        [ObservableProperty]
        private InterventionUserToList responsableUser;
   
        [ObservableProperty]
        private DateOnly? date_Planifiee_Debut;

        [ObservableProperty]
        private DateOnly? date_Planifiee_Fin;

        /// <summary>
        /// Intervention_Terminee is computed from this date, so setting the date notifies that
        /// property as well.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Intervention_Terminee))]
        private DateOnly? date_Intervention;

        [ObservableProperty]
        private int? temps_Passe;

        [ObservableProperty]
        private decimal? kilometrage;

        [ObservableProperty]
        private string observations;

        [ObservableProperty]
        private string a_Faire;

        [ObservableProperty]
        private bool intervention_Facturee;

        [ObservableProperty]
        private bool a_Finir;

        [ObservableProperty]
        private bool is_Deplacement;

        [ObservableProperty]
        private TimeOnly? heure_Debut;

        [ObservableProperty]
        private TimeOnly? heure_Fin;

        [ObservableProperty]
        private string autre;

        [ObservableProperty]
        private bool cE_Cloche;

        [ObservableProperty]
        private bool cE_Paratonnerre;

        /// <summary>
        /// True if it's an Dépannage CE
        /// </summary>
        [ObservableProperty]
        private bool depannage_CE;

        [ObservableProperty]
        private bool travaux;

        [ObservableProperty]
        private DateOnly? date_Appel;

        [ObservableProperty]
        private TimeOnly? heure_Appel;

        [ObservableProperty]
        private int? factureId;

        [ObservableProperty]
        private int? devisId;

        [ObservableProperty]
        private int? appFileId;
        #endregion Properties

        #region other properties
        /// <summary>
        /// The site colour is used only when the site has a non-empty postal code, and it may then
        /// be null if HexColorSite is unset. Otherwise the client colour is used, falling back to
        /// grey; for example, a null Site with a null HexColorClient gives "#999999".
        /// </summary>
        public string HexColor_Display
        {
            get
            {
                if (!string.IsNullOrEmpty(Site?.Site_CodePostal))
                {
                    return HexColorSite;
                }
                else
                {
                    return HexColorClient ?? "#999999";
                }
            }
        }

        public string WebColor_Display => HexColor_Display.ToWebColor();

        public string HexColorForeground_Display => GetForeground(HexColor_Display);

        public string WebColorForeground_Display => HexColorForeground_Display.ToWebColor();

        /// <summary>
        /// Returns black or white, whichever reads better on the given background colour.
        /// </summary>
        private static string GetForeground(string background)
        {
            // A null or empty background skips the colour test and gives black; a string that
            // ColorTranslator.FromHtml cannot parse makes it throw.
            string foreground = "#000000";

            if (!string.IsNullOrEmpty(background))
            {
                # region ONLINE_SOLUTION
                //SO : https://stackoverflow.com/questions/3118048/how-to-convert-hex-to-rgb-using-c-sharp
                var backgrndColor = ColorTranslator.FromHtml(background);

                //Generic Approach
                //Ratio = (0.299 * R + 0.587 * G + 0.114 * B)
                var brightness = 0.299 * backgrndColor.R + 0.587 * backgrndColor.G + 0.114 * backgrndColor.B;
                // The weighted sum runs from 0 to 255. For "#FFFF00" it is 76.245 + 149.685 =
                // 225.93, above 186, so the text is black; for "#0000FF" it is 29.07, so the text
                // is white.
                if (brightness > 186)
                {
                    foreground = "#000000";
                }
                else
                {
                    foreground = "#FFFFFF";
                }

                #endregion ONLINE_SOLUTION
            }

            return foreground;
        }

        public string SelectedUsers_Display
        {
            get
            {
                // Joins each user's FullName with commas and no spaces, so users "A" and "B" give
                // "A,B"; a null list gives an empty string.
                string result = string.Empty;
                if (SelectedUsers != null)
                {
                    foreach (var user in SelectedUsers)
                    {
                        result += user.FullName + ",";
                    }

                    result = result.TrimEnd(',');
                }

                return result;
            }
        }
        #endregion other properties

        #region Methods

        /// <summary>
        /// 
        /// Solution for wpf binding update.
        /// 
        /// -> To update the view based on the model in wpf, there is 2 soluctions :
        ///
        /// 1) Implement event
        /// public event EventHandler SelectedUsers_Changed;
        ///
        /// protected override void OnPropertyChanged(string propertyName)
        ///  {
        /// base.OnPropertyChanged(propertyName);
        ///  SelectedUsers_Changed?.Invoke(this, new EventArgs());
        ///  }
        ///
        /// 2) Raise the property changed event a second time
        ///  
        /// 
        /// Here the 2) solution that is the simplest one
        /// 
        /// Do this instead of just 
        ///     OnPropertyChanged(nameof(SelectedUsers)); 
        /// </summary>
        public void RaiseSelectedUsersChanged()
        {
            // The generated setter skips the change event when the new value equals the old one,
            // so reassigning the same list would raise nothing. Passing through null makes two
            // real changes, and each raises events for SelectedUsers and SelectedUsers_Display.
            var selectedUsers = SelectedUsers; //List did not change
            SelectedUsers = null; //Remove list
            SelectedUsers = selectedUsers; //Recreates list and raise an event changed so user lists are updated.
        }
        #endregion Methods

        /// <summary>
        /// True only when an intervention date is set and nothing is left to finish.
        /// </summary>
        public bool Intervention_Terminee
        {
            get
            {
                //All intervention done.
                if (Date_Intervention.HasValue && !A_Finir)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // Setting true fills in today's date if none is set and clears A_Finir. Setting false
            // marks A_Finir only when a date exists; with no date, nothing changes because the
            // getter already returns false.
            set
            {
                if (value)
                {
                    if (!Date_Intervention.HasValue)
                    {
                        Date_Intervention = DateOnly.FromDateTime(DateTime.Now);
                    }

                    //Reset if need to finish
                    if (A_Finir)
                    {
                        A_Finir = false;
                    }
                }
                else
                {
                    //If intervention is finished add the "a finir" checkbox.
                    if ((Date_Intervention.HasValue) && !A_Finir)
                    {
                        //Add the need to finish option
                        A_Finir = true;
                    }
                }

                // This setter is hand-written, so nothing is generated to notify bindings of its
                // change; both names are raised here, even when the date did not change.
                OnPropertyChanged(nameof(Date_Intervention));
                OnPropertyChanged(nameof(Intervention_Terminee));
            }
        }

        /// <summary>
        /// Always the colour of the Terminee state, whatever this instance's own values are.
        /// </summary>
        public string InterventionTermineeColor => Enums.GetEtatIntervention_HexColor(Enums.InterventionEtatPlanification.Terminee);

        /// <summary>
        /// Labels appear in a fixed order. Trimming ',' and ' ' removes the final separator, so
        /// CE_Cloche plus Travaux gives "CE Cloche, Travaux", and no flags set gives an empty
        /// string.
        /// </summary>
        public string TypeInterventionDisplay
        {
            get
            {
                string result = string.Empty;
                if (CE_Cloche) { result += "CE Cloche, "; }
                if (CE_Paratonnerre) { result += "CE Paratonnerre, "; }
                if (Depannage_CE) { result += "Dépannage, "; }
                if (Travaux) { result += "Travaux, "; }

                result = result.TrimEnd(", ".ToCharArray());
                return result;
            }
        }
    }
}
