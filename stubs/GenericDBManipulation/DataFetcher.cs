// Stand-in for the outside data library GenericDBManipulation: runs the page's SQL Server
// statements "Exec stp_Name arg, ..." on MariaDB as "CALL stp_Name(arg, ...)" through MySqlConnector.
using System;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace GenericDBManipulation
{
	public class DataFetcher
	{
		private readonly MySqlConnection objConnection;

		public DataFetcher(string strConnectionString)
		{
			objConnection = new MySqlConnection(strConnectionString);
		}

		private MySqlCommand Command(string strSql, int iTimeout)
		{
			if (objConnection.State != ConnectionState.Open)
			{
				objConnection.Open();
				// T-SQL string literals know no backslash escapes
				new MySqlCommand("SET sql_mode = CONCAT(@@sql_mode, ',NO_BACKSLASH_ESCAPES')", objConnection).ExecuteNonQuery();
			}
			Match m = Regex.Match(strSql, @"^\s*Exec\s+(\w+)\s*(.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return new MySqlCommand(m.Success ? "CALL " + m.Groups[1].Value + "(" + m.Groups[2].Value + ")" : strSql, objConnection) { CommandTimeout = iTimeout };
		}

		public DataTable ExecuteTable(string strSql, ref int iErrNum, ref string strErrMsg, int iTimeout)
		{
			try
			{
				DataTable dt = new DataTable();
				new MySqlDataAdapter(Command(strSql, iTimeout)).Fill(dt);
				return dt;
			}
			catch (Exception ex)
			{
				iErrNum = -1;
				strErrMsg = ex.Message;
				return null;
			}
		}

		public int ExecuteQuery(string strSql, ref int iErrNum, ref string strErrMsg)
		{
			try
			{
				return Command(strSql, 0).ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				iErrNum = -1;
				strErrMsg = ex.Message;
				return -1;
			}
		}

		public void CloseConnection()
		{
			objConnection.Close();
		}
	}
}
