using System;

namespace PelmeRa.Web.Controllers
{
    /// <summary>
    /// A sheet operation refused for a reason the user is shown (the message).
    /// </summary>
    public class SheetExceptions : Exception
    {
        public SheetExceptions(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A check on a sheet failed with a message for the user; IsLog tells whether the error is also
    /// worth logging.
    /// </summary>
    public class CustomErrorException : Exception
    {
        public CustomErrorException(string message, bool isLog = true)
            : base(message)
        {
            IsLog = isLog;
        }

        public bool IsLog { get; private set; }
    }

    /// <summary>
    /// The flag values the sheets store as text.
    /// </summary>
    public static class WebConst
    {
        public const string FLAG_ZERO = "0";
        public const string FLAG_ONE = "1";
        public const string FLAG_TWO = "2";
    }
}
