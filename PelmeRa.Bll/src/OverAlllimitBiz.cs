/*
 * Business class for OverAlllimit entities, with nothing added to EntityBiz.
 */
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class OverAlllimitBiz : EntityBiz<OverAlllimitBiz, OverAlllimit>
    {
    }
}
