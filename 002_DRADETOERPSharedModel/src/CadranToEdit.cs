/*
 * Holds the editable description of one clock dial on a site. It covers order and number, size,
 * marking and skeleton options, hands, material, driving mechanism, lighting and mounting
 * measurements.
 */
namespace DRADETO.ERP.Shared.Model
{
    using static DRADETO.ERP.Shared.Model.Enums.Enums;

    public class CadranToEdit
    {
        public int? Id { get; set; }
        /// <summary>
        /// A new dial starts inactive, unlike ClientAdresseToEdit. All its boolean options also
        /// start false.
        /// </summary>
        public bool IsActive { get; set; } = false;
        public int? Site_Id { get; set; }
        public int Ordre { get; set; }
        public string Numero { get; set; } // jusqu'à CAD-X
        public decimal? Diametre { get; set; } // en m
        public bool Points_Minutes { get; set; } = false;
        public bool Chiffres_Romains { get; set; } = false;
        public bool Chiffres_Arabes { get; set; } = false;
        public bool Squelette { get; set; } = false;
        /// <summary>
        /// Each enum choice here is paired with a free-text field of the same stem, such as
        /// Aiguilles with Aiguilles_Txt and Eclairage with Eclairage_Txt.
        /// </summary>
        public Aiguille? Aiguilles { get; set; }
        public string Aiguilles_Txt { get; set; }
        public Matiere? Matiere { get; set; } // si Autre
        public string Matiere_Txt { get; set; }
        public string Observations { get; set; }
        public string Pilote { get; set; }
        public Pilote_Type? Pilote_Type { get; set; }
        public bool Pilote_Satellitaire { get; set; } = false;
        public Eclairage? Eclairage { get; set; }
        public string Eclairage_Txt { get; set; }
        public Type_Montage? Type_Montage { get; set; }
        public decimal? Diametre_Cadran { get; set; }
        public decimal? Diametre_Trou { get; set; }
        public decimal? Epaisseur_Mur { get; set; }
        public Type_Encastrement? Type_Encastrement { get; set; }
        public string Montage_Commentaire { get; set; }
    }
}
