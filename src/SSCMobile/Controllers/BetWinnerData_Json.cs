namespace SSCMobile.Controllers
{
    /// <summary>
    /// 中奖榜
    /// </summary>
    public class BetWinnerData_Json
    {
        // 用户名
        public string UserName;
        //订单号
        public string OrderID;
        //游戏名称
        public string LotteryType;
        //玩法名称
        public string BetContent;
        //期数
        public string ExpectNumber;
        //日期
        public string date_time;
        //投注时间
        public string BetTime;
        //内容
        public string Content;
        //投注注数
        public string BetCount;
        //投注金额
        public string BetMoney;
        //中奖金额
        public decimal WinningMoney;
        //中奖状态
        public string WinStatus;
    }
}
