<%@ Control Language="C#" Inherits="TallaVel.controls.DialogButton" %>
<asp:Literal ID="html" runat="server"><input type="button" id="[id]" value="[Caption]" onclick="[OnClick]" style="width: [Width]; float: [Align]; margin-left: [LeftMargin]px" /></asp:Literal>
