<%@ Page language="c#" Codebehind="main.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Final.Main" %>
