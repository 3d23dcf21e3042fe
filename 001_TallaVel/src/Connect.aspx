<%@ Page Language="C#" Inherits="Connect" %>
<!DOCTYPE html>
<html>
<head><title>TallaVel</title></head>
<body>
<form id="form1" runat="server">
<div id="divMain" runat="server"></div>
</form>
</body>
</html>
