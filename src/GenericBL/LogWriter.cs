/*
 * Appends one tab-separated, timestamped line per call to a daily file, WebAdmin_yyyyMMdd.log, in
 * the configured folder under the application root.
 */
using System;
using System.IO;
using System.Web;

namespace LORVETRO.GenericBL
{
	public class LogWriter
	{
		private static readonly object objLock = new object();

		public static void WriteLog(string strPage, string strMethod, string strMessage)
		{
			string strFolder = Path.Combine(HttpRuntime.AppDomainAppPath, ConfigManager.LOG_FOLDER);
			// The lock keeps concurrent requests in this process from interleaving lines in the
			// same file.
			lock (objLock)
			{
				Directory.CreateDirectory(strFolder);
				File.AppendAllText(Path.Combine(strFolder, "WebAdmin_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
					DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + strPage + "\t" + strMethod + "\t" + strMessage + Environment.NewLine);
			}
		}
	}
}
