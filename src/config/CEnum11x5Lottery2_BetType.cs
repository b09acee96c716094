namespace config
{
    /// <summary>
    /// 11选5（彩种类别2）玩法的 bet_id（lottery_setting.bet_id）。
    /// Int constants, not an enum: the code assigns them to int and adds 100 to mark the
    /// single-entry variant (133 and 134 are the single-entry direct plays).
    /// </summary>
    public static class CEnum11x5Lottery2_BetType
    {
        public const int str前三直选 = 21;
        public const int str前三组选 = 22;
        public const int str中三组选 = 23;
        public const int str后三直选 = 24;
        public const int str后三组选 = 25;
        public const int str前二直选 = 26;
        public const int str前二组选 = 27;
        public const int str后二直选 = 28;
        public const int str后二组选 = 29;
        public const int str前三不定位 = 30;
        public const int str后三不定位 = 31;
        public const int str定位胆 = 32;
        public const int str后三直选单式 = 33;
        public const int str前三直选单式 = 34;
    }
}
