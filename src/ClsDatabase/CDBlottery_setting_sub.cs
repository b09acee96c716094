/*
 * Lists every open option of lottery_setting_sub for one lottery type, ordered by bet_id and then
 * id so the options of each play stay together, and unlike GetBonusByBetId it also returns
 * bet_group and orgin_bonus.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 附加玩法的奖金 lottery_setting_sub（如时时彩的 牛牛、斗牛大小单双：每个选项一行，bet_group 为玩法名称）
    /// </summary>
    public class CDBlottery_setting_sub
    {
        /// <summary>
        /// 某彩种类别的全部开放选项（lottery_type, bet_id, bet_name, begin_bonus, bonus_distance）
        /// </summary>
        public DataTable GetAllByLottery_type(int lottery_type)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = lottery_type;
            return db.getDataTable("SELECT [lottery_type],[bet_id],[bet_group],[bet_name],[orgin_bonus],[begin_bonus],[bonus_distance] FROM [lottery_setting_sub] WHERE [lottery_type]=@lottery_type AND [is_open]=1 ORDER BY [bet_id],[id]");
        }
    }
}
