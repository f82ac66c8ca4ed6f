/*
 * Gives every screen, action and state of the desktop ERP a named icon string, so views refer to
 * an icon through a constant rather than a literal. The class holds only public const fields,
 * grouped by area: index screens, generic actions, navigation, clients and intervention states. It
 * has no methods and no state. Several constants share the same string, so changing one constant's
 * value does not change its twins. Because the fields are const, their values are copied into each
 * compiled caller, so code in another assembly sees a new value only after it is rebuilt.
 */
namespace DRADETO.ERP.UI.Desktop;

public static class ErpIcons
{
    //
    // Index
    //
    public  const string Logout                 = "Logout";
    public  const string Login                  = "Login";
    /// <summary>
    /// Cancel holds "Close", the same string as EntityActive_IsNotActive, so both show one icon
    /// until one of them is changed.
    /// </summary>
    public  const string Cancel                 = "Close";

    public  const string Dashboard              = "MonitorDashboard";

    public  const string Settings               = "DatabaseSettingsOutline";

    public  const string Users                  = "AccountOutline";
    public  const string UserForm               = "AccountEditOutline";
    public  const string UserGroups             = "AccountGroupOutline";
    /// <summary>
    /// UserGroupForm, CompanyForm and Edit all hold "Pencil". To change one of them alone, give it
    /// its own string rather than editing the shared value in three places.
    /// </summary>
    public  const string UserGroupForm          = "Pencil";

    public  const string Companies              = "Domain";
    public  const string CompanyForm            = "Pencil";

    public  const string Sites                  = "MapMarkerCheckOutline";

    public  const string Contacts               = "AccountGroup";
    public  const string Contact                = "Account";

    /// <summary>
    /// Cadrans shares "ClockOutline" with EtatIntervention_AFaire, so the two look alike wherever
    /// both appear.
    /// </summary>
    public  const string Cadrans                = "ClockOutline";
    public  const string Cloches                = "Bell";
    public  const string Paratonnerres          = "LightningBolt";
    public  const string ParatonnerreDescentes  = "CurrentAc";

    public  const string Contrats               = "BriefcaseCheckOutline";
    public  const string Horlogerie             = "Church";
    public  const string Contrat                = "FileOutline";
    public  const string NoCE                   = "SlashForward";

    public  const string Depannage              = "HammerWrench";
    public  const string Travaux                = "ChurchOutline";
    public  const string Interventions          = "Wrench";
    public  const string InterventionsForUser   = "AccountWrench";
    public  const string InterventionPlanning   = "CalendarClock";
    public  const string InterventionCalendar   = "CalendarAccount";

    //
    // Generic
    //
    public const string Refresh         = "Refresh";
    public const string Add             = "PencilPlusOutline";
    public const string Edit            = "Pencil";
    public const string Delete          = "DeleteAlertOutline";
    public const string Confirm         = "ProgressQuestion";
    public const string Select          = "FileFind";
    /// <summary>
    /// SetDefault and Contact_ParDefaut both hold "Pin", so a contact's default marker matches the
    /// generic set-default action.
    /// </summary>
    public const string SetDefault      = "Pin";
    public const string Indent          = "FormatIndentIncrease";
    public const string Outdent         = "FormatIndentDecrease";
    public const string Download        = "DownloadOutline";
    public const string Import          = "FolderOpenOutline";
    public const string Wallet          = "WalletOutline";
    public const string FilePdf         = "FilePdfBox";
    public const string Email           = "EmailOutline";
    public const string Copy            = "ContentCopy";
    public const string Refund          = "CashRefund";
    public const string Sigma           = "Sigma";
    public const string CashPlus        = "CashPlus";
    public const string CashCheck       = "CashCheck";
    public const string CashSync        = "CashSync";
    public const string Calculator      = "Calculator";
    public const string Csv             = "FileTableOutline";

    /// <summary>
    /// These two values form a pair for an entity's active flag: a bold check when active, and the
    /// same "Close" string as Cancel when not.
    /// </summary>
    public const string EntityActive_IsActive        = "CheckBold";
    public const string EntityActive_IsNotActive     = "Close";

    public const string Contact_ParDefaut     = "Pin";
    public const string Contact_Clefs         = "KeyChainVariant";

    //
    // Navigation
    //
    public  const string Up             = "ArrowUpBold";
    public  const string Down           = "ArrowDownBold";
    public  const string Duplicate      = "ContentDuplicate";
    public  const string Files          = "File";

    public  const string Factures        = "InvoiceTextArrowRight";
    public  const string FactureAcompte = "InvoiceTextArrowRightOutline";


    public  const string Devis          = "FileAccountOutline";
    public  const string Reglements     = "CashMultiple";

    public const string ExportCompta    = "FileExportOutline";

    public  const string Catalog        = "TagOutline";
    public  const string Business       = "BriefcaseOutline";

    public const string Document        = "FileDocumentOutline";

    public const string ArrowUp          = "ArrowUp";
    public const string ArrowDown        = "ArrowDown";
    public const string ArrowToTop       = "ChevronDoubleUp";
    public const string ArrowToBottom    = "ChevronDoubleDown";

    //
    // Client
    //
    public  const string Clients        = "AccountMultipleOutline";
    /// <summary>
    /// ClientForm holds "AccountEditOutline", the same string as UserForm, so the client and user
    /// edit screens share one icon.
    /// </summary>
    public  const string ClientForm     = "AccountEditOutline";

    public  const string Tva              = "TicketPercentOutline";
    public  const string Technicien       = "AccountHardHat";

    //
    // Intervention Etat (Planification + Visite)
    //
    public const string EtatIntervention_NonPlanifie = "CalendarRemove";
    public const string EtatIntervention_EnRetard    = "AlertOutline";
    public const string EtatIntervention_AFaire      = "ClockOutline";
    public const string EtatIntervention_AFinir      = "ClipboardClockOutline";
    public const string EtatIntervention_Planifie    = "Calendar";
    public const string EtatIntervention_Termine     = "CheckCircleOutline";
}
