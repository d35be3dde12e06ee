/*
 * End-to-end tests of the forgot-password page over HTTP. Each test posts the form as a browser
 * would, then checks three things: the rendered message, the database rows read through the mysql
 * command-line client, and the mail files that appear in MAILDIR/new. Before every post, the
 * hidden fields (such as ASP.NET's __VIEWSTATE) are scraped from a fresh GET, so each request is a
 * valid postback. The tests share one database and one mail folder, so mail checks compare the
 * folder's contents before and after instead of assuming it starts empty.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using LORVETRO.GenericBL;
using Xunit;

namespace Security.Tests
{
	// Drives the page that `./run.sh test` serves, with the users of users.sql.
	public class ForgotPasswordTests
	{
		private const string strUrl = "http://127.0.0.1:8080/EndUser/frmForgotPWD.aspx";
		/// <summary>
		/// Redirects are not followed, so ClearReloadsThePage can see the 302 response itself.
		/// </summary>
		private readonly HttpClient objClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
		/// <summary>
		/// MAILDIR must be set, because Path.Combine throws on a null path.
		/// </summary>
		private readonly string strMailDir = Path.Combine(System.Environment.GetEnvironmentVariable("MAILDIR"), "new");

		private static string Sql(string strQuery)
		{
			// -N -B makes the client print tab-separated rows with no header line, so a one-column
			// query returns bare values separated by newlines from the WEBADMIN database.
			ProcessStartInfo objInfo = new ProcessStartInfo("mysql", "-N -B WEBADMIN") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			using (Process objMysql = Process.Start(objInfo))
			{
				objMysql.StandardInput.Write(strQuery);
				objMysql.StandardInput.Close();
				// Trim drops the trailing newline, so a single value can be compared directly with
				// a string.
				return objMysql.StandardOutput.ReadToEnd().Trim();
			}
		}

		private HttpResponseMessage Post(string strButton, string strClientID = "", string strQuest = "0", string strAns = "")
		{
			string strPage = objClient.GetStringAsync(strUrl).Result;
			// Every hidden input is sent back unchanged; the pattern only matches when the
			// attributes appear in the order type, name, id, value.
			var dicForm = Regex.Matches(strPage, "type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
				.ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
			dicForm["ctl00$cphMain$txtClientID"] = strClientID;
			dicForm["ctl00$cphMain$ddlSecretQuest"] = strQuest;
			dicForm["ctl00$cphMain$txtSecretAns"] = strAns;
			// The clicked button is named with a value taken from its id, so btnSubmit posts
			// "Submit"; ASP.NET raises the click of whichever submit button's name is present in
			// the form.
			dicForm["ctl00$cphMain$" + strButton] = strButton.Substring(3);
			return objClient.PostAsync(strUrl, new FormUrlEncodedContent(dicForm)).Result;
		}

		private string Submit(string strClientID, string strQuest, string strAns)
		{
			return Post("btnSubmit", strClientID, strQuest, strAns).Content.ReadAsStringAsync().Result;
		}

		[Fact]
		public void OpensWithTheQuestionsOfTheDatabase()
		{
			string strPage = objClient.GetStringAsync(strUrl).Result;
			var lstShown = Regex.Matches(strPage, "<option value=\"\\d+\">([^<]*)</option>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value));
			string strQuestions = Sql("SELECT sSecretQuestion FROM tblSecretQuestion ORDER BY nSecretQuestCode");
			// The dropdown must show the "-Select-" placeholder first, then every question in code
			// order; HtmlDecode undoes entity escaping so the text matches the stored rows.
			Assert.Equal(new[] { "-Select-" }.Concat(strQuestions.Split('\n')), lstShown);
		}

		[Fact]
		public void ClearReloadsThePage()
		{
			HttpResponseMessage objResponse = Post("btnClear");
			Assert.Equal(HttpStatusCode.Found, objResponse.StatusCode);
			Assert.EndsWith("/frmForgotPWD.aspx", objResponse.Headers.Location.ToString());
		}

		[Fact]
		public void RightAnswerResetsThePasswordAndMailsIt()
		{
			string[] arrOldMails = Directory.GetFiles(strMailDir);
			// The ID is typed in lower case, yet the mail names TESTUSER1, so the page matches the
			// ID without regard to case.
			Assert.Contains("Your password has been reset", Submit("testuser1", "2", "Blue Lagoon"));

			// Single fails unless exactly one new mail file appeared during this test.
			string strMail = File.ReadAllText(Directory.GetFiles(strMailDir).Except(arrOldMails).Single());
			Assert.Contains("To: ann@lorvetro.example", strMail);
			Assert.Contains("Subject: LORVETRO Web Admin: your new password", strMail);
			Assert.Contains("Dear Ann Smith", strMail);
			Assert.Contains("12 Park Road<br>Hill View<br>Mumbai 400001", strMail);
			Assert.Contains("Client ID: TESTUSER1", strMail);
			string strPassword = Regex.Match(strMail, "New password: ([A-Za-z0-9]{8})<").Groups[1].Value;
			// Encrypting the mailed plain password with the same configured key must reproduce the
			// stored column, which proves that the mail and the database agree.
			Assert.Equal(CommonMethods.Encrypting(strPassword), Sql("SELECT sPassword FROM tblUser WHERE sUserId = 'TESTUSER1'"));
			// Both flags are "Y": a password was sent, and a forgot-password request was made.
			Assert.Equal("YY", Sql("SELECT CONCAT(cPwdSent, cForgotPwd) FROM tblMailerLog WHERE sUserId = 'TESTUSER1'"));
		}

		[Fact]
		public void FailedUpdateMailsNothing()
		{
			string[] arrOldMails = Directory.GetFiles(strMailDir);
			// The trigger raises SQLSTATE 45000 on every tblUser update, which forces the page's
			// failure path; it is dropped before the asserts, so a failing assert cannot leave it
			// in place.
			Sql("CREATE TRIGGER trgFailUpdate BEFORE UPDATE ON tblUser FOR EACH ROW SIGNAL SQLSTATE '45000'");
			string strPage = Submit("TESTUSER1", "2", "Blue Lagoon");
			Sql("DROP TRIGGER trgFailUpdate");
			Assert.Contains("Your password could not be reset", strPage);
			// No new mail file may appear, because a password that could not be stored must not be
			// mailed.
			Assert.Empty(Directory.GetFiles(strMailDir).Except(arrOldMails));
		}

		[Fact]
		public void WrongAnswerChangesNothing()
		{
			// The stored value is read before and after the wrong answer, so any write at all
			// would show up as a difference.
			string strPassword = Sql("SELECT sPassword FROM tblUser WHERE sUserId = 'TESTUSER1'");
			Assert.Contains("Information provided is incorrect", Submit("TESTUSER1", "2", "Green Lagoon"));
			Assert.Equal(strPassword, Sql("SELECT sPassword FROM tblUser WHERE sUserId = 'TESTUSER1'"));
		}

		[Fact]
		public void BlankEmailIsNotValidAndLogged()
		{
			// The answer is right, but the address is not valid; the log row then reads "N" for
			// password sent and "Y" for the forgot-password request.
			Assert.Contains("Email-Id provided is not valid", Submit("TESTUSER2", "3", "Pune"));
			Assert.Equal("NY", Sql("SELECT CONCAT(cPwdSent, cForgotPwd) FROM tblMailerLog WHERE sUserId = 'TESTUSER2'"));
		}
	}
}
