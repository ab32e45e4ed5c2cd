/*
 * Reads the tare entries of one item and replaces them all in a single batch.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace PelmeRa.Dal
{
    public class ItemTareDao : BaseDao
    {
        public IDataReader GetAllItemTareFromItemId(string itemId)
        {
            string sql = "select * from ItemTare where ItemId="+SqlUtil.GetSQLValue(itemId);

            return Context.GetRecordReader(sql);
        }

        public void SaveItemTare(string itemId, List<ItemTare> itemTares)
        {
            // The delete comes first in the same batch, so a null or empty list simply clears the
            // item's tares.
            StringBuilder sb = new StringBuilder(" delete ItemTare where ItemId="+SqlUtil.GetSQLValue(itemId)+";");

            if (itemTares != null && itemTares.Any())
            {
                foreach (var itemTare in itemTares)
                {
                    // An entry is inserted only when both Name and Weight are non-blank. The
                    // insert lists no columns, so it relies on the table's column order for item
                    // id, name and weight.
                    if (!string.IsNullOrWhiteSpace(itemTare.Name?.Trim()))
                    {
                        if (!string.IsNullOrWhiteSpace(itemTare.Weight?.Trim()))
                        {
                            sb.Append(" insert into ItemTare values (" + SqlUtil.GetSQLValue(itemId) + "," + SqlUtil.GetSQLValue( itemTare.Name) + ","+SqlUtil.GetSQLValue(itemTare.Weight)+");");
                        }
                    }
                }
            }
            Context.Execute(sb.ToString());
        }

    }
}
