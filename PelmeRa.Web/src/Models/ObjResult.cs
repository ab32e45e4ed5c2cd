/*
 * Holds an operation's outcome as a message, a code string, an integer status and an untyped data
 * payload; status starts at 0, the RetCode.Fail value.
 */
using System.Web;

namespace PelmeRa.Web.Models
{
    public class ObjResult
    {
        private string msg;

        public string Msg
        {
            get { return msg; }
            set { msg = value; }
        }
        private string code;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }
        private int status;
        public ObjResult()
        {
            // A new result therefore reads as failed until a caller sets Status to
            // RetCode.Success.
            this.Status = 0;
        }
        public int Status
        {
            get { return status; }
            set { status = value; }
        }
        private object data;

        /// <summary>
        /// Readers must cast Data back to whatever type was stored.
        /// </summary>
        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Status values: 1 succeeded, 0 failed.
        /// </summary>
        public static class RetCode
        {
            public const int Fail = 0;
            public const int Success = 1;
        }

       
    }
}
