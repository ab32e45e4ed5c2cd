<%@ Application Inherits="MireLio.Hosting.Global" Language="C#" %>
