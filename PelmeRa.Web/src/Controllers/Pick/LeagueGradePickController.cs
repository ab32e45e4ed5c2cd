/*
 * Picks LeagueGrade records; the filter ignores both parameters and returns an always-true
 * condition, so typed text narrows nothing here.
 */
using System.Web;
using System.Web.Mvc;

using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;

using ZalvoRa.Core;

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
