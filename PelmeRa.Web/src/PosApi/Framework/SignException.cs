using System;

namespace PelmeRa.Web.PosApi.Framework
{
    /// <summary>
    /// Carries no message or inner exception; only the type identifies the failure.
    /// </summary>
    public class SignException : Exception
    {
        public SignException()
        {
        }
    }
}
