using System;

namespace ClsDatabase
{
    /// <summary>
    /// Names of the tables that are split by month. Bets and money orders are kept in monthly
    /// tables (lottery_bet_yyyyMM, money_order_yyyyMM), as the callers build them for past
    /// months; the current table is the one of the current month, so a record can be found
    /// again by the month of its date.
    /// </summary>
    public static class CTableName
    {
        /// <summary>
        /// 当月投注表
        /// </summary>
        public static string GetlotteryBetTableName()
        {
            return "lottery_bet_" + DateTime.Now.ToString("yyyyMM");
        }

        /// <summary>
        /// 当月资金明细表（不存在时建立）
        /// </summary>
        public static string money_order()
        {
            string name = "money_order_" + DateTime.Now.ToString("yyyyMM");
            CDBMoney_order.CheckTable(name);
            return name;
        }
    }
}
