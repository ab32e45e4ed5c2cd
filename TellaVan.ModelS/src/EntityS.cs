namespace TellaVan.ModelS
{
    /// <summary>
    /// 实体模型基类
    /// </summary>
    public class EntityS
    {
    }
}
