<%@ Page Language="C#" Inherits="admin_clearDatabase" %>
<form id="form1" runat="server">
<h2>Clear database</h2>
<p>The database is being cleared: servers, views and the licence text are removed and the ISO path is reset.</p>
</form>
