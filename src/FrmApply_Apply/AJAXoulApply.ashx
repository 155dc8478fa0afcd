<%@ WebHandler Language="C#" Class="Apply.Web.FrmApply_Apply.AJAXoulApply" %>
