<%@ Page language="c#" Codebehind="main.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Draw.Main" %>
