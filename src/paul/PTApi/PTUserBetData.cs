/*
 * Holds one round of a player's betting as reported by the remote game interface, with every
 * value, amounts and times included, kept as a string.
 */
namespace paul.PTApi
{
    /// <summary>
    /// PT 玩家的一局：玩家、局号、游戏、时间、投注、派彩、局后余额
    /// </summary>
    public class PTUserBetData
    {
        public string PLAYERNAME { get; set; }
        public string GAMEID { get; set; }
        public string GAMECODE { get; set; }
        public string GAMENAME { get; set; }
        public string GAMEDATE { get; set; }
        public string BET { get; set; }
        public string WIN { get; set; }
        public string BALANCE { get; set; }
    }
}
