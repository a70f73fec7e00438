<%@ Application Inherits="NBlock.Web.Tests.TestApplication" Language="C#" %>
