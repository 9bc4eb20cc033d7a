using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        /// <summary>
        /// Opens a connection from the POSMySQL connection string in Web.config.
        /// </summary>
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            conn.Open();

            return conn;
        }

        public DataTable List(string sql, MySqlConnection conn)
        {
            DataTable dt = new DataTable();
            MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn);
            adapter.Fill(dt);

            return dt;
        }

        /// <summary>
        /// Runs every statement in sql, which may hold several separated by ';'.
        /// </summary>
        public void sqlExecute(string sql, MySqlConnection conn)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.ExecuteNonQuery();
        }
    }
}
