// The example host: does the host program's part and no more. It reads a pole's data, builds the
// host's elements from it, calls the report and saves the PDF.
using System;
using System.Collections.Generic;
using System.Data;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using PPL_Lib;

public static class Program
{
    /// <summary>
    /// Checks that there are exactly four arguments and that the third is standard or detailed,
    /// returning 2 otherwise; a non-numeric subtype index makes int.Parse throw. On success it
    /// renders the laid-out document to a PDF at the fourth path and returns 0.
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length != 4 || (args[2] != "standard" && args[2] != "detailed"))
        {
            Console.Error.WriteLine("usage: example POLE.xml SUBTYPE-INDEX standard|detailed OUT.pdf");
            return 2;
        }
        DataSet data = new DataSet();
        // ReadSchema applies the file's inline schema, so columns come back typed; the (bool) and
        // (string) casts in Run depend on that.
        data.ReadXml(args[0], XmlReadMode.ReadSchema);
        // The true argument asks the renderer for Unicode text encoding.
        PdfDocumentRenderer renderer = new PdfDocumentRenderer(true) { Document = Run(data, int.Parse(args[1]), args[2] == "standard") };
        renderer.RenderDocument();
        renderer.PdfDocument.Save(args[3]);
        Console.WriteLine("wrote " + args[3]);
        return 0;
    }

    /// <summary>Builds the host's elements and report parameters from the data and lays out the report.</summary>
    public static Document Run(DataSet pData, int pSubtypeIndex, bool pStandard)
    {
        PPLPole pole = new PPLPole { Guid = Guid.NewGuid() };
        PPLMain main = new PPLMain { cCurrentGroundlineElement = pole };
        // Settings are name/value strings; a repeated name keeps the last row's value.
        foreach (DataRow row in pData.Tables["Environment"].Rows)
            main.CurrentPoleLoadInfo.cLAC.cEnvironment.cValues[(string)row["Name"]] = (string)row["Value"];

        // Anchors are read in two passes: all of them are created first, keyed by their Guid text
        // as written, so that a MergedWith naming a later row still resolves in the second pass.
        Dictionary<string, PPLAnchor> anchors = new Dictionary<string, PPLAnchor>();
        foreach (DataRow row in pData.Tables["Anchors"].Rows)
        {
            PPLAnchor anchor = new PPLAnchor { Guid = new Guid((string)row["Guid"]), cIsTruss = (bool)row["IsTruss"] };
            anchors[(string)row["Guid"]] = anchor;
            pole.AddChild(anchor);
        }
        foreach (DataRow row in pData.Tables["Anchors"].Rows)
            if (row["MergedWith"] is string other) anchors[(string)row["Guid"]].cMergedWith = anchors[other];
        // A guy whose GuidOfAnchor text matches no anchor key throws KeyNotFoundException.
        foreach (DataRow row in pData.Tables["Guys"].Rows)
            anchors[(string)row["GuidOfAnchor"]].AddChild(new PPLElement { Guid = new Guid((string)row["Guid"]) });
        // Rows whose SubType does not parse as a Guid are skipped.
        foreach (DataRow row in pData.Tables["Elements"].Select("Type = 'Notes'"))
            if (Guid.TryParse(row["SubType"].ToString(), out Guid notes))
                pole.AddChild(new PPLNotes { Guid = notes, cText = row["NoteContents"].ToString() });

        // Each public field takes the value of the same-named column in the first Parameters row;
        // a missing column or an incompatible value type makes this throw.
        ReportParameters parameters = new ReportParameters();
        foreach (var field in typeof(ReportParameters).GetFields())
            field.SetValue(parameters, pData.Tables["Parameters"].Rows[0][field.Name]);

        // The host settings are assigned before CreateReport, which lays out its tables into
        // cDocument.
        OCalcProReporting.Report report = new OCalcProReporting.Report { cPPLMain = main, SubtypeIndex = pSubtypeIndex, IsStandardReport = pStandard };
        report.CreateReport(pole, parameters, pData);
        return report.cDocument;
    }
}
