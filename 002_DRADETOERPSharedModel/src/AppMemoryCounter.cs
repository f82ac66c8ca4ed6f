/*
 * Defines two plain records for document numbering. AppNumbering holds a scheme's format, document
 * type, reset mode and fiscal-year start month. AppCounter stores a current value with a numbering
 * id, year and month.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;


namespace DRADETO.ERP.Shared.Model
{


    public class AppNumbering 
    {
        public int  Id { get; set; }
        public string Title { get; set; }
        public short? DocumentType { get; set; }
        public CounterInitialisationMode? CounterInitialisationMode { get; set; }
        public string NumberFormat { get; set; }
        public int? FiscalYearStartMonth { get; set; }
        public bool? IsActive { get; set; }
        public int? AppCompanyId { get; set; }
    }

    public class AppCounter
    {
        public int Id { get; set; }
        public int? NumberingId { get; set; }
        public int? Year { get; set; }
        public int? Month { get; set; }
        public int? CounterValue { get; set; }
    }
}
