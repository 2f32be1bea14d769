/*
 * Builds report tables that summarize a pole's analysis into the current MigraDoc document: a load
 * summary split by owner, a notes list, pole buckling figures, and a one-row pole summary whose
 * last column depends on the chosen layout. Each table method follows the same order: CreateTable
 * sets the column count, then the caption and header rows are added, then the data rows, then
 * padding, outer box edges, FinalizeTable and a blank paragraph that separates the table from what
 * follows. Values come from ReportParameters and from the element DataTable. The owner summary
 * first folds the elements into per-owner rows and a totals row through
 * MakeLoadSummaryByOwnerDatasets, then prints them.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Data;
using PPL_Lib;
using PPL_Lib.ReportItems;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace OCalcProReporting
{
public partial class Report : ReportTemplate
{
    /// <summary>
    /// Prints one row per owner from the dataset built below, then a totals row, in a 12-column
    /// table. The owner cell is given a span of two, and the ten value cells take one column each.
    /// </summary>
    private void AddLoadSummaryByOwner(DataTable pElements, ReportParameters RP)
    {
		// This call must run first, because both the totals row read below and the per-owner rows
		// come from this dataset.
		var rpDataSet = MakeLoadSummaryByOwnerDatasets(pElements, RP);
		CreateTable(this.ReportFont.cPageWidth, 12);
		this.cCurrentTable.Format.Font = this.StandardFont.Clone();
		this.cCurrentTable.Borders.Visible = false;
		string caption = "Load Summary by Owner  -  Reporting Angle Mode: "
			+ RP.Sum_Reporting_Angle_Type.ToString() + "  -   Reporting Angle: "
			+ RP.Sum_Reporting_Angle.ToString("0.0") + "°";
		this.AddRow(this.Cell(caption, 12, Colors.White, this.JustifyLeft, this.StandardFont, this.Bold));
		this.cCurrentRow.Borders.Visible = false;
		this.cCurrentRow.Borders.Bottom.Visible = true;
		this.AddRow(
			this.Cell("", 2),
			this.Cell("Shear Load*\n(" + RP.Units_Load_Abrev + ")", this.Bold, this.JustifyCenter),
			this.Cell("Applied Load\n(%)", this.Bold, this.JustifyCenter),
			this.Cell("Bending Moment\n(" + RP.Units_Moment_Abrev + ")", this.Bold, this.JustifyCenter),
			this.Cell("Applied Moment\n(%)", this.Bold, this.JustifyCenter),
			this.Cell("Pole Capacity\n(%)", this.Bold, this.JustifyCenter),
			this.Cell("Bending Stress\n(+/- " + RP.Units_Press_Small + ")", this.Bold, this.JustifyCenter),
			this.Cell("Vertical Load\n(" + RP.Units_Load_Abrev + ")", this.Bold, this.JustifyCenter),
			this.Cell("Vertical Stress\n(" + RP.Units_Press_Small + ")", this.Bold, this.JustifyCenter),
			this.Cell("Total Stress\n(" + RP.Units_Press_Small + ")", this.Bold, this.JustifyCenter),
			this.Cell("Pole Capacity\n(%)", this.Bold, this.JustifyCenter));
		this.cCurrentRow.Borders.Visible = true;
		// The totals table always holds exactly one row, added when it is built, so Rows[0] exists
		// even when no element passes the type filter.
		DataRow dr = rpDataSet.Tables["LoadSummaryByOwnerTotals"].Rows[0];
		
		// Bending moments are rescaled only when the load angle is close to the reporting angle.
		// In that case the owners' moments are stretched so they add up to the ground-line moment
		// in RP. Example: if the elements total 50,000 and RP.Sum_Bending_Moment_GL is 60,000, the
		// scale is 1.2, so an owner's 25,000 prints as 30,000. Outside that window the scale stays
		// 1 and the raw sums print.
		double scale = 1;
		if (PPLPole.AbsoluteAngleDifference(PPLGridModel.Attribute.DegreesToRadians(RP.Sum_Reporting_Angle), PPLGridModel.Attribute.DegreesToRadians(RP.Sum_GLCU_Load_Angle)) < 1 / Math.PI)		// If loads angle is within about 18.2 deg of reporting angle
		{
			scale = RP.Sum_Bending_Moment_GL / (double)dr["BendingMomentTotal"];
		}
		// Running sum of the per-owner capacity ratios. It is printed in the totals row instead of
		// a dataset value, so that column's total matches the scaled rows above it.
		double TotalCapacity = 0;

		foreach(DataRow dr2 in rpDataSet.Tables["LoadSummaryByOwner"].Rows)
		{
			double bending_moment = (double)dr2["BendingMomentSum"] * scale;
			// This owner's share of the pole's allowable moment, using the scaled moment. For
			// example, 30,000 against an allowable 120,000 gives 25.0.
			double ratio = bending_moment / RP.Pole_Allowable_Moment_GL * 100;
			TotalCapacity += ratio;
			
			// The load share is stored as a fraction and is multiplied by 100 here, while the
			// moment share is already a percentage. The moment column uses the same scale as the
			// ratio above.
			this.AddRow(
				this.Cell(dr2["ElementOwner"].ToString(), 2, this.JustifyLeft),				   // owner name
				this.Cell(Math.Round((double)(dr2["ShearLoadSum"]),1).ToString("N0"),  this.JustifyRight),
				this.Cell((Math.Round((double)dr2["PercentAppliedLoadSum"] * 100,1)).ToString("0.0"), this.JustifyRight),
				this.Cell(Math.Round((double)dr2["BendingMomentSum"] * scale, 0).ToString("N0"), this.Yellow, this.JustifyRight),
				this.Cell((Math.Round((double)dr2["PercentAppliedMomentSum"], 2) ).ToString("0.0"), this.JustifyRight),  
				this.Cell((Math.Round(ratio,2)).ToString("0.0"), this.Yellow, this.JustifyRight),
				this.Cell((Math.Round((double)(dr2["BendingStressSum"]),1)).ToString("N0"),  this.Yellow, this.JustifyRight),
				this.Cell((Math.Round((double)dr2["VerticalLoadSum"], 0)).ToString("N0"), this.JustifyRight),
				this.Cell((Math.Round((double)dr2["VerticalStressSum"], 0)).ToString("N0"), this.JustifyRight),
				this.Cell((Math.Round((double)dr2["TotalStressSum"], 0)).ToString("N0"), this.Yellow, this.JustifyRight),
				this.Cell((Math.Round((double)dr2["PercentOfPoleStressCapacitySum"], 1)).ToString("0.0"), this.Yellow, this.JustifyRight));

		}
		// Totals come from the dataset's single totals row, except pole capacity, which is the
		// running sum of the ratios. The moment total is scaled by the same factor as the owner
		// rows.
		this.AddRow(  // totals
			this.Cell("Totals:", this.Bold, 2, this.JustifyLeft),
			this.Cell((Math.Round((double)dr["ShearLoadTotal"], 1)).ToString("N0"), this.JustifyRight),
			this.Cell((Math.Round((double)dr["PercentAppliedLoadTotal"] * 100, 2)).ToString("0.0"), this.JustifyRight),
			this.Cell((Math.Round((double)dr["BendingMomentTotal"] * scale, 0)).ToString("N0"), this.Yellow, this.JustifyRight),
			this.Cell((Math.Round((double)dr["PercentOfAppliedMomentTotal"], 2)).ToString("0.0"), this.JustifyRight),
			this.Cell((Math.Round(TotalCapacity, 2)).ToString("0.0"), this.Yellow, this.JustifyRight),
			this.Cell((Math.Round((double)dr["BendingStressTotal"], 1)).ToString("N0"), this.Yellow, this.JustifyRight),
			this.Cell((Math.Round((double)dr["VerticalLoadTotal"], 0)).ToString("N0"), this.JustifyRight),
			this.Cell((Math.Round((double)dr["VerticalStressTotal"], 0)).ToString("N0"), this.JustifyRight),
			this.Cell((Math.Round((double)dr["TotalStressTotal"], 0)).ToString("N0"), this.Yellow, this.JustifyRight),
			this.Cell((Math.Round((double)dr["PercentOfPoleStressCapacityTotal"], 1)).ToString("0.0"), this.Yellow, this.JustifyRight)
		);
		this.cCurrentTable.BottomPadding = Unit.FromInch(.03);
		this.cCurrentTable.TopPadding = Unit.FromInch(.03);
        // Draws a box around the whole table, a line under the caption row and a line above the
        // totals row. The last call relies on the totals row being the final row added.
        this.cCurrentTable.SetEdge(0, 0, this.cCurrentTable.Columns.Count, this.cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);
		this.cCurrentTable.SetEdge(0, 0, this.cCurrentTable.Columns.Count, 1, Edge.Bottom, BorderStyle.Single, 1, Colors.Black);
		this.cCurrentTable.SetEdge(0, this.cCurrentTable.Rows.Count-1, this.cCurrentTable.Columns.Count, 1, Edge.Top, BorderStyle.Single, 1, Colors.Black);
		this.FinalizeTable(20);
		this.cDocument.LastSection.AddParagraph("\n");
	}

	
	/// <summary>
	/// Lists the rows whose Type is Notes in a 10-column table: date, author and an eight-column
	/// description, with the note body below each. Nothing is written, not even the caption, when
	/// there are no notes.
	/// </summary>
	private void AddNotes(System.Data.DataTable pElement)
	{
		var Notes = pElement.Select("Type = 'Notes'");
		if (Notes.Count() == 0) return;
		CreateTable(this.ReportFont.cPageWidth, 10);
		this.cCurrentTable.Borders.Visible = false;
        this.cCurrentTable.Format.Font = this.SmallFont.Clone();
		this.AddRow(this.Cell("Notes", 10, this.White, this.JustifyLeft, this.StandardFont, this.Bold));
		this.AddRow(
			this.Cell("Date", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
			this.Cell("Author", this.Bold, this.White, this.JustifyCenter,this.SmallFont),
			this.Cell("Description", this.Bold, 8, this.White, this.JustifyCenter, this.SmallFont));
		this.cCurrentRow.Borders.Visible = true;

		foreach (DataRow dr in Notes)
		{
			// Converts the platform line break to \n before splitting, so each line of the stored
			// text can become its own row in the fallback below.
			string[] sNote = dr["NoteContents"].ToString().Replace(Environment.NewLine, "\n").Split('\n');
			this.AddRow(this.Cell(dr["NoteDate"].ToString(), this.White, this.JustifyLeft, this.SmallFont),
						this.Cell(dr["NoteAuthor"].ToString(), this.White, this.JustifyLeft, this.SmallFont),
						this.Cell(dr["Description"].ToString(), 8, this.White, this.JustifyLeft, this.SmallFont));
			this.cCurrentRow.Borders.Visible = true;
			PPLNotes Note;
			try
			{
				// SubType is expected to hold the GUID of the note element. new Guid throws on any
				// other text, which sends control to the catch, and the plain text lines are
				// printed instead. When the lookup returns nothing, or something that is not a
				// PPLNotes, no body row is added.
				Guid subtype = new Guid(dr["SubType"].ToString());
				Note = cPPLMain.FindElementByGuid(subtype, cPPLMain.cCurrentGroundlineElement) as PPLNotes;
				if (Note != null)
				{
					// Adds the row directly rather than through AddRow. This lets the single first
					// cell be merged across all ten columns (itself plus nine to the right) and
					// filled by the note's own formatting.
					this.cCurrentRow = this.cCurrentTable.AddRow();
					this.cCurrentRow[0].MergeRight = 9;
					Paragraph para = this.cCurrentRow[0].AddParagraph();
					Note.ToMigradoc(para);
				}
			}
			catch
			{
				// Fallback: each line of NoteContents becomes one row with a span of ten.
				foreach (string s in sNote)
				{
					this.AddRow(this.Cell(s, 10, this.White, this.JustifyLeft, this.SmallFont));		
				}
			}
		}
		
		this.cCurrentTable.BottomPadding = Unit.FromInch(.0125);
		this.cCurrentTable.TopPadding = Unit.FromInch(.0125);
        // Draws a box around the whole table and a line under the caption row only, since this
        // table has no totals row.
        this.cCurrentTable.SetEdge(0, 0, this.cCurrentTable.Columns.Count, this.cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);
        this.cCurrentTable.SetEdge(0, 0, this.cCurrentTable.Columns.Count, 1, Edge.Bottom, BorderStyle.Single, 1, Colors.Black);
		this.FinalizeTable(3);
		this.cDocument.LastSection.AddParagraph("\n");
	}

	/// <summary>
	/// Prints one header row and one data row of buckling figures, taken from RP, across 14
	/// columns.
	/// </summary>
	private void AddPoleBuckling(ReportParameters RP)
	{
		this.CreateTable(this.ReportFont.cPageWidth, 14);
        this.cCurrentTable.Borders.Visible = false;
        this.cCurrentTable.Format.Font = this.SmallFont.Clone();
		this.AddRow(this.Cell("Pole Buckling", 14, this.White, this.JustifyLeft, this.StandardFont, this.Bold));
		this.AddRow(this.Cell("Buckling Constant", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Buckling Column Height*\n(" + RP.Units_Len_Large_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Buckling Section Height\n(% Buckling Col. Hgt.)", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Buckling Section Diameter\n(" + RP.Units_Len_Small_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Minimum Buckling Diameter at GL\n(" + RP.Units_Len_Small_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Diameter at Tip\n(" + RP.Units_Len_Small_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Diameter at GL\n(" + RP.Units_Len_Small_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Modulus of Elasticity\n(" + RP.Units_Press_Small + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Pole Density\n(" + RP.Units_Density_Large_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Ice Density\n(" + RP.Units_Density_Large_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Pole Tip Height\n(" + RP.Units_Len_Large_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Buckling Load Capacity at Height\n(" + RP.Units_Load_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Buckling Load Applied at Height\n(" + RP.Units_Load_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Buckling Load Factor of Safety", this.Bold, this.White, this.JustifyCenter, this.SmallFont));
		this.cCurrentRow.Borders.Visible = true;

		string BLA;
		// A zero applied buckling load prints as N/A, and the margin of safety below follows the
		// same rule. As a result, a computed value of exactly zero also shows as N/A.
		if (RP.Sum_Vertical_Buckling_Load != 0)
		{
			BLA = RP.Sum_Vertical_Buckling_Load.ToString("N0");				// Buckling Load Applied
		}
		else
		{
			BLA = "N/A";
		}

		string MOS;			// Margin of Safety
		if (RP.Sum_Vertical_Buckling_Margin_Of_Safety != 0)
		{
			MOS = RP.Sum_Vertical_Buckling_Margin_Of_Safety.ToString("0.00");
		}
		else
		{
			MOS = "N/A";
		}


		// Diameters are the circumferences divided by 3.14, so 31.4 gives 10.00. Tip height is the
		// actual length less the setting depth, formatted as 00.00: 40 less 6 prints 34.00, and a
		// value under ten keeps a leading zero, so 5.5 prints as 05.50.
		this.AddRow(this.Cell(RP.Sum_Vertical_Buckling_Constant.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Sum_Vertical_Buckling_Column_Height.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Sum_Vertical_Buckling_Section_Pct_Column_Height.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Sum_Vertical_Buckling_Section_Diameter.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Sum_Vertical_Buckling_Min_GL_Diameter.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell((RP.Pole_Circum_Tip / 3.14).ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell((RP.Pole_Effective_GL_Circumference / 3.14).ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Pole_Modulus_Of_Elasticity.ToString("N0"), White, JustifyRight, SmallFont),
					this.Cell(RP.Pole_Density.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Pole_Ice_Density.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell((RP.Pole_Actual_length - RP.Pole_SettingDepth).ToString("00.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Sum_Vertical_Buckling_Capacity.ToString("N0"), White, JustifyRight, SmallFont),
					this.Cell(BLA, Yellow, JustifyRight, StandardFont),
					this.Cell(MOS, Yellow, JustifyRight, StandardFont));

		this.cCurrentTable.BottomPadding = Unit.FromInch(.03);
        this.cCurrentTable.TopPadding = Unit.FromInch(.03);
		this.cCurrentTable.SetEdge(0, 0, this.cCurrentTable.Columns.Count, this.cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);
		this.FinalizeTable(20);
		this.cDocument.LastSection.AddParagraph("\n");
	}

    /// <summary>
    /// Chooses the layout from SubtypeIndex: values below 3 get the percent-used table, and any
    /// other value gets the GO95 safety-factor table. Both layouts go through SummaryTable and
    /// differ only in the caption and the last column.
    /// </summary>
    private void AddSummaryTable(ReportParameters ReportParameters, PPLPole pPole)
    {
		if (SubtypeIndex < 3)
        {
            StandardSummaryTable(ReportParameters, pPole);
        }
        else
        {
            GO95summaryTable(ReportParameters, pPole);
        }
    }

	private void StandardSummaryTable(ReportParameters RP, PPLPole pPole)
	{
		// Percent of the allowable moment that is used. For example, 60,000 applied against
		// 120,000 allowable prints 50.0.
		this.SummaryTable("Pole Summary", RP, "Pole Capacity Used\n(%)", (RP.Sum_Bending_Moment_GL / RP.Pole_Allowable_Moment_GL * 100).ToString("0.0"));
	}

	private void GO95summaryTable(ReportParameters RP, PPLPole pPole)
	{
		// The inverse ratio of the standard layout, allowable over applied. For example, 120,000
		// over 60,000 prints 2.00, and any value above 1 means the applied moment is below the
		// allowable.
		this.SummaryTable("GO95 Pole Summary", RP, "Safety Factor\n(Allowable / Applied)", (RP.Pole_Allowable_Moment_GL / RP.Sum_Bending_Moment_GL).ToString("0.00"));
	}

	// The pole's facts, shared by both summary layouts, and the layout's result in the last column.
	private void SummaryTable(string pCaption, ReportParameters RP, string pResultHeader, string pResult)
	{
		this.CreateTable(this.ReportFont.cPageWidth, 6);
		this.cCurrentTable.Borders.Visible = false;
		this.cCurrentTable.Format.Font = this.SmallFont.Clone();
		this.AddRow(this.Cell(pCaption, 6, this.White, this.JustifyLeft, this.StandardFont, this.Bold));
		this.AddRow(this.Cell("Length Above Ground\n(" + RP.Units_Len_Large_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Setting Depth\n(" + RP.Units_Len_Large_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Circumference at GL\n(" + RP.Units_Len_Small_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Allowable Moment at GL\n(" + RP.Units_Moment_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell("Bending Moment at GL\n(" + RP.Units_Moment_Abrev + ")", this.Bold, this.White, this.JustifyCenter, this.SmallFont),
					this.Cell(pResultHeader, this.Bold, this.White, this.JustifyCenter, this.SmallFont));
		this.cCurrentRow.Borders.Visible = true;
		// Length above ground is the actual length less the setting depth, the same derivation the
		// buckling table uses for tip height. Only the last cell is passed Yellow and
		// StandardFont.
		this.AddRow(this.Cell((RP.Pole_Actual_length - RP.Pole_SettingDepth).ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Pole_SettingDepth.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Pole_Effective_GL_Circumference.ToString("0.00"), White, JustifyRight, SmallFont),
					this.Cell(RP.Pole_Allowable_Moment_GL.ToString("N0"), White, JustifyRight, SmallFont),
					this.Cell(RP.Sum_Bending_Moment_GL.ToString("N0"), White, JustifyRight, SmallFont),
					this.Cell(pResult, Yellow, JustifyRight, StandardFont));

		this.cCurrentTable.BottomPadding = Unit.FromInch(.03);
		this.cCurrentTable.TopPadding = Unit.FromInch(.03);
		this.cCurrentTable.SetEdge(0, 0, this.cCurrentTable.Columns.Count, this.cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);
		this.FinalizeTable(20);
		this.cDocument.LastSection.AddParagraph("\n");
	}

	/// <summary>
	/// Returns "LoadSummaryByOwner" (one row per owner) and "LoadSummaryByOwnerTotals" (always one
	/// row), summed over the elements that MakeGroundLineLoadSummaryTable sums.
	/// </summary>
	private DataSet MakeLoadSummaryByOwnerDatasets(DataTable pElements, ReportParameters RP)
	{
		DataSet File = new DataSet();
		DataTable ByOwner = File.Tables.Add("LoadSummaryByOwner");
		DataTable Totals = File.Tables.Add("LoadSummaryByOwnerTotals");
		// Each element column, and the name it is summed under: name + "Sum" per owner, name + "Total".
		string[,] Sums = { { "ShearLoad", "ShearLoad" }, { "MomentSumAtGL", "BendingMoment" }, { "BendingStress", "BendingStress" },
			{ "VerticalLoad", "VerticalLoad" }, { "VerticalStress", "VerticalStress" }, { "TotalStress", "TotalStress" },
			{ "PercentPoleStressCapacity", "PercentOfPoleStressCapacity" } };
		// Element types left out of every sum. A row whose Type is null is not in this list, so it
		// is kept.
		string[] Excluded = { "Unset", "Notes", "NodeJunction", "Beam", "Node" };
		// Every kept element must hold non-null doubles in the summed columns, because
		// Field<double> throws on DBNull.
		var Elements = pElements.AsEnumerable().Where(element => !Excluded.Contains(element.Field<string>("Type"))).ToList();

		ByOwner.Columns.Add("ElementOwner", typeof(string));
		ByOwner.Columns.Add("PercentAppliedLoadSum", typeof(double));
		ByOwner.Columns.Add("PercentAppliedMomentSum", typeof(double));
		Totals.Columns.Add("PercentAppliedLoadTotal", typeof(double));
		Totals.Columns.Add("PercentOfAppliedMomentTotal", typeof(double));
		// The single totals row is added before its columns exist, then filled in as each summed
		// column is created.
		DataRow Total = Totals.Rows.Add();
		for (int i = 0; i < Sums.GetLength(0); i++)
		{
			ByOwner.Columns.Add(Sums[i, 1] + "Sum", typeof(double));
			Totals.Columns.Add(Sums[i, 1] + "Total", typeof(double));
			// Sum runs immediately, so the lambda reads the current i. Totals cover all kept
			// elements, regardless of owner.
			Total[Sums[i, 1] + "Total"] = Elements.Sum(element => element.Field<double>(Sums[i, 0]));
		}

		// GroupBy keeps owners in the order they first appear among the elements, which is also
		// the order in which their rows print.
		foreach (var Owner in Elements.GroupBy(element => element.Field<string>("Owner")))
		{
			DataRow Row = ByOwner.Rows.Add();
			Row["ElementOwner"] = Owner.Key;
			for (int i = 0; i < Sums.GetLength(0); i++)
				Row[Sums[i, 1] + "Sum"] = Owner.Sum(element => element.Field<double>(Sums[i, 0]));
			// The load share is kept as a fraction, the moment share in percent, as the caller reads them.
			Row["PercentAppliedLoadSum"] = (double)Row["ShearLoadSum"] / (double)Total["ShearLoadTotal"];
			Row["PercentAppliedMomentSum"] = (double)Row["BendingMomentSum"] / (double)Total["BendingMomentTotal"] * 100;
		}
		// When the totals are nonzero, the shares add up to 1 for load and 100 for moment. For
		// example, owners with 300 and 700 of 1,000 shear give 0.3 and 0.7, which the caller
		// prints as 30.0, 70.0 and a total of 100.0. A zero total makes each share NaN or infinity
		// under double division.
		Total["PercentAppliedLoadTotal"] = ByOwner.AsEnumerable().Sum(row => row.Field<double>("PercentAppliedLoadSum"));
		Total["PercentOfAppliedMomentTotal"] = ByOwner.AsEnumerable().Sum(row => row.Field<double>("PercentAppliedMomentSum"));
		return File;
	}

}
}
