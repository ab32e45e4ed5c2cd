/*
 * Holds the outcome of one licence check: whether it passed, the value taken from the licence, the
 * value found on the system, and a message used when it fails. Only RealValue can be changed after
 * construction.
 */
namespace BelneFen
{
    /// <summary>
    /// 授权分析结果：授权中的值（AuthValue）与实际的值（RealValue）及其是否相符
    /// </summary>
    public class AuthAnalysisResult<T>
    {
        public AuthAnalysisResult(bool isValid, T authValue, T realValue, string msg)
        {
            IsValid = isValid;
            AuthValue = authValue;
            RealValue = realValue;
            Msg = msg;
        }

        /// <summary>
        /// 是否通过
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// 授权中的值
        /// </summary>
        public T AuthValue { get; private set; }

        /// <summary>
        /// 实际的值
        /// </summary>
        public T RealValue { get; set; }

        /// <summary>
        /// 未通过时的提示
        /// </summary>
        public string Msg { get; private set; }

        /// <summary>
        /// Text for logs: the licence value, then the real value, then the message, which the
        /// checks in AuthListAnalysis leave empty when they pass.
        /// </summary>
        public override string ToString()
        {
            return string.Format("授权值:{0};实际值:{1};{2}", AuthValue, RealValue, Msg);
        }
    }
}
