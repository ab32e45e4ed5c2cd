<%@ Application Inherits="PelmeRa.Web.MvcApplication" Language="C#" %>
<script runat="server">
    // Mono host only. ASP.NET on IIS fires Application_Start once: when it throws, the first
    // request gets the error and later requests are served. Mono's HttpApplicationFactory fires it
    // again on every request until it completes, so this keeps IIS's once.
    static bool started;

    new void Application_Start()
    {
        if (started) return;
        started = true;
        base.Application_Start();
    }
</script>
