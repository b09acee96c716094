namespace config
{
    /// <summary>
    /// 时时彩（彩种类别1）玩法的 bet_id（lottery_setting.bet_id）
    /// </summary>
    public static class CEnumsscLottery_BetType
    {
        public const int str定位胆 = 22;
    }
}
