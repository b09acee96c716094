<%@ Application Codebehind="Global.asax.cs" Inherits="SSCMobile.MvcApplication" Language="C#" %>
