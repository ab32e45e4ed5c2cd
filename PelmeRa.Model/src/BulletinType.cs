/*
 * Maps the BulletinType table to an entity with three text columns: a primary-key category code, a
 * category name and a memo.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("BulletinType"), Desc("公告类别")]
    public class BulletinType : LanteTec.Model.Entity
    {
        [PK, Desc("类别编码")]
        public string Id { get; set; }
        [Desc("类别名称")]
        public string Name { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
