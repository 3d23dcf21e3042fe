<%@ Page Language="C#" Inherits="TallaVel.info.workerStats" %>
<!DOCTYPE html>
<html>
<head><title>TallaVel worker statistics</title></head>
<body>
<form id="form1" runat="server">
<h2>Worker statistics</h2>
<p>Time spent per command and server, and how many times it ran.</p>
<asp:Literal ID="Stats" runat="server" />
<p><asp:Button ID="ResetButton" runat="server" Text="Reset" OnClick="ResetStats" /></p>
</form>
</body>
</html>
