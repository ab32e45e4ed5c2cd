/*
 * Sets, per action method, the timeout in seconds that the client generator writes into the
 * generated call; without it the generator uses 30.
 */
using System;

namespace PelmeRa.Web.PosApi.Framework
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class ClientTimeoutAttribute : Attribute
    {
        public ClientTimeoutAttribute(int seconds)
        {
            this.Seconds = seconds;
        }
        public int Seconds { get; set; }
    }
}
