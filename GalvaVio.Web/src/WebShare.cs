/*
 * Gives static access to HttpContext.Current, which is null outside a request.
 */
using System.Web;

namespace GalvaVio.Web
{
	/// <summary>
	/// 提供对当前Http上下文的访问.
	/// </summary>
	public class WebShare
	{
        public static HttpContext Context
        {
            get { return HttpContext.Current; }
        }
	}
}
