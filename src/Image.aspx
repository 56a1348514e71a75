<%@ Page Language="C#" AutoEventWireup="true" Inherits="book08.Image" %>
<html>
<body>
<form id="Form1" runat="server"></form>
</body>
</html>
