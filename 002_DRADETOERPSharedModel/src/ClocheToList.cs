/*
 * Describes one Cloche record of a site: measurements (diameters, Cote_A to Cote_Z and Cote_Voie,
 * weight, edge thicknesses), Joug, Battant and Chape details with their years, and two drive
 * setups, Volee and Tintement. Three computed strings, Joug_ToDisplay, Volee_ToDisplay and
 * Tintement_ToDisplay, build multi-line summaries from the enum helpers imported from Enums, the
 * automation flags and the free text. These getters read properties declared further down the
 * class, so their text changes as soon as any of those fields is set; nothing is cached.
 */
using System;
using Fenvanex.Framework.Net.Core.Model.Base;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model;

public class ClocheToList : ObjectWithId
{
    public bool IsActive { get; set; }
    public int? Site_Id { get; set; }
    public int Ordre { get; set; }
    public string? Numero { get; set; }
    public decimal? Diametre { get; set; }
    public decimal? Diametre_2 { get; set; }
    public decimal? Battant_Taille_Frappe { get; set; }
    public string? Battant_Txt { get; set; }
    public decimal? Chape_Largeur { get; set; }
    public decimal? Chape_Diametre { get; set; }
    public string? Chape_Txt { get; set; }
    /// <summary>
    /// Holds a single Joug_Materiau value and feeds the second part of Joug_ToDisplay.
    /// </summary>
    public Joug_Materiau? Joug_Materiaux { get; set; }
    public Joug_Type? Joug_Type { get; set; }
    public string? Joug_Txt { get; set; }
    /// <summary>
    /// Builds "type, material" from whichever of the two enums is set, strips the trailing
    /// separator, then adds Joug_Txt on its own line. For example, only Joug_Type set with Joug_Txt
    /// "x" gives the type description, a newline, then "x". It returns null rather than "" when
    /// nothing is set.
    /// </summary>
    public string? Joug_ToDisplay
    {
        get
        {
            string? myReturn = "";
            if (Joug_Type.HasValue == true)
            {
                // Each piece ends with ", " so that a single trim below can remove the last
                // separator.
                myReturn += $"{Joug_Type_GetDescription(Joug_Type.Value)}, ";
            }
            if (Joug_Materiaux.HasValue == true)
            {
                myReturn += $"{Joug_Materiau_GetDescription(Joug_Materiaux.Value)}, ";
            }
            // TrimEnd with a character array removes every trailing ',' and ' ' character, not
            // just one ", " pair; with both enums set, "A, B, " becomes "A, B".
            myReturn = myReturn.TrimEnd(", ".ToCharArray());
            // The newline is added only when enum text comes before Joug_Txt.
            if (!String.IsNullOrEmpty(Joug_Txt))
            {
                if (!String.IsNullOrEmpty(myReturn))
                {
                    myReturn += Environment.NewLine;
                }
                myReturn += Joug_Txt;
            }
            // If no part was filled, the result is returned as null instead of an empty string.
            if (!String.IsNullOrEmpty(myReturn))
            {
                return myReturn;
            }
            return null;
        }
    }
    public bool Volee { get; set; }
    public string? Volee_Txt { get; set; }
    /// <summary>
    /// Null whenever Volee is false, whatever the other Volee_ fields hold. Otherwise it stacks up
    /// to four parts in a fixed order: the alimentation description, the type description, the
    /// automation flags, then Volee_Txt. A newline goes only between non-empty parts.
    /// </summary>
    public string? Volee_ToDisplay
    {
        get
        {
            if (Volee)
            {
                string? myReturn = "";
                // Each HasValue test keeps an unset enum out of the text instead of passing null
                // to its description helper.
                if (Volee_Alimentation.HasValue == true)
                {
                    myReturn += $"{Volee_Alimentation_GetDescription(Volee_Alimentation)}";
                }
                if (Volee_Type.HasValue == true)
                {
                    if (!String.IsNullOrEmpty(myReturn))
                    {
                        myReturn += Environment.NewLine;
                    }
                    myReturn += $"{Volee_Type_GetDescription(Volee_Type)}";
                }
                // The automation flags share one line, joined by ", " in the order HM, Moteur,
                // Coffret; for example Volee_HM and Volee_Coffret true with Volee_Moteur false
                // give "HM, Coffret".
                string? myAuto = "";
                if (Volee_HM)
                {
                    myAuto += "HM";
                }
                if (Volee_Moteur)
                {
                    if (!String.IsNullOrEmpty(myAuto))
                    {
                        myAuto += ", ";
                    }
                    myAuto += "Moteur";
                }
                if (Volee_Coffret)
                {
                    if (!String.IsNullOrEmpty(myAuto))
                    {
                        myAuto += ", ";
                    }
                    myAuto += "Coffret";
                }
                if (!String.IsNullOrEmpty(myAuto))
                {
                    if (!String.IsNullOrEmpty(myReturn))
                    {
                        myReturn += Environment.NewLine;
                    }
                    myReturn += myAuto;
                }
                if (!String.IsNullOrEmpty(Volee_Txt))
                {
                    if (!String.IsNullOrEmpty(myReturn))
                    {
                        myReturn += Environment.NewLine;
                    }
                    myReturn += Volee_Txt;
                }
                // Unlike Joug_ToDisplay, this returns "" rather than null when Volee is true but
                // every part is empty.
                return myReturn;
            }
            return null;
        }
    }
    public bool Tintement { get; set; }
    public string? Tintement_Txt { get; set; }
    /// <summary>
    /// Built the same way as Volee_ToDisplay, but over the Tintement_ fields. For example, with
    /// Tintement true, Tintement_Moteur true, Tintement_Txt "x" and nothing else set, it gives
    /// "Moteur", a newline, then "x". It returns null when Tintement is false and "" when every
    /// part is empty.
    /// </summary>
    public string? Tintement_ToDisplay
    {
        get
        {
            if (Tintement)
            {
                string? myReturn = "";
                if (Tintement_Alimentation.HasValue == true)
                {
                    myReturn += $"{Tintement_Alimentation_GetDescription(Tintement_Alimentation)}";
                }
                if (Tintement_Type.HasValue == true)
                {
                    if (!String.IsNullOrEmpty(myReturn))
                    {
                        myReturn += Environment.NewLine;
                    }
                    myReturn += $"{Tintement_Type_GetDescription(Tintement_Type)}";
                }
                string? myAuto = "";
                if (Tintement_HM)
                {
                    myAuto += "HM";
                }
                if (Tintement_Moteur)
                {
                    if (!String.IsNullOrEmpty(myAuto))
                    {
                        myAuto += ", ";
                    }
                    myAuto += "Moteur";
                }
                if (Tintement_Coffret)
                {
                    if (!String.IsNullOrEmpty(myAuto))
                    {
                        myAuto += ", ";
                    }
                    myAuto += "Coffret";
                }
                if (!String.IsNullOrEmpty(myAuto))
                {
                    if (!String.IsNullOrEmpty(myReturn))
                    {
                        myReturn += Environment.NewLine;
                    }
                    myReturn += myAuto;
                }
                if (!String.IsNullOrEmpty(Tintement_Txt))
                {
                    if (!String.IsNullOrEmpty(myReturn))
                    {
                        myReturn += Environment.NewLine;
                    }
                    myReturn += Tintement_Txt;
                }
                return myReturn;
            }
            return null;
        }
    }
    public decimal? Poids { get; set; }
    /// <summary>
    /// MSB and Felee are nullable, unlike most flags here, so an unknown value stays distinct from
    /// false.
    /// </summary>
    public bool? MSB { get; set; }
    public bool? Felee { get; set; }
    public DateOnly? Date_Cloche { get; set; }
    public string? Fondeur { get; set; }
    public decimal? Epaisseur_Bords_Neuf { get; set; }
    public decimal? Epaisseur_Bords_Use { get; set; }
    public decimal? Cote_A { get; set; }
    public decimal? Cote_B { get; set; }
    public decimal? Cote_B_2 { get; set; }
    public decimal? Cote_C { get; set; }
    public decimal? Cote_D { get; set; }
    public decimal? Cote_E { get; set; }
    public decimal? Cote_F { get; set; }
    public decimal? Cote_G { get; set; }
    public decimal? Cote_H { get; set; }
    public decimal? Cote_I { get; set; }
    public decimal? Cote_J { get; set; }
    public decimal? Cote_K { get; set; }
    public decimal? Cote_L { get; set; }
    public decimal? Cote_M { get; set; }
    public decimal? Cote_N { get; set; }
    public decimal? Cote_O { get; set; }
    public decimal? Cote_P { get; set; }
    public decimal? Cote_Q { get; set; }
    public decimal? Cote_R { get; set; }
    public decimal? Cote_S { get; set; }
    public decimal? Cote_T { get; set; }
    public decimal? Cote_U { get; set; }
    public decimal? Cote_V { get; set; }
    public decimal? Cote_W { get; set; }
    public decimal? Cote_X { get; set; }
    public decimal? Cote_Y { get; set; }
    public decimal? Cote_Z { get; set; }
    public decimal? Cote_Voie { get; set; }
    public string? Observations { get; set; }
    /// <summary>
    /// Same rule as in CadranToList: null and "" hide Observations, while any other text, even only
    /// spaces, shows it.
    /// </summary>
    public bool IsObservationsVisible
    {
        get
        {
            if (String.IsNullOrEmpty(Observations))
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Volee_Annee and Tintement_Annee are not read by the _ToDisplay getters.
    /// </summary>
    public int? Volee_Annee { get; set; }
    public Volee_Alimentation? Volee_Alimentation { get; set; }
    public Volee_Type? Volee_Type { get; set; }
    public bool Volee_HM { get; set; }
    public bool Volee_Moteur { get; set; }
    public bool Volee_Coffret { get; set; }
    public int? Tintement_Annee { get; set; }
    public Tintement_Alimentation? Tintement_Alimentation { get; set; }
    public Tintement_Type? Tintement_Type { get; set; }
    public bool Tintement_HM { get; set; }
    public bool Tintement_Moteur { get; set; }
    public bool Tintement_Coffret { get; set; }
    public int? Annee_Fabrication { get; set; }
    public string? Note { get; set; }
    public Etat_Battant? Dernier_Etat_Battant { get; set; }
    public Etat_Chape? Dernier_Etat_Chape { get; set; }
    public Etat_Joug? Dernier_Etat_Joug { get; set; }
    public bool Percee { get; set; }
    public bool Quart_Tour { get; set; }
    /// <summary>
    /// Joug_MSB, Joug_Roue and Joug_Roue_Diametre do not feed Joug_ToDisplay, which reads only
    /// Joug_Type, Joug_Materiaux and Joug_Txt.
    /// </summary>
    public bool Joug_MSB { get; set; }
    public bool Joug_Roue { get; set; }
    public decimal? Joug_Roue_Diametre { get; set; }
    public bool Fixe { get; set; }
    public int? Battant_Annee { get; set; }
    public int? Chape_Annee { get; set; }
    public int? Joug_Annee { get; set; }
}
