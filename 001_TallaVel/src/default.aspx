<%@ Page Language="C#" MasterPageFile="~/Default.master" Title="TallaVel" %>
<asp:Content ContentPlaceHolderID="contentPlace" runat="server"></asp:Content>
