/*
 * Defines a paged list of draw rows and a bet option. LHCPage wraps a total and a list of rows,
 * each row holds one issue's seven numbers and their labels, and LHCBet holds up to seven id and
 * rate pairs.
 */
using System.Collections.Generic;
using System.Web;

namespace TalviDor.ViewModels
{
    /// <summary>
    /// The lower-case class name rows matches LHCPage's property name. C# still resolves
    /// List&lt;rows&gt; to this type, but renaming either one needs care.
    /// </summary>
    public class rows {
        public string lhxId { get; set; }
        public string issueNo { get; set; }
        public string openDate { get; set; }
        public string no1 { get; set; }
        public string no2 { get; set; }
        public string no3 { get; set; }
        public string no4 { get; set; }
        public string no5 { get; set; }
        public string no6 { get; set; }
        public string no7 { get; set; }
        public string sxNo { get; set; }
        public string bdNo { get; set; }
        public string wxNo { get; set; }
        public string dsNo { get; set; }
        public string dxNo { get; set; }
        public string hsDsNo { get; set; }
        public string hsDxNo { get; set; }
        /// <summary>
        /// totalNo is the only int in the row. Every other value is a string, the seven numbers
        /// included.
        /// </summary>
        public int totalNo { get; set; }
        public string totalDsNo { get; set; }
        public string totalDxNo { get; set; }
    }

    public class LHCPage
    {
        public int total { get; set; }
        public List<rows> rows { get; set; }
    }

    public class LHCBet {
        public string betName { get; set; }
        public string betNo { get; set; }
        /// <summary>
        /// betId with betRate forms the first pair, and betId1 to betId6 with betRate1 to betRate6
        /// form six more. Any pair that is never set reads as 0 and 0.0.
        /// </summary>
        public int betId { get; set; }
        public double betRate { get; set; }
        /// <summary>
        /// betRateMore is a string that sits beside the double rates, so this class does not treat
        /// it as a number.
        /// </summary>
        public string betRateMore { get; set; }
        public int betId1 { get; set; }
        public double betRate1 { get; set; }
        public int betId2 { get; set; }
        public double betRate2 { get; set; }
        public int betId3 { get; set; }
        public double betRate3 { get; set; }
        public int betId4 { get; set; }
        public double betRate4 { get; set; }
        public int betId5 { get; set; }
        public double betRate5 { get; set; }
        public int betId6 { get; set; }
        public double betRate6 { get; set; }
    }
}
