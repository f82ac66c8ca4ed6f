namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    /// <summary>
    /// A company's report layout, keyed by company and report type; the list form leaves out the layout data.
    /// </summary>
    public class AppCompanyReportToList
    {
        public int AppCompanyId { get; set; }
        public short ReportType { get; set; }
        public bool IsActive { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
    }

    public class AppCompanyReportToEdit : AppCompanyReportToList
    {
        public byte[] ReportData { get; set; }
    }
}
