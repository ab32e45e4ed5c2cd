/*
 * Holds a single static, settable Km_ScaleFun instance that any code can reach through
 * Km_ScaleCommon.
 */
using System.Data.SqlClient;


using System.Windows.Forms;
using Newtonsoft.Json;
using System.Management;
using Newtonsoft.Json.Linq;

using Km_CalculateWeightScale.ObnoRio;

namespace Km_CalculateWeightScale
{
    public class Km_ScaleCommon
    {
        public static Km_ScaleFun km_scalefun { get; set; }
    }
}
