/*
 * Connection kinds; Report, value 1, is the only member.
 */
namespace LanteTec.Bll
{
    // 数据库连接类别
    public enum ConnectionDb
    {
        Report = 1,
    }
}
