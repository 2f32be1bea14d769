/*
 * Tests run the report as the example host does, on the sample pole file from the build output,
 * and read back laid-out tables from the document's last section. Helpers flatten cell paragraphs
 * to plain text and locate a table by the caption in its first cell. Most tests edit one
 * parameter, setting or table in a freshly loaded DataSet before calling Program.Run, then compare
 * whole rows or columns of cell text. This exercises one branch at a time.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using Xunit;

// Each test runs the report as the example host does, on the sample pole, and reads the laid-out tables.
public class ReportTests
{
    static readonly string SamplePath = Path.Combine(AppContext.BaseDirectory, "pole.xml");

    /// <summary>
    /// Each call reads the file again, so edits made by one test never reach another.
    /// </summary>
    static DataSet Sample()
    {
        DataSet data = new DataSet();
        data.ReadXml(SamplePath, XmlReadMode.ReadSchema);
        return data;
    }

    /// <summary>
    /// Only Text content and line-break characters count; any other paragraph element adds nothing.
    /// Paragraphs are joined with no separator, so "a" and "b" read as "ab".
    /// </summary>
    static string Text(Cell pCell) => string.Concat(pCell.Elements.OfType<Paragraph>().SelectMany(p => p.Elements.OfType<DocumentObject>())
        .Select(e => e is Text t ? t.Content : e is Character c && c.SymbolName == SymbolName.LineBreak ? "\n" : ""));

    /// <summary>
    /// Matches on a caption prefix; returns null when no table matches, which the absence checks
    /// rely on, and throws if two tables match.
    /// </summary>
    static Table Find(Document pDocument, string pCaption) =>
        pDocument.LastSection.Elements.OfType<Table>().SingleOrDefault(t => Text(t.Rows[0].Cells[0]).StartsWith(pCaption));

    /// <summary>
    /// Reads one cell per column, so cells covered by another cell's span read as empty strings.
    /// </summary>
    static string[] Row(Table pTable, int pRow) => Enumerable.Range(0, pTable.Columns.Count).Select(c => Text(pTable.Rows[pRow].Cells[c])).ToArray();

    static string[] Column(Table pTable, int pColumn) => Enumerable.Range(0, pTable.Rows.Count).Select(r => Text(pTable.Rows[r].Cells[pColumn])).ToArray();

    [Fact]
    public void WholeReport_ExampleWritesPdfWithEverySection()
    {
        // A unique temporary name keeps parallel runs apart; the file is deleted only if the
        // checks before it pass.
        string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
        Assert.Equal(0, Program.Main(new[] { SamplePath, "0", "detailed", pdf }));
        Assert.StartsWith("%PDF", File.ReadAllText(pdf));
        File.Delete(pdf);

        string[] expected = { "Pole Summary", "Groundline Load Summary", "Load Summary by Owner", "Pole Buckling",
            "Guy System Component Summary", "Anchor/Rod Load Summary", "Guy Wire and Brace", "Notes" };
        // This pass is standard while Main ran detailed; both must produce all eight tables, in
        // this order.
        string[] captions = Program.Run(Sample(), 0, false).LastSection.Elements.OfType<Table>().Select(t => Text(t.Rows[0].Cells[0])).ToArray();
        Assert.Equal(expected.Length, captions.Length);
        for (int i = 0; i < expected.Length; i++) Assert.StartsWith(expected[i], captions[i]);
    }

    /// <summary>
    /// Subtype 3 changes only the caption, the last header and the result; the first five values
    /// are the same for both subtypes.
    /// </summary>
    [Theory]
    [InlineData(0, "Pole Summary", "Pole Capacity Used\n(%)", "40.5")]
    [InlineData(3, "GO95 Pole Summary", "Safety Factor\n(Allowable / Applied)", "2.47")]
    public void SummaryTable_LayoutBySubtype(int pSubtype, string pCaption, string pResultHeader, string pResult)
    {
        Table table = Program.Run(Sample(), pSubtype, true).LastSection.Elements.OfType<Table>().First();
        Assert.Equal(pCaption, Text(table.Rows[0].Cells[0]));
        Assert.Equal(pResultHeader, Text(table.Rows[1].Cells[5]));
        Assert.Equal(new[] { "38.50", "6.50", "40.50", "60,000", "24,300", pResult }, Row(table, 2));
    }

    /// <summary>
    /// Worked numbers: 24,300 / 27,000 = 0.9 and 19,600 × 0.9 = 17,640. The reserve is 60,000 less
    /// the pole load: 60,000 − 24,300 = 35,700 and 60,000 − 27,000 = 33,000.
    /// </summary>
    [Theory]
    [InlineData(45, "17,640", "24,300", "35,700")]   // within 1/π rad of the load angle: scaled to Sum_Bending_Moment_GL
    [InlineData(90, "19,600", "27,000", "33,000")]   // beyond it: the summed moments as they are
    public void GroundLineLoadSummary_RowsTotalsAndScaling(double pReportingAngle, string pWires, string pPoleLoad, string pReserve)
    {
        DataSet data = Sample();
        // Run copies this column into the ReportParameters field of the same name.
        data.Tables["Parameters"].Rows[0]["Sum_Reporting_Angle"] = pReportingAngle;
        Table table = Find(Program.Run(data, 0, true), "Groundline Load Summary");

        Assert.Equal(new[] { "Pole", "Crossarms", "Insulators", "Wires", "Pole Load", "Pole Reserve Capacity" }, Column(table, 0).Skip(2));
        Assert.Equal(pWires, Row(table, 5)[4]);
        Assert.Equal("900", Row(table, 6)[2]);   // the anchor's 20 counts in the total, not in a row
        Assert.Equal(pPoleLoad, Row(table, 6)[4]);
        Assert.Equal(pReserve, Row(table, 7)[4]);
    }

    [Fact]
    public void LoadSummaryByOwner_RowPerOwnerAndTotals()
    {
        // There are five rows: caption, header, one per owner and totals. Shares are of the totals
        // (650 / 900 = 72.2, 18,000 / 24,300 = 74.1), and the capacity column is moment over
        // 60,000 (18,000 → 30.0, 6,300 → 10.5).
        Table table = Find(Program.Run(Sample(), 0, true), "Load Summary by Owner");

        Assert.Equal(5, table.Rows.Count);
        Assert.Equal(new[] { "Power Co", "", "650", "72.2", "18,000", "74.1", "30.0", "2,450", "2,390", "8", "2,458", "30.6" }, Row(table, 2));
        Assert.Equal(new[] { "Tele Co", "", "250", "27.8", "6,300", "25.9", "10.5", "860", "150", "0", "860", "10.8" }, Row(table, 3));
        Assert.Equal(new[] { "Totals:", "", "900", "100.0", "24,300", "100.0", "40.5", "3,310", "2,540", "8", "3,318", "41.4" }, Row(table, 4));
    }

    /// <summary>
    /// A zero load shows N/A as the applied value, and a zero margin shows N/A as the safety
    /// factor; each is decided independently.
    /// </summary>
    [Theory]
    [InlineData(0, 150, "N/A", "150.00")]
    [InlineData(2400, 0, "2,400", "N/A")]
    [InlineData(2400, 150, "2,400", "150.00")]
    public void PoleBuckling_NotApplicableWhereZero(double pLoad, double pMargin, string pApplied, string pSafety)
    {
        DataSet data = Sample();
        data.Tables["Parameters"].Rows[0]["Sum_Vertical_Buckling_Load"] = pLoad;
        data.Tables["Parameters"].Rows[0]["Sum_Vertical_Buckling_Margin_Of_Safety"] = pMargin;
        string[] values = Row(Find(Program.Run(data, 0, true), "Pole Buckling"), 2);

        Assert.Equal(pApplied, values[12]);
        Assert.Equal(pSafety, values[13]);
    }

    [Theory]
    [InlineData(true, 9)]
    [InlineData(false, 11)]
    public void GuySystemComponentSummary_AnchorsGuysStrutsAndBox(bool pStandard, int pColumns)
    {
        // The standard report has 9 columns and the detailed report has 11.
        Table table = Find(Program.Run(Sample(), 0, pStandard), "Guy System Component Summary");
        // Each indent level is five non-breaking spaces, so the strut under a guy has two.
        string space = new string('\u00A0', 5);

        Assert.Equal(pColumns, table.Columns.Count);
        // Anchor 2 is merged with Anchor 1, so each lists the guys of both; the strut sits under Down Guy 1.
        Assert.Equal(new[] { "▶ Anchor 1", space + "● Down Guy 1 (3/8 EHS)", space + space + "○ Sidewalk Strut", space + "● Down Guy 2 (1/4 EHS)",
            "▶ Anchor 2", space + "● Down Guy 1 (3/8 EHS)", space + space + "○ Truss Strut", space + "● Down Guy 2 (1/4 EHS)", "System Capacity Summary:" },
            Column(table, 0).Skip(2));
        Assert.Equal(new[] { "40.0", "50.0", "30.0", "85.0" }, Column(table, 7).Skip(2).Take(4));
        // Row 5 is Down Guy 2 under Anchor 1, at 85.0 percent, which is in the near band under the
        // sample thresholds.
        Assert.Equal(Colors.Blue.Argb, table.Rows[5].Cells[7].Format.Font.Color.Argb);
        Assert.Equal("Near Capacity", Row(table, 10)[7]);
        if (!pStandard) Assert.Equal(new[] { "105.0", "Inadequate" }, new[] { Row(table, 5)[9], Row(table, 10)[9] });
        // The box of the two "Load From Worst Wind Angle on Pole" columns.
        foreach (Row row in table.Rows.Cast<Row>())
        {
            // Every row, caption and header included, carries the box borders.
            Assert.Equal(1, row.Cells[7].Borders.Left.Width.Point);
            Assert.Equal(1, row.Cells[8].Borders.Right.Width.Point);
            Assert.Equal(0, row.Cells[5].Borders.Left.Width.Point);
        }
    }

    [Theory]
    [InlineData("10", "5", "0", "Adequate", "Black")]
    [InlineData("15", "10", "0", "Near Capacity", "Blue")]
    [InlineData("20", "15", "0", "At Capacity", "DarkOrange")]
    [InlineData("30", "25", "20", "Inadequate", "Red")]
    public void GuySystemComponentSummary_CapacityBands(string pNear, string pAt, string pInadequate, string pName, string pColor)
    {
        DataSet data = Sample();
        // This assumes the first three Environment rows are the near, at and inadequate
        // thresholds, in that order.
        DataRow[] settings = data.Tables["Environment"].Select();
        settings[0]["Value"] = pNear;
        settings[1]["Value"] = pAt;
        settings[2]["Value"] = pInadequate;
        Table table = Find(Program.Run(data, 0, true), "Guy System Component Summary");

        // The worst percentage is Down Guy 2's 85.0; the limits are 100 less each threshold.
        Cell summary = table.Rows[table.Rows.Count - 1].Cells[7];
        // Against 85: the limits 90/95/100 give Adequate; 85/90/100 give Near; 80/85/100 give At;
        // and 70/75/80 give Inadequate.
        Assert.Equal(pName, Text(summary));
        // The colour is looked up by name among the static fields of Colors and compared by Argb.
        Assert.Equal(((Color)typeof(Colors).GetField(pColor).GetValue(null)).Argb, summary.Format.Font.Color.Argb);
    }

    [Fact]
    public void AnchorRodLoadSummary_WeakerStrengthAndOwner()
    {
        Table table = Find(Program.Run(Sample(), 0, false), "Anchor/Rod Load Summary");

        // The last column is the load over the strength: 6,250 / 12,500 = 50.0 and 4,800 / 12,000
        // = 40.0. Anchor 2 has no owner.
        Assert.Equal(new[] { "Anchor 1", "", "", "Power Co", "1.00", "20.00", "90.0", "12,500", "1.00", "12,500", "6,250", "5,000", "50.0" }, Row(table, 1));
        Assert.Equal(new[] { "Anchor 2", "", "", "", "1.00", "21.00", "95.0", "12,000", "0.90", "12,000", "4,800", "3,600", "40.0" }, Row(table, 2));

        DataSet data = Sample();
        // With no struts, guys or anchors, the whole section is left out.
        foreach (string name in new[] { "Struts", "Guys", "Anchors" }) data.Tables[name].Clear();
        Assert.Null(Find(Program.Run(data, 0, false), "Anchor/Rod Load Summary"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GuyWireAndBrace_RowPerGuyOwnerOnlyWhenDetailed(bool pStandard)
    {
        Table table = Find(Program.Run(Sample(), 0, pStandard), "Guy Wire and Brace");
        // The owner column appears only in the detailed report, after the size.
        string[] owner = pStandard ? new string[0] : new[] { "Tele Co" };

        Assert.Equal(3, table.Rows.Count);
        Assert.Equal(new[] { "Down Guy 2", "", "1/4 EHS" }.Concat(owner).Concat(new[] { "28.00", "0.00", "21.00", "0.25", "100.00", "95.0", "53.1", "0.121", "35.10", "0.62" }), Row(table, 2));
    }

    [Fact]
    public void Notes_ByNotesElementOrLineByLine()
    {
        Table table = Find(Program.Run(Sample(), 0, true), "Notes");

        // The first note's two lines come back joined by "\n".
        Assert.Equal(new[] { "Notes", "Date", "2026-12-01", "Pole tagged for inspection.\nGuy 2 is slack.", "2026-12-02", "Tree near the span.", "Trim before spring." }, Column(table, 0));

        DataSet data = Sample();
        // Deleted rows are excluded by DataTable.Select in Run, so no notes elements are created
        // and the Notes table is left out.
        foreach (DataRow row in data.Tables["Elements"].Select("Type = 'Notes'")) row.Delete();
        Assert.Null(Find(Program.Run(data, 0, true), "Notes"));
    }
}
