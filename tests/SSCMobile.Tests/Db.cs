/*
 * Runs SQL against the database named by the SSC_DB environment variable, or a local default,
 * opening a new connection on each call. Query returns the rows in a DataTable, Scalar returns the
 * first column of the first row, and Execute returns the count of affected rows. All three build
 * their command through Command, which binds parameters from alternating name and value arguments.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SSCMobile.Tests
{
    /// <summary>
    /// The site's database, read and set up by the tests through the same server the site uses.
    /// </summary>
    public static class Db
    {
        /// <summary>
        /// This is read once, when the class is first used, so setting SSC_DB later in the run has
        /// no effect.
        /// </summary>
        public static readonly string ConnString = Environment.GetEnvironmentVariable("SSC_DB") ?? "Data Source=127.0.0.1,1433;Initial Catalog=ssc;User ID=sa;Password=ssc";

        public static DataTable Query(string sql, params object[] nameValues)
        {
            using (SqlConnection conn = new SqlConnection(ConnString))
            using (SqlCommand comm = Command(conn, sql, nameValues))
            {
                DataTable dt = new DataTable();
                // SqlDataAdapter.Fill opens and closes the connection itself, which is why this
                // method, unlike Scalar and Execute, never calls Open.
                new SqlDataAdapter(comm).Fill(dt);
                return dt;
            }
        }

        public static object Scalar(string sql, params object[] nameValues)
        {
            using (SqlConnection conn = new SqlConnection(ConnString))
            using (SqlCommand comm = Command(conn, sql, nameValues))
            {
                conn.Open();
                return comm.ExecuteScalar();
            }
        }

        public static int Execute(string sql, params object[] nameValues)
        {
            using (SqlConnection conn = new SqlConnection(ConnString))
            using (SqlCommand comm = Command(conn, sql, nameValues))
            {
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        private static SqlCommand Command(SqlConnection conn, string sql, object[] nameValues)
        {
            SqlCommand comm = new SqlCommand(sql, conn);
            // The arguments alternate name and value, so ("@id", 5, "@t", "SSC") gives two
            // parameters. A trailing name with no value is skipped by the i + 1 bound, and a null
            // value is sent as DBNull.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                comm.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
            }
            return comm;
        }
    }
}
