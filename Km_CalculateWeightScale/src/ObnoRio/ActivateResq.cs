/*
 * Data object holding a single settable cd_key string, with a parameterless constructor.
 */
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Km_CalculateWeightScale.ObnoRio
{
    public class ActivateResq
    {
        public ActivateResq()
        {
        }

        public string cd_key
        {
            get; set;
        }
    }
}
