/*
 * Carries counters, identifiers, messages and a DataTable for one import run; the strings start
 * empty, the counts at zero and user at null.
 */
using System.Data;

namespace PelmeRa.Web.Import
{
    public class ImportToolInfo
    {
        public int AllCount;

        public int SuccessCount;

        public int ErrorCount;

        public double ProcessingCount;

        public string DateTimeIn = "";

        public string BranchId = "";

        public string OperId = "";

        public SessUser user;

        public DataTable FirstErrorDt = new DataTable();

        public string ErrorInfo = "";

        public string LogInfo = "";
    }
}
