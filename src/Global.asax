<%@ Application Codebehind="Global.asax.cs" Inherits="WelteLio.Global" %>
