// Stand-in for DevExpress.XtraReports.UI.XtraReport (not served): the report object model
// (data source, margins, bands) and its layout kept as XML (SaveLayoutToXml / FromFile).
// The report is not rendered: only its layout is written and read back.
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Xml.Linq;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public object DataSource { get; set; }

        public string DisplayName { get; set; }

        public Margins Margins { get; set; } = new Margins();

        public object Tag { get; set; }

        public List<Band> Bands { get; } = new();

        public override string ToString() => DisplayName ?? nameof(XtraReport);

        /// <summary>Écrit la mise en page (bandes, libellés, liaisons) dans un fichier XML.</summary>
        public void SaveLayoutToXml(string fileName)
        {
            // Only DisplayName, the four margins and the band tree with its labels are written, so
            // Tag is lost on a round trip; a DevExpress layout holds far more of the report, such
            // as page settings and styles.
            var root = new XElement(nameof(XtraReport),
                new XAttribute(nameof(DisplayName), DisplayName ?? string.Empty),
                new XAttribute(nameof(Margins), string.Join(",", Margins.Left, Margins.Right, Margins.Top, Margins.Bottom)),
                Bands.Select(WriteBand));
            new XDocument(root).Save(fileName);
        }

        /// <summary>Relit une mise en page écrite par SaveLayoutToXml. La source de données n'est pas
        /// dans le fichier : l'appelant la redonne. Le stand-in garde tout l'état dans la mise en page,
        /// loadState n'a donc rien de plus à restaurer.</summary>
        public static XtraReport FromFile(string path, bool loadState)
        {
            var root = XDocument.Load(path).Root;
            if (root == null || root.Name != nameof(XtraReport))
                throw new FormatException($"'{path}' n'est pas une mise en page de rapport.");

            var report = new XtraReport { DisplayName = (string)root.Attribute(nameof(DisplayName)) };
            var margins = ((string)root.Attribute(nameof(Margins)))?.Split(',').Select(int.Parse).ToArray();
            if (margins is { Length: 4 })
                report.Margins = new Margins(margins[0], margins[1], margins[2], margins[3]);
            report.Bands.AddRange(root.Elements().Select(ReadBand));
            return report;
        }

        private static XElement WriteBand(Band band)
        {
            var element = new XElement(band.GetType().Name,
                new XAttribute(nameof(Band.HeightF), band.HeightF.ToString(Inv)),
                band.Controls.Select(WriteLabel));
            if (band is DetailReportBand detailReport)
            {
                if (detailReport.DataMember != null)
                    element.Add(new XAttribute(nameof(DetailReportBand.DataMember), detailReport.DataMember));
                element.Add(detailReport.Bands.Select(WriteBand));
            }
            return element;
        }

        private static XElement WriteLabel(XRLabel label)
        {
            // Labels are the only controls the stub keeps in a band, whereas DevExpress bands also
            // hold tables, pictures and other controls.
            var element = new XElement(nameof(XRLabel),
                new XAttribute(nameof(XRLabel.LocationF), FormattableString.Invariant($"{label.LocationF.X},{label.LocationF.Y}")),
                new XAttribute(nameof(XRLabel.WidthF), label.WidthF.ToString(Inv)),
                new XAttribute(nameof(XRLabel.HeightF), label.HeightF.ToString(Inv)),
                new XAttribute(nameof(XRLabel.CanGrow), label.CanGrow),
                new XAttribute(nameof(XRLabel.WordWrap), label.WordWrap));
            if (label.Text != null)
                element.Add(new XAttribute(nameof(XRLabel.Text), label.Text));
            if (label.Font != null)
                element.Add(new XElement(nameof(XRLabel.Font),
                    new XAttribute("Name", label.Font.Name),
                    new XAttribute("Size", label.Font.Size.ToString(Inv)),
                    new XAttribute("Style", label.Font.Style)));
            element.Add(label.ExpressionBindings.Select(b => new XElement(nameof(ExpressionBinding),
                new XAttribute(nameof(ExpressionBinding.EventName), b.EventName ?? string.Empty),
                new XAttribute(nameof(ExpressionBinding.PropertyName), b.PropertyName ?? string.Empty),
                new XAttribute(nameof(ExpressionBinding.Expression), b.Expression ?? string.Empty))));
            return element;
        }

        private static Band ReadBand(XElement element)
        {
            // Only these four band types can be read back, and any other element name throws
            // FormatException; DevExpress also has bands such as page and group headers, which
            // this stub cannot hold.
            Band band = element.Name.LocalName switch
            {
                nameof(ReportHeaderBand) => new ReportHeaderBand(),
                nameof(ReportFooterBand) => new ReportFooterBand(),
                nameof(DetailBand) => new DetailBand(),
                nameof(DetailReportBand) => new DetailReportBand { DataMember = (string)element.Attribute(nameof(DetailReportBand.DataMember)) },
                _ => throw new FormatException($"Bande inconnue : {element.Name}"),
            };
            band.HeightF = float.Parse((string)element.Attribute(nameof(Band.HeightF)) ?? "0", Inv);
            band.Controls.AddRange(element.Elements(nameof(XRLabel)).Select(ReadLabel));
            if (band is DetailReportBand detailReport)
                detailReport.Bands.AddRange(element.Elements().Where(e => e.Name != nameof(XRLabel)).Select(ReadBand));
            return band;
        }

        private static XRLabel ReadLabel(XElement element)
        {
            var location = ((string)element.Attribute(nameof(XRLabel.LocationF)) ?? "0,0").Split(',');
            var label = new XRLabel
            {
                LocationF = new PointF(float.Parse(location[0], Inv), float.Parse(location[1], Inv)),
                WidthF = float.Parse((string)element.Attribute(nameof(XRLabel.WidthF)) ?? "0", Inv),
                HeightF = float.Parse((string)element.Attribute(nameof(XRLabel.HeightF)) ?? "0", Inv),
                CanGrow = (bool?)element.Attribute(nameof(XRLabel.CanGrow)) ?? false,
                WordWrap = (bool?)element.Attribute(nameof(XRLabel.WordWrap)) ?? false,
                Text = (string)element.Attribute(nameof(XRLabel.Text)),
            };
            var font = element.Element(nameof(XRLabel.Font));
            if (font != null)
                label.Font = new Font((string)font.Attribute("Name"),
                    float.Parse((string)font.Attribute("Size"), Inv),
                    Enum.Parse<FontStyle>((string)font.Attribute("Style")));
            label.ExpressionBindings.AddRange(element.Elements(nameof(ExpressionBinding)).Select(b => new ExpressionBinding(
                (string)b.Attribute(nameof(ExpressionBinding.EventName)),
                (string)b.Attribute(nameof(ExpressionBinding.PropertyName)),
                (string)b.Attribute(nameof(ExpressionBinding.Expression)))));
            return label;
        }
    }
}
