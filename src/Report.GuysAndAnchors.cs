/*
 * Builds three MigraDoc tables for a pole's guy system: an anchor and rod load summary, a nested
 * component summary that lists each anchor with the guys attached to it and the struts on each
 * guy, and a guy wire detail table. Each table method returns early on an empty input table.
 * Otherwise it creates a table, adds header rows and data rows through AddRow and Cell, sets
 * padding and box borders, calls FinalizeTable and adds a blank paragraph. In the standard report
 * the owner and maximum-load cells are passed as null, and the table is created with one or two
 * fewer columns to match. Capacity percentages are sorted into four bands by one shared helper,
 * which drives both the cell colors and the summary label.
 */
using System;
using System.Linq;
using System.Data;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using PPL_Lib;
using PPL_Lib.ReportItems;

namespace OCalcProReporting
{
	public partial class Report : ReportTemplate
	{
		/// <summary>
		/// Writes one row per anchor. The description spans 3 columns, followed by an owner column
		/// and nine data columns, for 13 columns in all, or 12 in the standard report where the
		/// owner cell is null.
		/// </summary>
		private void AddGuyAnchorRodLoadSummary(DataTable pAnchor, ReportParameters RP)
		{
			// An empty table adds nothing to the document, not even the trailing blank paragraph.
			if(pAnchor.Rows.Count == 0) return;

			// The column count must match the cells in each row: 3 spanned description columns + 1
			// owner + 9 data columns.
			CreateTable(ReportFont.cPageWidth, IsStandardReport == true ? 12 : 13);
			cCurrentTable.Borders.Visible = false;
			cCurrentTable.Format.Font = SmallFont.Clone();

			AddRow(new CellDefinition [] 
			{
				Cell("Anchor/Rod Load Summary ", 3, White, JustifyLeft, StandardFont, Bold),
				IsStandardReport == true ? null : Cell("Owner", Bold, White, JustifyCenter, SmallFont),
				Cell("Rod Length AGL\n(" + RP.Units_Len_Small_Abrev + ")", Bold, White, JustifyCenter, SmallFont),
				Cell("Lead Length\n(" + RP.Units_Len_Large_Abrev + ")", Bold, White, JustifyCenter, SmallFont),
				Cell("Lead Angle\n(deg)", Bold, White, JustifyCenter, SmallFont),
				Cell("Strength of Assembly\n(" + RP.Units_Load_Abrev + ")", Bold, White, JustifyCenter, SmallFont),
				Cell("Anchor/Rod Strength Factor", Bold, White, JustifyCenter, SmallFont),
				Cell("Allowable Load\n(" + RP.Units_Load_Abrev + ")", Bold, White, JustifyCenter, SmallFont),
				Cell("Max Load²\n(" + RP.Units_Load_Abrev + ")", Bold, White, JustifyCenter, SmallFont),
				Cell("Load at Pole MCU³\n(" + RP.Units_Load_Abrev + ")", Bold, White, JustifyCenter, SmallFont),
				Cell("Max Required Capacity² (%)", Bold, White, JustifyCenter, SmallFont),
			});
			// Only the header row gets visible borders; the table default set above stays hidden
			// for the other rows.
			cCurrentRow.Borders.Visible = true;
			
			foreach(DataRow row in pAnchor.Rows)
			{
				double dRodOrHoldingStrength = 0;
				// Strength of Assembly is the smaller of rod and holding strength, rounded to
				// whole units. For example, rod 16000 and holding 12500.4 give 12,500; when the
				// two are equal, the rod strength is used.
				if((double)row["RodStrength"] <= (double)row["HoldingStrength"])
					dRodOrHoldingStrength = Math.Round((double)row["RodStrength"], 0);										
				else
					dRodOrHoldingStrength = Math.Round((double)row["HoldingStrength"], 0);	

				string sRodOrHoldingStrength = dRodOrHoldingStrength.ToString("N0");
				string sOwner = "";
				// An owner that trims to "<UNDEFINED>", in any letter case, is shown as a blank
				// cell; any other owner is shown trimmed.
				if(ScrubOwner(row["Owner"].ToString()).ToUpper() != "<UNDEFINED>")
					sOwner = ScrubOwner(row["Owner"].ToString());
				// Max required capacity is max load over allowable load, in percent, to one
				// decimal: 4500 / 9000 gives 50.0. A zero allowable load gives an infinite or NaN
				// double rather than an exception.
				double dCapacity_Consumed_Max_Percent = Math.Round(100 * (double)row["Capacity_Consumed_Max"] / (double)row["Capacity_Allowable"], 1);

				AddRow(new CellDefinition[] 
				{
					Cell(row["Description"].ToString(), 3, White, JustifyLeft, SmallFont),
					IsStandardReport == true ? null : Cell(sOwner, White, JustifyLeft, SmallFont),
					Cell(Math.Round((double)row["RodLengthAGL"], 2).ToString("0.00"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["Offset"], 2).ToString("0.00"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["Angle"], 1).ToString("0.0"), White, JustifyRight, SmallFont),
					Cell(sRodOrHoldingStrength, White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["StrengthFactor"], 2).ToString("0.00"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["Capacity_Allowable"], 0).ToString("N0"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["Capacity_Consumed_Max"], 0).ToString("N0"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["Capacity_Consumed"], 0).ToString("N0"), White, JustifyRight, SmallFont),
					Cell(Math.Round(dCapacity_Consumed_Max_Percent, 1).ToString("0.0"), White, JustifyRight, SmallFont)
				});
			}

			// Adds small top and bottom padding to every cell so the small font rows do not crowd.
			cCurrentTable.BottomPadding = Unit.FromInch(0.03);
			cCurrentTable.TopPadding = Unit.FromInch(0.03);

			// Draws one box around the whole table, since inner borders stay hidden apart from the
			// header row.
			cCurrentTable.SetEdge(0, 0, cCurrentTable.Columns.Count, cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);			
			FinalizeTable(20);
			cDocument.LastSection.AddParagraph("\n");
		}

		/// <summary>
		/// Lists each anchor, then every guy whose parent anchor is that anchor or is merged with
		/// it, then each strut on that guy. The nominal pair of columns uses the load from the
		/// worst wind angle on the pole. The pair for individual maximum load appears only outside
		/// the standard report. A final row names the worst band reached by any component.
		/// </summary>
		private void AddGuyAndAnchorTable(DataTable pAnchors, DataTable pGuys, DataTable pStruts, ReportParameters RP)
		{
			// The limits are 100 minus the environment thresholds. For example, values of 0, 5 and
			// 10 give high, middle and low limits of 100, 95 and 90. These are read before the
			// empty check, so they are fetched even when no table is drawn.
			double dHighLimit = 100.0 - cPPLMain.CurrentPoleLoadInfo.cLAC.cEnvironment.GetValueDouble("Guy Inadequate Thresh");
			double dMiddleLimit = 100.0 - cPPLMain.CurrentPoleLoadInfo.cLAC.cEnvironment.GetValueDouble("Guy At Cap Thresh");
			double dLowLimit = 100.0 - cPPLMain.CurrentPoleLoadInfo.cLAC.cEnvironment.GetValueDouble("Guy Near Cap Thresh");

			if(pAnchors.Rows.Count == 0) return;

			// Column layout: description spans 4, then lead length, lead angle and height (7), the
			// two nominal columns (9), and the two maximum-load columns (11).
			CreateTable(ReportFont.cPageWidth, IsStandardReport == true ? 9 : 11);
			cCurrentTable.Borders.Visible = false;

			// The group header's spans of 7, 2 and 2 must add up to the column count; the last
			// group is null in the standard report.
			AddRow(new CellDefinition[] {				
				Cell(new object[] {"Guy System Component Summary", Bold, 7, JustifyLeft}),
				Cell(new object[] {"Load From Worst Wind Angle on Pole", Bold, 2, JustifyCenter}),
				IsStandardReport == true ? null : Cell(new object[] {"Individual Maximum Load", Bold, 2, JustifyCenter})
			});
			cCurrentRow.Borders.Visible = true;
			AddRow(new CellDefinition[] 
			{
				Cell(new object[] { "Description", Bold, 4, JustifyLeft }),
				Cell(new object[] { "Lead Length (" + RP.Units_Len_Large_Abrev + ")", Bold, JustifyCenter }),
				Cell(new object[] { "Lead Angle (deg)", Bold, JustifyCenter }),
				Cell(new object[] { "Height\n(" + RP.Units_Len_Large_Abrev + ")", Bold, JustifyCenter }),
				Cell(new object[] { "Nominal Capacity (%)", Bold, Yellow, JustifyCenter }),
				Cell(new object[] { "Wind Angle (deg)", Bold, JustifyCenter }),		
				IsStandardReport == true ? null : Cell(new object[] { "Max Load Capacity (%)", Bold, Yellow, JustifyCenter }),
				IsStandardReport == true ? null : Cell(new object[] { "Wind Angle (deg)", Bold, JustifyCenter })
			});
			cCurrentRow.Borders.Visible = true;

			// Running maxima over all anchors, guys and struts feed the summary row. Because they
			// start at 0, a negative percentage never lowers the summary below the Adequate band.
			double dAnchorMaxNominal = 0.0;
			double dAnchorMaxCapacity = 0.0;
			double dGuyMaxNominal = 0.0;
			double dGuyMaxCapacity = 0.0;
			double dStrutMaxNominal = 0.0;
			double dStrutMaxCapacity = 0.0;
			
			// The indents use non-breaking spaces: guys get one block of five, struts get two,
			// under their anchor.
			string spaceX5 = new string('\u00A0', 5);
			string rightTriangle = "▶ ";
			string blackCircle = "● ";
			string emptyCircle = "○ ";

			foreach(DataRow pRowAnchor in pAnchors.Rows)
			{
				double dCapacityConsumed = (double)pRowAnchor["Capacity_Consumed"];
				double dCapacityConsumed_Max = (double)pRowAnchor["Capacity_Consumed_Max"];
				double dCapacityAllowable = (double)pRowAnchor["Capacity_Allowable"];
				// Nominal percent uses the load at the pole's worst wind angle; the max percent
				// uses the largest load for this anchor. Both are measured against the same
				// allowable capacity.
				double dCapacityConsumedPercent = dCapacityConsumed / dCapacityAllowable * 100.0;
				double dCapacityConsumed_Max_Percent = dCapacityConsumed_Max / dCapacityAllowable * 100.0;

				dAnchorMaxNominal = Math.Max(dCapacityConsumedPercent, dAnchorMaxNominal);
				dAnchorMaxCapacity = Math.Max(dCapacityConsumed_Max_Percent, dAnchorMaxCapacity);

				// Average wind angle of guy cables for this anchor
				string sGUID = pRowAnchor["Guid"].ToString();
				int iCountCables = 0;
				double dAvgWindAngle = 0;
				// Guys are matched to this anchor by their stored GuidOfAnchor string. Wind angles
				// of 30 and 50 give an average of 40.
				foreach(DataRow pRowGuy in pGuys.Rows)
				{
					if(pRowGuy["GuidOfAnchor"].ToString() == sGUID)
					{
						dAvgWindAngle += (double)pRowGuy["Wind_Angle"];
						iCountCables++;
					}
				}

				iCountCables = Math.Max(1, iCountCables); // if none then just do 0; if 1 then just do angle itself; if 2+ do the sum of angles divided by the count

				// The anchor row leaves Height blank. Every row's nominal wind angle column shows
				// the same pole-level RP.Sum_MCU_Wind_Angle.
				AddRow(new CellDefinition [] 
				{
					Cell(new object[] { rightTriangle + pRowAnchor["Description"].ToString(), 4, JustifyLeft }),
					Cell(new object[] { Math.Round((double)pRowAnchor["Offset"], 2).ToString("0.0"), JustifyRight }),
					Cell(new object[] { Convert.ToDouble(pRowAnchor["Angle"]).ToString("0.0"), JustifyRight }),
					Cell(new object[] { string.Empty, JustifyRight }),
					Cell(new object[] { Math.Round(dCapacityConsumedPercent,2).ToString("0.0"), Yellow, JustifyRight, StandardFont, Bold, GetColorFromValueAndTolerance(dCapacityConsumedPercent, dLowLimit, dMiddleLimit, dHighLimit) }),
					Cell(new object[] { RP.Sum_MCU_Wind_Angle.ToString("0.0"), JustifyRight }),
					IsStandardReport == true ? null : Cell(new object[] { Math.Round(dCapacityConsumed_Max_Percent,2).ToString("0.0"), Yellow, JustifyRight, StandardFont, Bold, GetColorFromValueAndTolerance(dCapacityConsumed_Max_Percent, dLowLimit, dMiddleLimit, dHighLimit) }),
					IsStandardReport == true ? null : Cell(new object[] { (dAvgWindAngle / iCountCables).ToString("0.0"), JustifyRight }),
				});

				// Save a reference to the anchor for future comparisons
				PPLAnchor pPPLAnchor = cPPLMain.FindElementByGuid(new Guid(pRowAnchor["Guid"].ToString()), cPPLMain.cCurrentGroundlineElement) as PPLAnchor;
				
				// This second pass over guys matches by looking up each guy element and taking its
				// parent anchor, not by GuidOfAnchor. That lets it pick up guys on anchors merged
				// with this one.
				foreach(DataRow pRowGuy in pGuys.Rows)
				{
					// We only do guys that are attached directly to this assembly
					PPLAnchor pGuyAnchor = cPPLMain.FindElementByGuid(new Guid(pRowGuy["Guid"].ToString()), cPPLMain.cCurrentGroundlineElement).Parent as PPLAnchor;
					// A guy is listed if its parent is the same anchor object or reports being
					// merged with it. A guy listed here is also included in the guy maxima.
					if(pGuyAnchor == pPPLAnchor || pGuyAnchor.MergedWithAnchor(pPPLAnchor))
					{
						double pTension = (double)pRowGuy["TensionAppliedTotal"];
						double pCapacityAllowable = (double)pRowGuy["Capacity_Allowable"];
						double pCapacityConsumedMax = (double)pRowGuy["Capacity_Consumed_Max"];

						// A guy's nominal percent comes from its total applied tension over
						// allowable capacity. Tension 3000 against 10000 allowable gives 30.0.
						double dCapacityConsumed_Nominal = pTension / pCapacityAllowable * 100.0;
						double dGuyCapacityConsumed_Max = pCapacityConsumedMax / pCapacityAllowable * 100.0;
						dGuyMaxNominal = Math.Max(dCapacityConsumed_Nominal, dGuyMaxNominal);
						dGuyMaxCapacity = Math.Max(dGuyCapacityConsumed_Max, dGuyMaxCapacity);

						// Guy rows leave lead length and lead angle empty, because those columns
						// describe the anchor above them.
						AddRow(new CellDefinition[] 
						{
							Cell(new object[] { spaceX5 + blackCircle + pRowGuy["Description"].ToString() + " (" + pRowGuy["Type"].ToString() + ")", 4, JustifyLeft }),
							Cell(),
							Cell(),
							Cell(new object[] { Math.Round((double)pRowGuy["Height"], 2).ToString("0.0"), JustifyRight }),
							Cell(new object[] { dCapacityConsumed_Nominal.ToString("0.0"), Yellow, JustifyRight, StandardFont, Bold, GetColorFromValueAndTolerance(dCapacityConsumed_Nominal, dLowLimit, dMiddleLimit, dHighLimit) }),
							Cell(new object[] { RP.Sum_MCU_Wind_Angle.ToString("0.0"), JustifyRight }),
							IsStandardReport == true ? null : Cell(new object[] { Math.Round(dGuyCapacityConsumed_Max,1).ToString("0.0"), Yellow, JustifyRight, StandardFont, Bold, GetColorFromValueAndTolerance(dGuyCapacityConsumed_Max, dLowLimit, dMiddleLimit, dHighLimit) }),		
							IsStandardReport == true ? null : Cell(new object[] { Math.Round((double)pRowGuy["Wind_Angle"], 1).ToString("0.0"), JustifyRight }),		
						});

						string sGuyGUID = pRowGuy["Guid"].ToString();

						// Struts are matched to the current guy by their GuidOfGuy string.
						foreach(DataRow pRowStrut in pStruts.Rows)
						{
							if(pRowStrut["GuidOfGuy"].ToString() == sGuyGUID)
							{
								double pLoadTotalBase = (double)pRowStrut["StrutTotalAppliedLoad"];
								double pLoadMaxBase = (double)pRowStrut["StrutMaxAppliedLoad"];
								double pCapacity = (double)pRowStrut["StrutCapacity"];
								// Strut percentages divide total and maximum applied load by the
								// strut capacity. Load 2000 on capacity 8000 gives 25.0.
								double dStrutTotalPercent = pLoadTotalBase / pCapacity * 100.0;
								double dStrutMaxPercent = pLoadMaxBase / pCapacity * 100.0;

								dStrutMaxNominal = Math.Max(dStrutTotalPercent, dStrutMaxNominal);
								dStrutMaxCapacity = Math.Max(dStrutMaxPercent, dStrutMaxCapacity);

								// The strut label depends on the anchor from the outer loop, not
								// on the guy's own parent. It reads Truss when that anchor is a
								// truss anchor and Sidewalk otherwise.
								String att = "Truss";
								if(pPPLAnchor.IsTrussAnchor() == false) att = "Sidewalk";

								AddRow(new CellDefinition[] 
								{
									Cell(new object[] { spaceX5 + spaceX5 + emptyCircle + att + " Strut", 4, JustifyLeft}),
									Cell(new object[] { Math.Round((double)pRowStrut["StrutLength"], 2).ToString("0.0"), JustifyRight }),
									Cell(new object[] { Math.Round((double)pRowStrut["Angle"], 2).ToString("0.0"), JustifyRight }),	
									Cell(new object[] { Math.Round((double)pRowStrut["StrutHeight"], 2).ToString("0.0"), JustifyRight }),
									Cell(new object[] { dStrutTotalPercent.ToString("0.0"), Yellow, JustifyRight, StandardFont, Bold, GetColorFromValueAndTolerance(dStrutTotalPercent, dLowLimit, dMiddleLimit, dHighLimit) }),
									Cell(new object[] { RP.Sum_MCU_Wind_Angle.ToString("0.0"), JustifyRight }),
									IsStandardReport == true ? null : Cell(new object[] { dStrutMaxPercent.ToString("0.0"), Yellow, JustifyRight, StandardFont, Bold, GetColorFromValueAndTolerance(dStrutMaxPercent, dLowLimit, dMiddleLimit, dHighLimit) }),
									IsStandardReport == true ? null : Cell(new object[] { Math.Round((double)pRowGuy["Wind_Angle"],1).ToString("0.0"), JustifyRight }),
								});
							} // if this strut matches the guy we're doing
						} // for each possible strut
					} // if this cable matches the anchor/assembly we're looking for
				} // for each possible guy cable
			} // for each possible anchor/assembly


			// The summary uses the single highest percentage among anchors, guys and struts, so
			// one component in a higher band sets the label for the whole system.
			double dMaxAllAssembliesNominal = Math.Max(Math.Max(dAnchorMaxNominal, dGuyMaxNominal), dStrutMaxNominal);
			double dMaxAllAssembliesCapacity = Math.Max(Math.Max(dAnchorMaxCapacity, dGuyMaxCapacity), dStrutMaxCapacity);

			AddRow(new CellDefinition [] 
			{
				Cell(new object[] {"System Capacity Summary:", Bold, 7, JustifyRight} ),
				Cell(new object[] {GetNameFromValueAndTolerance(dMaxAllAssembliesNominal, dLowLimit, dMiddleLimit, dHighLimit), 2, Yellow, JustifyCenter, StandardFont, Bold, GetColorFromValueAndTolerance(dMaxAllAssembliesNominal, dLowLimit, dMiddleLimit, dHighLimit) } ),
				IsStandardReport == true ? null : Cell(new object[] {GetNameFromValueAndTolerance(dMaxAllAssembliesCapacity, dLowLimit, dMiddleLimit, dHighLimit), 2, Yellow, JustifyCenter, StandardFont, Bold, GetColorFromValueAndTolerance(dMaxAllAssembliesCapacity, dLowLimit, dMiddleLimit, dHighLimit) })
			});
			cCurrentRow.Borders.Visible = true;

			cCurrentTable.BottomPadding = Unit.FromInch(0.03);
			cCurrentTable.TopPadding = Unit.FromInch(0.03);

			// Draws the outer box; the next call adds a second box around the nominal column pair.
			cCurrentTable.SetEdge(0, 0, cCurrentTable.Columns.Count, cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);
			// This boxes the two nominal columns, which follow the 7 columns of Description, Lead
			// Length, Lead Angle and Height in both layouts.
			cCurrentTable.SetEdge(7, 0, 2, cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);
			
			// Ends the table and adds a blank paragraph after it, as the other two tables do.
			FinalizeTable(20);
			cDocument.LastSection.AddParagraph("\n");
		}

		private void AddGuyDetailTable(DataTable pGuy, ReportParameters RP)
		{
			// Nothing is drawn when there are no guys.
			if(pGuy.Rows.Count == 0) return;

			// The Description and Type cells take 3, the Owner column 1 and ten data columns 1 each:
			// 14 columns, or 13 in the standard report, where the Owner cell is null.
			CreateTable(ReportFont.cPageWidth, IsStandardReport == true ? 13 : 14);
			// All cells default to the small font, while the title cell asks for StandardFont on
			// its own.
			cCurrentTable.Format.Font = SmallFont.Clone();
			cCurrentTable.Borders.Visible = false;

			AddRow(new CellDefinition [] 
			{
				Cell("Guy Wire and Brace", 3, White, JustifyLeft, StandardFont, Bold),
				IsStandardReport == true ? null : Cell("Owner", Bold, White, JustifyCenter, SmallFont),
				Cell("Attach Height\n(" + RP.Units_Len_Large_Abrev + ")", Bold, White, JustifyCenter, SmallFont), 
				Cell("End Height\n(" + RP.Units_Len_Large_Abrev + ")", Bold, White, JustifyCenter, SmallFont), 
				Cell("Lead/Span Length\n(" + RP.Units_Len_Large_Abrev + ")", Bold, White, JustifyCenter, SmallFont), 
				Cell("Wire Diameter\n(" + RP.Units_Len_Tiny_Abrev + ")", Bold, White, JustifyCenter, SmallFont), 
				Cell("Percent Solid\n(%)", Bold, White, JustifyCenter, SmallFont), 
				Cell("Lead Angle\n(deg)", Bold, White, JustifyCenter, SmallFont), 
				Cell("Incline Angle\n(deg)", Bold, White, JustifyCenter, SmallFont), 
				Cell("Wire Weight (" + RP.Units_Weight_Abrev + "/" + RP.Units_Len_Large_Abrev + ")", Bold, White, JustifyCenter, SmallFont),
				Cell("Rest Length\n(" + RP.Units_Len_Large_Abrev + ")", Bold, White, JustifyCenter, SmallFont),
				Cell("Stretch Length\n(" + RP.Units_Len_Small_Abrev + ")", Bold, White, JustifyCenter, SmallFont)
			});
			cCurrentRow.Borders.Visible = true;

			foreach(DataRow row in pGuy.Rows)
			{
				// Description spans 2 columns and Type 1, so together they fill the 3 header
				// columns under "Guy Wire and Brace". PercentSolid is stored as a fraction and
				// shown times 100, so 0.85 becomes 85.00. Diameter and weight use "0.0##", which
				// shows one to three decimals.
				AddRow(new CellDefinition [] 
				{
					Cell(row["Description"].ToString(), 2, White, JustifyLeft, SmallFont),
					Cell(row["Type"].ToString(), White, JustifyLeft, SmallFont),
					IsStandardReport == true ? null : Cell(ScrubOwner(row["Owner"].ToString()), White, JustifyLeft, SmallFont),
					Cell(Math.Round((double)row["Height"], 2).ToString("0.00"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["HeightAtOtherEnd"], 2).ToString("0.00"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["LeadLength"], 2).ToString("0.00"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["Diameter"], 3).ToString("0.0##"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["PercentSolid"] * 100, 2).ToString("0.00"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["LeadAngle"], 2).ToString("0.0"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["InclineAngle"], 2).ToString("0.0"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["Weight"], 3).ToString("0.0##"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["RestingLength"], 3).ToString("0.00"), White, JustifyRight, SmallFont),
					Cell(Math.Round((double)row["StretchAtCurrentTension"], 3).ToString("0.00"), White, JustifyRight, SmallFont)
				});
			}

			// Uses the same padding and outer box as the other two tables.
			cCurrentTable.BottomPadding = Unit.FromInch(0.03);
			cCurrentTable.TopPadding = Unit.FromInch(0.03);

			cCurrentTable.SetEdge(0, 0, cCurrentTable.Columns.Count, cCurrentTable.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);
			
			// Graphically enhance the header row
			cCurrentTable.SetEdge(0, 0, cCurrentTable.Columns.Count, 1, Edge.Bottom, BorderStyle.Single, 1, Colors.Black);

			// Ends the guy detail table and adds a blank paragraph after it.
			FinalizeTable(20);
			cDocument.LastSection.AddParagraph("\n");
		}

		// The capacity bands, from below the low limit up to above the high limit.
		private static readonly string[] cBandNames = { "Adequate", "Near Capacity", "At Capacity", "Inadequate" };
		/// <summary>
		/// Colors line up by index with cBandNames and the band numbers returned below: 0 black, 1
		/// blue, 2 dark orange, 3 red.
		/// </summary>
		private static readonly Color[] cBandColors = { Colors.Black, Colors.Blue, Colors.DarkOrange, Colors.Red };

		/// <summary>
		/// Returns band 3 only strictly above the high limit. A value equal to the high or middle
		/// limit is band 2, and a value equal to the low limit is band 1. With limits 90, 95 and
		/// 100, the value 92 gives 1, 100 gives 2 and 100.1 gives 3. A NaN value fails every
		/// comparison and lands in band 0. The bands assume low ≤ middle ≤ high.
		/// </summary>
		private int GetBandFromValueAndTolerance(double pValue, double pLow, double pMiddle, double pHigh)
		{
			if(pValue > pHigh) return 3;
			if(pValue >= pMiddle) return 2;
			return pValue >= pLow ? 1 : 0;
		}

		/// <summary>
		/// Returns the band's color, which is applied to the capacity cells of both tables.
		/// </summary>
		private Color GetColorFromValueAndTolerance(double pValue, double pLow, double pMiddle, double pHigh)
		{
			return cBandColors[GetBandFromValueAndTolerance(pValue, pLow, pMiddle, pHigh)];
		}

		/// <summary>
		/// Returns the band's label, shown in the System Capacity Summary row.
		/// </summary>
		private string GetNameFromValueAndTolerance(double pValue, double pLow, double pMiddle, double pHigh)
		{
			return cBandNames[GetBandFromValueAndTolerance(pValue, pLow, pMiddle, pHigh)];
		}

		/// <summary>
		/// Trims leading and trailing white space from the owner; the load summary compares this
		/// trimmed result against "&lt;UNDEFINED&gt;".
		/// </summary>
		private string ScrubOwner(string pOwner)
		{
			return pOwner.Trim();
		}
	}
}
