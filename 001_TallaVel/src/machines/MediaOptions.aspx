<%@ Page Language="C#" Inherits="machines_MediaOptions" %>
<!DOCTYPE html>
<html>
<head>
<title>Media</title>
<link rel="stylesheet" href="../scripts/tallavel.css" />
<script src="../scripts/tallavel.js"></script>
</head>
<body class="popupPage">
<input type="hidden" id="rows" runat="server" />
<div id="mediaMenu" runat="server"></div>
</body>
</html>
