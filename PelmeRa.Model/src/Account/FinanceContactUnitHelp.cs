/*
 * Carries a combined Id, a name and a type label for a contact unit, with no table attribute.
 */
using LanteTec.Model;
namespace PelmeRa.Model.Account
{
    public class FinanceContactUnitHelp : Entity
    {
        //组合的id
        [PK]
        public string Id { get; set; }
        //联系单位名称
        public string Name { get; set; }
        //联系单位类型
        public string TypeName { get; set; }
    }
}
