/*
 * Builds and opens draft emails for documents. The byte-array overload of PrepareAndOpenEmailAsync
 * saves the PDF to the temp folder, fills subject and body placeholders, gathers the client's
 * addresses and hands off to OpenCleanEml. OpenCleanEml writes a .eml file and opens it with the
 * system's mail program. The file overload only downloads the PDF and delegates. File-writing and
 * mail-opening errors come back as an (IsSuccess, ResultMessage) tuple rather than as exceptions.
 * GetClientContactName and ReplacePlaceholders work on their own, using the same contact data and
 * placeholder keys.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using MimeKit;
using System.Diagnostics;
using System.IO;

namespace DRADETO.ERP.UI.Desktop.Extensions
{
  public static class MailHelper
  {
    /// <summary>
    /// An invalid address makes MailboxAddress.Parse throw, which the caller in this class catches.
    /// Attachment paths that do not exist are skipped silently.
    /// </summary>
    public static void OpenCleanEml(string to, string subject, string body, List<string> attachments)
    {
      var message = new MimeMessage();
      if (!string.IsNullOrWhiteSpace(to))
      {
        // Gère les ";" et ","
        foreach (var address in to.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
          message.To.Add(MailboxAddress.Parse(address));
      }
      message.Subject = subject;
      message.Headers.Add("X-Unsent", "1"); // Marqueur pour forcer l'affichage "Brouillon/Envoyer"

      var builder = new BodyBuilder { TextBody = body };
      if (attachments != null)
      {
        foreach (var path in attachments)
        {
          if (File.Exists(path)) builder.Attachments.Add(path);
        }
      }
      message.Body = builder.ToMessageBody();

      // A fresh GUID name keeps successive drafts from overwriting each other.
      string tempPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.eml");
      message.WriteTo(tempPath);
      // UseShellExecute lets the OS open the .eml with its associated mail program instead of
      // trying to run the file as an executable.
      Process.Start(new ProcessStartInfo(tempPath) { UseShellExecute = true });
    }

    public static async Task<(bool IsSuccess, string ResultMessage)> PrepareAndOpenEmailAsync(
  this IERPService service,
  ERPAppFileToList pdfFile,
  BAppCompanyReportToEdit report,
  BClientToEdit client,
  string documentNumber,
  DateTime documentDate,
  SiteToList selectedSite,
  string defaultSubject,
  string defaultBody)
    {
      // A null file, a failed download and empty data all end in the same error message.
      if (pdfFile is not null)
      {
        var download = await service.AppFile_DownloadByIdAsync(pdfFile.Id!.Value);
        if(download.IsSuccess && download.Data is not null)
          return await service.PrepareAndOpenEmailAsync(download.Data, report, client, documentNumber, documentDate, selectedSite, defaultSubject, defaultBody);
      }
      return (false, "Erreur lors de la lecture de la source");

    }

    public static async Task<(bool IsSuccess, string ResultMessage)> PrepareAndOpenEmailAsync(
        // 1. Gestion du PDF
        this IERPService service,
        byte[] pdfFile,

        // 2. Les données métiers (Généricité)
        BAppCompanyReportToEdit report,
        BClientToEdit client,
        string documentNumber,
        DateTime documentDate,
        SiteToList selectedSite,
        // 3. Les valeurs par défaut
        string defaultSubject,
        string defaultBody)
    {
      string tempPdfPath = null;
      if (pdfFile != null)
      {
        // Préparation du fichier temporaire
        try
        {
          // The PDF is named after the document number, and that name becomes the attachment name.
          // A second call with the same number overwrites the file, and a number with characters
          // invalid in file names ends in the catch.
          tempPdfPath = Path.Combine(Path.GetTempPath(), $"{documentNumber}.pdf");
          await File.WriteAllBytesAsync(tempPdfPath, pdfFile);
        }
        catch (Exception ex)
        {
          return (false, "Erreur lors de la préparation du fichier PDF : " + ex.Message);
        }
      }

      var attachments = new List<string>();
      // Without PDF bytes this overload stops here, so an email is never opened without its
      // attachment.
      if (tempPdfPath != null)
        attachments.Add(tempPdfPath);
      else
        return (false, "Le fichier PDF n'a pas été trouvé ou n'a pas pu être téléchargé.");

      var subject = defaultSubject;
      var body = defaultBody;
      // 5. Remplacement dynamique avec Dictionary
      if (report is not null)
      {
        // Missing site or client fields become empty strings, so their placeholders disappear
        // instead of staying in the text. The date uses the current culture's short format.
        var replacements = new Dictionary<string, string>
        {
          { "[NUM_DOC]", documentNumber },
          { "[DATE_DOC]", documentDate.ToShortDateString() },
          { "[SITE_NOM]", selectedSite?.Nom_Site ?? "" },
          { "[SITE_CODEPOSTAL]", selectedSite?.Site_CodePostal ?? "" },
          { "[CLIENT_NOM]", client?.Nom ?? "" },
          { "[CLIENT_CODEPOSTAL]", client?.MainAdresse?.Adresse?.Code_Postal ?? "" }
        };
        // The report's template wins, otherwise the default is used; for example, Facture
        // [NUM_DOC] with number F-12 gives Facture F-12. With no report, the defaults are used as
        // they are, placeholders included.
        subject = (report.EmailSubject ?? defaultSubject).SmartReplace(replacements);
        body = (report.EmailBody ?? defaultBody).SmartReplace(replacements);
      }


      // 6. Gestion du destinataire
      var toEmail = string.Empty;
      // The main email comes first, then each contact email in list order. Duplicates are kept,
      // and a null client leaves the To list empty.
      if (client is not null)
      {
        // La liste de tous les emails potentiels
        var emailsCandidates = new List<string>();

        // 1. Email principal du client
        if (!string.IsNullOrWhiteSpace(client.Email))
          emailsCandidates.Add(client.Email);

        // 2. Emails des contacts liés
        if (client.Contacts is not null)
        {
          var contactEmails = client.Contacts
              .Select(o => o.Contact?.Email ?? string.Empty)
              .Where(o => !string.IsNullOrWhiteSpace(o))
              .ToList();

          if (contactEmails.Count != 0)
            emailsCandidates.AddRange(contactEmails);
        }

        // Séparation pour Outlook
        toEmail = string.Join(";", emailsCandidates);
      }

      // 7. Ouverture via EML
      try
      {
        // Errors from address parsing, file writing and process start all come back here as a
        // failure tuple.
        OpenCleanEml(toEmail, subject, body, attachments);

        return (true, "Email prêt dans votre client de messagerie.");
      }
      catch (Exception ex)
      {
        return (false, "Erreur lors de l'ouverture du client mail : " + ex.Message);
      }
    }

    /// <summary>
    /// Renvoie le nom / identifiant du contact approprié pour les documents (Intervention ou Tâche).
    /// Priorité : Gérant -> Défaut -> Premier contact -> Nom de l'entreprise.
    /// </summary>
    public static string GetClientContactName(BClientToEdit entity)
    {
      if (entity == null) return string.Empty;
      // Individuals return their own name directly, without looking at contacts.
      if (entity.IsParticulier) return (entity?.Nom ?? "");

      // The function matches with or without the accent and in any case, for example Co-Gérant or
      // GERANT.
      var contactGerant = entity.Contacts?.FirstOrDefault(c =>
          !string.IsNullOrEmpty(c.Contact?.Fonction) &&
          (c.Contact?.Fonction.Contains("gérant", StringComparison.OrdinalIgnoreCase) == true ||
           c.Contact?.Fonction.Contains("gerant", StringComparison.OrdinalIgnoreCase) == true));

      // Trim removes the space left when the first or last name is null. A link whose Contact is
      // null yields an empty string rather than moving on to the next rule.
      if (contactGerant is not null)
        return $"{contactGerant.Contact?.Prenom} {contactGerant?.Contact?.Nom}".Trim();

      var contactDefaut = entity.Contacts?.FirstOrDefault(c => c.Par_Defaut);
      if (contactDefaut is not null)
        return $"{contactDefaut.Contact?.Prenom} {contactDefaut.Contact?.Nom}".Trim();

      var premierContact = entity.Contacts?.FirstOrDefault();
      if (premierContact is not null)
        return $"{premierContact.Contact?.Prenom} {premierContact.Contact?.Nom}".Trim();

      // Reached when Contacts is null or empty.
      return entity.Nom ?? "";
    }


    /// <summary>
    /// Remplace chaque clé du dictionnaire par sa valeur dans le modèle.
    /// </summary>
    private static string SmartReplace(this string template, Dictionary<string, string> replacements)
      => replacements.Aggregate(template, (text, kvp) => text.Replace(kvp.Key, kvp.Value));

    /// <summary>
    /// Null or empty templates return empty. Each missing argument empties its placeholder; for
    /// example, [NUM_DOC] du [DATE_DOC] with only F-12 gives "F-12 du ".
    /// </summary>
    public static string ReplacePlaceholders(string template, string? documentNumber = null, DateTime? documentDate = null,
                                              string? siteNom = null, string? siteCP = null, string? clientName = null, string? clientCP = null)
    {
      if (string.IsNullOrEmpty(template)) return string.Empty;

      // Utilisation d'un Dictionnaire pour toutes les variables
      var replacements = new Dictionary<string, string>
        {
            { "[NUM_DOC]", documentNumber ?? "" },
            { "[DATE_DOC]", documentDate?.ToShortDateString() ?? "" },
            { "[SITE_NOM]", siteNom ?? "" },
            { "[SITE_CODEPOSTAL]", siteCP ?? "" },
            { "[CLIENT_NOM]", clientName ?? "" },
            { "[CLIENT_CODEPOSTAL]", clientCP ?? "" }
        };

      foreach (var kvp in replacements)
      {
        template = template.Replace(kvp.Key, kvp.Value);
      }

      return template;
    }
  }
}
