namespace paul.MGApi
{
    /// <summary>
    /// MG 玩家的一局（投注报表的一行）
    /// </summary>
    public class MGUserBetData
    {
        public string PLAYERNAME { get; set; }
        public string GAMEID { get; set; }
        public string GAMENAME { get; set; }
        public string GAMEDATE { get; set; }
        public string BET { get; set; }
        public string WIN { get; set; }
        public string BALANCE { get; set; }
    }
}
