<%@ Application Language="C#" Inherits="Apply.Web.Global" %>
