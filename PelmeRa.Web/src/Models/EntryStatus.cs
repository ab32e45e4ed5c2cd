/*
 * Four states; only NoShow is set explicitly to 0, so the rest take 1, 2 and 3.
 */
namespace PelmeRa.Web.Models
{
    /// <summary>
    /// 录入校验状态
    /// </summary>
    public enum EntryStatus
    {
        NoShow = 0, NotExisted, Duplicate, Confirmed
    }
}
