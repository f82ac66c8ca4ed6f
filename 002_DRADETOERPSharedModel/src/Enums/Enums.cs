/*
 * Defines the coded choice lists of the shared model as enums backed by short, and most of them
 * are followed by two helpers. The GetAll helper builds a fresh list of (value, French label)
 * tuples. The GetDescription helper maps a nullable value to its label by searching that list, so
 * editing a label in GetAll changes both the full list and the single lookup. Conducteur_Nature is
 * different: its members are long bit values that are combined. Three helpers convert between a
 * combined long, a list of selectable rows and a comma-joined label text. No field holds state,
 * and every list is built anew on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRADETO.ERP.Shared.Model.Enums
{
    /// <summary>
    /// Holds only static helpers and nested types. Every helper works on locals and on lists it
    /// creates itself, so one call never changes what another call sees.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Two-value supply choice stored as a short, with Mono at 0 and Tri at 1.
        /// Tintement_Alimentation and Volee_Alimentation instead put triphase at 0 and monophase at
        /// 1, so a number cannot be carried between these enums by a plain cast without changing
        /// its meaning.
        /// </summary>
        public enum Alimentation : short
        {
            Mono = 0,
            Tri = 1
        }

        /// <summary>
        /// Builds a new list on every call, in the order written, so a caller may sort or edit the
        /// list it gets without affecting later calls or Alimentation_GetDescription.
        /// </summary>
        public static List<Tuple<Enums.Alimentation, string>> Alimentation_GetAll()
        {
            // Item1 is the enum value and Item2 is the text that Alimentation_GetDescription
            // returns for it. A member missing here would still exist but would have no label.
            List<Tuple<Enums.Alimentation, string>> retour = new List<Tuple<Alimentation, string>>
            {
                new Tuple<Alimentation, string>(Alimentation.Mono, "Mono"),
                new Tuple<Alimentation, string>(Alimentation.Tri, "Tri")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Alimentation_GetDescription(Enums.Alimentation? enumValue)
        {
            // A null input returns null without building the list. Otherwise the first tuple whose
            // Item1 equals the value is taken. The ?. turns a miss, such as a short cast to an
            // unlisted number like 7, into null rather than an exception. Example:
            // Alimentation.Tri matches the second tuple and gives "Tri".
            return (enumValue.HasValue ? Alimentation_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Five needle shapes numbered 0 to 4, with autre at 4 as the catch-all. The labels in
        /// Aiguille_GetAll add capitals and accents to the member names, so lance is labelled
        /// "Lancé".
        /// </summary>
        public enum Aiguille : short
        {
            droite = 0,
            lance = 1,
            poire = 2,
            roy = 3,
            autre = 4,
        }

        /// <summary>
        /// Lists all five members in numeric order, so list position and stored number happen to
        /// agree here, although lookups go by Item1 and not by position.
        /// </summary>
        public static List<Tuple<Enums.Aiguille, string>> Aiguille_GetAll()
        {
            List<Tuple<Enums.Aiguille, string>> retour = new List<Tuple<Aiguille, string>>
            {
                new Tuple<Aiguille, string>(Aiguille.droite, "Droite"),
                new Tuple<Aiguille, string>(Aiguille.lance, "Lancé"),
                new Tuple<Aiguille, string>(Aiguille.poire, "Poire"),
                new Tuple<Aiguille, string>(Aiguille.roy, "Roy"),
                new Tuple<Aiguille, string>(Aiguille.autre, "Autre")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Aiguille_GetDescription(Enums.Aiguille? enumValue)
        {
            // Same search as the other GetDescription helpers. Aiguille.poire (2) matches the
            // third tuple and returns "Poire", null returns null, and an unlisted number returns
            // null.
            return (enumValue.HasValue ? Aiguille_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Three structure shapes numbered 0 to 2, with autre at 2 as the catch-all beside the two
        /// named ones.
        /// </summary>
        public enum Beffroi_Modele : short
        {
            cadre = 0,
            chevalet = 1,
            autre = 2,
        }

        /// <summary>
        /// Listed in numeric order, and each label is the capitalised member name.
        /// </summary>
        public static List<Tuple<Enums.Beffroi_Modele, string>> Beffroi_Modele_GetAll()
        {
            List<Tuple<Enums.Beffroi_Modele, string>> retour = new List<Tuple<Beffroi_Modele, string>>
            {
                new Tuple<Beffroi_Modele, string>(Beffroi_Modele.cadre, "Cadre"),
                new Tuple<Beffroi_Modele, string>(Beffroi_Modele.chevalet, "Chevalet"),
                new Tuple<Beffroi_Modele, string>(Beffroi_Modele.autre, "Autre")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Beffroi_Modele_GetDescription(Enums.Beffroi_Modele? enumValue)
        {
            // Example: Beffroi_Modele.chevalet (1) gives "Chevalet", and a null input gives null
            // without the list being built.
            return (enumValue.HasValue ? Beffroi_Modele_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Two materials, metallique at 0 and bois at 1. The accented spelling appears only in the
        /// label.
        /// </summary>
        public enum Beffroi_Type : short
        {
            metallique = 0,
            bois = 1,
        }

        /// <summary>
        /// The trailing comma after the last tuple is allowed by C# collection initialisers and
        /// adds no element, so the list holds exactly two tuples.
        /// </summary>
        public static List<Tuple<Enums.Beffroi_Type, string>> Beffroi_Type_GetAll()
        {
            List<Tuple<Enums.Beffroi_Type, string>> retour = new List<Tuple<Beffroi_Type, string>>
            {
                new Tuple<Beffroi_Type, string>(Beffroi_Type.metallique, "Métallique"),
                new Tuple<Beffroi_Type, string>(Beffroi_Type.bois, "Bois"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Beffroi_Type_GetDescription(Enums.Beffroi_Type? enumValue)
        {
            // Example: Beffroi_Type.metallique (0) gives "Métallique". Because 0 is a real member,
            // default(Beffroi_Type) also resolves to that label rather than to null.
            return (enumValue.HasValue ? Beffroi_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Two drive modes, motorisee at 0 and manuelle at 1.
        /// </summary>
        public enum Horloge_Mecanique_Type : short
        {
            motorisee = 0,
            manuelle = 1,
        }

        /// <summary>
        /// Labels restore the accents dropped from the identifiers, for example motorisee becomes
        /// "Motorisée".
        /// </summary>
        public static List<Tuple<Enums.Horloge_Mecanique_Type, string>> Horloge_Mecanique_Type_GetAll()
        {
            List<Tuple<Enums.Horloge_Mecanique_Type, string>> retour = new List<Tuple<Horloge_Mecanique_Type, string>>
            {
                new Tuple<Horloge_Mecanique_Type, string>(Horloge_Mecanique_Type.motorisee, "Motorisée"),
                new Tuple<Horloge_Mecanique_Type, string>(Horloge_Mecanique_Type.manuelle, "Manuelle"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Horloge_Mecanique_Type_GetDescription(Enums.Horloge_Mecanique_Type? enumValue)
        {
            // Example: Horloge_Mecanique_Type.manuelle (1) gives "Manuelle", and a null input
            // gives null.
            return (enumValue.HasValue ? Horloge_Mecanique_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Member names start with V_ because a C# identifier cannot begin with a digit. The
        /// readable voltage text lives only in the labels of Horloge_Telecommande_Type_GetAll.
        /// </summary>
        public enum Horloge_Telecommande_Type : short
        {
            V_24 = 0,
            V_220 = 1,
            V_400 = 2,
        }

        /// <summary>
        /// Maps each V_ member to its voltage text in numeric order: 0 gives "24V", 1 gives "220V"
        /// and 2 gives "400V".
        /// </summary>
        public static List<Tuple<Enums.Horloge_Telecommande_Type, string>> Horloge_Telecommande_Type_GetAll()
        {
            List<Tuple<Enums.Horloge_Telecommande_Type, string>> retour = new List<Tuple<Horloge_Telecommande_Type, string>>
            {
                new Tuple<Horloge_Telecommande_Type, string>(Horloge_Telecommande_Type.V_24, "24V"),
                new Tuple<Horloge_Telecommande_Type, string>(Horloge_Telecommande_Type.V_220, "220V"),
                new Tuple<Horloge_Telecommande_Type, string>(Horloge_Telecommande_Type.V_400, "400V"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Horloge_Telecommande_Type_GetDescription(Enums.Horloge_Telecommande_Type? enumValue)
        {
            // Example: Horloge_Telecommande_Type.V_400 (2) matches the third tuple and returns
            // "400V". Any other number returns null.
            return (enumValue.HasValue ? Horloge_Telecommande_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Two wiring kinds, monophase at 0 and tetrapolaire at 1.
        /// </summary>
        public enum Cablage_Type : short
        {
            monophase = 0,
            tetrapolaire = 1,
        }

        /// <summary>
        /// Only monophase gains an accent in its label, "Monophasé"; tetrapolaire is labelled
        /// "Tetrapolaire" as written.
        /// </summary>
        public static List<Tuple<Enums.Cablage_Type, string>> Cablage_Type_GetAll()
        {
            List<Tuple<Enums.Cablage_Type, string>> retour = new List<Tuple<Cablage_Type, string>>
            {
                new Tuple<Cablage_Type, string>(Cablage_Type.monophase, "Monophasé"),
                new Tuple<Cablage_Type, string>(Cablage_Type.tetrapolaire, "Tetrapolaire")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Cablage_Type_GetDescription(Enums.Cablage_Type? enumValue)
        {
            // Example: Cablage_Type.tetrapolaire (1) gives "Tetrapolaire", and null gives null.
            return (enumValue.HasValue ? Cablage_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Has the same four members, numbers and labels as Couverture_Clocher, but the two are
        /// distinct types. A value of one becomes the other only through an explicit cast of its
        /// short number, and the two can be edited independently.
        /// </summary>
        public enum Nef : short
        {
            Tuiles = 0,
            Ardoise = 1,
            Bardeau_Chataigner = 2,
            Autre = 3
        }

        /// <summary>
        /// Bardeau_Chataigner is labelled "Bardeau de châtaigner", so the label is not a simple
        /// reformatting of the identifier.
        /// </summary>
        public static List<Tuple<Enums.Nef, string>> Nef_GetAll()
        {
            List<Tuple<Enums.Nef, string>> retour = new List<Tuple<Nef, string>>
            {
                new Tuple<Nef, string>(Nef.Tuiles, "Tuiles"),
                new Tuple<Nef, string>(Nef.Ardoise, "Ardoise"),
                new Tuple<Nef, string>(Nef.Bardeau_Chataigner, "Bardeau de châtaigner"),
                new Tuple<Nef, string>(Nef.Autre, "Autre")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Nef_GetDescription(Enums.Nef? enumValue)
        {
            // Example: Nef.Ardoise (1) gives "Ardoise", and Nef.Autre (3) gives "Autre".
            return (enumValue.HasValue ? Nef_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Five materials numbered 0 to 4. aluminium takes the highest number, 4, and sits after
        /// autre in the declaration, although the GetAll list shows it first.
        /// </summary>
        public enum Matiere : short
        {
            emaille = 0,
            methacrylate = 1,
            lave = 2,
            autre = 3,
            aluminium = 4
        }

        /// <summary>
        /// The list order is aluminium (4), emaille (0), lave (2), methacrylate (1), autre (3),
        /// which is not numeric order. Code that reads a tuple by index gets a different member
        /// than the index suggests; index 0 is aluminium, not emaille.
        /// </summary>
        public static List<Tuple<Enums.Matiere, string>> Matiere_GetAll()
        {
            List<Tuple<Enums.Matiere, string>> retour = new List<Tuple<Matiere, string>>
            {
                new Tuple<Matiere, string>(Matiere.aluminium, "Aluminium"),
                new Tuple<Matiere, string>(Matiere.emaille, "Emaillé"),
                new Tuple<Matiere, string>(Matiere.lave, "Lave"),
                new Tuple<Matiere, string>(Matiere.methacrylate, "Methacrylate"),
                new Tuple<Matiere, string>(Matiere.autre, "Autre"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Matiere_GetDescription(Enums.Matiere? enumValue)
        {
            // The lookup matches on Item1, so list order does not matter here. Matiere.lave (2)
            // finds the third tuple and returns "Lave".
            return (enumValue.HasValue ? Matiere_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }


        /// <summary>
        /// Seven choices numbered 0 to 6, with autre at 6 as the catch-all. Each other label is the
        /// member name with a capital first letter.
        /// </summary>
        public enum Pilote_Type : short
        {
            fomet = 0,
            ecat = 1,
            bodet = 2,
            beltron = 3,
            mecanique = 4,
            canonico = 5,
            autre = 6
        }

        /// <summary>
        /// Listed in numeric order, so position i in this list holds the member whose number is i.
        /// </summary>
        public static List<Tuple<Enums.Pilote_Type, string>> Pilote_Type_GetAll()
        {
            List<Tuple<Enums.Pilote_Type, string>> retour = new List<Tuple<Pilote_Type, string>>
            {
                new Tuple<Pilote_Type, string>(Pilote_Type.fomet, "Fomet"),
                new Tuple<Pilote_Type, string>(Pilote_Type.ecat, "Ecat"),
                new Tuple<Pilote_Type, string>(Pilote_Type.bodet, "Bodet"),
                new Tuple<Pilote_Type, string>(Pilote_Type.beltron, "Beltron"),
                new Tuple<Pilote_Type, string>(Pilote_Type.mecanique, "Mecanique"),
                new Tuple<Pilote_Type, string>(Pilote_Type.canonico, "Canonico"),
                new Tuple<Pilote_Type, string>(Pilote_Type.autre, "Autre"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Pilote_Type_GetDescription(Enums.Pilote_Type? enumValue)
        {
            // Example: Pilote_Type.mecanique (4) gives "Mecanique", and a null input gives null.
            return (enumValue.HasValue ? Pilote_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Two embedding types, type_a at 0 and type_b at 1, labelled "Type A" and "Type B".
        /// </summary>
        public enum Type_Encastrement : short
        {
            type_a = 0,
            type_b = 1
        }

        public static List<Tuple<Enums.Type_Encastrement, string>> Type_Encastrement_GetAll()
        {
            List<Tuple<Enums.Type_Encastrement, string>> retour = new List<Tuple<Type_Encastrement, string>>
            {
                new Tuple<Type_Encastrement, string>(Type_Encastrement.type_a, "Type A"),
                new Tuple<Type_Encastrement, string>(Type_Encastrement.type_b, "Type B")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Type_Encastrement_GetDescription(Enums.Type_Encastrement? enumValue)
        {
            // Example: Type_Encastrement.type_b (1) gives "Type B".
            return (enumValue.HasValue ? Type_Encastrement_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Starts at 1, so default(ProParticulier), which is 0, is not a named member. Unlike most
        /// enums here it has no GetAll or GetDescription helper, so this class defines no label for
        /// it.
        /// </summary>
        public enum ProParticulier : short
        {
            Professionnel = 1,
            Particulier = 2
        }

        /// <summary>
        /// Three mounting kinds, surface at 0, encastre at 1 and traversant at 2.
        /// </summary>
        public enum Type_Montage : short
        {
            surface = 0,
            encastre = 1,
            traversant = 2
        }

        /// <summary>
        /// The labels are phrases rather than capitalised names; surface becomes "En surface".
        /// </summary>
        public static List<Tuple<Enums.Type_Montage, string>> Type_Montage_GetAll()
        {
            List<Tuple<Enums.Type_Montage, string>> retour = new List<Tuple<Type_Montage, string>>
            {
                new Tuple<Type_Montage, string>(Type_Montage.surface, "En surface"),
                new Tuple<Type_Montage, string>(Type_Montage.encastre, "Encastré"),
                new Tuple<Type_Montage, string>(Type_Montage.traversant, "Traversant")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Type_Montage_GetDescription(Enums.Type_Montage? enumValue)
        {
            // Example: Type_Montage.encastre (1) returns "Encastré", and null returns null.
            return (enumValue.HasValue ? Type_Montage_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Three lighting kinds, neon at 0, led at 1 and autre at 2. led is labelled in capitals as
        /// "LED".
        /// </summary>
        public enum Eclairage : short
        {
            neon = 0,
            led = 1,
            autre = 2
        }

        public static List<Tuple<Enums.Eclairage, string>> Eclairage_GetAll()
        {
            List<Tuple<Enums.Eclairage, string>> retour = new List<Tuple<Eclairage, string>>
            {
                new Tuple<Eclairage, string>(Eclairage.neon, "Néon"),
                new Tuple<Eclairage, string>(Eclairage.led, "LED"),
                new Tuple<Eclairage, string>(Eclairage.autre, "Autre")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Eclairage_GetDescription(Enums.Eclairage? enumValue)
        {
            // Example: Eclairage.neon (0) gives "Néon", which is also the result for
            // default(Eclairage).
            return (enumValue.HasValue ? Eclairage_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }


        /// <summary>
        /// Three-level condition scale: bon at 0, moyen at 1, a_remplacer at 2. Etat_Chape uses the
        /// same numbers, but Etat_Ferrures puts a_remplacer at 1. The same stored number therefore
        /// means different states across these enums.
        /// </summary>
        public enum Etat_Battant : short
        {
            bon = 0,
            moyen = 1,
            a_remplacer = 2
        }

        /// <summary>
        /// a_remplacer is labelled "A remplacer", with no accent on the A.
        /// </summary>
        public static List<Tuple<Enums.Etat_Battant, string>> Etat_Battant_GetAll()
        {
            List<Tuple<Enums.Etat_Battant, string>> retour = new List<Tuple<Etat_Battant, string>>
            {
                new Tuple<Etat_Battant, string>(Etat_Battant.bon, "Bon"),
                new Tuple<Etat_Battant, string>(Etat_Battant.moyen, "Moyen"),
                new Tuple<Etat_Battant, string>(Etat_Battant.a_remplacer, "A remplacer")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Etat_Battant_GetDescription(Enums.Etat_Battant? enumValue)
        {
            // Example: Etat_Battant.moyen (1) returns "Moyen".
            return (enumValue.HasValue ? Etat_Battant_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Same members and numbers as Etat_Battant, but a separate type with its own list.
        /// </summary>
        public enum Etat_Chape : short
        {
            bon = 0,
            moyen = 1,
            a_remplacer = 2
        }

        public static List<Tuple<Enums.Etat_Chape, string>> Etat_Chape_GetAll()
        {
            List<Tuple<Enums.Etat_Chape, string>> retour = new List<Tuple<Etat_Chape, string>>
            {
                new Tuple<Etat_Chape, string>(Etat_Chape.bon, "Bon"),
                new Tuple<Etat_Chape, string>(Etat_Chape.moyen, "Moyen"),
                new Tuple<Etat_Chape, string>(Etat_Chape.a_remplacer, "A remplacer")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Etat_Chape_GetDescription(Enums.Etat_Chape? enumValue)
        {
            // Example: Etat_Chape.a_remplacer (2) returns "A remplacer".
            return (enumValue.HasValue ? Etat_Chape_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// bon at 0, a_remplacer at 1 and desserrees at 2. There is no middle "moyen" level, unlike
        /// Etat_Battant and Etat_Chape.
        /// </summary>
        public enum Etat_Ferrures : short
        {
            bon = 0,
            a_remplacer = 1,
            desserrees = 2
        }

        /// <summary>
        /// Listed in numeric order; desserrees is labelled "Desserrées".
        /// </summary>
        public static List<Tuple<Enums.Etat_Ferrures, string>> Etat_Ferrures_GetAll()
        {
            List<Tuple<Enums.Etat_Ferrures, string>> retour = new List<Tuple<Etat_Ferrures, string>>
            {
                new Tuple<Etat_Ferrures, string>(Etat_Ferrures.bon, "Bon"),
                new Tuple<Etat_Ferrures, string>(Etat_Ferrures.a_remplacer, "A remplacer"),
                new Tuple<Etat_Ferrures, string>(Etat_Ferrures.desserrees, "Desserrées")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Etat_Ferrures_GetDescription(Enums.Etat_Ferrures? enumValue)
        {
            // Example: Etat_Ferrures.a_remplacer (1) returns "A remplacer", whereas the number 1
            // in Etat_Battant means moyen.
            return (enumValue.HasValue ? Etat_Ferrures_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Only two states, bon at 0 and a_remplacer at 1.
        /// </summary>
        public enum Etat_Joug : short
        {
            bon = 0,
            a_remplacer = 1
        }

        public static List<Tuple<Enums.Etat_Joug, string>> Etat_Joug_GetAll()
        {
            List<Tuple<Enums.Etat_Joug, string>> retour = new List<Tuple<Etat_Joug, string>>
            {
                new Tuple<Etat_Joug, string>(Etat_Joug.bon, "Bon"),
                new Tuple<Etat_Joug, string>(Etat_Joug.a_remplacer, "A remplacer")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Etat_Joug_GetDescription(Enums.Etat_Joug? enumValue)
        {
            // Example: Etat_Joug.bon (0) returns "Bon", and a number such as 2 returns null
            // because no tuple has it.
            return (enumValue.HasValue ? Etat_Joug_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Three yoke materials, bois at 0, fer at 1 and fonte at 2.
        /// </summary>
        public enum Joug_Materiau : short
        {
            bois = 0,
            fer = 1,
            fonte = 2
        }

        public static List<Tuple<Enums.Joug_Materiau, string>> Joug_Materiau_GetAll()
        {
            List<Tuple<Enums.Joug_Materiau, string>> retour = new List<Tuple<Joug_Materiau, string>>
            {
                new Tuple<Joug_Materiau, string>(Joug_Materiau.bois, "Bois"),
                new Tuple<Joug_Materiau, string>(Joug_Materiau.fer, "Fer"),
                new Tuple<Joug_Materiau, string>(Joug_Materiau.fonte, "Fonte")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Joug_Materiau_GetDescription(Enums.Joug_Materiau? enumValue)
        {
            // Example: Joug_Materiau.fonte (2) returns "Fonte".
            return (enumValue.HasValue ? Joug_Materiau_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Three yoke kinds numbered 0 to 2. lance here is 1, the same number as Aiguille.lance,
        /// but the two belong to different enums.
        /// </summary>
        public enum Joug_Type : short
        {
            retro = 0,
            lance = 1,
            equilibre = 2
        }

        /// <summary>
        /// Labels add accents: retro becomes "Rétro" and equilibre becomes "Equilibré".
        /// </summary>
        public static List<Tuple<Enums.Joug_Type, string>> Joug_Type_GetAll()
        {
            List<Tuple<Enums.Joug_Type, string>> retour = new List<Tuple<Joug_Type, string>>
            {
                new Tuple<Joug_Type, string>(Joug_Type.retro, "Rétro"),
                new Tuple<Joug_Type, string>(Joug_Type.lance, "Lancé"),
                new Tuple<Joug_Type, string>(Joug_Type.equilibre, "Equilibré")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Joug_Type_GetDescription(Enums.Joug_Type? enumValue)
        {
            // Example: Joug_Type.equilibre (2) returns "Equilibré".
            return (enumValue.HasValue ? Joug_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// triphase is 0 and monophase is 1, the reverse of Alimentation, where Mono is 0.
        /// </summary>
        public enum Tintement_Alimentation : short
        {
            triphase = 0,
            monophase = 1
        }

        public static List<Tuple<Enums.Tintement_Alimentation, string>> Tintement_Alimentation_GetAll()
        {
            List<Tuple<Enums.Tintement_Alimentation, string>> retour = new List<Tuple<Tintement_Alimentation, string>>
            {
                new Tuple<Tintement_Alimentation, string>(Tintement_Alimentation.triphase, "Triphasé"),
                new Tuple<Tintement_Alimentation, string>(Tintement_Alimentation.monophase, "Monophasé")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Tintement_Alimentation_GetDescription(Enums.Tintement_Alimentation? enumValue)
        {
            // Example: Tintement_Alimentation.monophase (1) returns "Monophasé".
            return (enumValue.HasValue ? Tintement_Alimentation_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Members are declared out of numeric order: rotatif_mecanique is 0 and
        /// rotatif_electronique is 1, even though rotatif_electronique is written first. Read the
        /// assigned numbers rather than the order of the lines.
        /// </summary>
        public enum Tintement_Type : short
        {
            rotatif_electronique = 1,
            rotatif_mecanique = 0,
            lineaire = 2
        }

        /// <summary>
        /// The labels do not follow the member names. rotatif_electronique shows as "Electro",
        /// rotatif_mecanique as "Rotatif" and lineaire as "Frappe lachée". Matching stored text
        /// back to a member therefore has to go through this list, not through the identifiers.
        /// </summary>
        public static List<Tuple<Enums.Tintement_Type, string>> Tintement_Type_GetAll()
        {
            List<Tuple<Enums.Tintement_Type, string>> retour = new List<Tuple<Tintement_Type, string>>
            {
                new Tuple<Tintement_Type, string>(Tintement_Type.rotatif_electronique, "Electro"),
                new Tuple<Tintement_Type, string>(Tintement_Type.rotatif_mecanique, "Rotatif"),
                new Tuple<Tintement_Type, string>(Tintement_Type.lineaire, "Frappe lachée")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Tintement_Type_GetDescription(Enums.Tintement_Type? enumValue)
        {
            // Example: Tintement_Type.lineaire (2) returns "Frappe lachée", and
            // Tintement_Type.rotatif_mecanique (0) returns "Rotatif".
            return (enumValue.HasValue ? Tintement_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Same numbering as Tintement_Alimentation: triphase at 0, monophase at 1.
        /// </summary>
        public enum Volee_Alimentation : short
        {
            triphase = 0,
            monophase = 1
        }

        public static List<Tuple<Enums.Volee_Alimentation, string>> Volee_Alimentation_GetAll()
        {
            List<Tuple<Enums.Volee_Alimentation, string>> retour = new List<Tuple<Volee_Alimentation, string>>
            {
                new Tuple<Volee_Alimentation, string>(Volee_Alimentation.triphase, "Triphasé"),
                new Tuple<Volee_Alimentation, string>(Volee_Alimentation.monophase, "Monophasé")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Volee_Alimentation_GetDescription(Enums.Volee_Alimentation? enumValue)
        {
            // Example: Volee_Alimentation.triphase (0) returns "Triphasé".
            return (enumValue.HasValue ? Volee_Alimentation_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Four swinging kinds numbered 0 to 3. The first three share names and numbers with
        /// Tintement_Type, and corde (3) exists only here.
        /// </summary>
        public enum Volee_Type : short
        {
            rotatif_mecanique = 0,
            rotatif_electronique = 1,
            lineaire = 2,
            corde = 3
        }

        /// <summary>
        /// Listed in the order 3, 2, 0, 1, so list position is not the stored number. Unlike
        /// Tintement_Type, the labels here spell the rotatif kinds out in full.
        /// </summary>
        public static List<Tuple<Enums.Volee_Type, string>> Volee_Type_GetAll()
        {
            List<Tuple<Enums.Volee_Type, string>> retour = new List<Tuple<Volee_Type, string>>
            {
                new Tuple<Volee_Type, string>(Volee_Type.corde, "Corde"),
                new Tuple<Volee_Type, string>(Volee_Type.lineaire, "Linéaire"),
                new Tuple<Volee_Type, string>(Volee_Type.rotatif_mecanique, "Rotatif mécanique"),
                new Tuple<Volee_Type, string>(Volee_Type.rotatif_electronique, "Rotatif électronique")
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Volee_Type_GetDescription(Enums.Volee_Type? enumValue)
        {
            // Example: Volee_Type.corde (3) matches the first tuple and returns "Corde".
            return (enumValue.HasValue ? Volee_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Numbered 1 to 10 with no 0, so default(FileLinkType) is not a member, and
        /// FileLinkType_GetDescription returns null for it.
        /// </summary>
        public enum FileLinkType : short
        {
            General = 1,
            Site = 2,
            Cadran = 3,
            Cloche = 4,
            Paratonnerre = 5,
            Intervention = 6,
            Contrat = 7,
            Devis = 8,
            Facture = 9,
            Article = 10
        }

        /// <summary>
        /// Listed in numeric order from General (1) to Article (10); General gains an accent in its
        /// label, "Général".
        /// </summary>
        public static List<Tuple<Enums.FileLinkType, string>> FileLinkType_GetAll()
        {
            List<Tuple<Enums.FileLinkType, string>> retour = new List<Tuple<FileLinkType, string>>
            {
                new Tuple<FileLinkType, string>(FileLinkType.General, "Général"),
                new Tuple<FileLinkType, string>(FileLinkType.Site, "Site"),
                new Tuple<FileLinkType, string>(FileLinkType.Cadran, "Cadran"),
                new Tuple<FileLinkType, string>(FileLinkType.Cloche, "Cloche"),
                new Tuple<FileLinkType, string>(FileLinkType.Paratonnerre, "Paratonnerre"),
                new Tuple<FileLinkType, string>(FileLinkType.Intervention, "Intervention"),
                new Tuple<FileLinkType, string>(FileLinkType.Contrat, "Contrat"),
                new Tuple<FileLinkType, string>(FileLinkType.Devis, "Devis"),
                new Tuple<FileLinkType, string>(FileLinkType.Facture, "Facture"),
                new Tuple<FileLinkType, string>(FileLinkType.Article, "Article"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string FileLinkType_GetDescription(Enums.FileLinkType? enumValue)
        {
            // Example: FileLinkType.Facture (9) returns "Facture", while 0 or 11 returns null.
            return (enumValue.HasValue ? FileLinkType_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Numbered 1 to 5 with no 0. Devis and DevisSansPrix are separate members, so code that
        /// checks for one does not match the other.
        /// </summary>
        public enum FileType : short
        {
            Image = 1,
            Son = 2,
            Devis = 3,
            DevisSansPrix = 4,
            Autre = 5
        }

        /// <summary>
        /// DevisSansPrix is labelled "Devis sans prix", and the other labels equal their member
        /// names.
        /// </summary>
        public static List<Tuple<Enums.FileType, string>> FileType_GetAll()
        {
            List<Tuple<Enums.FileType, string>> retour = new List<Tuple<FileType, string>>
            {
                new Tuple<FileType, string>(FileType.Image, "Image"),
                new Tuple<FileType, string>(FileType.Son, "Son"),
                new Tuple<FileType, string>(FileType.Devis, "Devis"),
                new Tuple<FileType, string>(FileType.DevisSansPrix, "Devis sans prix"),
                new Tuple<FileType, string>(FileType.Autre, "Autre"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string FileType_GetDescription(Enums.FileType? enumValue)
        {
            // Example: FileType.Son (2) returns "Son", and the unmapped 0 returns null.
            return (enumValue.HasValue ? FileType_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Three check results: Conforme at 0, NonConforme at 1, SansObjet at 2.
        /// </summary>
        public enum EtatChoix : short
        {
            Conforme = 0,
            NonConforme = 1,
            SansObjet = 2
        }

        /// <summary>
        /// The labels split the joined identifiers into words, so NonConforme becomes "Non
        /// conforme".
        /// </summary>
        public static List<Tuple<Enums.EtatChoix, string>> EtatChoix_GetAll()
        {
            List<Tuple<Enums.EtatChoix, string>> retour = new List<Tuple<EtatChoix, string>>
            {
                new Tuple<EtatChoix, string>(EtatChoix.Conforme, "Conforme"),
                new Tuple<EtatChoix, string>(EtatChoix.NonConforme, "Non conforme"),
                new Tuple<EtatChoix, string>(EtatChoix.SansObjet, "Sans objet"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string EtatChoix_GetDescription(Enums.EtatChoix? enumValue)
        {
            // Example: EtatChoix.SansObjet (2) returns "Sans objet".
            return (enumValue.HasValue ? EtatChoix_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Oui is 0 and Non is 1, the opposite of the usual false = 0 and true = 1 mapping.
        /// Converting to or from a bool by casting the number would invert the answer.
        /// </summary>
        public enum EtatDOE : short
        {
            Oui = 0,
            Non = 1
        }

        public static List<Tuple<Enums.EtatDOE, string>> EtatDOE_GetAll()
        {
            List<Tuple<Enums.EtatDOE, string>> retour = new List<Tuple<EtatDOE, string>>
            {
                new Tuple<EtatDOE, string>(EtatDOE.Oui, "Oui"),
                new Tuple<EtatDOE, string>(EtatDOE.Non, "Non"),
            };
            return retour;
        }

        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string EtatDOE_GetDescription(Enums.EtatDOE? enumValue)
        {
            // Example: EtatDOE.Oui (0) returns "Oui", and so does default(EtatDOE).
            return (enumValue.HasValue ? EtatDOE_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }




        /// <summary>
        /// Five reference choices numbered 0 to 4. The labels in TypeIEPF_GetAll carry the full
        /// reference text with its edition, which the identifiers encode only partly.
        /// </summary>
        public enum TypeIEPF : short
        {
            NFC_17_100 = 0,
            NFC_17_102 = 1,
            NFC_17_102_2011 = 2,
            NFC_62305_3_2009 = 3,
            NFC_62305_3_2012 = 4
        }

        /// <summary>
        /// Listed in numeric order, so position i in this list holds member i.
        /// </summary>
        public static List<Tuple<Enums.TypeIEPF, string>> TypeIEPF_GetAll()
        {
            List<Tuple<Enums.TypeIEPF, string>> retour = new List<Tuple<TypeIEPF, string>>
            {
                new Tuple<TypeIEPF, string>(TypeIEPF.NFC_17_100, "NFC 17-100 (1995)"),
                new Tuple<TypeIEPF, string>(TypeIEPF.NFC_17_102, "NFC 17-102 (juillet 1995)"),
                new Tuple<TypeIEPF, string>(TypeIEPF.NFC_17_102_2011, "NFC 17-102 (septembre 2011)"),
                new Tuple<TypeIEPF, string>(TypeIEPF.NFC_62305_3_2009, "NFC EN 62305-3 avril 2009"),
                new Tuple<TypeIEPF, string>(TypeIEPF.NFC_62305_3_2012, "NFC EN 62305-3 décembre 2012")
            };
            return retour;
        }


        /// <summary>
        /// Returns the reference text for a value by the same first-match search as the other
        /// helpers. A null input, or a number outside 0 to 4, returns null.
        /// </summary>
        public static string TypeIEPF_GetDescription(Enums.TypeIEPF? enumValue)
        {
            return (enumValue.HasValue ? TypeIEPF_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }


        /// <summary>
        /// The numbers do not follow the prefixes: the two NFC_62305 members are 0 and 2, and the
        /// two NFC_15_100 members are 1 and 3.
        /// </summary>
        public enum TypeIIPF : short
        {
            NFC_62305_2009 = 0,
            NFC_15_100_2002 = 1,
            NFC_62305_2012 = 2,
            NFC_15_100_2005 = 3
        }

        /// <summary>
        /// The list groups members by prefix, giving the order 0, 2, 1, 3, so list position and
        /// stored number differ from the second entry onward.
        /// </summary>
        public static List<Tuple<Enums.TypeIIPF, string>> TypeIIPF_GetAll()
        {
            List<Tuple<Enums.TypeIIPF, string>> retour = new List<Tuple<TypeIIPF, string>>
            {
                new Tuple<TypeIIPF, string>(TypeIIPF.NFC_62305_2009, "NFC EN 62305-4 (avril 2009)"),
                new Tuple<TypeIIPF, string>(TypeIIPF.NFC_62305_2012, "NFC EN 62305-4 (décembre 2012)"),
                new Tuple<TypeIIPF, string>(TypeIIPF.NFC_15_100_2002, "NFC 15-100 v.2002"),
                new Tuple<TypeIIPF, string>(TypeIIPF.NFC_15_100_2005, "NFC 15-100 (juin 2005)")
            };
            return retour;
        }


        /// <summary>
        /// Looks up by Item1, so the grouped order of TypeIIPF_GetAll has no effect. Member 2
        /// returns the third tuple's text, and null returns null.
        /// </summary>
        public static string TypeIIPF_GetDescription(Enums.TypeIIPF? enumValue)
        {
            return (enumValue.HasValue ? TypeIIPF_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }


        /// <summary>
        /// Two depths of check, Visuelle at 0 and Complete at 1.
        /// </summary>
        public enum TypeVerification : short
        {
            Visuelle = 0,
            Complete = 1
        }

        public static List<Tuple<Enums.TypeVerification, string>> TypeVerification_GetAll()
        {
            List<Tuple<Enums.TypeVerification, string>> retour = new List<Tuple<TypeVerification, string>>
            {
                new Tuple<TypeVerification, string>(TypeVerification.Visuelle, "Visuelle"),
                new Tuple<TypeVerification, string>(TypeVerification.Complete, "Complète"),
            };
            return retour;
        }

        /// <summary>
        /// Visuelle gives "Visuelle" and Complete gives the accented "Complète". Null, or any other
        /// number, gives null.
        /// </summary>
        public static string TypeVerification_GetDescription(Enums.TypeVerification? enumValue)
        {
            return (enumValue.HasValue ? TypeVerification_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }

        /// <summary>
        /// Each member is a distinct power of two, from 1 up to 512, which uses ten bits of the
        /// long. Several natures can therefore be stored together in one long. A new member would
        /// need the next unused bit, 1024, and a matching block in both
        /// Liste_Conducteur_Natures_From_Long and Liste_Conducteur_Natures_ToDisplay, since those
        /// test each bit by hand.
        /// </summary>
        public enum Conducteur_Nature : long
        {
            /// <summary>
            /// Bit 0. Together with the members below, bits 0 to 9 are taken, so any combination
            /// lies between 0 and 1023.
            /// </summary>
            Cuivre_30_1 = 1,

            Cuivre_30_2 = 2,

            Rond_Cuivre = 4,

            Rond_Acier = 8,

            Aluminium = 16,

            Inox = 32,

            /// <summary>
            /// 30x2 nu
            /// </summary>
            c30_2_nu = 64,

            /// <summary>
            /// 30x2 étamé
            /// </summary>
            c30_2_etame = 128,

            /// <summary>
            /// Rond 8mm nu
            /// </summary>
            rond_8mm_nu = 256,

            /// <summary>
            /// Rond 8mm étamé
            /// </summary>
            rond_8mm_etame = 512

        }
        /// <summary>
        /// One selectable row: a nature, whether it is selected, and its display text.
        /// Liste_Conducteur_Natures_From_Long produces these rows from a combined long, and
        /// Liste_Conducteur_Natures_To_Long folds the selected rows back into one.
        /// </summary>
        public class Conducteur_Nature_ToSelect
        {
            /// <summary>
            /// Nullable. A row whose nature is null adds 0 in Liste_Conducteur_Natures_To_Long,
            /// even when IsSelected is true.
            /// </summary>
            public Enums.Conducteur_Nature? Conducteur_Nature { get; set; }
            /// <summary>
            /// Only rows with this set to true contribute to the combined value.
            /// </summary>
            public bool IsSelected { get; set; }
            /// <summary>
            /// Read by no helper in this class, so changing it has no effect on the combined long.
            /// </summary>
            public string ConducteurToDisplay { get; set; }

            /// <summary>
            /// Stores the three arguments as given, with no check that the text matches the nature.
            /// </summary>
            public Conducteur_Nature_ToSelect(Enums.Conducteur_Nature? conducteur_Nature, bool isSelected, string conducteurToDisplay)
            {
                this.Conducteur_Nature = conducteur_Nature;
                this.IsSelected = isSelected;
                this.ConducteurToDisplay = conducteurToDisplay;
            }
        }

        /// <summary>
        /// Returns exactly ten rows, one per member in ascending bit order, whatever the input,
        /// with IsSelected telling whether that member's bit is set. A null value leaves all rows
        /// unselected, and bits above 512 are ignored because no row tests them. Example: 34 (2 +
        /// 32) gives ten rows in which only Cuivre 30x2 and Inox are selected.
        /// </summary>
        public static List<Conducteur_Nature_ToSelect> Liste_Conducteur_Natures_From_Long(long? value)
        {
            List<Conducteur_Nature_ToSelect> retour = new List<Conducteur_Nature_ToSelect>();
            // Reused for every row. Each test assigns it in both branches, so a true from one row
            // never carries into the next.
            bool TmpIsSelected = false;

            // HasValue is checked first, and && stops there on null, so the masked test runs only
            // on a real number. The test (value & bit) == bit is true only when that bit is set.
            // In the example 34 & 1 is 0, so Cuivre 30x1 is unselected.
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Cuivre_30_1) == (long)Enums.Conducteur_Nature.Cuivre_30_1) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.Cuivre_30_1, TmpIsSelected,
                "Cuivre 30x1"));

            // 34 & 2 is 2, so Cuivre 30x2 is selected in the example.
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Cuivre_30_2) == (long)Enums.Conducteur_Nature.Cuivre_30_2) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.Cuivre_30_2, TmpIsSelected,
                "Cuivre 30x2"));

            // The label texts in this method repeat those in Liste_Conducteur_Natures_ToDisplay.
            // They are written twice, so editing one alone makes the row text and the joined text
            // differ.
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Rond_Cuivre) == (long)Enums.Conducteur_Nature.Rond_Cuivre) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.Rond_Cuivre, TmpIsSelected,
                "Rond cuivre"));

            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Rond_Acier) == (long)Enums.Conducteur_Nature.Rond_Acier) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.Rond_Acier, TmpIsSelected,
                "Rond acier"));

            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Aluminium) == (long)Enums.Conducteur_Nature.Aluminium) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.Aluminium, TmpIsSelected,
                "Aluminium"));

            // 34 & 32 is 32, so Inox is selected in the example. Every other row stays unselected.
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Inox) == (long)Enums.Conducteur_Nature.Inox) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.Inox, TmpIsSelected,
                "Inox"));

            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.c30_2_nu) == (long)Enums.Conducteur_Nature.c30_2_nu) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.c30_2_nu, TmpIsSelected,
                "30x2 nu"));

            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.c30_2_etame) == (long)Enums.Conducteur_Nature.c30_2_etame) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.c30_2_etame, TmpIsSelected,
                "30x2 étamé"));

            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.rond_8mm_nu) == (long)Enums.Conducteur_Nature.rond_8mm_nu) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.rond_8mm_nu, TmpIsSelected,
                "Rond 8mm nu"));

            // Highest bit handled here. A combined value of 1023 selects all ten rows.
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.rond_8mm_etame) == (long)Enums.Conducteur_Nature.rond_8mm_etame) { TmpIsSelected = true; } else { TmpIsSelected = false; }
            retour.Add(new Conducteur_Nature_ToSelect(Enums.Conducteur_Nature.rond_8mm_etame, TmpIsSelected,
                "Rond 8mm étamé"));

            // Row order is the order of the Add calls above, which is ascending bit order, and
            // nothing sorts it afterwards.
            return retour;
        }

        /// <summary>
        /// Retourne la concaténation des libellés des valeurs d'enumération combinées.
        /// </summary>
        /// <param name="value">The combined value.</param>
        /// <returns>string</returns>
        public static string Liste_Conducteur_Natures_ToDisplay(long? value)
        {
            // Starts empty, so a null or zero value returns an empty string, not null.
            string TmpRetour = string.Empty;

            // Each set bit appends its label followed by a comma, in ascending bit order. Two
            // selected natures therefore always appear in the same order, whatever order they were
            // chosen in.
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Cuivre_30_1) == (long)Enums.Conducteur_Nature.Cuivre_30_1) { TmpRetour += "Cuivre 30x1,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Cuivre_30_2) == (long)Enums.Conducteur_Nature.Cuivre_30_2) { TmpRetour += "Cuivre 30x2,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Rond_Cuivre) == (long)Enums.Conducteur_Nature.Rond_Cuivre) { TmpRetour += "Rond cuivre,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Rond_Acier) == (long)Enums.Conducteur_Nature.Rond_Acier) { TmpRetour += "Rond acier,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Aluminium) == (long)Enums.Conducteur_Nature.Aluminium) { TmpRetour += "Aluminium,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.Inox) == (long)Enums.Conducteur_Nature.Inox) { TmpRetour += "Inox,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.c30_2_nu) == (long)Enums.Conducteur_Nature.c30_2_nu) { TmpRetour += "30x2 nu,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.c30_2_etame) == (long)Enums.Conducteur_Nature.c30_2_etame) { TmpRetour += "30x2 étamé,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.rond_8mm_nu) == (long)Enums.Conducteur_Nature.rond_8mm_nu) { TmpRetour += "Rond 8mm nu,"; }
            if (value.HasValue && (value & (long)Enums.Conducteur_Nature.rond_8mm_etame) == (long)Enums.Conducteur_Nature.rond_8mm_etame) { TmpRetour += "Rond 8mm étamé,"; }

            // TrimEnd removes only the final comma; no label contains a comma of its own. Example:
            // 34 gives "Cuivre 30x2,Inox", with no space after the comma.
            return TmpRetour.TrimEnd(',');
        }

        /// <summary>
        /// Retourne la valeur combinée d'une liste d'enumération.
        /// </summary>
        /// <param name="srcList">The source list.</param>
        /// <returns>long</returns>
        public static long Liste_Conducteur_Natures_To_Long(List<Conducteur_Nature_ToSelect> srcList)
        {
            // Starts at 0, so a null list, an empty list or one with nothing selected returns 0.
            long TmpRetour = 0;

            // A null list is treated as having no selected rows.
            if (srcList != null)
            {
                // Only selected rows are visited, and the Where filter is evaluated lazily as the
                // foreach advances.
                foreach (Conducteur_Nature_ToSelect o_Src in srcList.Where(o => o.IsSelected))
                {
                    // Adds the member's bit value. With one row per distinct bit, as
                    // Liste_Conducteur_Natures_From_Long produces, the sum equals the bitwise OR.
                    // Example: selected Cuivre 30x2 (2) and Inox (32) give 0 + 2 + 32 = 34, which
                    // Liste_Conducteur_Natures_From_Long turns back into the same two selections.
                    TmpRetour = TmpRetour + (o_Src.Conducteur_Nature.HasValue ? (long)o_Src.Conducteur_Nature : 0);
                }
            }

            return TmpRetour;
        }

        /// <summary>
        /// Numbered 1 to 6 with no 0. The three A_Prevoir members follow the three plain ones at 4,
        /// 5 and 6.
        /// </summary>
        public enum Index_Descente : short
        {
            Descente_1 = 1,
            Descente_2 = 2,
            Descente_3 = 3,
            A_Prevoir_Descente_1 = 4,
            A_Prevoir_Descente_2 = 5,
            A_Prevoir_Descente_3 = 6
        }

        /// <summary>
        /// Each label is the member's number written as text, from "1" for Descente_1 to "6" for
        /// A_Prevoir_Descente_3.
        /// </summary>
        public static List<Tuple<Enums.Index_Descente, string>> Index_Descente_GetAll()
        {
            List<Tuple<Enums.Index_Descente, string>> retour = new List<Tuple<Index_Descente, string>>
            {
                new Tuple<Index_Descente, string>(Index_Descente.Descente_1, "1"),
                new Tuple<Index_Descente, string>(Index_Descente.Descente_2, "2"),
                new Tuple<Index_Descente, string>(Index_Descente.Descente_3, "3"),
                new Tuple<Index_Descente, string>(Index_Descente.A_Prevoir_Descente_1, "4"),
                new Tuple<Index_Descente, string>(Index_Descente.A_Prevoir_Descente_2, "5"),
                new Tuple<Index_Descente, string>(Index_Descente.A_Prevoir_Descente_3, "6")
            };
            return retour;
        }

        /// <summary>
        /// Returns that digit text. Index_Descente.Descente_2 gives "2", while null or the unmapped
        /// 0 gives null.
        /// </summary>
        public static string Index_Descente_GetDescription(Enums.Index_Descente? enumValue)
        {
            return (enumValue.HasValue ? Index_Descente_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }


        /// <summary>
        /// Seven ground kinds numbered 0 to 6, with autre at 6 as the catch-all.
        /// </summary>
        public enum Nature_Sol : short
        {
            terre = 0,
            pelouse = 1,
            massif = 2,
            bitume = 3,
            paves = 4,
            beton = 5,
            autre = 6
        }

        /// <summary>
        /// Listed in numeric order. paves and beton gain accents in their labels, "Pavés" and
        /// "Béton".
        /// </summary>
        public static List<Tuple<Enums.Nature_Sol, string>> Nature_Sol_GetAll()
        {
            List<Tuple<Enums.Nature_Sol, string>> retour = new List<Tuple<Nature_Sol, string>>
            {
                new Tuple<Nature_Sol, string>(Nature_Sol.terre, "Terre"),
                new Tuple<Nature_Sol, string>(Nature_Sol.pelouse, "Pelouse"),
                new Tuple<Nature_Sol, string>(Nature_Sol.massif, "Massif"),
                new Tuple<Nature_Sol, string>(Nature_Sol.bitume, "Bitume"),
                new Tuple<Nature_Sol, string>(Nature_Sol.paves, "Pavés"),
                new Tuple<Nature_Sol, string>(Nature_Sol.beton, "Béton"),
                new Tuple<Nature_Sol, string>(Nature_Sol.autre, "Autre")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Nature_Sol_GetDescription(Enums.Nature_Sol? enumValue)
        {
            // Example: Nature_Sol.bitume (3) returns "Bitume", and null returns null.
            return (enumValue.HasValue ? Nature_Sol_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Three-level scale: bon at 0, moyen at 1, mauvais at 2. Beffroi_Etat_General,
        /// Beffroi_Plancher and Beffroi_Poutres_Support use the same numbers and labels, each as a
        /// separate type with its own helpers.
        /// </summary>
        public enum Beffroi_Echelles_Escalier : short
        {
            bon = 0,
            moyen = 1,
            mauvais = 2
        }
        
        public static List<Tuple<Enums.Beffroi_Echelles_Escalier, string>> Beffroi_Echelles_Escalier_GetAll()
        {
            List<Tuple<Enums.Beffroi_Echelles_Escalier, string>> retour = new List<Tuple<Beffroi_Echelles_Escalier, string>>
            {
                new Tuple<Beffroi_Echelles_Escalier, string>(Beffroi_Echelles_Escalier.bon, "Bon"),
                new Tuple<Beffroi_Echelles_Escalier, string>(Beffroi_Echelles_Escalier.moyen, "Moyen"),
                new Tuple<Beffroi_Echelles_Escalier, string>(Beffroi_Echelles_Escalier.mauvais, "Mauvais")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Beffroi_Echelles_Escalier_GetDescription(Enums.Beffroi_Echelles_Escalier? enumValue)
        {
            // Example: Beffroi_Echelles_Escalier.mauvais (2) returns "Mauvais".
            return (enumValue.HasValue ? Beffroi_Echelles_Escalier_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Same bon, moyen, mauvais scale at 0, 1, 2.
        /// </summary>
        public enum Beffroi_Etat_General : short
        {
            bon = 0,
            moyen = 1,
            mauvais = 2
        }
        
        public static List<Tuple<Enums.Beffroi_Etat_General, string>> Beffroi_Etat_General_GetAll()
        {
            List<Tuple<Enums.Beffroi_Etat_General, string>> retour = new List<Tuple<Beffroi_Etat_General, string>>
            {
                new Tuple<Beffroi_Etat_General, string>(Beffroi_Etat_General.bon, "Bon"),
                new Tuple<Beffroi_Etat_General, string>(Beffroi_Etat_General.moyen, "Moyen"),
                new Tuple<Beffroi_Etat_General, string>(Beffroi_Etat_General.mauvais, "Mauvais")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Beffroi_Etat_General_GetDescription(Enums.Beffroi_Etat_General? enumValue)
        {
            // Example: Beffroi_Etat_General.moyen (1) returns "Moyen".
            return (enumValue.HasValue ? Beffroi_Etat_General_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// seul is 0 and a2 is 1. The identifier a2 is labelled "A 2", since an identifier cannot
        /// start with a digit.
        /// </summary>
        public enum Beffroi_Intervention : short
        {
            seul = 0,
            a2 = 1
        }
        
        public static List<Tuple<Enums.Beffroi_Intervention, string>> Beffroi_Intervention_GetAll()
        {
            List<Tuple<Enums.Beffroi_Intervention, string>> retour = new List<Tuple<Beffroi_Intervention, string>>
            {
                new Tuple<Beffroi_Intervention, string>(Beffroi_Intervention.seul, "Seul"),
                new Tuple<Beffroi_Intervention, string>(Beffroi_Intervention.a2, "A 2")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Beffroi_Intervention_GetDescription(Enums.Beffroi_Intervention? enumValue)
        {
            // Example: Beffroi_Intervention.a2 (1) returns "A 2".
            return (enumValue.HasValue ? Beffroi_Intervention_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Three passage kinds, occulus at 0, trappe at 1 and autre at 2 as the catch-all.
        /// </summary>
        public enum Beffroi_Passage_Cloches : short
        {
            occulus = 0,
            trappe = 1,
            autre = 2
        }
        
        public static List<Tuple<Enums.Beffroi_Passage_Cloches, string>> Beffroi_Passage_Cloches_GetAll()
        {
            List<Tuple<Enums.Beffroi_Passage_Cloches, string>> retour = new List<Tuple<Beffroi_Passage_Cloches, string>>
            {
                new Tuple<Beffroi_Passage_Cloches, string>(Beffroi_Passage_Cloches.occulus, "Occulus"),
                new Tuple<Beffroi_Passage_Cloches, string>(Beffroi_Passage_Cloches.trappe, "Trappe"),
                new Tuple<Beffroi_Passage_Cloches, string>(Beffroi_Passage_Cloches.autre, "Autre")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Beffroi_Passage_Cloches_GetDescription(Enums.Beffroi_Passage_Cloches? enumValue)
        {
            // Example: Beffroi_Passage_Cloches.trappe (1) returns "Trappe".
            return (enumValue.HasValue ? Beffroi_Passage_Cloches_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Same bon, moyen, mauvais scale at 0, 1, 2 as the other Beffroi condition enums.
        /// </summary>
        public enum Beffroi_Plancher : short
        {
            bon = 0,
            moyen = 1,
            mauvais = 2
        }
        
        public static List<Tuple<Enums.Beffroi_Plancher, string>> Beffroi_Plancher_GetAll()
        {
            List<Tuple<Enums.Beffroi_Plancher, string>> retour = new List<Tuple<Beffroi_Plancher, string>>
            {
                new Tuple<Beffroi_Plancher, string>(Beffroi_Plancher.bon, "Bon"),
                new Tuple<Beffroi_Plancher, string>(Beffroi_Plancher.moyen, "Moyen"),
                new Tuple<Beffroi_Plancher, string>(Beffroi_Plancher.mauvais, "Mauvais")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Beffroi_Plancher_GetDescription(Enums.Beffroi_Plancher? enumValue)
        {
            // Example: Beffroi_Plancher.bon (0) returns "Bon", as does default(Beffroi_Plancher).
            return (enumValue.HasValue ? Beffroi_Plancher_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Same bon, moyen, mauvais scale at 0, 1, 2.
        /// </summary>
        public enum Beffroi_Poutres_Support : short
        {
            bon = 0,
            moyen = 1,
            mauvais = 2
        }
        
        public static List<Tuple<Enums.Beffroi_Poutres_Support, string>> Beffroi_Poutres_Support_GetAll()
        {
            List<Tuple<Enums.Beffroi_Poutres_Support, string>> retour = new List<Tuple<Beffroi_Poutres_Support, string>>
            {
                new Tuple<Beffroi_Poutres_Support, string>(Beffroi_Poutres_Support.bon, "Bon"),
                new Tuple<Beffroi_Poutres_Support, string>(Beffroi_Poutres_Support.moyen, "Moyen"),
                new Tuple<Beffroi_Poutres_Support, string>(Beffroi_Poutres_Support.mauvais, "Mauvais")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Beffroi_Poutres_Support_GetDescription(Enums.Beffroi_Poutres_Support? enumValue)
        {
            // Example: Beffroi_Poutres_Support.mauvais (2) returns "Mauvais".
            return (enumValue.HasValue ? Beffroi_Poutres_Support_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Two tip materials, cuivre at 0 and inox at 1.
        /// </summary>
        public enum Pointe_Ionisante_Type : short
        {
            cuivre = 0,
            inox = 1
        }
        
        public static List<Tuple<Enums.Pointe_Ionisante_Type, string>> Pointe_Ionisante_Type_GetAll()
        {
            List<Tuple<Enums.Pointe_Ionisante_Type, string>> retour = new List<Tuple<Pointe_Ionisante_Type, string>>
            {
                new Tuple<Pointe_Ionisante_Type, string>(Pointe_Ionisante_Type.cuivre, "Cuivre"),
                new Tuple<Pointe_Ionisante_Type, string>(Pointe_Ionisante_Type.inox, "Inox")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Pointe_Ionisante_Type_GetDescription(Enums.Pointe_Ionisante_Type? enumValue)
        {
            // Example: Pointe_Ionisante_Type.inox (1) returns "Inox".
            return (enumValue.HasValue ? Pointe_Ionisante_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Nine choices numbered 0 to 8, with autre at 8 as the catch-all.
        /// </summary>
        public enum Pointe_Marque : short
        {
            helita = 0,
            franklin = 1,
            indelec_prevectron = 2,
            indelec = 3,
            indelec_top7 = 4,
            france_parato = 5,
            APS = 6,
            duval_messien = 7,
            autre = 8
        }
        
        /// <summary>
        /// The list puts member 3 before member 2, so from the third entry onward list position and
        /// stored number differ. Lookups by Item1 are not affected.
        /// </summary>
        public static List<Tuple<Enums.Pointe_Marque, string>> Pointe_Marque_GetAll()
        {
            List<Tuple<Enums.Pointe_Marque, string>> retour = new List<Tuple<Pointe_Marque, string>>
            {
                new Tuple<Pointe_Marque, string>(Pointe_Marque.helita, "Helita"),
                new Tuple<Pointe_Marque, string>(Pointe_Marque.franklin, "Franklin"),
                new Tuple<Pointe_Marque, string>(Pointe_Marque.indelec, "Indelec"),
                new Tuple<Pointe_Marque, string>(Pointe_Marque.indelec_prevectron, "Indelec Prevectron"),
                new Tuple<Pointe_Marque, string>(Pointe_Marque.indelec_top7, "Indelec Top7"),
                new Tuple<Pointe_Marque, string>(Pointe_Marque.france_parato, "France Parato"),
                new Tuple<Pointe_Marque, string>(Pointe_Marque.APS, "APS"),
                new Tuple<Pointe_Marque, string>(Pointe_Marque.duval_messien, "Duval Messien"),
                new Tuple<Pointe_Marque, string>(Pointe_Marque.autre, "Autre")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Pointe_Marque_GetDescription(Enums.Pointe_Marque? enumValue)
        {
            // Example: Pointe_Marque.autre (8) matches the last tuple and returns "Autre".
            return (enumValue.HasValue ? Pointe_Marque_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Three tip kinds, PointePDA at 0, PointeTigeSimple at 1 and PointeRadioactive at 2.
        /// </summary>
        public enum Pointe_PDA_Type : short
        {
            PointePDA = 0,
            PointeTigeSimple = 1,
            PointeRadioactive = 2
        }
        
        /// <summary>
        /// The labels split the joined identifiers into lower-case words after the first, so
        /// PointeTigeSimple becomes "Pointe tige simple".
        /// </summary>
        public static List<Tuple<Enums.Pointe_PDA_Type, string>> Pointe_PDA_Type_GetAll()
        {
            List<Tuple<Enums.Pointe_PDA_Type, string>> retour = new List<Tuple<Pointe_PDA_Type, string>>
            {
                new Tuple<Pointe_PDA_Type, string>(Pointe_PDA_Type.PointePDA, "Pointe PDA"),
                new Tuple<Pointe_PDA_Type, string>(Pointe_PDA_Type.PointeTigeSimple, "Pointe tige simple"),
                new Tuple<Pointe_PDA_Type, string>(Pointe_PDA_Type.PointeRadioactive, "Pointe radioactive")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Pointe_PDA_Type_GetDescription(Enums.Pointe_PDA_Type? enumValue)
        {
            // Example: Pointe_PDA_Type.PointeRadioactive (2) returns "Pointe radioactive".
            return (enumValue.HasValue ? Pointe_PDA_Type_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
        
        /// <summary>
        /// Same members, numbers and labels as Nef, kept as a separate type, so a Nef value must be
        /// cast through its number to be used here.
        /// </summary>
        public enum Couverture_Clocher : short
        {
            Tuiles = 0,
            Ardoise = 1,
            Bardeau_Chataigner = 2,
            Autre = 3
        }
        
        public static List<Tuple<Enums.Couverture_Clocher, string>> Couverture_Clocher_GetAll()
        {
            List<Tuple<Enums.Couverture_Clocher, string>> retour = new List<Tuple<Couverture_Clocher, string>>
            {
                new Tuple<Couverture_Clocher, string>(Couverture_Clocher.Tuiles, "Tuiles"),
                new Tuple<Couverture_Clocher, string>(Couverture_Clocher.Ardoise, "Ardoise"),
                new Tuple<Couverture_Clocher, string>(Couverture_Clocher.Bardeau_Chataigner, "Bardeau de châtaigner"),
                new Tuple<Couverture_Clocher, string>(Couverture_Clocher.Autre, "Autre")
            };
            return retour;
        }
        
        /// <summary>
        /// Retourne la description d'une valeur d'enum.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public static string Couverture_Clocher_GetDescription(Enums.Couverture_Clocher? enumValue)
        {
            // Example: Couverture_Clocher.Bardeau_Chataigner (2) returns "Bardeau de châtaigner".
            return (enumValue.HasValue ? Couverture_Clocher_GetAll().FirstOrDefault(o => o.Item1 == enumValue.Value)?.Item2 : null);
        }
    }
}
