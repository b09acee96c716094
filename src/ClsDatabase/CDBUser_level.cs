/*
 * Reads the user_level table, where each level_id has a rebate level_value. Every call creates its
 * own manageDB and binds its values as command parameters. getLevelValue only forwards to
 * getLevelValueBylevel_id. getLevelByReturnPoint maps a rebate back to the highest level it
 * reaches, or to the lowest level when it reaches none.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 用户等级 user_level（level_id 越大返点 level_value 越高）
    /// </summary>
    public class CDBUser_level
    {
        /// <summary>
        /// 等级的返点，没有该等级时为0
        /// </summary>
        public double getLevelValueBylevel_id(int level_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@level_id", SqlDbType.Int).Value = level_id;
            return Convert.ToDouble(db.getDecimalQuantity("SELECT level_value FROM user_level WHERE level_id=@level_id"));
        }

        /// <summary>
        /// 等级的返点
        /// </summary>
        public double getLevelValue(int level_id)
        {
            return getLevelValueBylevel_id(level_id);
        }

        /// <summary>
        /// 返点不超过 returnPoint 的最高等级；低于所有等级时为最低等级
        /// </summary>
        public int getLevelByReturnPoint(decimal returnPoint)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // The 0.00001 margin lets a value just under a stored level_value still reach that
            // level. For example, 0.049995 + 0.00001 = 0.050005, which matches a level of 0.05.
            db.comm.Parameters.Add("@value", SqlDbType.Decimal).Value = returnPoint + 0.00001M;
            object level = db.GetScalar("SELECT TOP 1 level_id FROM user_level WHERE level_value<=@value ORDER BY level_value DESC");
            // When no level is at or below the rebate, the second query takes the level with the
            // smallest level_value. If that also yields null, 0 is returned.
            if (level == null)
            {
                level = db.GetScalar("SELECT TOP 1 level_id FROM user_level ORDER BY level_value");
            }
            return level == null ? 0 : Convert.ToInt32(level);
        }

        /// <summary>
        /// 等级是否存在
        /// </summary>
        public bool exists(int level_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@level_id", SqlDbType.Int).Value = level_id;
            return db.getRecordQuantity("SELECT COUNT(*) FROM user_level WHERE level_id=@level_id") > 0;
        }
    }
}
