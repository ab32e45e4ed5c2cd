/*
 * Extends the shared scale base class with a status pair that most driver methods here reset when
 * they start.
 */
namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// 秤驱动基类：沿用CalculateWeightScale的CalulateWeight，另带每次操作的结果
    /// (Returns 1成功、-1失败，Messages为失败原因)
    /// </summary>
    public abstract class CalulateWeight : CalculateWeightScale.CalulateWeight
    {
        public string Messages = "";

        public int Returns = 1;
    }
}
