/*
 * Contract a UI layer implements: a boolean query and a two-string logging call.
 */
namespace LanteTec.Bll
{
    // 业务对象UI适配接口
    public interface IBizGlobalUIAdapter
    {
        bool GetIsSafeFilter();
        void Log(string cap, string desc);
    }

}
