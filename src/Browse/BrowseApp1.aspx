<%@ Page language="c#" Codebehind="BrowseApp1.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Browse.BrowseApp1" %>
