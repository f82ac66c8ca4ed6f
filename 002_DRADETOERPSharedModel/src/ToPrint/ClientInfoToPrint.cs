/*
 * Gathers a client's identity, legal, address and contact fields for printing and derives display
 * text from them. AdresseComplete stacks the street, the postal code with the city, and the
 * country name on separate lines. IntituleComplet appends the legal form to the name.
 * Nom_Affichage builds the name differently for professional and private clients.
 */
using static DRADETO.ERP.Shared.Enums;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model.ToPrint
{
      public class ClientInfoToPrint
      {
            // 🏷️ Champs « métier » (mêmes noms que dans ClientToList)
            public string? Nom { get; set; }
            public string? Email { get; set; }
            public string? CodeClient { get; set; }
            public string? Telephone { get; set; }
            public string? Mobile { get; set; }
            public string? Fax { get; set; }
            public string? CodeCompta { get; set; }
            public string? FormeJuridique { get; set; }
            public string? EnTete { get; set; }
            public int? ClientTypeId { get; set; }
            public ProParticulier? ProParticulier { get; set; }

            // Uniquement utile côté particulier
            public string? Civilite { get; set; }
            public string? Prenom { get; set; }

            // Ligne légale
            public string? Siret { get; set; }
            public string? Siren { get; set; }
            public string? VatNumber { get; set; }
            public string? NafCode { get; set; }
            public string? RCSLocation { get; set; }
            public string? CodeService { get; set; }
            public ClientActiveState? ActiveState { get; set; }
            public int? CompanyId { get; set; }

            // 🧭 Adresse
            public string? Adresse_Txt { get; set; }
            public string? CodePostal { get; set; }
            public string? Ville { get; set; }
            public string? CodePays { get; set; }   // "FR", "CH"…

            // Contact principal
            public string? NomContact { get; set; }
            public string? ContactEmail { get; set; }
            public string? ContactTelephone { get; set; }

            // 🔢 Propriétés « helper » pratiques pour l’impression
            public string AdresseComplete
            {
                  // Builds three candidate lines: Adresse_Txt, the postal code and city joined by
                  // a space, and the country that CountryConverter resolves from CodePays, with a
                  // null result turned into an empty string.
                  get
                  {
                        // petit trick : on filtre les parties vides pour éviter les lignes doubles
                        var lines = new List<string?>
                {
                    Adresse_Txt,
                    $"{CodePostal} {Ville}",
                    CountryConverter.GetCountryByCode(CodePays) ?? ""
                };
                        // Blank entries are dropped before joining with newlines. With CodePostal
                        // and Ville both null the middle entry is a single space and disappears,
                        // while CodePostal "75001" alone still gives the line "75001 " with its
                        // trailing space.
                        return string.Join("\n", lines.Where(l => !string.IsNullOrWhiteSpace(l)));
                  }
            }

            public string IntituleComplet
            {
                  // With a non-empty FormeJuridique the result is "Nom (FormeJuridique)", e.g. "X
                  // (SAS)", or " (SAS)" when Nom is null. Otherwise Nom is returned as is; the
                  // null-forgiving operator only silences the warning, so a null Nom still comes
                  // back null.
                  get
                  {
                        // Ajout de la forme juridique si disponible, sinon juste le nom
                        return !string.IsNullOrEmpty(FormeJuridique) ? $"{Nom} ({FormeJuridique})" : Nom!;
                  }
            }

            /// <summary>
            /// Nom d'affichage selon le type de client :
            /// - Professionnel : Nom + (FormeJuridique)
            /// - Particulier : Nom + Prenom + (Civilite)
            /// </summary>
            public string? Nom_Affichage
            {
                  get
                  {
                        string nom = "";

                        // Only the two enum cases add text; a null ProParticulier or any other
                        // value leaves the result as the empty string.
                        switch (ProParticulier)
                        {
                              // The case labels spell out the full enum path because, inside this
                              // class, the bare name ProParticulier resolves to the property
                              // rather than the enum type.
                              case Model.Enums.Enums.ProParticulier.Professionnel:
                                    // Tout d'abord le nom de l'entreprise
                                    if (!string.IsNullOrEmpty(Nom))
                                          nom += Nom;

                                    // Ensuite sa forme juridique
                                    if (!string.IsNullOrEmpty(FormeJuridique))
                                    {
                                          // A space is added only when something is already
                                          // written, so a missing Nom yields just "(SAS)" with no
                                          // leading space.
                                          if (!string.IsNullOrEmpty(nom))
                                                nom += " ";
                                          nom += $"({FormeJuridique})";
                                    }
                                    break;

                              case Model.Enums.Enums.ProParticulier.Particulier:
                                    // Tout d'abord le nom de famille
                                    if (!string.IsNullOrEmpty(Nom))
                                          nom += Nom;

                                    // Ensuite le prénom
                                    if (!string.IsNullOrEmpty(Prenom))
                                    {
                                          if (!string.IsNullOrEmpty(nom))
                                                nom += " ";
                                          nom += Prenom;
                                    }

                                    // Enfin la civilité
                                    if (!string.IsNullOrEmpty(Civilite))
                                    {
                                          if (!string.IsNullOrEmpty(nom))
                                                nom += " ";
                                          // Trace for a private client with Nom "X", Prenom "Y"
                                          // and Civilite "Z": "X", then "X Y", then "X Y (Z)";
                                          // with only Prenom and Civilite it gives "Y (Z)".
                                          nom += $"({Civilite})";
                                    }
                                    break;
                        }

                        return nom;
                  }
            }
      }
}
