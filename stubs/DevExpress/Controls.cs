// Stand-in for the DevExpress XtraReports bands, label and expression binding (not served):
// a plain object model with the members 001 App.cs sets; it is written to and read from XML by XtraReport.
using System.Drawing;

namespace DevExpress.XtraReports.UI
{
    public abstract class Band
    {
        public float HeightF { get; set; }

        public List<XRLabel> Controls { get; } = new();

        public override string ToString() => GetType().Name;
    }

    public class ReportHeaderBand : Band { }

    public class ReportFooterBand : Band { }

    public class DetailBand : Band { }

    /// <summary>Bande de détail imbriquée sur une liste (DataMember) de la source de données.</summary>
    public class DetailReportBand : Band
    {
        public object DataSource { get; set; }

        public string DataMember { get; set; }

        public List<Band> Bands { get; } = new();

        public override string ToString() => $"{GetType().Name} [{DataMember}]";
    }

    public class XRLabel
    {
        public PointF LocationF { get; set; }

        public float WidthF { get; set; }

        public float HeightF { get; set; }

        public Font Font { get; set; }

        public bool CanGrow { get; set; }

        public bool WordWrap { get; set; }

        public string Text { get; set; }

        public List<ExpressionBinding> ExpressionBindings { get; } = new();

        public override string ToString() => ExpressionBindings.Count > 0 ? ExpressionBindings[0].Expression : Text;
    }

    /// <summary>Lie une propriété d'un contrôle (PropertyName) à une expression, évaluée à l'événement EventName.</summary>
    public class ExpressionBinding
    {
        public string EventName { get; set; }

        public string PropertyName { get; set; }

        public string Expression { get; set; }

        public ExpressionBinding(string eventName, string propertyName, string expression)
        {
            EventName = eventName;
            PropertyName = propertyName;
            Expression = expression;
        }
    }
}
