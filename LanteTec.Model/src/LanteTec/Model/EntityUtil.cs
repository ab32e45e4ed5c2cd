/*
 * Moves data between entity lists and ADO.NET DataTables by reflection and the metadata in
 * EntityInfo. SyncEntityListFromTable applies a table's rows to a List<T> of entities by matching
 * primary keys as strings. Through Fill it also attaches each row to its entity as the helper
 * object. SyncEntityListToTable later writes entity keys back through those attached rows, so it
 * depends on an earlier sync from a table. The Convert methods build detached tables with one
 * column per property, and the SaveSchemaAndXml overloads gather such tables into a DataSet and
 * pass it to DbUtil.SaveSchemaAndXml.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using ZalvoRa.Core;
using System.Reflection;

namespace LanteTec.Model
{
    public class EntityUtil
    {
        /// <summary>
        /// Compares the ToString forms of both keys, so an int key 5 matches the value "5". Returns
        /// null when nothing matches or the match is not a T. A null pkValue throws.
        /// </summary>
        public static Entity Find<T>(IList list, object pkValue) where T : Entity
        {
            EntityInfo info = EntityGlobal._Instance.GetEntityInfo(typeof(T));
            Entity needEntity = null;
            foreach (Entity e in list)
            {
                if (info.PKField.GetDbValue(e).ToString().Equals(pkValue.ToString()))
                {
                    needEntity = e;
                    break;
                }
            }

            return needEntity as T;
        }
        /// <summary>
        /// Stores the row as the entity's helper object, then assigns each field that has a setter
        /// from the row column with the field's name. A row lacking such a column throws.
        /// </summary>
        private static void Fill(EntityInfo info, Entity e, DataRow aRow, bool isInsert)
        {
            e.SetHelpObj(aRow);
            for (int i = 0; i < aRow.Table.Columns.Count; i++)
            {
                foreach (EntityFieldInfo efi in info.Fields)
                {
                    if (efi.InternalInfo.GetSetMethod() != null)
                    {
                        efi.SetDbValue(e, aRow[efi.Name]);
                    }
                }
            }
        }
        /// <summary>
        /// 创建和更改实体
        /// </summary>
        /// <param name="list"></param>
        /// <param name="dt"></param>
        public static void SyncEntityListFromTable(IList list, object dt)
        {
            // list must be a generic type such as List<T>, since its first generic argument is
            // taken as the entity type.
            Type entityType = list.GetType().GetGenericArguments()[0];
            EntityInfo info = EntityGlobal.Instance.GetEntityInfo(entityType);
            //清除负值PKID
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Entity e = list[i] as Entity;
                EntityFieldInfo efiPK = info.PKField;
                if (efiPK.InternalInfo.PropertyType != typeof(string) && BaseUtil.VarToInt(efiPK.GetDbValue(e)) < 0)
                {
                    list.RemoveAt(i);
                }
            }
            DataTable _dt = dt as DataTable;
            if (_dt != null)
            {
                foreach (DataRow row in _dt.Rows)
                {
                    // A deleted row only exposes its Original version, so the key is read from
                    // there. The break matters because removing from the list inside foreach would
                    // make the next iteration throw.
                    if (row.RowState == DataRowState.Deleted)
                    {
                        foreach (Entity e in list)
                        {
                            if (BaseUtil.VarToStr(info.PKField.GetDbValue(e)) == BaseUtil.VarToStr(row[info.PKField.Name, DataRowVersion.Original]))
                            {
                                list.Remove(e);
                                break;
                            }
                        }
                        continue;
                    }
                    Entity thisOne = null;

                    // A row whose key string matches no entity produces a new instance of the
                    // element type, which is added and filled. A matched entity is refilled in
                    // place.
                    string oldID = BaseUtil.VarToStr(row[info.PKField.Name]);
                    foreach (Entity e in list)
                    {
                        if (BaseUtil.VarToStr(info.PKField.GetDbValue(e)) == oldID)
                        {
                            thisOne = e;
                            break;
                        }
                    }

                    if (thisOne == null)
                    {
                        Entity newEntity = Activator.CreateInstance(entityType) as Entity;
                        list.Add(newEntity);
                        Fill(info, newEntity, row, true);
                    }
                    else
                    {
                        Fill(info, thisOne, row, false);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a one-row table. Columns and values both walk pis in the same order, skipping
        /// generic property types, so j stays equal to the column index. AcceptChanges leaves the
        /// row Unchanged.
        /// </summary>
        public static DataTable ConvertTableFromEntity(Entity entity)
        {
            Type usedEntityType = entity.GetType();
            DataTable retTable = new DataTable();

            PropertyInfo[] pis = usedEntityType.GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                if (pi.PropertyType.IsGenericType == false)
                {
                    DataColumn newDc = new DataColumn(pi.Name, pi.PropertyType);
                    retTable.Columns.Add(newDc);
                }
            }
            DataRow row = retTable.NewRow();
            int j = -1;
            foreach (PropertyInfo pi in pis)
            {
                if (!pi.PropertyType.IsGenericType)
                {
                    j++;
                    row[j] = pi.GetValue(entity, null);
                }
            }
            retTable.Rows.Add( row);
            retTable.AcceptChanges();
            return retTable;
        }
        /// <summary>
        /// The tables are named "master" and "detail".
        /// </summary>
        public static void SaveSchemaAndXml(Entity masterEntity,IList detailEntityList,string projName,string itemName)
        {
            DataSet ds = new DataSet();
            DataTable dtMaster = ConvertTableFromEntity(masterEntity);
            dtMaster.TableName = "master";
            ds.Tables.Add(dtMaster);

            DataTable dt = ConvertTableFromEntityList(detailEntityList);
            dt.TableName = "detail";
            ds.Tables.Add(dt);

            DbUtil.SaveSchemaAndXml(ds, projName, itemName);
        }
        /// <summary>
        /// master2 is built from a list, like the detail tables, so it can hold several rows.
        /// </summary>
        public static void SaveSchemaAndXml(Entity masterEntity, IList detailEntityList, IList detailEntityList2,IList masterEntity2, string projName, string itemName)
        {
            DataSet ds = new DataSet();
            DataTable dtMaster = ConvertTableFromEntity(masterEntity);
            dtMaster.TableName = "master";
            ds.Tables.Add(dtMaster);

            DataTable dt = ConvertTableFromEntityList(detailEntityList);
            dt.TableName = "detail";
            ds.Tables.Add(dt);

            DataTable dt2 = ConvertTableFromEntityList(detailEntityList2);
            dt2.TableName = "detail2";
            ds.Tables.Add(dt2);

            DataTable dtMaster2 = ConvertTableFromEntityList(masterEntity2);
            dtMaster2.TableName = "master2";
            ds.Tables.Add(dtMaster2);
            DbUtil.SaveSchemaAndXml(ds, projName, itemName);
        }

        /// <summary>
        /// The caller's table is renamed "detail2" and added directly. A DataTable that already
        /// belongs to another DataSet cannot be added and throws.
        /// </summary>
        public static void SaveSchemaAndXml(Entity masterEntity, IList detailEntityList, DataTable detailTableList2, string projName, string itemName)
        {
            DataSet ds = new DataSet();
            DataTable dtMaster = ConvertTableFromEntity(masterEntity);
            dtMaster.TableName = "master";
            ds.Tables.Add(dtMaster);

            DataTable dt = ConvertTableFromEntityList(detailEntityList);
            dt.TableName = "detail";
            ds.Tables.Add(dt);

            DataTable dt2 = detailTableList2;
            dt2.TableName = "detail2";
            ds.Tables.Add(dt2);

            DbUtil.SaveSchemaAndXml(ds, projName, itemName);
        }

        /// <summary>
        /// The two extra tables keep their own names, and a DataSet rejects two tables with the
        /// same name.
        /// </summary>
        public static void SaveSchemaAndXml(Entity masterEntity, IList detailEntityList, DataTable detailTableList2, DataTable detailTableList3, string projName, string itemName)
        {
            DataSet ds = new DataSet();
            DataTable dtMaster = ConvertTableFromEntity(masterEntity);
            dtMaster.TableName = "master";
            ds.Tables.Add(dtMaster);

            DataTable dt = ConvertTableFromEntityList(detailEntityList);
            dt.TableName = "detail";
            ds.Tables.Add(dt);

            DataTable dt2 = detailTableList2;
            ds.Tables.Add(dt2);

            DataTable dt3 = detailTableList3;
            ds.Tables.Add(dt3);

            DbUtil.SaveSchemaAndXml(ds, projName, itemName);
        }
        /// <summary>
        /// 更改实体，同步已经创建的数据表。
        /// </summary>
        /// <param name="list"></param>
        public static void SyncEntityListToTable(IList list)
        {
            Type entityType = list.GetType().GetGenericArguments()[0];
            EntityInfo info = EntityGlobal.Instance.GetEntityInfo(entityType);
            foreach (Entity e in list)
            {
                if (e.GetHelpObj() != null)
                {
                    DataRow row = e.GetHelpObj() as DataRow;
                    row.BeginEdit();
                    row[info.PKField.Name] = info.PKField.GetDbValue(e);
                    row.EndEdit();
                }
            }
        }
        /// <summary>
        /// Columns come from knownEntityType when given, or else from the list's generic argument.
        /// Values are read through those same PropertyInfos, so every item must have them.
        /// Nullable&lt;T&gt; properties count as generic and are left out. DateTime.MinValue,
        /// double.MinValue and int.MinValue are written as DBNull, so an int property holding
        /// -2147483648 becomes an empty cell.
        /// </summary>
        public static DataTable ConvertTableFromEntityList(IList list, Type knownEntityType = null)
        {
            Type entityType = list.GetType().GetGenericArguments()[0];
            DataTable retTable = new DataTable();

            PropertyInfo[] pis = (knownEntityType == null ? entityType : knownEntityType).GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                if ( pi.PropertyType.IsGenericType == false)
                {
                    DataColumn newDc = new DataColumn(pi.Name, pi.PropertyType);
                    retTable.Columns.Add(newDc);
                }
            }
            foreach (Object obj in list)
            {
                DataRow row = retTable.NewRow();
                int j = -1;
                foreach (PropertyInfo pi in pis)
                {
                    if (!pi.PropertyType.IsGenericType)
                    {
                        j++;
                        object objValue = pi.GetValue(obj, null);
                        row[j] = objValue;
                        if (pi.PropertyType == typeof(DateTime))
                        {
                            if (objValue.Equals(DateTime.MinValue))
                            {
                                row[j] = DBNull.Value;
                            }
                        }
                        else if (pi.PropertyType == typeof(double))
                        {
                            if (objValue.Equals(double.MinValue))
                            {
                                row[j] = DBNull.Value;
                            }
                        }
                        else if (pi.PropertyType == typeof(int))
                        {
                            if (objValue.Equals(int.MinValue))
                            {
                                row[j] = DBNull.Value;
                            }
                        }
                    }
                }
                retTable.Rows.Add(row);
            }
            retTable.AcceptChanges();
            return retTable;

        }

        /// <summary>
        /// Returns an empty table with no rows. Unlike the other converters, it keeps properties of
        /// generic types as columns.
        /// </summary>
        public static DataTable ConvertTableFromEntityType(Type entityType)
        {
            DataTable retTable = new DataTable();

            PropertyInfo[] pis = (entityType).GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                DataColumn newDc = new DataColumn(pi.Name, pi.PropertyType);
                retTable.Columns.Add(newDc);
            }
            return retTable;
        }
    }
}
