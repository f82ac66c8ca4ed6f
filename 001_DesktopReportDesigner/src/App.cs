/*
 * Opens a DevExpress report designer on a layout file named by the first command-line argument,
 * with sample data picked by a document-type number given as the second argument. If a path is
 * given but no file exists there, a default layout for that type is built in code and saved first,
 * so the designer always opens that file. The designer runs on its own STA thread and reaches the
 * WPF dispatcher to close the splash screen and end the application. Default layouts start from
 * CreateBaseReport; each type-specific builder then adds labels through AddLabel and shares the
 * line and totals bands built by AddLignesBand and AddTotauxBand.
 */
#pragma warning disable CS8632
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Providers;
using DevExpress.XtraReports.Security;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;

namespace Desktop.ReportDesigner
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Runs the whole session. It reads the arguments, sets the culture, shows the splash
        /// screen and writes a missing layout file, all on the UI thread. It then hands report
        /// loading and the modal designer to a background thread and returns at once, leaving the
        /// application alive until that thread asks for shutdown.
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            // With explicit shutdown, closing the last WPF window does not end the process,
            // because the designer form is not a WPF window. Every exit path on the designer
            // thread must therefore call Shutdown itself.
            ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            // The path is optional; with no arguments the designer opens an in-memory default
            // report that is not tied to any file.
            string? reportPath = e.Args.Length >= 1 ? e.Args[0] : null;
            // A missing or unparsable second argument falls back to 2. For example, "abc" or no
            // argument gives 2, and "5" gives 5.
            short docTypeShort = e.Args.Length >= 2 && short.TryParse(e.Args[1], out short dt) ? dt : (short)2;

            // The cast does not check the range. A number with no matching member reaches the
            // discard branches of both switches below and gets invoice sample data and the invoice
            // layout.
            var docType = (DocumentType)docTypeShort;
            // This is set globally before any layout is loaded, so scripts in every report opened
            // in this process run under this execution mode.
            DevExpress.XtraReports.Security.ScriptPermissionManager.GlobalInstance = new DevExpress.XtraReports.Security.ScriptPermissionManager(DevExpress.XtraReports.Security.ExecutionMode.Unrestricted);
            var culture = new CultureInfo("fr-FR");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // Makes WPF elements format with the same culture as the thread. OverrideMetadata may
            // only be called once per type in a process, which holds here because OnStartup runs
            // once.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));

            SplashScreen splash = new SplashScreen("splash.png");
            // Passing false stops the splash screen from closing by itself; the designer thread
            // closes it once the designer form exists.
            splash.Show(false);
            // Raises the Startup event before any report work begins.
            base.OnStartup(e);

            // Only a path that names a file which does not yet exist is seeded with a default
            // layout; an existing file is never overwritten.
            if (reportPath != null && !File.Exists(reportPath))
            {
                var defaultReport = CreateDefaultReport(docType);
                // GetFullPath gives a relative name such as "r.repx" a real parent directory.
                // CreateDirectory does nothing if the directory already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(reportPath))!);
                defaultReport.SaveLayoutToXml(reportPath);
            }

            // ReportDesignTool doit tourner dans un thread STA dédié.
            var thread = new Thread(() =>
            {
                try
                {
                    // This is evaluated after the seeding step above, so a path given on the
                    // command line normally counts as existing here, even when it was missing at
                    // launch.
                    bool isExistingFile = reportPath != null && File.Exists(reportPath);

                    XtraReport report;
                    if (isExistingFile)
                    {
                        // A saved layout is loaded without its data. The single-item list then
                        // gives the designer preview one document of the requested type, matching
                        // the shape CreateBaseReport uses.
                        report = XtraReport.FromFile(reportPath!, true);
                        report.DataSource = new List<object> { GetMockDataForType(docType) };
                    }
                    else
                    {
                        // Reached only when no path was given, so the report has no backing file
                        // and saving will prompt for one.
                        report = CreateDefaultReport(docType);
                    }

                    var tool = new DevExpress.XtraReports.UI.ReportDesignTool(report);

                    var designer = tool.DesignRibbonForm;

                    // Commands are addressed by their numeric value. This one is made visible once
                    // the form exists and before the report is opened.
                    designer.DesignMdiController.SetCommandVisibility((ReportCommand)25, CommandVisibility.All);

                    // The splash screen belongs to the UI thread, so it is closed through the
                    // dispatcher with an 800 ms fade. Invoke blocks this thread until that call
                    // has run.
                    Dispatcher.Invoke(() => splash.Close(TimeSpan.FromMilliseconds(800)));

                    // A second command, also given by number, is hidden from every part of the
                    // designer.
                    designer.DesignMdiController.SetCommandVisibility((ReportCommand)7, CommandVisibility.None);

                    // Injecter le FileName et ReportState dans XRDesignPanel AVANT OpenReport,
                    // via l'event DesignPanelLoaded.
                    if (isExistingFile)
                    {
                        // Stores the source path on the report object itself, alongside the panel
                        // settings below.
                        report.Tag = reportPath;
                        // The handler must be attached before OpenReport, which raises
                        // DesignPanelLoaded. Setting FileName makes the panel's save target the
                        // same file. Marking the state Saved starts the session as unmodified, so
                        // closing without edits does not prompt to save.
                        designer.DesignMdiController.DesignPanelLoaded += (s, e) =>
                        {
                            if (s is XRDesignPanel panel && isExistingFile)
                            {
                                panel.FileName = reportPath;
                                panel.ReportState = ReportState.Saved;
                            }
                        };
                    }

                    // OpenReport DOIT être appelé AVANT ShowDialog.
                    designer.OpenReport(report);

                    // Blocks this thread until the user closes the designer form; the code after
                    // it runs only once the form is closed.
                    designer.ShowDialog();
                    
                    // Une fois le designer fermé (l'utilisateur clique sur la 'croix' ou Enregistrer),
                    // on demande explicitement à l'application de se terminer.
                    Dispatcher.Invoke(() => Shutdown());
                }
                catch (Exception ex)
                {
                    // Any failure while loading or showing the report is reported on the UI
                    // thread, which then shuts down. Without this, explicit shutdown mode would
                    // leave a process with no window, and possibly the splash screen still open if
                    // the failure came before it was closed.
                    Dispatcher.Invoke(() =>
                    {
                        System.Windows.MessageBox.Show("Erreur : " + ex.Message);
                        Shutdown();
                    });
                }
            });
            // The apartment state must be set before Start; changing it afterwards is not allowed.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Maps each document type to the provider whose object fills the preview. The quote types
        /// share one provider, the three reminder levels share another, and any other value falls
        /// back to invoice data.
        /// </summary>
        private static object GetMockDataForType(DocumentType docType) => docType switch
        {
            DocumentType.Facture => FactureMockProvider.GetMockData(),
            DocumentType.Devis => DevisMockProvider.GetMockData(),
            DocumentType.DevisSansPrix => DevisMockProvider.GetMockData(),
            DocumentType.Avoir => AvoirMockProvider.GetMockData(),
            DocumentType.Relance1 => RelanceMockProvider.GetMockData(),
            DocumentType.Relance2 => RelanceMockProvider.GetMockData(),
            DocumentType.Relance3 => RelanceMockProvider.GetMockData(),
            DocumentType.Contrat => ContratMockProvider.GetMockData(),
            DocumentType.Intervention => InterventionMockProvider.GetMockData(),
            DocumentType.InterventionParatonnerre => InterventionParatonnerreMockProvider.GetMockData(),
            _ => FactureMockProvider.GetMockData(),
        };

        /// <summary>
        /// Each branch casts the object from GetMockDataForType to the model its builder needs.
        /// This works only because both switches pair the same types, including the shared discard
        /// branch that uses invoice data and the invoice builder.
        /// </summary>
        private static XtraReport CreateDefaultReport(DocumentType docType) => docType switch
        {
            DocumentType.Facture => CreateFactureReport((DRADETO.ERP.Shared.Model.ToPrint.FactureToPrint)GetMockDataForType(docType)),
            DocumentType.Devis => CreateDevisReport((DRADETO.ERP.Shared.Model.ToPrint.DevisToPrint)GetMockDataForType(docType)),
            DocumentType.DevisSansPrix => CreateDevisReport((DRADETO.ERP.Shared.Model.ToPrint.DevisToPrint)GetMockDataForType(docType)),
            DocumentType.Avoir => CreateAvoirReport((DRADETO.ERP.Shared.Model.ToPrint.AvoirToPrint)GetMockDataForType(docType)),
            DocumentType.Relance1 => CreateRelanceReport((DRADETO.ERP.Shared.Model.ToPrint.RelanceToPrint)GetMockDataForType(docType)),
            DocumentType.Relance2 => CreateRelanceReport((DRADETO.ERP.Shared.Model.ToPrint.RelanceToPrint)GetMockDataForType(docType)),
            DocumentType.Relance3 => CreateRelanceReport((DRADETO.ERP.Shared.Model.ToPrint.RelanceToPrint)GetMockDataForType(docType)),
            DocumentType.Contrat => CreateContratReport((DRADETO.ERP.Shared.Model.ToPrint.ContratToPrint)GetMockDataForType(docType)),
            DocumentType.Intervention => CreateInterventionReport((DRADETO.ERP.Shared.Model.ToPrint.InterventionToPrint)GetMockDataForType(docType)),
            DocumentType.InterventionParatonnerre => CreateParatonnerreReport((DRADETO.ERP.Shared.Model.ToPrint.InterventionParatonnerreToPrint)GetMockDataForType(docType)),
            _ => CreateFactureReport((DRADETO.ERP.Shared.Model.ToPrint.FactureToPrint)GetMockDataForType(docType)),
        };

        public static XtraReport CreateFactureReport(DRADETO.ERP.Shared.Model.ToPrint.FactureToPrint data)
        {
            // The base report already holds a 160-high header and a detail band. The GetOrAddBand
            // call below reuses that header instead of adding a second one.
            var report = CreateBaseReport(data);
            report.DisplayName = "Facture_" + data.NumeroDocument;

            var header = GetOrAddBand<ReportHeaderBand>(report);
            AddLabel(header, "Facture N°", 400, 10, 200, 20, bold: true, fontSize: 10);
            AddLabel(header, "[NumeroDocument]", 400, 30, 200, 20, bold: true, fontSize: 16, binding: true);
            AddLabel(header, "[Date]", 400, 55, 200, 16, binding: true);
            AddLabel(header, "[Emetteur.RaisonSociale]", 20, 10, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Emetteur.AdresseComplete]", 20, 30, 250, 40, binding: true, multiline: true);
            AddLabel(header, "[Emetteur.VatNumber]", 20, 75, 250, 16, binding: true);
            AddLabel(header, "[Emetteur.NumeroRCS]", 20, 91, 250, 16, binding: true);
            AddLabel(header, "[Client.RaisonSociale]", 400, 80, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Client.AdresseComplete]", 400, 98, 250, 40, binding: true, multiline: true);

            // Footer - Mentions légales
            var facFooter = GetOrAddBand<ReportFooterBand>(report);
            AddLabel(facFooter, "[PenalitesRetard]", 0, 5, 760, 16, fontSize: 7, binding: true);
            AddLabel(facFooter, "[IndemniteRecouvrement]", 0, 21, 760, 16, fontSize: 7, binding: true);
            AddLabel(facFooter, "[EscompteSiPaiementAnticipe]", 0, 37, 760, 16, fontSize: 7, binding: true);
            
            // Passes the report's single-item list, so the "Lignes" member is resolved on the
            // invoice object itself.
            AddLignesBand(report, report.DataSource);
            AddTotauxBand(report);
            return report;
        }

        public static XtraReport CreateDevisReport(DRADETO.ERP.Shared.Model.ToPrint.DevisToPrint data)
        {
            var report = CreateBaseReport(data);
            report.DisplayName = "Devis_" + data.NumeroDocument;

            var header = GetOrAddBand<ReportHeaderBand>(report);
            AddLabel(header, "DEVIS N°", 400, 10, 200, 20, bold: true, fontSize: 10);
            AddLabel(header, "[NumeroDocument]", 400, 30, 200, 20, bold: true, fontSize: 16, binding: true);
            AddLabel(header, "[Date]", 400, 55, 200, 16, binding: true);
            AddLabel(header, "[Client.RaisonSociale]", 400, 80, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Client.AdresseComplete]", 400, 98, 250, 40, binding: true, multiline: true);
            AddLabel(header, "[Emetteur.RaisonSociale]", 20, 10, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Emetteur.AdresseComplete]", 20, 30, 250, 40, binding: true, multiline: true);

            // Totals are added before the acceptance text, so GetOrAddBand on the next lines
            // returns the footer AddTotauxBand created and already enlarged.
            AddLignesBand(report, report.DataSource);
            AddTotauxBand(report);

            var footer = GetOrAddBand<ReportFooterBand>(report);
            // The label is placed at a fixed y of 20 inside that footer, whatever height the
            // totals gave the band.
            AddLabel(footer, "[MentionAcceptation]", 0, 20, 760, 30, binding: true);
            return report;
        }

        public static XtraReport CreateAvoirReport(DRADETO.ERP.Shared.Model.ToPrint.AvoirToPrint data)
        {
            var report = CreateBaseReport(data);
            report.DisplayName = "Avoir_" + data.NumeroDocument;

            var header = GetOrAddBand<ReportHeaderBand>(report);
            AddLabel(header, "AVOIR N°", 400, 10, 200, 20, bold: true, fontSize: 10);
            AddLabel(header, "[NumeroDocument]", 400, 30, 200, 20, bold: true, fontSize: 16, binding: true);
            AddLabel(header, "[Date]", 400, 55, 200, 16, binding: true);
            // This mixes fixed text with a field, so AddLabel stores it as label text with an
            // embedded field rather than as an expression binding.
            AddLabel(header, "Réf. facture origine : [NumeroFactureOrigine]", 400, 75, 300, 16, fontSize: 8, binding: true);
            AddLabel(header, "[Client.RaisonSociale]", 400, 100, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Emetteur.RaisonSociale]", 20, 10, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Emetteur.AdresseComplete]", 20, 30, 250, 40, binding: true, multiline: true);

            AddLignesBand(report, report.DataSource);
            AddTotauxBand(report);
            return report;
        }

        public static XtraReport CreateContratReport(DRADETO.ERP.Shared.Model.ToPrint.ContratToPrint data)
        {
            var report = CreateBaseReport(data);
            report.DisplayName = "Contrat_" + data.NumeroDocument;

            var header = GetOrAddBand<ReportHeaderBand>(report);
            AddLabel(header, "CONTRAT N°", 400, 10, 200, 20, bold: true, fontSize: 10);
            AddLabel(header, "[NumeroDocument]", 400, 30, 200, 20, bold: true, fontSize: 16, binding: true);
            AddLabel(header, "[Date]", 400, 55, 200, 16, binding: true);
            AddLabel(header, "[Emetteur.RaisonSociale]", 20, 10, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Client.RaisonSociale]", 400, 80, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Objet]", 20, 130, 740, 20, bold: true, binding: true);

            // Clauses — DetailReportBand imbriqué sur Clauses
            var clausesBand = new DetailReportBand { DataSource = report.DataSource, DataMember = "Clauses" };
            var clausesDetail = new DetailBand { HeightF = 60 };
            AddLabel(clausesDetail, "Article [NumeroArticle] – [TitreArticle]", 0, 2, 760, 18, bold: true, binding: true);
            // CanGrow and WordWrap are turned on through multiline, so long clause text can make
            // the 60-high row grow instead of being cut off.
            AddLabel(clausesDetail, "[ContenuArticle]", 0, 22, 760, 35, fontSize: 8, binding: true, multiline: true);
            clausesBand.Bands.Add(clausesDetail);
            report.Bands.Add(clausesBand);

            // Signatures
            var footer = GetOrAddBand<ReportFooterBand>(report);
            AddLabel(footer, "[MentionSignatureEmetteur]", 0, 10, 360, 50, fontSize: 8, binding: true);
            AddLabel(footer, "[MentionSignatureClient]", 380, 10, 360, 50, fontSize: 8, binding: true);
            return report;
        }

        public static XtraReport CreateRelanceReport(DRADETO.ERP.Shared.Model.ToPrint.RelanceToPrint data)
        {
            var report = CreateBaseReport(data);
            report.DisplayName = "Relance_" + data.NumeroDocument;

            var header = GetOrAddBand<ReportHeaderBand>(report);
            // Reminders show no fixed title; the bound level text takes the title position, moved
            // left to x 300 and made wider than on the other documents.
            AddLabel(header, "[NiveauRelance]", 300, 10, 350, 24, bold: true, fontSize: 14, binding: true);
            AddLabel(header, "[Date]", 300, 40, 350, 16, binding: true);
            AddLabel(header, "[Emetteur.RaisonSociale]", 20, 10, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Client.RaisonSociale]", 300, 65, 350, 18, bold: true, binding: true);
            AddLabel(header, "[Client.AdresseComplete]", 300, 85, 350, 40, binding: true, multiline: true);
            AddLabel(header, "[TexteIntroductif]", 20, 140, 760, 30, binding: true, multiline: true);

            // FacturesImpayées — DetailReportBand imbriqué sur FacturesImpayees
            var facturesBand = new DetailReportBand { DataSource = report.DataSource, DataMember = "FacturesImpayees" };
            var facDetail = new DetailBand { HeightF = 20 };
            AddLabel(facDetail, "[NumeroFacture]", 0, 2, 150, 16, binding: true);
            AddLabel(facDetail, "[DateEcheance]", 160, 2, 120, 16, binding: true);
            // Because the text ends with " jours" instead of "]", AddLabel treats it as text with
            // an embedded field.
            AddLabel(facDetail, "[JoursRetard] jours", 290, 2, 100, 16, binding: true);
            AddLabel(facDetail, "[MontantDu]", 400, 2, 120, 16, binding: true);
            facturesBand.Bands.Add(facDetail);
            report.Bands.Add(facturesBand);

            var footer = GetOrAddBand<ReportFooterBand>(report);
            // Reminders get no totals band, so this footer is newly created here and holds only
            // the closing text and the legal lines.
            AddLabel(footer, "[TexteConclusion]", 0, 5, 760, 30, binding: true, multiline: true);
            AddLabel(footer, "[MentionsLegales]", 0, 50, 760, 16, binding: true, fontSize: 7);
            return report;
        }

        public static XtraReport CreateInterventionReport(DRADETO.ERP.Shared.Model.ToPrint.InterventionToPrint data)
        {
            var report = CreateBaseReport(data);
            // The display name uses the Id, unlike the other documents, which use NumeroDocument.
            report.DisplayName = $"Rapport_Intervention_{data.Id}";

            var header = GetOrAddBand<ReportHeaderBand>(report);
            // The lowest header label reaches y 290 + 60 = 350, far past the base height of 160,
            // so the header is enlarged to 400 to contain it.
            header.HeightF = 400;
            AddLabel(header, "RAPPORT D'INTERVENTION N°", 400, 10, 250, 20, bold: true, fontSize: 10);
            AddLabel(header, "[NumeroDocument]", 400, 30, 200, 20, bold: true, fontSize: 16, binding: true);
            AddLabel(header, "Date : [Date]", 400, 55, 200, 16, binding: true);

            AddLabel(header, "[Emetteur.RaisonSociale]", 20, 10, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Emetteur.AdresseComplete]", 20, 30, 250, 40, binding: true, multiline: true);

            AddLabel(header, "[Client.RaisonSociale]", 400, 80, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Client.AdresseComplete]", 400, 98, 250, 40, binding: true, multiline: true);

            AddLabel(header, "Détails Techniques :", 20, 90, 200, 18, bold: true);
            AddLabel(header, "Temps passé (min) : [Temps_Passe]", 20, 110, 200, 16, binding: true);
            AddLabel(header, "Kilométrage (km) : [Kilometrage]", 20, 130, 200, 16, binding: true);

            AddLabel(header, "Observations :", 20, 170, 200, 18, bold: true);
            AddLabel(header, "[Observations]", 20, 190, 700, 60, binding: true, multiline: true);

            AddLabel(header, "À faire :", 20, 270, 200, 18, bold: true);
            AddLabel(header, "[A_Faire]", 20, 290, 700, 60, binding: true, multiline: true);

            // This report has no line, totals or footer bands; everything is printed from the
            // header once for the single data item.
            return report;
        }

        public static XtraReport CreateParatonnerreReport(DRADETO.ERP.Shared.Model.ToPrint.InterventionParatonnerreToPrint data)
        {
            var report = CreateBaseReport(data);
            // The layout matches CreateInterventionReport position for position; only the title,
            // the display name prefix and the model type differ.
            report.DisplayName = $"Rapport_Paratonnerre_{data.Id}";

            var header = GetOrAddBand<ReportHeaderBand>(report);
            // Enlarged for the same reason as the intervention header: the last label ends at y
            // 350.
            header.HeightF = 400;
            AddLabel(header, "FICHE PARATONNERRE N°", 400, 10, 250, 20, bold: true, fontSize: 10);
            AddLabel(header, "[NumeroDocument]", 400, 30, 200, 20, bold: true, fontSize: 16, binding: true);
            AddLabel(header, "Date : [Date]", 400, 55, 200, 16, binding: true);

            AddLabel(header, "[Emetteur.RaisonSociale]", 20, 10, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Emetteur.AdresseComplete]", 20, 30, 250, 40, binding: true, multiline: true);

            AddLabel(header, "[Client.RaisonSociale]", 400, 80, 250, 18, bold: true, binding: true);
            AddLabel(header, "[Client.AdresseComplete]", 400, 98, 250, 40, binding: true, multiline: true);

            AddLabel(header, "Détails Techniques :", 20, 90, 200, 18, bold: true);
            AddLabel(header, "Temps passé (min) : [Temps_Passe]", 20, 110, 200, 16, binding: true);
            AddLabel(header, "Kilométrage (km) : [Kilometrage]", 20, 130, 200, 16, binding: true);

            AddLabel(header, "Observations :", 20, 170, 200, 18, bold: true);
            AddLabel(header, "[Observations]", 20, 190, 700, 60, binding: true, multiline: true);

            AddLabel(header, "À faire :", 20, 270, 200, 18, bold: true);
            AddLabel(header, "[A_Faire]", 20, 290, 700, 60, binding: true, multiline: true);

            return report;
        }

        // --- Helpers ---

        private static XtraReport CreateBaseReport(DRADETO.ERP.Shared.Model.ToPrint.DocumentPrintBase data)
        {
            // Every default report starts from a one-item list holding the document, so the report
            // prints once and nested bands resolve their DataMember on that object. The margins
            // are 40 on each side, in the report's units.
            var report = new XtraReport
            {
                DataSource = new List<object> { data },
                Margins = new Margins(40, 40, 40, 40)
            };

            // The 160-high header is the band the type-specific builders fetch through
            // GetOrAddBand and fill with their labels.
            var headerBand = new ReportHeaderBand { HeightF = 160 };
            var detailBand = new DetailBand { HeightF = 20 }; // Obligatoire pour le rendu
            report.Bands.AddRange(new Band[] { headerBand, detailBand });

            return report;
        }

        /// <summary>
        /// Returns the first band of the requested type, or adds a new one. This lets builders and
        /// AddTotauxBand share a single header and footer whatever order they are called in.
        /// </summary>
        private static TBand GetOrAddBand<TBand>(XtraReport report) where TBand : Band, new()
        {
            // OfType also matches subclasses of TBand, so a derived band already in the collection
            // would be returned as well.
            var existing = report.Bands.OfType<TBand>().FirstOrDefault();
            if (existing != null) return existing;
            var band = new TBand();
            report.Bands.Add(band);
            return band;
        }

        private static void AddLignesBand(XtraReport report, object dataSource)
        {
            // Items of the document's Lignes collection repeat in one 20-high row each, with
            // columns laid out left to right from x 0 to x 680.
            var lignesBand = new DetailReportBand { DataSource = dataSource, DataMember = "Lignes" };
            var detail = new DetailBand { HeightF = 20 };

            AddLabel(detail, "[NumeroLigne]", 0, 2, 30, 16, fontSize: 8, binding: true);
            AddLabel(detail, "[ReferenceProduit]", 35, 2, 90, 16, fontSize: 8, binding: true);
            AddLabel(detail, "[Designation]", 130, 2, 260, 16, fontSize: 8, binding: true);
            AddLabel(detail, "[Quantite]", 395, 2, 50, 16, fontSize: 8, binding: true);
            AddLabel(detail, "[PrixUnitaireHT]", 450, 2, 80, 16, fontSize: 8, binding: true);
            // The text ends with " %" rather than "]", so AddLabel stores it as label text with an
            // embedded field rather than binding it.
            AddLabel(detail, "[TauxTva] %", 535, 2, 50, 16, fontSize: 8, binding: true);
            AddLabel(detail, "[MontantHT]", 590, 2, 90, 16, fontSize: 8, binding: true);
            lignesBand.Bands.Add(detail);
            report.Bands.Add(lignesBand);
        }

        private static void AddTotauxBand(XtraReport report)
        {
            // Appends six label/value rows to the shared footer, below whatever it already holds
            // according to its current height.
            var footer = GetOrAddBand<ReportFooterBand>(report);
            // The height is truncated to an int. For example, with HeightF 0 the rows sit at y 0,
            // 17, 34, 51, 68 and 88 and the band becomes 110 high. With HeightF 52.7 they start at
            // 52 and the band becomes 162 high.
            int baseY = footer.HeightF > 0 ? (int)footer.HeightF : 0;
            AddLabel(footer, "Total HT Brut :", 500, baseY, 150, 16);
            AddLabel(footer, "[TotalHTAvantRemise]", 655, baseY, 90, 16, binding: true);
            AddLabel(footer, "Remise :", 500, baseY + 17, 150, 16);
            AddLabel(footer, "[RemiseGlobaleMontant]", 655, baseY + 17, 90, 16, binding: true);
            AddLabel(footer, "Total HT Net :", 500, baseY + 34, 150, 16, bold: true);
            AddLabel(footer, "[TotalHT]", 655, baseY + 34, 90, 16, bold: true, binding: true);
            AddLabel(footer, "TVA :", 500, baseY + 51, 150, 16);
            AddLabel(footer, "[TotalTVA]", 655, baseY + 51, 90, 16, binding: true);
            // The last two rows are 18 high instead of 16, which is why their offsets step by 20
            // (68 to 88) and the final height adds 110.
            AddLabel(footer, "Total TTC :", 500, baseY + 68, 150, 18, bold: true);
            AddLabel(footer, "[TotalTTC]", 655, baseY + 68, 90, 18, bold: true, binding: true);
            AddLabel(footer, "Net à payer :", 500, baseY + 88, 150, 18, bold: true);
            AddLabel(footer, "[NetAPayer]", 655, baseY + 88, 90, 18, bold: true, binding: true);
            // Agrandir la bande pour couvrir les nouveaux éléments
            footer.HeightF = baseY + 110;
        }

        /// <summary>
        /// Every label uses Calibri at the given size. Coordinates and sizes are taken as given,
        /// with no check that the label fits inside its band.
        /// </summary>
        private static void AddLabel(Band band, string textOrExpr, float x, float y, float w, float h,
            bool bold = false, float fontSize = 9, bool binding = false, bool multiline = false)
        {
            // CanGrow and WordWrap both follow multiline, so single-line labels keep their fixed
            // height and cut off longer text.
            var label = new XRLabel
            {
                LocationF = new PointF(x, y),
                WidthF = w,
                HeightF = h,
                Font = new System.Drawing.Font("Calibri", fontSize, bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular),
                CanGrow = multiline,
                WordWrap = multiline
            };

            // Un champ seul est lié par expression ; un texte mêlant libellé et champs passe par les champs incorporés.
            if (binding && textOrExpr.StartsWith("[") && textOrExpr.EndsWith("]") && textOrExpr.IndexOf('[', 1) < 0)
                label.ExpressionBindings.Add(new DevExpress.XtraReports.UI.ExpressionBinding("BeforePrint", "Text", textOrExpr));
            else
                label.Text = textOrExpr;

            // The label becomes part of the band's controls and is saved with the layout by
            // SaveLayoutToXml.
            band.Controls.Add(label);
        }
    }
}
