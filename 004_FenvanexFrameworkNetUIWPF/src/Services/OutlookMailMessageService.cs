using System;
using System.Collections.Generic;
using System.IO;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using MsgKit;
using MsgKit.Enums;

namespace Fenvanex.Framework.Net.UI.WPF.Services;


/// <summary>
/// Service de génération de fichiers .msg (Outlook).
/// </summary>
public class OutlookMailMessageService : IMailMessageService
{
    private readonly IAppLogger<OutlookMailMessageService> _logger;

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="logger">Service de journalisation.</param>
    public OutlookMailMessageService(IAppLogger<OutlookMailMessageService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Détecter la présence d'une installation d'outlook réussie. // On vérifie la présence d'une installation Outlook via le registre/COM
    /// </summary>
    public bool IsOutlookInstalled()
    {
        try
        {
            // Only checks that the ProgID is registered; Outlook is not started.
            var type = Type.GetTypeFromProgID("Outlook.Application");
            return type != null;
        }
        catch { return false; }
    }

    /// <summary>
    /// Prépare un fichier .msg dans le répertoire de travail.
    /// </summary>
    /// <param name="mailDirectory">Le répertoire dans lequel sont mis les fichiers 'msg'.</param>
    /// <param name="subject">Le sujet du mail.</param>
    /// <param name="bodyHtml">Corps du message en HTML.</param>
    /// <param name="recipients">Liste des destinataires.</param>
    /// <param name="attachments">Chemins des fichiers à joindre.</param>
    /// <returns>Le chemin du fichier généré ou Null en cas d'erreur.</returns>
    public string? CreateOutlookMailMessage(
        string mailDirectory, 
        string subject, 
        string bodyHtml, 
        IEnumerable<EmailRecipient> recipients, 
        IEnumerable<string> attachments)
    {
        // Every failure path logs and returns null instead of throwing.
        if (string.IsNullOrWhiteSpace(mailDirectory))
    {
        _logger.Warn("Le dossier de destination des mails n'est pas spécifié.");
        return null;
    }

    try 
    {
        if (!Directory.Exists(mailDirectory))
        {
            // CreateDirectory also creates any missing parent folders.
            Directory.CreateDirectory(mailDirectory);
        }
    }
    catch (Exception ex)
    {
        _logger.Error(ex, "Impossible de créer le dossier : " + mailDirectory);
        return null;
    }
        
// On construit le chemin complet du fichier en utilisant le bon séparateur auto
    string tempPath = Path.Combine(mailDirectory, $"{Guid.NewGuid()}.msg");
    // The GUID file name keeps each call from overwriting an earlier mail in the same folder.
    try
    {
        // 1. Configuration de l'expéditeur local
        var sender = new Sender("", "");

        using var message = new Email(sender, subject, true);
        message.BodyHtml = bodyHtml;

        // 2. Ajout des destinataires
        foreach (var recipient in recipients)
        {
            // Recipients without an address are skipped without logging.
            if (!string.IsNullOrWhiteSpace(recipient.Email))
            {
                message.Recipients.AddTo(
                    recipient.Email, 
                    recipient.DisplayName
                    );
            }
        }

        // 3. Ajout des pièces jointes
        if (attachments != null)
        {
            foreach (var filePath in attachments)
            {
                // Missing attachment files are logged and skipped, so the mail is still produced.
                if (File.Exists(filePath))
                {
                    message.Attachments.Add(filePath);
                }
                else
                {
                    _logger.Warn($"Pièce jointe introuvable et ignorée : {filePath}");
                }
            }
        }

        // 4. Sauvegarde du fichier
        message.Save(tempPath);
        
        _logger.Info($"Fichier de mail généré avec succès : {tempPath}");
        return tempPath;
    }
    catch (Exception ex)
    {
        // A partially written file is deleted; errors while deleting are swallowed so null is
        // still returned.
        _logger.Error(ex, "Erreur lors de la génération du fichier .msg");
        // Nettoyage en cas d'échec partiel
        if (File.Exists(tempPath))
            try { File.Delete(tempPath); } catch { }

        return null;
    }
    }

    /// <summary>
    /// Ouvre le fichier .msg avec le logiciel métier installé sur le poste client.
    /// </summary>
    /// <param name="filePath">Le chemin du fichier '.msg'.</param>
    public void OpenMail(string? filePath)
    {
        // A null, empty or missing path is ignored without logging.
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return;

        // UseShellExecute opens the file with the program the system associates with .msg.
        try
        {
            // Lance le programme associé à l'extension .msg (généralement Outlook)
            //Ceci est fait afin d'organiser le mail soit pour l'envoyer si l'utilisateur a une liste mailing
            // ou peut etre jeter l'output aux déchets
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Impossible d'ouvrir le fichier mail : " + filePath);
        }
    }
}
