/*
 * Fetches the bank rows that match an exact name and whose status is '是', through a per-instance
 * manageDB.
 */
using ssc.system;
using System.Data;
using System.Data.SqlClient;
namespace SscMVC.DB
{
    public class Cbank
    {
        public DataTable Getbank(string bank_name)
        {
            // The name is bound as a SQL parameter rather than joined into the query text.
            db.comm.Parameters.AddWithValue("@bank_name", bank_name);
            string sql = "select * from bank where bank_name=@bank_name and status='是'";
            return db.getDataTable(sql);
        }

        manageDB db = new manageDB();
    }
}
