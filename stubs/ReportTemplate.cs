// Stand-in for the host program's report base (PPL_Lib.ReportItems): the host is not here, so this
// holds only what the report calls, with a plain page and fonts of this stand-in's choice.
using System.Data;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace PPL_Lib.ReportItems
{
    public class ReportFont
    {
        public Unit cPageWidth;
    }

    /// <summary>One cell of a row, as Cell() read it.</summary>
    public class CellDefinition
    {
        public string cText = "";
        public int cSpan = 1;
        public Color? cShading;
        public Color? cTextColor;
        public ParagraphAlignment cAlignment = ParagraphAlignment.Left;
        public Font cFont;
        public bool cBold;
    }

    public abstract class ReportTemplate
    {
        public Document cDocument = new Document();
        public Table cCurrentTable;
        public Row cCurrentRow;
        public ReportFont ReportFont = new ReportFont();
        public Font StandardFont = new Font("DejaVu Sans", 7);
        public Font SmallFont = new Font("DejaVu Sans", 6);
        public readonly bool Bold = true;
        public readonly ParagraphAlignment JustifyLeft = ParagraphAlignment.Left;
        public readonly ParagraphAlignment JustifyCenter = ParagraphAlignment.Center;
        public readonly ParagraphAlignment JustifyRight = ParagraphAlignment.Right;
        public readonly Color White = Colors.White;
        public readonly Color Yellow = Colors.Yellow;

        // Set by the host before it calls CreateReport.
        public PPLMain cPPLMain;
        public int SubtypeIndex;
        /// <summary>The user's choice: standard, or detailed with the owner and max-load columns.</summary>
        public bool IsStandardReport;

        protected ReportTemplate()
        {
            cDocument.Styles["Normal"].Font.Name = StandardFont.Name;
            cDocument.Styles["Normal"].Font.Size = StandardFont.Size;
            PageSetup page = cDocument.AddSection().PageSetup;
            page.PageWidth = Unit.FromInch(11);
            page.PageHeight = Unit.FromInch(8.5);
            page.LeftMargin = page.RightMargin = page.TopMargin = page.BottomMargin = Unit.FromInch(0.5);
            ReportFont.cPageWidth = Unit.FromInch(10);
        }

        /// <summary>The host calls this to lay out the report for the pole.</summary>
        public abstract void CreateReport(PPLPole pPole, ReportParameters pReportParameters, DataSet pData);

        public void CreateTable(Unit pWidth, int pColumns)
        {
            cCurrentTable = new Table();
            for (int i = 0; i < pColumns; i++)
                cCurrentTable.AddColumn(Unit.FromPoint(pWidth.Point / pColumns));
        }

        /// <summary>Text, column span, a first colour for the shading and a later one for the text,
        /// alignment, font and Bold, in any order.</summary>
        public CellDefinition Cell(params object[] pItems)
        {
            CellDefinition cell = new CellDefinition();
            foreach (object item in pItems)
            {
                switch (item)
                {
                    case string text: cell.cText = text; break;
                    case int span: cell.cSpan = span; break;
                    case Color color when cell.cShading == null: cell.cShading = color; break;
                    case Color color: cell.cTextColor = color; break;
                    case ParagraphAlignment alignment: cell.cAlignment = alignment; break;
                    case Font font: cell.cFont = font; break;
                    case bool bold: cell.cBold = bold; break;
                }
            }
            return cell;
        }

        /// <summary>Adds a row and fills it left to right; a null cell takes no column.</summary>
        public void AddRow(params CellDefinition[] pCells)
        {
            cCurrentRow = cCurrentTable.AddRow();
            int column = 0;
            foreach (CellDefinition definition in pCells)
            {
                if (definition == null) continue;
                var cell = cCurrentRow.Cells[column];
                cell.MergeRight = definition.cSpan - 1;
                if (definition.cShading != null) cell.Shading.Color = definition.cShading.Value;
                cell.Format.Alignment = definition.cAlignment;
                if (definition.cFont != null) cell.Format.Font = definition.cFont.Clone();
                if (definition.cBold) cell.Format.Font.Bold = true;
                if (definition.cTextColor != null) cell.Format.Font.Color = definition.cTextColor.Value;
                cell.AddParagraph(definition.cText);
                column += definition.cSpan;
            }
        }

        /// <summary>Adds the table to the last section, keeping its first pKeepRows rows on one page.</summary>
        public void FinalizeTable(int pKeepRows)
        {
            cCurrentTable.Rows[0].KeepWith = System.Math.Min(pKeepRows, cCurrentTable.Rows.Count) - 1;
            cDocument.LastSection.Add(cCurrentTable);
        }
    }
}
