// Stand-in for the host program's library (PPL_Lib): the elements of a pole, the host's settings and
// the analysis results that the report reads. Only what the report calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using MigraDocCore.DocumentObjectModel;

namespace PPL_Lib
{
    /// <summary>Results of the host's analysis that the report prints; the host fills them.</summary>
    public class ReportParameters
    {
        public string Sum_Reporting_Angle_Type;
        public double Sum_Reporting_Angle, Sum_GLCU_Load_Angle, Sum_Bending_Moment_GL, Sum_MCU_Wind_Angle;
        public double Pole_Allowable_Moment_GL, Pole_Allowable_Stress_GL;
        public double Sum_Vertical_Buckling_Load, Sum_Vertical_Buckling_Margin_Of_Safety, Sum_Vertical_Buckling_Constant;
        public double Sum_Vertical_Buckling_Column_Height, Sum_Vertical_Buckling_Section_Pct_Column_Height;
        public double Sum_Vertical_Buckling_Section_Diameter, Sum_Vertical_Buckling_Min_GL_Diameter, Sum_Vertical_Buckling_Capacity;
        public double Pole_Circum_Tip, Pole_Effective_GL_Circumference, Pole_Modulus_Of_Elasticity, Pole_Density, Pole_Ice_Density;
        public double Pole_Actual_length, Pole_SettingDepth;
        public string Units_Load_Abrev, Units_Moment_Abrev, Units_Press_Small, Units_Len_Tiny_Abrev, Units_Len_Small_Abrev;
        public string Units_Len_Large_Abrev, Units_Weight_Abrev, Units_Density_Large_Abrev;
    }

    public class PPLElement
    {
        public Guid Guid;
        public PPLElement Parent;
        public List<PPLElement> Children = new List<PPLElement>();

        public void AddChild(PPLElement pChild)
        {
            pChild.Parent = this;
            Children.Add(pChild);
        }
    }

    public class PPLPole : PPLElement
    {
        /// <summary>The absolute difference of two angles in radians, folded into 0..π.</summary>
        public static double AbsoluteAngleDifference(double pAngle1, double pAngle2)
        {
            double difference = Math.Abs(pAngle1 - pAngle2) % (2 * Math.PI);
            return difference > Math.PI ? 2 * Math.PI - difference : difference;
        }
    }

    public class PPLGridModel
    {
        public class Attribute
        {
            public static double DegreesToRadians(double pDegrees)
            {
                return pDegrees * Math.PI / 180;
            }
        }
    }

    public class PPLAnchor : PPLElement
    {
        public PPLAnchor cMergedWith;
        public bool cIsTruss;

        /// <summary>Whether this anchor and pAnchor are merged into one, either way round.</summary>
        public bool MergedWithAnchor(PPLAnchor pAnchor)
        {
            return pAnchor != null && (cMergedWith == pAnchor || pAnchor.cMergedWith == this);
        }

        public bool IsTrussAnchor()
        {
            return cIsTruss;
        }
    }

    public class PPLNotes : PPLElement
    {
        public string cText;

        public void ToMigradoc(Paragraph pParagraph)
        {
            pParagraph.AddText(cText);
        }
    }

    /// <summary>The host's settings, by name.</summary>
    public class PPLEnvironment
    {
        public Dictionary<string, string> cValues = new Dictionary<string, string>();

        public double GetValueDouble(string pName)
        {
            return double.Parse(cValues[pName], CultureInfo.InvariantCulture);
        }
    }

    public class PPLLoadAnalysisCase
    {
        public PPLEnvironment cEnvironment = new PPLEnvironment();
    }

    public class PPLPoleLoadInfo
    {
        public PPLLoadAnalysisCase cLAC = new PPLLoadAnalysisCase();
    }

    public class PPLMain
    {
        public PPLElement cCurrentGroundlineElement;
        public PPLPoleLoadInfo CurrentPoleLoadInfo = new PPLPoleLoadInfo();

        /// <summary>pStart or the element below it with that Guid, else null.</summary>
        public PPLElement FindElementByGuid(Guid pGuid, PPLElement pStart)
        {
            if (pStart.Guid == pGuid) return pStart;
            foreach (PPLElement child in pStart.Children)
            {
                PPLElement found = FindElementByGuid(pGuid, child);
                if (found != null) return found;
            }
            return null;
        }
    }
}
