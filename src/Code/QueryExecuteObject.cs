using System.Configuration;
using System.Data;
using MySqlConnector;

// Runs SQL against the site's database (connection string "Program" in Web.config).
public static class QueryExecuteObject
{
    public static DataTable dataTable(string sql)
    {
        DataTable dt = new DataTable();
        using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["Program"].ConnectionString))
        using (MySqlDataAdapter da = new MySqlDataAdapter(sql, con))
        {
            da.Fill(dt);
        }
        return dt;
    }
}
