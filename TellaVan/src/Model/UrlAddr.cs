using TellaVan.ModelS;

namespace TellaVan.Model
{
    /// <summary>
    /// 备用URL地址：the licence server's UrlAddrS record under the name AuthUtil uses.
    /// </summary>
    public class UrlAddr : UrlAddrS
    {
    }
}
