/*
 * Returns every row of the property table as a DataTable, using the caller's connection.
 */
using System.Data;
using MySql.Data.MySqlClient;

namespace ClsService
{
    public class PropertyService
    {
        public DataTable getProperty(POSMySQL.POSControl.CDBUtil db, MySqlConnection conn)
        {
            return db.List("SELECT * FROM property", conn);
        }
    }
}
