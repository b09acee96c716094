using System;
using System.Data;
using System.Data.SqlClient;

namespace ssc.system
{
    /// <summary>
    /// Data helper: one SqlConnection and one SqlCommand (comm) whose Parameters the caller fills.
    /// The parameters stay on comm from one statement to the next until the caller clears them.
    /// A statement opens the connection when it is closed and closes it again afterwards;
    /// getDataReader leaves it open until the reader is closed (or closeDB is called).
    /// No command timeout and no TransactionScope are used (both are broken in Mono's client).
    /// </summary>
    public class manageDB
    {
        private string _connString;
        private SqlConnection conn;
        /// <summary>
        /// 执行SQL的命令，调用方在此添加参数
        /// </summary>
        public SqlCommand comm;

        /// <summary>
        /// 使用主数据库连接
        /// </summary>
        public manageDB()
            : this(ClsDatabase.CConnString.connString)
        {
        }

        /// <summary>
        /// 使用指定的连接字符串
        /// </summary>
        public manageDB(string connString)
        {
            comm = new SqlCommand();
            this.connString = connString;
        }

        /// <summary>
        /// 连接字符串；修改后关闭原连接，后续语句使用新连接，已添加的参数保留
        /// </summary>
        public string connString
        {
            get { return _connString; }
            set
            {
                closeDB();
                _connString = value;
                conn = new SqlConnection(value);
                comm.Connection = conn;
            }
        }

        /// <summary>
        /// 打开连接；返回是否由本次调用打开
        /// </summary>
        private bool openDB()
        {
            if (conn.State == ConnectionState.Open)
            {
                return false;
            }
            if (conn.State != ConnectionState.Closed)
            {
                conn.Close();
            }
            conn.Open();
            return true;
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void closeDB()
        {
            if (conn != null && conn.State != ConnectionState.Closed)
            {
                conn.Close();
            }
        }

        private void prepare(string sql)
        {
            comm.CommandType = CommandType.Text;
            comm.CommandText = sql;
        }

        /// <summary>
        /// 执行查询，返回结果表
        /// </summary>
        public DataTable getDataTable(string sql)
        {
            prepare(sql);
            DataTable dt = new DataTable();
            bool opened = openDB();
            try
            {
                using (SqlDataAdapter da = new SqlDataAdapter(comm))
                {
                    da.Fill(dt);
                }
            }
            finally
            {
                if (opened)
                {
                    closeDB();
                }
            }
            return dt;
        }

        /// <summary>
        /// 执行查询，返回DataReader；关闭DataReader时同时关闭连接
        /// </summary>
        public SqlDataReader getDataReader(string sql)
        {
            prepare(sql);
            openDB();
            try
            {
                return comm.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                closeDB();
                throw;
            }
        }

        /// <summary>
        /// 执行查询，返回第一行第一列；没有结果或为NULL时返回null
        /// </summary>
        public object GetScalar(string sql)
        {
            prepare(sql);
            bool opened = openDB();
            try
            {
                object obj = comm.ExecuteScalar();
                if (obj == DBNull.Value)
                {
                    return null;
                }
                return obj;
            }
            finally
            {
                if (opened)
                {
                    closeDB();
                }
            }
        }

        /// <summary>
        /// 执行增删改语句，返回影响的行数
        /// </summary>
        public int excuteSQL(string sql)
        {
            prepare(sql);
            bool opened = openDB();
            try
            {
                return comm.ExecuteNonQuery();
            }
            finally
            {
                if (opened)
                {
                    closeDB();
                }
            }
        }

        /// <summary>
        /// 执行计数查询（如 COUNT(*)），返回整数；没有结果时为0
        /// </summary>
        public int getRecordQuantity(string sql)
        {
            object obj = GetScalar(sql);
            if (obj == null)
            {
                return 0;
            }
            return Convert.ToInt32(obj);
        }

        /// <summary>
        /// 执行求和查询（如 SUM(x)），返回小数；没有结果或为NULL时为0
        /// </summary>
        public decimal getDecimalQuantity(string sql)
        {
            object obj = GetScalar(sql);
            if (obj == null)
            {
                return 0;
            }
            return Convert.ToDecimal(obj);
        }

        /// <summary>
        /// 分页查询：按 orderField orderType 排序后取第 pageIndex 页（从1开始），每页 pageSize 行。
        /// strWhere 中的参数由调用方添加到 comm.Parameters。
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="fields">字段列表</param>
        /// <param name="pageSize">每页行数</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="strWhere">条件（不含WHERE）</param>
        /// <param name="orderField">排序字段</param>
        /// <param name="orderType">asc 或 desc</param>
        public DataTable GetListByPageByWhere4(string tableName, string fields, int pageSize, int pageIndex, string strWhere, string orderField, string orderType)
        {
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            if (pageSize < 1)
            {
                pageSize = 1;
            }
            string order = "desc".Equals(orderType, StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            string where = string.IsNullOrEmpty(strWhere) ? "" : " WHERE " + strWhere;
            string sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY " + orderField + " " + order + ") AS rowId," + fields + " FROM " + tableName + where + ") AS c WHERE c.rowId BETWEEN @pageBegin AND @pageEnd ORDER BY c.rowId";
            comm.Parameters.Add("@pageBegin", SqlDbType.Int).Value = (pageIndex - 1) * pageSize + 1;
            comm.Parameters.Add("@pageEnd", SqlDbType.Int).Value = pageIndex * pageSize;
            try
            {
                return getDataTable(sql);
            }
            finally
            {
                comm.Parameters.RemoveAt("@pageBegin");
                comm.Parameters.RemoveAt("@pageEnd");
            }
        }
    }
}
