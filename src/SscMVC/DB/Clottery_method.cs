/*
 * Returns every lottery_method row whose lottery_type equals the given class number, through a
 * per-instance manageDB.
 */
using ssc.system;
using System.Data;

namespace SscMVC.DB
{
    public class Clottery_method
    {
        public DataTable Getlottery_method(int lottery_class)
        {
            // Earlier parameters are cleared, so repeated calls on one instance don't add a second
            // @lottery_class.
            db.comm.Parameters.Clear();
            db.comm.Parameters.AddWithValue("@lottery_class", lottery_class);
            string sql = "select * from lottery_method where lottery_type=@lottery_class";
            return db.getDataTable(sql);
        }
        manageDB db = new manageDB();   
    }

}
