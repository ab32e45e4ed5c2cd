using System.Web;
using System.Web.Mvc;

using PelmeRa.Bll.SO;
using PelmeRa.Model;
using PelmeRa.Web.CommonData;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Infrastructure.Controllers;

using ZalvoRa.Core;
using PelmeRa.Web.LogicBasic;
using ZalvoRa.Web.Controls;

namespace PelmeRa.Web.Controllers.Pick
{
    public class LeagueGradePickController : PickController<LeagueGrade>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            return " 1=1 ";
        }

    }
}
