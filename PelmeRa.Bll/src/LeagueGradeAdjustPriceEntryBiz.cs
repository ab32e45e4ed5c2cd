/*
 * Adds no members to EntityBiz for LeagueGradeAdjustPriceEntry, the detail-line type of adjustment
 * sheets.
 */
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public class LeagueGradeAdjustPriceEntryBiz : EntityBiz<LeagueGradeAdjustPriceEntryBiz, LeagueGradeAdjustPriceEntry>
    {
    }
}
