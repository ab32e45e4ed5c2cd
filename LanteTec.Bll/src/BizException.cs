/*
 * Exception type thrown for business-rule violations and masked database errors.
 */
using System;

namespace LanteTec.Bll
{
    public class BizException : Exception
    {
        public BizException(string message)
            : base(message)
        {

        }
    }
}
