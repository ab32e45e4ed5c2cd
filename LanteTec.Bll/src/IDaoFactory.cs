/*
 * Contract that returns an instance of any requested type T.
 */
namespace LanteTec.Bll
{
    // DAO工厂接口
    public interface IDaoFactory
    {
        T Get<T>();
    }



}
