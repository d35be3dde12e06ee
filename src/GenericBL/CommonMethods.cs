/*
 * Business-layer helpers: a connection holder filled from configuration, deterministic encryption
 * keyed by a configured secret, random eight-character passwords, and HTML mail sending that
 * reports failure as a returned string instead of throwing. The generator and the encryption work
 * as a pair: the tests check that the stored password equals Encrypting applied to the plain
 * password that was mailed.
 */
using System;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;

namespace LORVETRO.GenericBL
{
	public class UserInfo
	{
		public string WEBADMINConString;
	}

	public class CommonMethods
	{
		private const string strPasswordChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		/// <summary>
		/// strUserID is ignored, so every caller gets the same configured connection string.
		/// </summary>
		public static UserInfo SetUserInfo(string strUserID)
		{
			UserInfo objUserInfo = new UserInfo();
			objUserInfo.WEBADMINConString = ConfigManager.WEBADMINConString;
			return objUserInfo;
		}

		// AES in ECB mode: the same text always gives the same Base64, which the database compares.
		public static string Encrypting(string strText)
		{
			using (Aes objAes = Aes.Create())
			using (SHA256 objSha = SHA256.Create())
			{
				// Hashing the secret with SHA-256 always gives a 32-byte key, which means AES-256
				// whatever the secret's length.
				objAes.Key = objSha.ComputeHash(Encoding.UTF8.GetBytes(ConfigManager.ENCRYPTION_KEY));
				objAes.Mode = CipherMode.ECB;
				// The default PKCS7 padding rounds the output up to whole 16-byte blocks: an
				// 8-character password becomes 16 bytes, which is 24 Base64 characters.
				byte[] bText = Encoding.UTF8.GetBytes(strText);
				return Convert.ToBase64String(objAes.CreateEncryptor().TransformFinalBlock(bText, 0, bText.Length));
			}
		}

		public static string GenerateRandomPassword()
		{
			byte[] bRandom = new byte[8];
			using (RandomNumberGenerator objRng = RandomNumberGenerator.Create())
			{
				objRng.GetBytes(bRandom);
			}
			StringBuilder sbPassword = new StringBuilder();
			foreach (byte b in bRandom)
			{
				// Each random byte picks one of the 62 characters by remainder, giving exactly 8
				// characters; for example, byte 200 gives 200 % 62 = 14, which is 'O'.
				sbPassword.Append(strPasswordChars[b % strPasswordChars.Length]);
			}
			return sbPassword.ToString();
		}

		// Sends an HTML mail through the SMTP server of web.config's mailSettings; returns "" when sent, else the error.
		public static string SendMail(string strFrom, string strTo, string strSubject, string strBody)
		{
			try
			{
				using (MailMessage objMail = new MailMessage(strFrom, strTo, strSubject, strBody))
				using (SmtpClient objSmtp = new SmtpClient())
				{
					objMail.IsBodyHtml = true;
					objSmtp.Send(objMail);
				}
				return "";
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
	}
}
