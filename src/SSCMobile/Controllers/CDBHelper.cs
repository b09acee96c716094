/*
 * Reads and writes the message, news, lottery result and bet setting tables, turning rows into
 * model lists or single values. Each query method creates its own manageDB, fills parameters on
 * that instance's command, then runs one SQL statement; the parameters must be added before the
 * query call on the same instance. The bet methods combine a user's return-point value with odds
 * and step values from lottery_setting to produce per-bet prices. For PK10, GetBetTypePanels calls
 * loadPK10SumRate once to fill one panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;

using paul;

using ssc.system;
using SSCMobile.Models;

namespace SSCMobile.Controllers
{
    /// <summary>
    /// Holds no fields, so calls on one instance do not affect each other.
    /// </summary>
    public class CDBHelper
    {
        /// <summary>
        /// 根据ID删除消息
        /// </summary>
        /// <param name="user_id">用户ID</param>
        /// <param name="id">消息ID</param>
        public void DeleteMessageById(string user_id, string id)
        {
            // The id string goes into an Int parameter, so it must hold an integer; because
            // user_id must match too, an id that belongs to another user deletes nothing.
            manageDB db = new manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@id", SqlDbType.Int).Value = id;
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id;

            string sql = "DELETE FROM [message] WHERE [id]=@id AND [user_id]=@user_id";
            db.excuteSQL(sql);
        }

        /// <summary>
        /// 获取站内消息数量
        /// </summary>
        /// <param name="user_id">用户ID</param>
        /// <returns></returns>
        public int GetMessageCnt(string user_id)
        {
            manageDB db = new manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id;

            string sql = "SELECT COUNT(*) AS cnt FROM [message] WHERE [user_id]=@user_id";
            object count = db.GetScalar(sql);
            // A null scalar is reported as 0 messages.
            if (count != null)
            {
                return Convert.ToInt32(count);
            }

            return 0;
        }

        /// <summary>
        /// 获取站内最新公告
        /// </summary>
        /// <returns></returns>
        public string GetLastNews_content()
        {
            manageDB db = new manageDB();

            // Only news with status 是 is considered and the highest id wins; an empty string is
            // returned when no row matches.
            string sql = "SELECT TOP 1 [news_content] FROM [news] WHERE [status]='是' ORDER BY id DESC";
            object content = db.GetScalar(sql);
            if (content != null)
            {
                return content.ToString();
            }

            return "";
        }

        /// <summary>
        /// 获取站内消息
        /// </summary>
        /// <param name="user_id">用户ID</param>
        /// <returns></returns>
        public List<message_detail> GetMessage(string user_id)
        {
            // Returns at most the ten newest messages by date_time, copying id, title, content and
            // date_time into each message_detail as strings.
            string sql = "SELECT TOP 10 [id],[user_id],[message_type],[message_title],[message_content],[date_time] FROM [message] WHERE [user_id]=@user_id ORDER BY date_time DESC";

            manageDB db = new manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id;

            var dt = db.getDataTable(sql);
            List<message_detail> list = new List<message_detail>();
            foreach (DataRow dr in dt.Rows)
            {
                message_detail data = new message_detail
                {
                    id = dr["id"].ToString(),
                    message_title = dr["message_title"].ToString(),
                    message_content = dr["message_content"].ToString(),
                    date_time = dr["date_time"].ToString()
                };

                list.Add(data);
            }

            return list;
        }

        /// <summary>
        /// 获取开奖信息
        /// </summary>
        /// <param name="lotteryId">彩种</param>
        /// <param name="top">显示期数</param>
        /// <returns></returns>
        public List<Lottery_Info> GetLottery_Info(int lotteryId, int top)
        {
            List<Lottery_Info> lottery_info = new List<Lottery_Info>();
            // top, an int, is written into the SQL text, while lotteryId is bound as a VarChar
            // string; rows come newest open_time first, with each column kept in its ToString()
            // form.
            string sql = "SELECT TOP " + top + " [id],[lottery_type],[expect_number],[open_number],[fenxi],[open_time],[accountTimes],[accountTime] FROM " +
                         "lottery_info WHERE lottery_type=@lottery_type ORDER BY open_time DESC";

            manageDB db = new manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = lotteryId.ToString();

            var dt = db.getDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                Lottery_Info data = new Lottery_Info
                {
                    id = dr["id"].ToString(),
                    accountTimes = dr["accountTimes"].ToString(),
                    accountTime = dr["accountTime"].ToString(),
                    expect_number = dr["expect_number"].ToString(),
                    fenxi = dr["fenxi"].ToString(),
                    open_number = dr["open_number"].ToString(),
                    open_time = dr["open_time"].ToString(),
                    lottery_type = dr["lottery_type"].ToString()
                };

                lottery_info.Add(data);
            }

            return lottery_info;
        }

        /// <summary>
        /// 获取玩法列表
        /// </summary>
        /// <param name="user_level">用户等级</param>
        /// <param name="level_value">用户退水</param>
        /// <param name="lottery_pan">盘口</param>
        /// <param name="lottery_type">彩种</param>
        /// <returns></returns>
        public List<Lottery_bet_Info> GetLottery_bet_Info(int user_level, double level_value, string lottery_pan, int lottery_type)
        {
            manageDB db = new manageDB();
            // Although written as a LEFT JOIN, the WHERE conditions on b drop rows without a
            // lottery_setting match, so only open bets on the given pan are listed, highest bet_id
            // first.
            string sql = "SELECT a.[lottery_type],a.[bet_id],a.[bet_id_code],b.bet_name,b.bet_peilv,b.bet_peilv_distance,b.bet_peilv_free FROM [lottery_mobile_setting] AS a\r\n            LEFT JOIN lottery_setting AS b ON a.lottery_type=b.lottery_type AND a.bet_id=b.bet_id\r\n            WHERE a.lottery_type=@lottery_type AND b.lottery_pan=@lottery_pan AND b.is_open='True' ORDER BY bet_id DESC";
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar).Value = lottery_pan;
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = lottery_type.ToString();

            var dt = db.getDataTable(sql);
            List<Lottery_bet_Info> list = new List<Lottery_bet_Info>();
            foreach (DataRow dr in dt.Rows)
            {
                Lottery_bet_Info type = new Lottery_bet_Info();
                type.bet_id = dr["bet_id"].ToString();
                type.bet_name = dr["bet_name"].ToString().Trim();
                type.bet_peilv = dr["bet_peilv"].ToString();
                type.bet_peilv_distance = dr["bet_peilv_distance"].ToString();
                type.bet_peilv_free = dr["bet_peilv_free"].ToString();
                type.bet_id_code = dr["bet_id_code"].ToString();

                // decimal.Parse uses the current culture and throws FormatException when a column
                // is empty or DBNull, since DBNull's ToString() is an empty string.
                decimal bet_peilv = decimal.Parse(type.bet_peilv);
                decimal bet_peilv_distance = decimal.Parse(type.bet_peilv_distance);

                // unit_value holds six pipe-separated fields: half the odds, two return-point
                // fields, then 0, 0 and 1, with the first four given to four decimals. At 0.045 or
                // more the full odds are kept, e.g. bet_peilv 1960 and level 0.05 give
                // 980.0000|0.0500|0.0500|0.0000|0|1.
                if (level_value >= 0.045)
                {
                    type.unit_value = string.Format("{0:0.0000}|{1:0.0000}|{2:0.0000}|{3:0.0000}|{4}|{5}", bet_peilv / 2, level_value, level_value, 0, 0, 1);
                }
                else if (bet_peilv_distance == 0)
                {
                    // With no step between levels the odds are not reduced, and both return-point
                    // fields are written as zero.
                    type.unit_value = string.Format("{0:0.0000}|{1:0.0000}|{2:0.0000}|{3:0.0000}|{4}|{5}", bet_peilv / 2, 0, 0, 0, 0, 1);
                }
                else
                {
                    // Each 0.005 below 0.05 removes one bet_peilv_distance: bet_peilv 1960,
                    // distance 2 and level 0.03 give 1960 - (0.02/0.005)*2 = 1952, written as
                    // 976.0000|0.0000|0.0000|0.0000|0|1.
                    decimal unit_bonus = bet_peilv - (0.05M - Convert.ToDecimal(level_value)) / 0.005M * bet_peilv_distance;
                    type.unit_value = string.Format("{0:0.0000}|{1:0.0000}|{2:0.0000}|{3:0.0000}|{4}|{5}", unit_bonus / 2, 0, 0, 0, 0, 1);
                }

                list.Add(type);
            }

            return list;
        }

        /// <summary>
        /// 获取玩法内容
        /// </summary>
        /// <param name="user_level">用户等级</param>
        /// <param name="level_value">用户退水</param>
        /// <param name="lottery_pan">盘口</param>
        /// <param name="lottery_type">彩种</param>
        /// <returns></returns>
        public List<BetTypePanel> GetBetTypePanels(int user_level, double level_value, string lottery_pan, int lottery_type)
        {
            manageDB db = new manageDB();
            string sql =
                    @"SELECT a.[lottery_type],b.bet_peilv,b.bet_peilv_distance,b.bet_peilv_free,[BetName],[PreDataPanel],[DataPanel],[Rules],[BetTypeId],begin_bonus,bonus_distance
                          FROM [lottery_BetType] AS a
                          LEFT JOIN lottery_setting AS b ON a.lottery_type=b.lottery_type AND a.bet_id=b.bet_id
                          WHERE a.lottery_type=@lottery_type AND b.lottery_pan=@lottery_pan ORDER BY order_type";

            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar).Value = lottery_pan;
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = lottery_type.ToString();

            var dt = db.getDataTable(sql);
            List<BetTypePanel> list = new List<BetTypePanel>();
            string prepanelString = "";
            // The PK10 odds string is loaded once before the loop and replaces PreDataPanel only
            // on the row whose BetTypeId is 600.
            if (lottery_type == (int)BraveNo.Entity.LotteryClass.PK10)
            {
                prepanelString = loadPK10SumRate(lottery_pan, (int)BraveNo.Entity.LotteryClass.PK10);
            }
            foreach (DataRow dr in dt.Rows)
            {
                BetTypePanel type = new BetTypePanel();
                // int.Parse throws if BetTypeId is not an integer string.
                type.BetTypeId = int.Parse(dr["BetTypeId"].ToString());
                type.BetName = dr["BetName"].ToString();
                type.RulesString = dr["Rules"].ToString();
                type.DataPanel = dr["DataPanel"].ToString();
                type.PreDataPanel = dr["PreDataPanel"].ToString();
                if (dr["BetTypeId"].ToString() == "600" && lottery_type == (int)BraveNo.Entity.LotteryClass.PK10)
                {
                    type.PreDataPanel = prepanelString;
                }

                type.BetName = dr["BetName"].ToString().Trim();
                decimal begin_bonus = decimal.Parse(dr["begin_bonus"].ToString());
                decimal bonus_distance = decimal.Parse(dr["bonus_distance"].ToString());
                // Split always yields at least one element, so ruleIds[0] exists even when Rules
                // is empty.
                string[] ruleIds = type.RulesString.Split(",".ToCharArray());

                // Values of 100 and above lose 100, and 79 then maps to 22, so 179 becomes 22 and
                // 105 becomes 5.
                int homeRuleId = CMobileUtil.GetHomeRuleId(lottery_type, ruleIds[0]);
                if (homeRuleId >= 100)
                {
                    homeRuleId = homeRuleId - 100;
                }
                if (homeRuleId == 79)
                {
                    homeRuleId = 22;
                }

                // Prices are half the stored values: begin_bonus 1980 and bonus_distance 2 give
                // UnitPaymentPrice 990, OffsetPaymentPrice 1 and MinUnitPaymentPrice 990, while
                // level_value is kept unchanged as LockedReturnPoint.
                decimal unit_bonus = begin_bonus;
                type.UnitPaymentPrice = unit_bonus / 2;
                type.OffsetPaymentPrice = bonus_distance / 2;
                type.MinUnitPaymentPrice = unit_bonus / 2;
                type.LockedReturnPoint = Convert.ToDecimal(level_value);
                type.lotteryid = lottery_type;

                list.Add(type);
            }

            return list;
        }


        /// <summary>
        /// 代码封装的PK10大小单双盘口
        /// lottery_setting中bet_id &gt; 600 AND bet_id &lt; 612
        /// </summary>
        /// <returns></returns>
        public string loadPK10SumRate(string lottery_pan, int lottery_type)
        {
             manageDB db = new manageDB();

             // The strict bounds select bet ids 601 through 611 for the given pan and lottery
             // type.
             string sql = @"SELECT bet_peilv FROM lottery_setting WHERE lottery_pan=@lottery_pan AND lottery_type=@lottery_type AND bet_id>600 AND bet_id<612";
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar, 10).Value = lottery_pan;
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = lottery_type.ToString();

            var dt = db.getDataTable(sql);

            // A table with no rows joins to an empty string; "0" is returned only when
            // getDataTable gives null.
            if (dt != null)
            {
                List<string> returnStrs = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    returnStrs.Add(dr["bet_peilv"].ToString());
                }

                // The odds are joined with commas, e.g. 1.98,1.98,2.1, in the order the rows come
                // back.
                return string.Join(",", returnStrs);

            }

            return "0";
        }



        /// <summary>
        /// 快捷投注模块公式代码
        /// </summary>
        /// <param name="unitPaymentPrice"></param>
        /// <param name="offsetPaymentPrice"></param>
        /// <param name="returnPoint"></param>
        /// <param name="levelValue"></param>
        public void QuickBetFormula(decimal unitPaymentPrice, decimal offsetPaymentPrice, decimal returnPoint, decimal levelValue)
        {
            decimal userLevelNumber = levelValue;
            decimal roundedLevel = (Math.Round(userLevelNumber / 0.005M) * 0.005M);
            decimal lockedReturnPoint = 0.0M;
            // A level of 0.045 or more locks at 10 steps of 0.005, i.e. 0.05. Smaller levels round
            // to the nearest multiple of 0.005 using Math.Round's default to-even rounding, so
            // 0.032 gives 0.030, and 0.0325 (6.5 steps) also gives 0.030.
            if (userLevelNumber >= 0.045M)
            {
                lockedReturnPoint = (Math.Round(10M) * 0.005M);
            }
            else
            {
                lockedReturnPoint = (Math.Round(userLevelNumber / 0.005M) * 0.005M);
            }
            // Each 0.005 between the locked and chosen return point adds one offsetPaymentPrice:
            // locked 0.03, returnPoint 0.01 and offset 1 give 0.02*200*1 = 4 added to
            // unitPaymentPrice.
            var SpotMakeReturnPoint = lockedReturnPoint - returnPoint;
            var fandian = SpotMakeReturnPoint * 200 * offsetPaymentPrice;
            var paymentPrice = (unitPaymentPrice) + fandian;
        }
    }
}
