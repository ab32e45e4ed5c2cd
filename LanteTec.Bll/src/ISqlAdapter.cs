/*
 * Returns SQL text pieces; EntitySaver runs GetAutoInc's result to read a newly generated key.
 */
namespace LanteTec.Bll
{
    // 便于对对象操作进行拦截，使用户可以从底层来更改对象的行为
    public interface ISqlAdapter
    {
        string GetAutoInc(string sourceTable);

        string IsNull(string fieldName);

        string GetJoinTable(string joinMode, string sourceTable, string destTable, string condition);
    }
}
