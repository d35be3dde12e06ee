/*
 * Runs a forgot-password page that lets a user reset their password by answering a secret
 * question. On first load it fills a secret-question list from stp_GetSecretQuestions and puts a
 * "-Select-" item with value 0 at the top. On submit it checks the client ID, the chosen question
 * and the encrypted answer through stp_CheckForForgotPassword. A first-cell result of "0" leads to
 * a new random password, which is stored encrypted through stp_UpdateForForgotPassword; that
 * call's returned row supplies the user's details. SendMailToUser then builds the message with
 * MailBody, sends it, shows the outcome in tdMesg and records it through InsertMailerLog, and each
 * step logs its own exceptions to LogWriter instead of rethrowing.
 */
using LORVETRO.iNetNet;
using LORVETRO.GenericBL;
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Web.Profile;
using FTWebControl;
using GenericDBManipulation;

namespace LORVETRO.EndUserDetails
{
    /// <summary>
    /// Declares session-state access because Page_Load and btnSubmit_Click both read
    /// Session["UserID"] to pick the connection string.
    /// </summary>
    public class ForgotPWD : BasePage, System.Web.SessionState.IRequiresSessionState
    {
        protected FTWebLiteral FTWebLiteral10;
        protected FTWebLiteral FTWebLiteral1;
        protected System.Web.UI.WebControls.TextBox txtClientID;
        protected FTWebLiteral FTWebLiteral11;
        protected System.Web.UI.WebControls.DropDownList ddlSecretQuest;
        protected FTWebLiteral FTWebLiteral12;
        protected System.Web.UI.WebControls.TextBox txtSecretAns;
        protected System.Web.UI.WebControls.Button btnSubmit;
        protected System.Web.UI.WebControls.Button btnClear;
        protected FTWebLiteral FTWebLiteral2;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdMesg;
        protected new DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)base.Context.Profile;
            }
        }

        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)base.Context.ApplicationInstance;
            }
        }

		/// <summary>
		/// Casts the page's master to UserMaster; if the master is of another type the cast throws,
		/// and in Page_Load that exception is caught and logged.
		/// </summary>
		public new UserMaster Master
		{
			get
			{
				return (UserMaster)base.Master;
			}
		}

		/// <summary>
		/// Runs on every request, postbacks included, so the master flags, the key handler and the
		/// message reset are reapplied each time, while the list is bound only on the first load
		/// and kept afterwards by view state.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				Session["MODE"] = "WebAdmin";

				Master.DisplayUserHeader = false;
				Master.DisplayUserLogout = false;
				Master.DisplayMenu = false;
				Master.DisplayNavigator = false;

				// This check happens only in the browser; btnSubmit_Click upper-cases and trims
				// the ID again on the server.
				txtClientID.Attributes.Add("onkeypress","javascript:ToUpper(); return Text_NumAlphaKeyPress();");
				// Clearing here stops a message written during one submit from showing again on
				// the next postback.
				tdMesg.InnerHtml = "";

				if(!Page.IsPostBack)
				{
					// The user is not logged in on this page, so Session["UserID"] may be null,
					// which Convert.ToString turns into an empty string before SetUserInfo is
					// called.
					string ConnectionString = CommonMethods.SetUserInfo(Convert.ToString(Session["UserID"])).WEBADMINConString;
					GenericDBManipulation.DataFetcher dbfetch = new GenericDBManipulation.DataFetcher(ConnectionString);
					DataTable dt = new DataTable();
					string sqlstr = " Exec stp_GetSecretQuestions ";
					int iErrNum = 0;
					string strErrMsg = "";

					// ExecuteTable reports failure through iErrNum and strErrMsg rather than by
					// throwing; a nonzero iErrNum skips the binding and only logs the message.
					dt = dbfetch.ExecuteTable(sqlstr, ref iErrNum, ref strErrMsg, 0);
					dbfetch.CloseConnection();
					if(iErrNum == 0)
					{
						// With zero rows the list ends up holding only the placeholder inserted
						// below.
						if(dt.Rows.Count > 0)
						{
							ddlSecretQuest.DataSource = dt;
							ddlSecretQuest.DataValueField = "nSecretQuestCode";
							ddlSecretQuest.DataTextField = "sSecretQuestion";
							ddlSecretQuest.DataBind();
						}
						dt.Dispose();
					}
					else
					{
                        LogWriter.WriteLog("EndUser/frmForgotPWD.aspx","Page_Load",strErrMsg.Trim());
					}

					// Inserted after DataBind at index 0 so it stays first; btnClear and
					// SendMailToUser reset the selection to its value "0".
					System.Web.UI.WebControls.ListItem liSQ = new System.Web.UI.WebControls.ListItem();
					liSQ.Value = "0";
					liSQ.Text = "-Select-";
					ddlSecretQuest.Items.Insert(0,liSQ);
				}

				txtClientID.Focus();
			}
			catch(Exception ex)
			{
				LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "Page_Load", ex.ToString().Trim());
			}
		}

		/// <summary>
		/// Checks the answer and, on a match, resets the password and hands the new plain-text
		/// password to SendMailToUser.
		/// </summary>
		protected void btnSubmit_Click(object sender, System.EventArgs e)
		{
			try
			{
				string strSqlStr="";
				int iErrNum=0;
				string strErrMsg="";

				string ConnectionString=CommonMethods.SetUserInfo(Convert.ToString(Session["UserID"])).WEBADMINConString;
				GenericDBManipulation.DataFetcher dbfetch = new GenericDBManipulation.DataFetcher(ConnectionString);
				DataTable dtCheck = new DataTable();

				string strClientID = txtClientID.Text.ToUpper().Trim();
				// Choosing the placeholder passes 0 as the question code; a non-numeric value
				// would throw and end up in the catch block.
				int iSecretQuest = Convert.ToInt32(ddlSecretQuest.SelectedValue);
				string strSecretAns = txtSecretAns.Text.Trim();
                // The answer is encrypted before the check, so it matches only if the stored
                // answer was produced by the same CommonMethods.Encrypting.
                strSecretAns = CommonMethods.Encrypting(strSecretAns.Trim());

				// Single quotes are doubled so each value stays inside its T-SQL string literal;
				// the question code is an int and is not quoted.
				strSqlStr = "Exec stp_CheckForForgotPassword '" + strClientID.Trim().Replace("'", "''") + "', " + iSecretQuest + ", '" + strSecretAns.Trim().Replace("'", "''") + "'";

				dtCheck = dbfetch.ExecuteTable(strSqlStr,ref iErrNum,ref strErrMsg, 0);

				if(iErrNum == 0)
				{
					if(dtCheck.Rows.Count > 0)
					{
						// Only "0" counts as a match; any other value, for example "1", falls to
						// the "Information provided is incorrect" branch.
						string result = Convert.ToString(dtCheck.Rows[0][0]);
						if(result.Trim() == "0")
						{
							string strPassword = CommonMethods.GenerateRandomPassword();
							string strCryptPassword = CommonMethods.Encrypting(strPassword.Trim());
							// The e-mail address comes from the check result, not from the update
							// result used for the other details.
							string strEmailID = Convert.ToString(dtCheck.Rows[0]["EmailId"]);

							string strUpdateSQL = "Exec stp_UpdateForForgotPassword '" + strClientID.Trim().Replace("'", "''") + "', " + iSecretQuest + ", '" + strSecretAns.Trim().Replace("'", "''") + "', '" + strCryptPassword.Trim().Replace("'", "''") + "'";
							int iUpdateErrNum = 0;
							string strUpdateErrMsg = "";
							// A second DataFetcher is used for the update; dbfetch stays open
							// until the end of the outer success branch.
							GenericDBManipulation.DataFetcher dbfetchUpdate = new GenericDBManipulation.DataFetcher(ConnectionString);
							DataTable dtNewTable = dbfetchUpdate.ExecuteTable(strUpdateSQL,ref iUpdateErrNum,ref strUpdateErrMsg, 0);
							// A failed update shows an error but the method keeps going; the mail
							// is then skipped by the iUpdateErrNum test further down.
							if(iUpdateErrNum != 0)
							{
								LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "btnSubmit_Click", strUpdateErrMsg.Trim());
								tdMesg.InnerHtml = "<font color='red'>Your password could not be reset, please try again later</font>";
							}
							dbfetchUpdate.CloseConnection();

							string Name ="";
							string Address1 = "";
							string Address2 = "";
							string Pin ="";
							string City = "";
							string Telephone="";
							string Fax="";
							string strGroupID = "";
							string strFName = "";
							string strLName = "";
							string strMobile = "";

							// If the update returns no row, every detail stays an empty string and
							// the matching template placeholders are filled with nothing.
							if(dtNewTable != null && dtNewTable.Rows.Count > 0)
							{
								// With an empty SALName the join gives the first name plus a
								// trailing space, which the next Trim removes.
								Name = Convert.ToString(dtNewTable.Rows[0]["SAFName"]).Trim() + " " + Convert.ToString(dtNewTable.Rows[0]["SALName"]).Trim();
								Name = Name.Trim();
								Address1 = Convert.ToString(dtNewTable.Rows[0]["sAddress1"]).Trim();
								Address2 = Convert.ToString(dtNewTable.Rows[0]["sAddress2"]).Trim();
								Pin = Convert.ToString(dtNewTable.Rows[0]["sPIN"]).Trim();
								City = Convert.ToString(dtNewTable.Rows[0]["sCity"]).Trim();
								Telephone = Convert.ToString(dtNewTable.Rows[0]["sPhoneNo"]).Trim();
								// An empty personal phone or fax falls back to the office column.
								if(Telephone.Trim() == "")
								{
									Telephone = Convert.ToString(dtNewTable.Rows[0]["sPhoneNoOff"]).Trim();
								}
								Fax = Convert.ToString(dtNewTable.Rows[0]["sFax"]).Trim();
								if(Fax.Trim() == "")
								{
									Fax = Convert.ToString(dtNewTable.Rows[0]["sFaxOff"]).Trim();
								}
								strGroupID = Convert.ToString(dtNewTable.Rows[0]["sGroupId"]).Trim();
								strFName = Convert.ToString(dtNewTable.Rows[0]["SAFName"]).Trim();
								strLName = Convert.ToString(dtNewTable.Rows[0]["SALName"]).Trim();
								strMobile = Convert.ToString(dtNewTable.Rows[0]["sMobile"]).Trim();
							}

							if(iUpdateErrNum == 0)
							{
								// Passes the plain password for the mail, while the database holds
								// only its encrypted form.
								SendMailToUser(strClientID, strPassword, strEmailID, Name, Address1, Address2, Pin, City, 
									Telephone, Fax, strGroupID, strFName, strLName, strMobile);
							}
						}
						else
						{							
							tdMesg.InnerHtml = "<font color='red'>Information provided is incorrect</font>";
						}
						dtCheck.Dispose();
					}
					else
					{
						tdMesg.InnerHtml = "<font color='red'>Information provided is incorrect</font>";
					}
					dbfetch.CloseConnection();
				}
			}
			catch(Exception ex)
			{
				LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "btnSubmit_Click", ex.ToString().Trim());
			}
		}

		private void SendMailToUser(string strClientID, string strPassword, string strEmailID, string strName, string strAddress1, string strAddress2, string strPin, 
			string strCity, string strTelephone, string strFax, string strGroupID, string strFName, string strLName, string strMobile)
		{
			try
			{
				string strMailAddress = ConfigManager.FORGOTPWD_FROM_MAILADDR.Trim();
				StringBuilder sbMailBody = MailBody(strClientID, strPassword, strName, strAddress1, strAddress2, strPin, strCity, strTelephone, strFax);
				// A blank address is only logged; the send is still attempted, and its error text
				// then selects the failure branch.
				if(strEmailID.Trim() == "")
				{
					LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "SendMailToUser", " Email-Id of the User[" + strClientID.Trim() + "] is either improper or it is blank.");
				}
				string strUserEmailAddress = strEmailID.Trim();
				string strMailSubject = ConfigManager.FORGOTPWD_MAIL_SUBJECT.Trim();

				// SendMail returns error text, and an empty string means the mail was sent.
				string strErrMessage = CommonMethods.SendMail(strMailAddress, strUserEmailAddress, strMailSubject, sbMailBody.ToString());
				if(strErrMessage.Trim() != "")
				{
					tdMesg.InnerHtml = "<font color='red'>Email-Id provided is not valid</font>";
					txtClientID.Text = "";
					// Resetting to "0" relies on the placeholder item that Page_Load inserted.
					ddlSecretQuest.SelectedValue = "0";
					txtSecretAns.Text = "";

					// Logged with mode EMAIL, password-sent flag "N" and forgot-password flag "Y";
					// the success branch differs only by sending "Y" as the password-sent flag.
					InsertMailerLog(strClientID, strGroupID, strFName, strLName, "EMAIL", strEmailID, strMobile, "N", "Y");
					LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "SendMailToUser", strErrMessage.Trim());
				}
				else
				{
					tdMesg.InnerHtml = "<font color='green'>Your password has been reset and the same shall be mailed to you shortly</font>";
					txtClientID.Text = "";
					ddlSecretQuest.SelectedValue = "0";
					txtSecretAns.Text = "";

					InsertMailerLog(strClientID, strGroupID, strFName, strLName, "EMAIL", strEmailID, strMobile, "Y", "Y");
					LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "SendMailToUser", "Mail sent successfully for " + strClientID.Trim());
				}
			}
			catch(Exception ex)
			{
				LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "SendMailToUser", ex.ToString().Trim());
			}
		}

		/// <summary>
		/// Loads the HTML template and swaps each %%=NAME=%%-style placeholder for the trimmed
		/// value; StringBuilder.Replace replaces every occurrence, not just the first.
		/// </summary>
		private StringBuilder MailBody(string strUserID, string strPassword, string strName, string strAddress1, string strAddress2, 
			string strPin, string strCity, string strTelephone, string strFax)
		{
			StringBuilder sbNewMailBody = new StringBuilder();
			sbNewMailBody.Length = 0;
            try
            {
                // MapPath resolves the relative path against this page's folder, so the template
                // must sit under EndUser/MailFormat/NetNet.
                string strMailPath = Server.MapPath("MailFormat/NetNet/ForgotPasswordMail.htm");
                if (File.Exists(strMailPath))
                {
                    StreamReader sr = new StreamReader(strMailPath);
                    sbNewMailBody.Append(sr.ReadToEnd());

                    string strClient = "%%=CLIENTID=%%";
                    string strSubCli = "%%=NAME=%%";
                    string strAddre1 = "%%=ADDRESS1=%%";
                    string strAddre2 = "%%=ADDRESS2=%%";
                    string strPincode = "%%=PINCODE=%%";
                    string strCityName = "%%=CITY=%%";
                    string strPhone = "%%=TELEPHONE=%%";
                    string strFaxNo = "%%=FAX=%%";
                    string strPass = "%%=PASSWORD=%%";

                    sbNewMailBody.Replace(strClient, strUserID.Trim());
                    sbNewMailBody.Replace(strSubCli, strName.Trim());
                    sbNewMailBody.Replace(strAddre1, strAddress1.Trim());
                    sbNewMailBody.Replace(strAddre2, strAddress2.Trim());
                    sbNewMailBody.Replace(strPincode, strPin.Trim());
                    sbNewMailBody.Replace(strCityName, strCity.Trim());
                    sbNewMailBody.Replace(strPhone, strTelephone.Trim());
                    sbNewMailBody.Replace(strFaxNo, strFax.Trim());

                    sbNewMailBody.Replace(strPass, strPassword.Trim());

                    sr.Close();
                    sr.Dispose();
                }
                else
                {
                    // A missing template gives an empty body, which SendMailToUser still sends.
                    sbNewMailBody.Length = 0;
                    LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "MailBody", "File named ForgotPasswordMail.htm does not exist");
                }
                return sbNewMailBody;
            }
            catch (Exception ex)
            {
                // On any exception the partly built body is discarded and replaced with a fixed
                // error line, which becomes the mail's body.
                sbNewMailBody.Length = 0;
                sbNewMailBody.Append("Error creating the mail body for Web Admin");
                LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "MailBody", ex.ToString().Trim());
            }
            return sbNewMailBody;
		}

		/// <summary>
		/// Static and independent of page state; the connection string is worked out from the user
		/// ID passed in rather than from Session.
		/// </summary>
		private static void InsertMailerLog(string strUserId, string strGroupId, string strFName,string strLName, string strMailerMode,
			string strEmailId, string strMobileNo, string strPwdSent, string strForgotPwd)
		{
			try
			{
				string strSql = "";
				string strErrMsg = "";
				int iErrNum = 0;

				string ConnectionString = CommonMethods.SetUserInfo(strUserId).WEBADMINConString;
				GenericDBManipulation.DataFetcher  dbfetch =  new GenericDBManipulation.DataFetcher(ConnectionString);

				strSql = "Exec stp_InsertMailerLogDetails '" +strUserId.Trim().Replace("'", "''") + "', " 
					+ "'" + strGroupId.Trim().Replace("'", "''") + "', "
					+ "'" + strFName.Trim().Replace("'", "''") + "', '"
					+ strLName.Trim().Replace("'", "''") + "', '"
					+ strMailerMode.Trim().Replace("'", "''") + "', '"
					+ strEmailId.Trim().Replace("'", "''") + "', '"
					+ strMobileNo.Trim().Replace("'", "''") + "', '"
					+ strPwdSent.Replace("'", "''") + "', '"
					+ strForgotPwd.Replace("'", "''") + "'";
				// ExecuteQuery reports failure through iErrNum and strErrMsg, which are only
				// logged, so a failed insert does not change what the user sees.
				dbfetch.ExecuteQuery(strSql,ref iErrNum,ref strErrMsg);

				if(iErrNum != 0)
				{
					LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "InsertMailerLog", strErrMsg);
				}
				dbfetch.CloseConnection();
			}
			catch(Exception ex)
			{
				LogWriter.WriteLog("EndUser/frmForgotPWD.aspx", "InsertMailerLog", ex.ToString().Trim());
			}
		}

		/// <summary>
		/// Redirecting with false avoids ending the response with a thread abort; the fresh GET
		/// then rebinds the question list and clears every field.
		/// </summary>
		protected void btnClear_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("frmForgotPWD.aspx", false);
		}
	}
}
