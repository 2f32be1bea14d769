/*
 * Builds a pole report by running section builders in a fixed order, and lays out the ground-line
 * load summary section. MakeGroundLineLoadSummaryTable groups the Elements rows by type into a
 * per-type table and a one-row pole total. AddGroundLineLoadSummary turns those into a 12-column
 * table: a title, a header, one row per non-anchor group, a pole total row and a reserve-capacity
 * row. When the reporting angle is close to the ground-line load angle, displayed moments are
 * rescaled to match a moment from the report parameters; stresses are shown as summed. After
 * CreateTable and AddRow calls, the code styles the table and its newest row through cCurrentTable
 * and cCurrentRow.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using PPL_Lib;
using PPL_Lib.ReportItems;

namespace OCalcProReporting
{
    public partial class Report : ReportTemplate
    {
        /// <summary>
        /// Lays out the report for the pole from the host's tables Elements, Anchors, Guys and Struts.
        /// </summary>
        public override void CreateReport(PPLPole pPole, ReportParameters RP, DataSet pData)
        {
            // The sections are built in the order of these calls. The Elements table feeds three
            // of them, and the Anchors and Guys tables feed two each.
            AddSummaryTable(RP, pPole);
            AddGroundLineLoadSummary(pData.Tables["Elements"], RP);
            AddLoadSummaryByOwner(pData.Tables["Elements"], RP);
            AddPoleBuckling(RP);
            AddGuyAndAnchorTable(pData.Tables["Anchors"], pData.Tables["Guys"], pData.Tables["Struts"], RP);
            AddGuyAnchorRodLoadSummary(pData.Tables["Anchors"], RP);
            AddGuyDetailTable(pData.Tables["Guys"], RP);
            AddNotes(pData.Tables["Elements"]);
        }

        /// <summary>
        /// The table has 12 columns. The title spans all 12, and every other row starts with a
        /// label spanning 2 columns followed by 10 value cells. Column 6 ends the moment group
        /// (shear, applied load, moment, applied moment, capacity), and column 7 starts the stress
        /// group.
        /// </summary>
        private void AddGroundLineLoadSummary(DataTable pElement, ReportParameters RP)
        {
            CreateTable(ReportFont.cPageWidth, 12);
            // Borders are hidden by default; the title and header rows turn on only their bottom
            // border, and the closing SetEdge calls draw the outer box and the line above the
            // totals.
            cCurrentTable.Borders.Visible = false;

            cCurrentTable.Format.Font = StandardFont.Clone();
            DataSet GLLST = MakeGroundLineLoadSummaryTable(pElement, RP);

            string TableName = "Groundline Load Summary  -  Reporting Angle Mode: " + RP.Sum_Reporting_Angle_Type.ToString() + "  -   Reporting Angle: " + RP.Sum_Reporting_Angle.ToString("0.0") + "°";
            AddRow(Cell(TableName, 12, Colors.White, JustifyLeft, StandardFont, Bold));
            cCurrentRow.Borders.Visible = false;
            cCurrentRow.Borders.Bottom.Visible = true;

            AddRow(Cell("", 2),
                Cell("Shear Load*\n(" + RP.Units_Load_Abrev + ")", Bold, JustifyCenter),
                Cell("Applied Load\n(%)", Bold, JustifyCenter),
                Cell("Bending Moment\n(" + RP.Units_Moment_Abrev + ")", Bold, JustifyCenter),
                Cell("Applied Moment\n(%)", Bold, JustifyCenter),
                Cell("Pole Capacity\n(%)", Bold, JustifyCenter),
                Cell("Bending Stress\n(+/- " + RP.Units_Press_Small + ")", Bold, JustifyCenter),
                Cell("Vertical Load\n(" + RP.Units_Load_Abrev + ")", Bold, JustifyCenter),
                Cell("Vertical Stress\n(" + RP.Units_Press_Small + ")", Bold, JustifyCenter),
                Cell("Total Stress\n(" + RP.Units_Press_Small + ")", Bold, JustifyCenter),
                Cell("Pole Capacity\n(%)", Bold, JustifyCenter));
            cCurrentRow.Borders.Visible = false;
            cCurrentRow.Borders.Bottom.Visible = true;

            // The pole summary table always holds exactly one row, filled by
            // MakeGroundLineLoadSummaryTable.
            DataRow GLPoleSummaryRow = GLLST.Tables["GLPoleSummary"].Rows[0];

            double MomentScaleFactor = 1;
            // 1/π radians is about 18.2°. When the reporting angle is within
            // that of the ground-line load angle, moments are scaled so the total matches
            // RP.Sum_Bending_Moment_GL; otherwise the factor stays 1 and the summed moments are
            // shown as they are.
            if (PPLPole.AbsoluteAngleDifference(PPLGridModel.Attribute.DegreesToRadians(RP.Sum_Reporting_Angle), PPLGridModel.Attribute.DegreesToRadians(RP.Sum_GLCU_Load_Angle)) < 1 / Math.PI)
            {
                // Example: if Sum_Bending_Moment_GL is 60,000 and the summed moment is 50,000, the
                // factor is 1.2, so a group with 10,000 is shown as 12,000. A zero summed moment
                // makes this division infinite or NaN.
                MomentScaleFactor = RP.Sum_Bending_Moment_GL / (double)GLPoleSummaryRow["BendingMomentTotal"];
            }

            //Place all element rows.
            double GLPoleMomentPercentSum = 0;
            foreach (DataRow element in GLLST.Tables["GLElementsSummary"].Rows)
            {
                // ElementType holds the pluralised type, so this skips groups whose source Type
                // was exactly "Anchor". Their values still count in every pole total row value
                // except the capacity percent, which sums only the rows shown here.
                if (element["ElementType"].ToString() != "Anchors")
                {
                    double BendingMoment = (double)element["BendingMomentSum"] * MomentScaleFactor;
                    // Recomputed from the scaled moment rather than read from
                    // PercentOfPoleMomentCapacitySum, so it follows the scale factor. Example:
                    // 2,000 / 50,000 * 100 = 4.0.
                    double PercentOfPoleMomentCapacity = BendingMoment / RP.Pole_Allowable_Moment_GL * 100;

                    // This sum drives both the Pole Capacity percent on the total row and the
                    // reserve percent below, so it covers only non-anchor rows.
                    GLPoleMomentPercentSum += PercentOfPoleMomentCapacity;

                    // PercentAppliedLoadSum is stored as a fraction and multiplied by 100 here,
                    // whereas PercentAppliedMomentSum is already a percent. Example: a shear
                    // fraction of 0.3 prints as 30.0.
                    AddRow(
                            Cell(element["ElementType"].ToString(), 2, JustifyLeft),
                            Cell(Math.Round((double)element["ShearLoadSum"], 1).ToString("N0"), JustifyRight),
                            Cell(Math.Round(((double)element["PercentAppliedLoadSum"]) * 100, 1).ToString("0.0"), JustifyRight),
                            Cell(Math.Round(BendingMoment, 0).ToString("N0"), Yellow, JustifyRight),
                            Cell(Math.Round((double)element["PercentAppliedMomentSum"], 2).ToString("0.0"), JustifyRight),
                            Cell(Math.Round(PercentOfPoleMomentCapacity, 2).ToString("0.0"), Yellow, JustifyRight),
                            Cell(Math.Round((double)element["BendingStressSum"], 1).ToString("N0"), Yellow, JustifyRight),
                            Cell(Math.Round((double)element["VerticalLoadSum"], 0).ToString("N0"), JustifyRight),
                            Cell(Math.Round((double)element["VerticalStressSum"], 0).ToString("N0"), JustifyRight),
                            Cell(Math.Round((double)element["TotalStressSum"], 0).ToString("N0"), Yellow, JustifyRight),
                            Cell(Math.Round((double)element["PercentOfPoleStressCapacitySum"], 1).ToString("0.0"), Yellow, JustifyRight));
                }
            }

            //The SUM/TOTAL row
            AddRow(
                Cell("Pole Load", 2, JustifyLeft),
                Cell(Math.Round((double)GLPoleSummaryRow["ShearLoadTotal"], 1).ToString("N0"), JustifyRight),
                Cell((Math.Round(((double)GLPoleSummaryRow["PercentAppliedLoadTotal"]) * 100, 2).ToString("0.0")), JustifyRight),
                Cell((Math.Round((double)GLPoleSummaryRow["BendingMomentTotal"] * MomentScaleFactor, 0).ToString("N0")), Yellow, JustifyRight),
                Cell(Math.Round((double)GLPoleSummaryRow["PercentOfAppliedMomentTotal"], 2).ToString("0.0"), JustifyRight),
                Cell(Math.Round(GLPoleMomentPercentSum, 2).ToString("0.0"), Yellow, JustifyRight),
                Cell(Math.Round((double)GLPoleSummaryRow["BendingStressTotal"], 1).ToString("N0"), Yellow, JustifyRight),
                Cell(Math.Round((double)GLPoleSummaryRow["VerticalLoadTotal"], 0).ToString("N0"), JustifyRight),
                Cell(Math.Round((double)GLPoleSummaryRow["VerticalStressTotal"], 0).ToString("N0"), JustifyRight),
                Cell(Math.Round((double)GLPoleSummaryRow["TotalStressTotal"], 0).ToString("N0"), Yellow, JustifyRight),
                Cell(Math.Round((double)GLPoleSummaryRow["PercentOfPoleStressCapacityTotal"], 1).ToString("0.0"), Yellow, JustifyRight));

            // Uses the same scale factor as the moment column so reserve plus the shown total
            // equals Pole_Allowable_Moment_GL.
            double RemainingPoleLoad_GL_Moment = RP.Pole_Allowable_Moment_GL - (double)GLPoleSummaryRow["BendingMomentTotal"] * MomentScaleFactor;
            // Example: if the shown rows have capacity percents of 40.0 and 25.5, the reserve is
            // 100 − 65.5 = 34.5.
            double RemainingPoleLoad_GL_MomentPercent = (100.0 - GLPoleMomentPercentSum);
            // Bending and total stress are not scaled, unlike moment.
            double RemainingPoleLoad_GL_Bending = RP.Pole_Allowable_Stress_GL - (double)GLPoleSummaryRow["BendingStressTotal"];
            double RemainingPoleLoad_GL_Total = RP.Pole_Allowable_Stress_GL - (double)GLPoleSummaryRow["TotalStressTotal"];
            // This percent comes from the stored stress-capacity total, which includes anchor
            // groups. The moment reserve percent, by contrast, comes from the displayed rows only.
            double RemainingPoleLoad_GL_TotalPercent = 100.0 - (double)GLPoleSummaryRow["PercentOfPoleStressCapacityTotal"];

            //Remaining Pole Load Capacity Row
            AddRow(Cell("Pole Reserve Capacity", 2, JustifyLeft),
                    Cell(), Cell(),
                    Cell(RemainingPoleLoad_GL_Moment.ToString("N0"), Yellow, JustifyRight),
                    Cell(),
                    Cell(RemainingPoleLoad_GL_MomentPercent.ToString("0.0"), Yellow, JustifyRight),
                    Cell(RemainingPoleLoad_GL_Bending.ToString("N0"), Yellow, JustifyRight),
                    Cell(), Cell(),
                    Cell(RemainingPoleLoad_GL_Total.ToString("N0"), Yellow, JustifyRight),
                    Cell(RemainingPoleLoad_GL_TotalPercent.ToString("0.0"), Yellow, JustifyRight));

            cCurrentTable.BottomPadding = Unit.FromInch(0.03);
            cCurrentTable.TopPadding = Unit.FromInch(0.03);
            // These borders draw a vertical divider between the moment columns (up to index 6) and
            // the stress columns (from index 7).
            cCurrentTable.Columns[6].Borders.Right.Visible = true;
            cCurrentTable.Columns[7].Borders.Left.Visible = true;
            cCurrentTable.SetEdge(0, 0, cCurrentTable.Columns.Count, cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, Unit.FromPoint(1), Colors.Black);
            // Draws a line above the last two rows, separating the element rows from the Pole Load
            // and Pole Reserve Capacity rows.
            cCurrentTable.SetEdge(0, cCurrentTable.Rows.Count - 2, cCurrentTable.Columns.Count, 2, Edge.Top, BorderStyle.Single, Unit.FromPoint(1), Colors.Black);
            FinalizeTable(20);
            // Adds blank space after the table before the next section is appended.
            cDocument.LastSection.AddParagraph("\n");
        }
        
        /// <summary>
        /// Returns a DataSet with two tables. GLElementsSummary has one row per kept element type,
        /// and GLPoleSummary has one row of totals across those types. Any null value in a summed
        /// column makes Field&lt;double&gt; throw, since double is not nullable.
        /// </summary>
        private DataSet MakeGroundLineLoadSummaryTable(DataTable pElement, ReportParameters RP)
        {
            DataSet File = new DataSet();
            DataTable GLElementSummary = File.Tables.Add("GLElementsSummary");
            DataTable GLPoleSummary = File.Tables.Add("GLPoleSummary");

            GLElementSummary.Columns.Add("ElementType", typeof(string));
            GLElementSummary.Columns.Add("ShearLoadSum", typeof(double));
            GLElementSummary.Columns.Add("PercentAppliedLoadSum", typeof(double));
            GLElementSummary.Columns.Add("BendingMomentSum", typeof(double));
            GLElementSummary.Columns.Add("PercentAppliedMomentSum", typeof(double));
            GLElementSummary.Columns.Add("PercentOfPoleMomentCapacitySum", typeof(double));
            GLElementSummary.Columns.Add("BendingStressSum", typeof(double));
            {
                GLElementSummary.Columns.Add("VerticalLoadSum", typeof(double));
                GLElementSummary.Columns.Add("VerticalStressSum", typeof(double));
                GLElementSummary.Columns.Add("TotalStressSum", typeof(double));
                GLElementSummary.Columns.Add("PercentOfPoleStressCapacitySum", typeof(double));
            }

            GLPoleSummary.Columns.Add("ShearLoadTotal", typeof(double));
            GLPoleSummary.Columns.Add("PercentAppliedLoadTotal", typeof(double));
            GLPoleSummary.Columns.Add("BendingMomentTotal", typeof(double));
            GLPoleSummary.Columns.Add("PercentOfAppliedMomentTotal", typeof(double));
            GLPoleSummary.Columns.Add("PercentOfPoleMomentCapacityTotal", typeof(double));
            GLPoleSummary.Columns.Add("BendingStressTotal", typeof(double));
            {
                GLPoleSummary.Columns.Add("VerticalLoadTotal", typeof(double));
                GLPoleSummary.Columns.Add("VerticalStressTotal", typeof(double));
                GLPoleSummary.Columns.Add("TotalStressTotal", typeof(double));
                GLPoleSummary.Columns.Add("PercentOfPoleStressCapacityTotal", typeof(double));
            }

            // This query is deferred, so each of the Sum calls below and the foreach rerun the
            // filter and grouping over pElement. Changes to pElement in between would alter the
            // results. Groups keep the order in which each Type first appears in pElement.
            var ElementSummaryGL = from element in pElement.AsEnumerable()
                                where element.Field<string>("Type") != "Unset" &&
                                element.Field<string>("Type") != "Notes" &&
                                element.Field<string>("Type") != "NodeJunction" &&
                                element.Field<string>("Type") != "Beam" &&
                                element.Field<string>("Type") != "Node"
                                group element by element.Field<string>("Type") into g
                                select new
                                {
                                    Type = g.Key,
                                    ShearLoadSum = g.Sum(element => element.Field<double>("ShearLoad")),
                                    BendingMomentSum = g.Sum(element => element.Field<double>("MomentSumAtGL")),
                                    PercentOfPoleMomentCapacitySum = g.Sum(element => element.Field<double>("PercentPoleMomentCapacity")),
                                    BendingStressSum = g.Sum(element => element.Field<double>("BendingStress")),
                                    VerticalLoadSum = g.Sum(element => element.Field<double>("VerticalLoad")),
                                    VerticalStressSum = g.Sum(element => element.Field<double>("VerticalStress")),
                                    TotalStressSum = g.Sum(element => element.Field<double>("TotalStress")),
                                    PercentOfPoleStressCapacitySum = g.Sum(element => element.Field<double>("PercentPoleStressCapacity"))
                                };
            //Start the SUM / ACROSS ELEMENTS
            double PoleShearLoadTotal = ElementSummaryGL.Select(sum => sum.ShearLoadSum).Sum();
            // Each group's fraction of the total shear, summed, gives 1.0 whenever the total is
            // nonzero. If the total is zero, the result is NaN.
            double PoleShearPercentTotal = ElementSummaryGL.Select(sum => sum.ShearLoadSum / PoleShearLoadTotal).Sum();
            double PoleBendingMomentTotal = ElementSummaryGL.Select(sum => sum.BendingMomentSum).Sum();
            double PoleBendingMomentPercentTotal = ElementSummaryGL.Select(sum => sum.PercentOfPoleMomentCapacitySum).Sum();
            // This is the same sum as PoleBendingMomentTotal, so the applied-moment total percent
            // stored below is 100, or NaN when the moment total is zero.
            double PoleTotalBendingMoment = ElementSummaryGL.Select(sum => sum.BendingMomentSum).Sum();
            double PoleBendingStressTotal = ElementSummaryGL.Select(sum => sum.BendingStressSum).Sum();
            double PoleVerticalLoadTotal = ElementSummaryGL.Select(sum => sum.VerticalLoadSum).Sum();
            double PoleVerticalStressTotal = ElementSummaryGL.Select(sum => sum.VerticalStressSum).Sum();
            double PoleTotalStressTotal = ElementSummaryGL.Select(sum => sum.TotalStressSum).Sum();
            double PolePercentPoleStressCapacityTotal = ElementSummaryGL.Select(sum => sum.PercentOfPoleStressCapacitySum).Sum();

            // Rows.Add() with no values creates and appends an empty row, which the lines below
            // fill column by column.
            DataRow GLPoleSummaryRow = GLPoleSummary.Rows.Add();
            GLPoleSummaryRow["ShearLoadTotal"] = PoleShearLoadTotal;
            GLPoleSummaryRow["PercentAppliedLoadTotal"] = PoleShearPercentTotal;
            GLPoleSummaryRow["BendingMomentTotal"] = PoleBendingMomentTotal;
            GLPoleSummaryRow["PercentOfAppliedMomentTotal"] = PoleBendingMomentTotal / PoleTotalBendingMoment * 100;
            GLPoleSummaryRow["PercentOfPoleMomentCapacityTotal"] = PoleBendingMomentPercentTotal;
            GLPoleSummaryRow["BendingStressTotal"] = PoleBendingStressTotal;
            GLPoleSummaryRow["VerticalLoadTotal"] = PoleVerticalLoadTotal;
            GLPoleSummaryRow["VerticalStressTotal"] = PoleVerticalStressTotal;
            GLPoleSummaryRow["TotalStressTotal"] = PoleTotalStressTotal;
            GLPoleSummaryRow["PercentOfPoleStressCapacityTotal"] = PolePercentPoleStressCapacityTotal;

            foreach (var sum in ElementSummaryGL)
            {
                DataRow GLElementSummaryRow = GLElementSummary.Rows.Add();
                string Type = "";

                // Only "WOODPOLE", in any case, is renamed, to "Pole". Every other type has an "s"
                // appended to its original spelling. For example, "Anchor" becomes "Anchors" and
                // "Insulator" becomes "Insulators".
                switch (sum.Type.ToUpper())
                {
                    case "WOODPOLE":
                        Type = "Pole";
                        break;

                    default:
                        Type = sum.Type + "s";
                        break;
                }

                GLElementSummaryRow["ElementType"] = Type;
                GLElementSummaryRow["ShearLoadSum"] = sum.ShearLoadSum;
                // Stored as a fraction of total shear (0 to 1), not a percent. For example, group
                // shears of 300 and 700 give 0.3 and 0.7. The moment share on the next line but
                // one is stored ×100.
                GLElementSummaryRow["PercentAppliedLoadSum"] = sum.ShearLoadSum / PoleShearLoadTotal;
                GLElementSummaryRow["BendingMomentSum"] = sum.BendingMomentSum;
                // Example: a group moment of 2,000 out of a 50,000 pole total gives 4.0.
                GLElementSummaryRow["PercentAppliedMomentSum"] = sum.BendingMomentSum / PoleBendingMomentTotal * 100;
                // These per-group capacity percents are the raw summed inputs.
                // AddGroundLineLoadSummary recomputes the displayed capacity percent from the
                // scaled moment instead of reading this column.
                GLElementSummaryRow["PercentOfPoleMomentCapacitySum"] = sum.PercentOfPoleMomentCapacitySum;
                GLElementSummaryRow["BendingStressSum"] = sum.BendingStressSum;
                {
                    GLElementSummaryRow["VerticalLoadSum"] = sum.VerticalLoadSum;
                    GLElementSummaryRow["VerticalStressSum"] = sum.VerticalStressSum;
                    GLElementSummaryRow["TotalStressSum"] = sum.TotalStressSum;
                    GLElementSummaryRow["PercentOfPoleStressCapacitySum"] = sum.PercentOfPoleStressCapacitySum;
                }
            }

            return File;
        }
    }
}
