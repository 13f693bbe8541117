<%@ Page language="c#" Codebehind="Main.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Vote.Main" %>
