<%@ Application Inherits="NopLegacy.Web.MvcApplication" Language="C#" %>
