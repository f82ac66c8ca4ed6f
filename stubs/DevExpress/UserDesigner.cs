// Stand-in for DevExpress.XtraReports.UserDesigner (not served): a plain WinForms designer form.
// It shows the report's bands and labels in a tree, edits the selected one in a property grid and
// saves the layout (XtraReport.SaveLayoutToXml) to the panel's file. The vendor's visual designer
// (drag and drop on the page, ribbon, preview) is not rebuilt.
using System.Windows.Forms;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
    /// <summary>Commandes du concepteur, désignées par leur numéro par l'appelant.</summary>
    public enum ReportCommand
    {
    }

    public enum CommandVisibility
    {
        None = 0,
        All = 7
    }

    /// <summary>État du rapport ouvert : Saved quand il correspond à son fichier.</summary>
    public enum ReportState
    {
        None = 0,
        Changed = 1,
        Saved = 2
    }

    public class XRDesignMdiController
    {
        /// <summary>Visibilité demandée par commande ; le formulaire stand-in n'a pas de barre de
        /// commandes, elle est seulement gardée.</summary>
        public Dictionary<ReportCommand, CommandVisibility> CommandVisibilities { get; } = new();

        public event EventHandler DesignPanelLoaded;

        public void SetCommandVisibility(ReportCommand command, CommandVisibility visibility)
        {
            CommandVisibilities[command] = visibility;
        }

        internal void OnDesignPanelLoaded(XRDesignPanel panel) => DesignPanelLoaded?.Invoke(panel, EventArgs.Empty);
    }

    public class XRDesignPanel : UserControl
    {
        private readonly TreeView _tree = new() { Dock = DockStyle.Left, Width = 320 };
        private readonly PropertyGrid _grid = new() { Dock = DockStyle.Fill };

        public XtraReport Report { get; }

        public string FileName { get; set; }

        public ReportState ReportState { get; set; }

        public XRDesignPanel(XtraReport report)
        {
            Report = report;
            Dock = DockStyle.Fill;
            Controls.Add(_grid);
            Controls.Add(_tree);

            var root = _tree.Nodes.Add(report.ToString());
            root.Tag = report;
            foreach (var band in report.Bands)
                root.Nodes.Add(BandNode(band));
            root.ExpandAll();

            _tree.AfterSelect += (s, e) => _grid.SelectedObject = e.Node?.Tag;
            _grid.PropertyValueChanged += (s, e) => ReportState = ReportState.Changed;
        }

        private static TreeNode BandNode(Band band)
        {
            var node = new TreeNode(band.ToString()) { Tag = band };
            foreach (var label in band.Controls)
            {
                var labelNode = node.Nodes.Add(label.ToString());
                labelNode.Tag = label;
                foreach (var binding in label.ExpressionBindings)
                    labelNode.Nodes.Add(new TreeNode($"{binding.PropertyName} = {binding.Expression}") { Tag = binding });
            }
            if (band is DetailReportBand detailReport)
                foreach (var child in detailReport.Bands)
                    node.Nodes.Add(BandNode(child));
            return node;
        }

        /// <summary>Enregistre la mise en page dans FileName (demandé à l'utilisateur s'il manque).</summary>
        public bool SaveReport()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                using var dialog = new SaveFileDialog { Filter = "Mise en page XML (*.xml)|*.xml|Tous les fichiers (*.*)|*.*" };
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return false;
                FileName = dialog.FileName;
            }
            Report.SaveLayoutToXml(FileName);
            ReportState = ReportState.Saved;
            return true;
        }
    }

    public class ReportDesignForm : Form
    {
        private readonly Button _save = new() { Text = "Enregistrer", Dock = DockStyle.Top, Enabled = false };
        private XRDesignPanel _panel;

        public XRDesignMdiController DesignMdiController { get; } = new();

        public ReportDesignForm()
        {
            Text = "Concepteur de rapports";
            Width = 1000;
            Height = 700;
            Controls.Add(_save);
            _save.Click += (s, e) => _panel?.SaveReport();
        }

        public void OpenReport(XtraReport report)
        {
            if (_panel != null)
                Controls.Remove(_panel);
            _panel = new XRDesignPanel(report);
            Controls.Add(_panel);
            _panel.BringToFront();
            _save.Enabled = true;
            Text = "Concepteur de rapports - " + report;
            DesignMdiController.OnDesignPanelLoaded(_panel);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_panel?.ReportState == ReportState.Changed)
            {
                var answer = MessageBox.Show(this, "Enregistrer les modifications du rapport ?", Text, MessageBoxButtons.YesNoCancel);
                if (answer == DialogResult.Cancel || (answer == DialogResult.Yes && !_panel.SaveReport()))
                    e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
