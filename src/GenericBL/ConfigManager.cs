/*
 * Read-only accessors over web.config appSettings. Each read goes back to ConfigurationManager,
 * and a missing key gives null rather than an error, which callers such as Encrypting and WriteLog
 * then receive.
 */
using System.Configuration;

namespace LORVETRO.GenericBL
{
	public class ConfigManager
	{
		public static string WEBADMINConString { get { return ConfigurationManager.AppSettings["WEBADMINConString"]; } }
		public static string ENCRYPTION_KEY { get { return ConfigurationManager.AppSettings["ENCRYPTION_KEY"]; } }
		public static string LOG_FOLDER { get { return ConfigurationManager.AppSettings["LOG_FOLDER"]; } }
		public static string FORGOTPWD_FROM_MAILADDR { get { return ConfigurationManager.AppSettings["FORGOTPWD_FROM_MAILADDR"]; } }
		public static string FORGOTPWD_MAIL_SUBJECT { get { return ConfigurationManager.AppSettings["FORGOTPWD_MAIL_SUBJECT"]; } }
	}
}
