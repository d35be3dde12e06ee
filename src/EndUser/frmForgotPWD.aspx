<%@ Page Language="C#" MasterPageFile="~/UserMaster.master" Inherits="LORVETRO.EndUserDetails.ForgotPWD" Title="Forgot Password" %>
<asp:Content ContentPlaceHolderID="cphMain" runat="server">
	<table>
		<tr><th colspan="2"><FT:FTWebLiteral ID="FTWebLiteral10" runat="server" Text="Forgot Password" /></th></tr>
		<tr>
			<td><FT:FTWebLiteral ID="FTWebLiteral1" runat="server" Text="Client ID" /></td>
			<td><asp:TextBox ID="txtClientID" runat="server" MaxLength="20" /></td>
		</tr>
		<tr>
			<td><FT:FTWebLiteral ID="FTWebLiteral11" runat="server" Text="Secret Question" /></td>
			<td><asp:DropDownList ID="ddlSecretQuest" runat="server" /></td>
		</tr>
		<tr>
			<td><FT:FTWebLiteral ID="FTWebLiteral12" runat="server" Text="Answer" /></td>
			<td><asp:TextBox ID="txtSecretAns" runat="server" TextMode="Password" /></td>
		</tr>
		<tr>
			<td colspan="2">
				<asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
				<asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
			</td>
		</tr>
		<tr><td colspan="2"><FT:FTWebLiteral ID="FTWebLiteral2" runat="server" Text="A new password will be mailed to your registered e-mail address." /></td></tr>
		<tr><td id="tdMesg" runat="server" colspan="2"></td></tr>
	</table>
</asp:Content>
