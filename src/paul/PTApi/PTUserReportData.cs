/*
 * One report row as received, with counts and amounts left as strings, so callers must parse them
 * before doing arithmetic.
 */
namespace paul.PTApi
{
    /// <summary>
    /// PT 报表一行：日期、玩家、局数、投注、派彩、玩家输额（投注减派彩）
    /// </summary>
    public class PTUserReportData
    {
        public string STATSDATE { get; set; }
        public string PLAYERNAME { get; set; }
        public string GAMES { get; set; }
        public string BETS { get; set; }
        public string WINS { get; set; }
        public string NETLOSS { get; set; }
    }
}
