namespace LocalService.Service.Models.Card
{
    /// <summary>
    /// 清空卡数据的init参数类型
    /// </summary>
    public class ClearCardRequest:BaseCardRequest
    {
    }
}
