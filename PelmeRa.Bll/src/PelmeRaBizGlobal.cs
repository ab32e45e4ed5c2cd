/*
 * Sets up the PelmeRa business global: its constructor registers the MiraRenProvider type as DAO
 * provider, then registers a new PelmeRaEntityGlobal.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public class PelmeRaBizGlobal : BizGlobal<PelmeRaBizGlobal>
    {
        public PelmeRaBizGlobal()
            : base()
        {
            RegisterDaoProviderType(typeof(MiraRenProvider));
            RegisterEntityGlobal(new PelmeRaEntityGlobal());
        }
    }
}
