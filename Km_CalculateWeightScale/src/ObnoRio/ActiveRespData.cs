/*
 * Data object holding a single settable isRunning flag, with a parameterless constructor.
 */
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Km_CalculateWeightScale.ObnoRio
{
    public class ActiveRespData
    {
        public ActiveRespData()
        {
        }

        public bool isRunning
        {
            get; set;
        }
    }

}
