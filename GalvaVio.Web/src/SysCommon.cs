/*
 * Declares an internal class that has only an empty constructor.
 */
using System.Web;
using System.Timers;
using VellaVio.Web;
using System.Web.Security;
using ZalvoRa.Core;

namespace GalvaVio.Web
{
	/// <summary>
	/// 系统Web部分的公用方法
	/// </summary>
	internal class SysCommon
	{
        public SysCommon()
		{
		}
	}
}
