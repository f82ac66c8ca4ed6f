// Stand-in for DevExpress.XtraReports.UI.ReportDesignTool (not served): holds the report to design
// and gives the designer form (a plain WinForms form, see UserDesigner.cs).
using DevExpress.XtraReports.UserDesigner;

namespace DevExpress.XtraReports.UI
{
    public class ReportDesignTool
    {
        private ReportDesignForm _designRibbonForm;

        public XtraReport Report { get; }

        public ReportDesignTool(XtraReport report)
        {
            Report = report;
        }

        public ReportDesignForm DesignRibbonForm => _designRibbonForm ??= new ReportDesignForm();
    }
}
