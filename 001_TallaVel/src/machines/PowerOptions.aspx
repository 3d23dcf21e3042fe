<%@ Page Language="C#" Inherits="machines_PowerOptions" %>
<!DOCTYPE html>
<html>
<head>
<title>Power options</title>
<link rel="stylesheet" href="../scripts/tallavel.css" />
<script src="../scripts/tallavel.js"></script>
</head>
<body class="popupPage">
<input type="hidden" id="rows" runat="server" />
<div id="powerMenu" runat="server"></div>
</body>
</html>
