<%@ Page language="c#" Codebehind="BrowseCont.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Browse.BrowseCont" %>
