/*
 * Marks a failed authorization; the exception filter answers it with AuthValidFail.
 */
using System;

namespace PelmeRa.Web.PosApi.Framework
{
    public class AuthException : Exception
    {
        public AuthException()
        {
        }
    }
}
