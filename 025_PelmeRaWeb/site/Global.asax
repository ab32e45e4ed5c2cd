<%@ Application Inherits="PelmeRa.Web.MvcApplication" Language="C#" %>
