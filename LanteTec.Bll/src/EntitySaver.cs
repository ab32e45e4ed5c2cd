/*
 * Writes one root entity and its related object graph to the database, using SQL built from
 * EntityInfo metadata. Each public operation starts from the root. Insert and Update first reload
 * the root by key through an EntityLoader to check that it exists, then walk Relations
 * recursively. One-to-many children are handled as rows with a foreign key, and many-to-many
 * children as rows in a link table. Update diffs the caller's graph against the reloaded one, and
 * flat lists of all one-to-many descendants in both graphs let a child that moved between parents
 * be updated instead of deleted and reinserted. Statements issued by the graph methods set
 * _HasModified; SaveBlob, Approve and Destroy work on the root table alone and don't.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using LanteTec.Model;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Collections;

namespace LanteTec.Bll
{
    // 用于保存实体的处理类
    internal class EntitySaver
    {
        // 缓存
        private ISqlAdapter _SqlAdapter;
        private Entity _RootEntity;
        /// <summary>
        /// Metadata comes from the root's runtime type, so the key-only methods below work with a
        /// blank instance of the entity class.
        /// </summary>
        private EntityInfo _RootInfo;
        private DbContext _DbContext;
        /// <summary>
        /// Loader for the root type with no pager or ordering; Insert, Update and Nullify use it to
        /// reload the root by key before writing.
        /// </summary>
        private EntityLoader _Loader;
        /// <summary>
        /// Set after a graph statement runs; InternalUpdate leaves it unchanged when no column
        /// changed and no foreign key was given.
        /// </summary>
        private bool _HasModified;

        /// <summary>
        /// Flattened one-to-many graphs of the caller's entity (new) and of the reloaded copy
        /// (old), rebuilt by CreateEntityList on each Update; FindMoveee searches them to tell a
        /// moved child from a deleted or an added one.
        /// </summary>
        private List<Entity> _NewEntityList = new List<Entity>();
        private List<Entity> _OldEntityList = new List<Entity>();

        internal EntitySaver(ISqlAdapter sqlAdapter, DbContext dbContext, Entity rootee)
        {
            _SqlAdapter = sqlAdapter;
            _RootEntity = rootee;
            _RootInfo = EntityGlobal.Instance.GetEntityInfo(rootee.GetType());

            _DbContext = dbContext;
            _Loader = new EntityLoader(_SqlAdapter, _DbContext, _RootInfo, null, null);
        }

        #region -- 操作对象存储方法 --

        // 判断是否应赋值主键
        private bool IsAutoInc(EntityInfo info, Entity ee)
        {
            // A key counts as database-generated only when its property is int or double and its
            // value, passed through BaseUtil.VarToInt, is zero or less. For example, a new entity
            // with Id 0 has its key left out of the insert and read back afterwards, while Id 7 is
            // inserted as given.
            if ((info.PKField.InternalInfo.PropertyType == typeof(int)
                || info.PKField.InternalInfo.PropertyType == typeof(double))
                && BaseUtil.VarToInt(info.PKField.InternalInfo.GetValue(ee, null)) <= 0)
            {
                return true;
            }
            return false;
        }

        private bool eeExists(EntityInfo info, Entity ee)
        {

            // Counts rows with the entity's key and returns true only for exactly one row, so both
            // no row and duplicate rows give false; the cast expects the count(*) scalar to arrive
            // as an int.
            return ((int)_DbContext.GetScalar(
                        "select count(*) from " + info.SourceTable +
                        " where " + info.PKField.SourceColumn + " = @" + info.PKField.SourceColumn,
                        Common.GetParameter(info.PKField, ee)
                        )
                    ) == 1;

        }

        // 构造对象列表(用于检查多对多关系的更改）
        private void ReCreateChildren(Entity parentEntity, EntityRelationInfo relationInfo, bool isNew)
        {
            // Only one-to-many lists are flattened; a many-to-many relation adds nothing, and its
            // entities' relations are not walked.
            EntityInfo info = relationInfo.RelationClass;

            if (relationInfo.RelationEnum == EntityRelationType.OneToMany)
            {
                IList listEe = relationInfo.InternalInfo.GetValue(parentEntity, null) as IList;
                foreach (Entity ee in listEe)
                {
                    if (isNew)
                    {
                        _NewEntityList.Add(ee);
                    }
                    else
                    {
                        _OldEntityList.Add(ee);
                    }
                    // 递归调用
                    foreach (EntityRelationInfo r in info.Relations)
                    {
                        // Depth-first: a child's own one-to-many descendants follow it directly in
                        // the list.
                        ReCreateChildren(ee, r, isNew);
                    }
                }
            }
        }

        // 构造1对多主体时的实体列表
        private void CreateEntityList(EntityInfo info, Entity rootee, bool isNew)
        {
            // The chosen list is cleared, then refilled root first and depth-first. For example,
            // an order with lines L1 (items I1, I2) and L2 gives order, L1, I1, I2, L2.
            if (isNew)
            {
                _NewEntityList.Clear();
                _NewEntityList.Add(rootee);
            }
            else
            {
                _OldEntityList.Clear();
                _OldEntityList.Add(rootee);
            }

            foreach (EntityRelationInfo r in info.Relations)
            {
                // 如果是1对多主体，则将对象整体移动到新的父对象
                ReCreateChildren(rootee, r, isNew);
            }

        }

        // 从实体列表找到特定的实体对象
        private Entity FindMoveee(EntityRelationInfo info, object pkValue, bool isNew)
        {
            //如果实体是从新的主体中移出，则只需更新
            IList listEe;
            // Searches the whole flattened graph, not only one parent's list, so a child detached
            // from one parent and attached to another within the same graph is still found. A
            // match needs the exact relation class type (GetType equality, so subclasses don't
            // match) and an equal key value; the first match wins, and null means none.
            if (isNew)
            {
                listEe = _NewEntityList;
            }
            else
            {
                listEe = _OldEntityList;
            }
            Entity moveee = null;
            foreach (Entity ee in listEe)
            {
                if (ee.GetType() == info.RelationClass.InternalType
                    && Common.ValueEquals(info.RelationClass.PKField.GetDbValue(ee), pkValue))
                {
                    moveee = ee;
                    break;
                }
            }
            return moveee;
        }

        // 跟新新实体，到指定的实体信息
        private void InternalUpdate(EntityInfo info, Entity ee, Entity oldEntity, string fkSourceColumn, SqlParameter fkDbValue)
        {

            // 组装SQL语句
            string fieldSql = "";
            // SET gets the foreign key when one is passed, then each mapped column that is not the
            // foreign key, not read-only and not the key, and whose value differs from oldEntity.
            // Example: Price changed from 10 to 12 with Name unchanged gives "update T set Price =
            // @Price where <key>"; with nothing changed and no foreign key, no statement runs.
            List<SqlParameter> psList = new List<SqlParameter>();
            if (fkDbValue != null && fkSourceColumn != null)
            {
                fieldSql = fkSourceColumn + " = @" + fkSourceColumn;
                // A fresh parameter named after this table's FK column carries the parent's key;
                // only the Value of fkDbValue is taken over.
                SqlParameter p = new SqlParameter("@" + fkSourceColumn, fkDbValue.Value);
                psList.Add(p);
            }
            bool hasModify = fieldSql != "";
            foreach (EntityFieldInfo c in info.Fields)
            {
                if (c.SourceColumn != null
                    && c.SourceColumn != fkSourceColumn && !c.IsOnlyRead && !c.IsPK)
                {
                    object val = c.InternalInfo.GetValue(ee, null);
                    if (!Common.ValueEquals(c.InternalInfo.GetValue(oldEntity, null), val))
                    {
                        psList.Add(Common.GetParameter(c, val));
                        fieldSql = Common.Link(fieldSql, ",", c.SourceColumn + " = @" + c.SourceColumn);
                        hasModify = true;
                    }
                }
            }
            // A moved child is updated for its new parent key even when its own fields are unchanged.
            if (hasModify)
            {
                // The WHERE clause and its parameters come from the entity's own key values
                // through KeyTable.
                KeyTable kt = new KeyTable(info, ee);

                psList.AddRange(kt.GetPs());

                _DbContext.Execute(
                    string.Format("update {0} set {1} where {2}",
                        info.SourceTable,
                        fieldSql,
                        kt.GetSubSql(false)),
                    psList.ToArray());

                // 设置已经更改了
                _HasModified = true;

            }

        }

        // 插入新数据
        private void InternalInsert(EntityInfo info, Entity ee, string fkSourceColumn, SqlParameter fkDbValue)
        {

            // 组装SQL语句
            string fieldSql = "";
            // Columns are the foreign key first, when given, then every mapped column except that
            // FK column and update-only ones. When fkSourceColumn is set, fkDbValue must be
            // non-null, because its Value is read. Example: a Line with int key Id 0 under an
            // Order gives "insert into Line (OrderId,Qty) values (@OrderId,@Qty)", followed by the
            // key query.
            string valueSql = "";
            bool isNeedGetAutoInc = false;
            List<SqlParameter> psList = new List<SqlParameter>();
            if (fkSourceColumn != null)
            {
                fieldSql = fkSourceColumn;
                valueSql = "@" + fkSourceColumn;
                SqlParameter p = new SqlParameter("@" + fkSourceColumn, fkDbValue.Value);
                psList.Add(p);
            }
            foreach (EntityFieldInfo c in info.Fields)
            {
                if (c.SourceColumn != null
                    && c.SourceColumn != fkSourceColumn
                    && !c.IsOnlyUpdate)
                {
                    // A generated key is left out of the column list and flagged to be read back
                    // after the insert.
                    if (c == info.PKField && IsAutoInc(info, ee))
                    {
                        isNeedGetAutoInc = true;
                        continue;
                    }

                    psList.Add(Common.GetParameter(c, ee));
                    fieldSql = Common.Link(fieldSql, ",", c.SourceColumn);
                    valueSql = Common.Link(valueSql, ",", "@" + c.SourceColumn);
                }
            }
            _DbContext.Execute("insert into " + info.SourceTable +
                " (" + fieldSql + ") values (" + valueSql + ") ",
                psList.ToArray());
            // 设置已经更改了
            _HasModified = true;

            // 取出自动主键
            if (isNeedGetAutoInc)
            {

                object pk = info.PKField.InternalInfo.GetValue(ee, null);
                // The adapter's auto-increment query runs on the same DbContext right after the
                // insert, and its result is written into the entity. This is what lets
                // ReInsertChildren then use the key as the children's foreign key.
                pk = Convert.ToInt32(_DbContext.GetScalar(_SqlAdapter.GetAutoInc(info.SourceTable)));
                info.PKField.SetDbValue(ee, pk);
            }
        }

        // 删除ee
        private void InternalDelete(EntityInfo info, Entity ee)
        {
            // Deletes the one row matched on the entity's key; callers remove descendants first,
            // so parent rows go last.
            KeyTable keyTable = new KeyTable(info, ee);

            string delSql = "delete from " + info.SourceTable + " where " + keyTable.GetSubSql(false);

            _DbContext.Execute(delSql, keyTable.GetPs());

            // 设置已经更改了
            _HasModified = true;
        }

        // 将ee状态置为无效，即将confirm_flag置为0
        private void InternalNullify(EntityInfo info, Entity ee)
        {
            KeyTable keyTable = new KeyTable(info, ee);

            // Nothing is removed: the row stays, with confirm_flag and approve_flag set to '0',
            // and related rows are not touched.
            string delSql = "update " + info.SourceTable + " set confirm_flag = '0',approve_flag = '0' where " + keyTable.GetSubSql(false);

            _DbContext.Execute(delSql, keyTable.GetPs());

            // 设置已经更改了
            _HasModified = true;
        }

        // 插入对象之间的多对多关系
        private void InternalInsertMM(EntityRelationInfo relationInfo, Entity parentEntity, Entity newee)
        {

            // The link row stores the owner key in ManyToMany_MyFK and the related key in
            // ManyToMany_HisFK; the value placeholders are named after each entity's key column.
            string sql = "insert into {0} ({1},{2}) values (@{3},@{4})";
            sql = string.Format(sql,
                relationInfo.ManyToMany_Table,
                relationInfo.ManyToMany_MyFK, relationInfo.ManyToMany_HisFK,
                relationInfo.Owner.PKField.SourceColumn,
                relationInfo.RelationClass.PKField.SourceColumn);
            _DbContext.Execute(sql,
                Common.GetParameter(relationInfo.Owner.PKField, parentEntity),
                Common.GetParameter(relationInfo.RelationClass.PKField, newee));

            // 设置已经更改了
            _HasModified = true;
        }

        // 删除对象之间的多对多关系
        private void InternalDeleteMM(EntityRelationInfo relationInfo, Entity parentEntity, Entity oldEntity)
        {
            // Removes just the link row for this pair; the related entity's own row is kept.
            string sql = "delete from {0}  where {1} = @{3} and {2} = @{4}";
            sql = string.Format(sql,
                relationInfo.ManyToMany_Table,
                relationInfo.ManyToMany_MyFK, relationInfo.ManyToMany_HisFK,
                relationInfo.Owner.PKField.SourceColumn,
                relationInfo.RelationClass.PKField.SourceColumn);

            _DbContext.Execute(sql,
                Common.GetParameter(relationInfo.Owner.PKField, parentEntity),
                Common.GetParameter(relationInfo.RelationClass.PKField, oldEntity));

            // 设置已经更改了
            _HasModified = true;

        }

        // 重新更新子对象集合
        private void ReUpdateChildren(Entity parentEntity,
            Entity oldParentEntity, EntityRelationInfo relationInfo)
        {
            // Two passes over one relation, comparing the caller's child list with the reloaded
            // list by key. First, each old child missing from the new list is removed: a
            // many-to-many child loses only its link row, while a one-to-many child is deleted
            // with its subtree. Second, each new child is inserted, relinked or updated against
            // its old copy.
            EntityInfo info = relationInfo.RelationClass;

            IList parentRelation = relationInfo.InternalInfo.GetValue(parentEntity, null) as IList;
            IList oldParentRelation = relationInfo.InternalInfo.GetValue(oldParentEntity, null) as IList;
            // 先处理删除的子对象
            foreach (Entity child in oldParentRelation)
            {
                // 如果更改后的对象没有此子对象了
                if (Common.FindEntity(parentRelation, info, info.PKField.GetDbValue(child)) == null)
                {
                    // A one-to-many child still found elsewhere in the new graph has moved, so it
                    // is not deleted here. Example: line L5 moved from group A to group B. A's
                    // first pass finds L5 in the new graph and keeps it, and B's second pass finds
                    // it in the old graph and updates it with B's key as its FK.
                    if (relationInfo.RelationEnum == EntityRelationType.OneToMany)
                    {
                        // 1：m时外键需要坚持一对多是否是1对多主体形式
                        if (FindMoveee(relationInfo, info.PKField.GetDbValue(child), true) == null)
                        {
                            // 深度删除子
                            foreach (EntityRelationInfo r in info.Relations)
                            {
                                // Descendants go first, then the child row itself.
                                ReDeleteChildren(child, r);
                            }
                            InternalDelete(info, child);
                        }
                    }
                    else
                    {
                        // m：m 直接删除
                        InternalDeleteMM(relationInfo, parentEntity, child);
                    }
                }
            }

            // 再更新和添加子对象
            foreach (Entity child in parentRelation)
            {
                // 去旧对象中查找子项
                Entity oldEntity = Common.FindEntity(oldParentRelation, info, info.PKField.GetDbValue(child));

                // Not among this parent's old children, so it is new to this parent.
                if (oldEntity == null)
                {
                    if (relationInfo.RelationEnum == EntityRelationType.OneToMany)
                    {
                        // 1：m时外键需要坚持一对多是否是1对多主体形式
                        // 如果不是一对多主体形式则插入
                        Entity moveee = FindMoveee(relationInfo, info.PKField.GetDbValue(child), false);
                        // Absent from the whole old graph, so it is a new row: it is inserted with
                        // this parent's key as FK, followed by its whole subtree.
                        if (moveee == null)
                        {
                            InternalInsert(info, child, relationInfo.OneToMany_FK, Common.GetParameter(relationInfo.Owner.PKField, parentEntity));

                            // 插入深度子对象
                            foreach (EntityRelationInfo r in info.Relations)
                            {
                                ReInsertChildren(child, r);
                            }
                        }
                        else
                        {
                            // 直接更新
                            InternalUpdate(info, child, moveee, relationInfo.OneToMany_FK, Common.GetParameter(relationInfo.Owner.PKField, parentEntity));

                            // 深度检查更新子对象
                            foreach (EntityRelationInfo r in info.Relations)
                            {
                                // Recursion compares against the moved child's old copy, so its
                                // own children are diffed rather than reinserted.
                                ReUpdateChildren(child, moveee, r);
                            }
                        }

                    }
                    else
                    {
                        // 添加中间关系
                        InternalInsertMM(relationInfo, parentEntity, child);
                    }
                }
                else if (relationInfo.RelationEnum == EntityRelationType.OneToMany)
                {
                    // 如果对象是一对多情况，需要深度更新
                    // 因为ManayToManay情况下，子对象信息不做变化
                    InternalUpdate(info, child, oldEntity, relationInfo.OneToMany_FK, null);

                    // 深度检查更新子对象
                    foreach (EntityRelationInfo r in info.Relations)
                    {
                        // The update above passes no foreign key, so the parent column is left as
                        // it is; a many-to-many child found on both sides gets no statement at
                        // all.
                        ReUpdateChildren(child, oldEntity, r);
                    }

                }
            }

        }


        // 重新保存子对象
        private void ReInsertChildren(Entity parentEntity, EntityRelationInfo relationInfo)
        {
            // Inserts the children of a freshly inserted parent. One-to-many children become rows
            // whose foreign key is the parent's key, read after the parent's insert, and each is
            // followed by its own subtree. Many-to-many children only get link rows, not rows of
            // their own, and other relation kinds are ignored.
            EntityInfo info = relationInfo.RelationClass;
            if (relationInfo.RelationEnum == EntityRelationType.OneToMany)
            {
                IList listEe = relationInfo.InternalInfo.GetValue(parentEntity, null) as IList;
                foreach (Entity ee in listEe)
                {
                    InternalInsert(info, ee, relationInfo.OneToMany_FK,
                        Common.GetParameter(relationInfo.Owner.PKField, parentEntity));

                    // 递归调用
                    foreach (EntityRelationInfo r in info.Relations)
                    {
                        ReInsertChildren(ee, r);
                    }
                }
            }
            else if (relationInfo.RelationEnum == EntityRelationType.ManyToMany)
            {
                IList listEe = relationInfo.InternalInfo.GetValue(parentEntity, null) as IList;
                foreach (Entity ee in listEe)
                {
                    InternalInsertMM(relationInfo, parentEntity, ee);
                }
            }

        }

        // 删除子对象
        private void ReDeleteChildren(Entity parentEntity, EntityRelationInfo relationInfo)
        {
            // Deletes depth-first, deepest rows first: one-to-many children after their subtrees,
            // many-to-many only by link rows, and any other relation as a single child object,
            // which is skipped when null.
            EntityInfo info = relationInfo.RelationClass;
            if (relationInfo.RelationEnum == EntityRelationType.OneToMany)
            {
                IList listEe = relationInfo.InternalInfo.GetValue(parentEntity, null) as IList;
                foreach (Entity ee in listEe)
                {
                    // 递归调用
                    foreach (EntityRelationInfo r in info.Relations)
                    {
                        ReDeleteChildren(ee, r);
                    }
                    // 删除自己
                    InternalDelete(info, ee);
                }
            }
            else if (relationInfo.RelationEnum == EntityRelationType.ManyToMany)
            {
                IList listEe = relationInfo.InternalInfo.GetValue(parentEntity, null) as IList;
                foreach (Entity ee in listEe)
                {
                    InternalDeleteMM(relationInfo, parentEntity, ee);
                }
            }
            else
            {
                // Relations that are neither one-to-many nor many-to-many are treated as a single
                // child, whose own relations are deleted before it, as in the list branch.
                Entity child = relationInfo.InternalInfo.GetValue(parentEntity, null) as Entity;
                if (child != null)
                {
                    // 递归调用
                    foreach (EntityRelationInfo r in info.Relations)
                    {
                        ReDeleteChildren(child, r);
                    }
                    InternalDelete(info, child);
                }
            }
        }


        // 插入实体
        private void InsertEntity(EntityInfo info, Entity ee)
        {
            // 保存主体信息
            InternalInsert(info, ee, null, null);

            // 递归插入关联
            foreach (EntityRelationInfo r in info.Relations)
            {
                // Runs after the root's insert, so a generated root key is already in the entity
                // when children take it as foreign key.
                ReInsertChildren(ee, r);
            }
        }

        // 更新实体
        private void UpdateEntity(EntityInfo info, Entity ee, Entity oldE)
        {
            // 更新主体对象
            InternalUpdate(info, ee, oldE, null, null);

            // 构造1对多关系时的实体列表
            CreateEntityList(info, ee, true);
            // Both flattened lists must be ready before the relation walk below, which relies on
            // them to detect moved children; the old list is built from the reloaded copy.
            CreateEntityList(info, oldE, false);

            // 递归插入关联
            foreach (EntityRelationInfo r in info.Relations)
            {
                ReUpdateChildren(ee, oldE, r);
            }
        }

        // 删除实体
        private void DeleteEntity(EntityInfo info, Entity ee)
        {
            // 删除子对象
            foreach (EntityRelationInfo r in info.Relations)
            {
                // Children go before the root, and no existence check is made first, unlike Insert
                // and Update.
                ReDeleteChildren(ee, r);
            }
            // 删除主体
            InternalDelete(info, ee);
        }

        // 将实体拟制无效
        private void NullifyEntity(EntityInfo info, Entity ee)
        {
            // Existence is checked by reloading the root by key; when the row is gone,
            // KeyNotExistsException is thrown and nothing is written.
            if (_Loader.GetEntity(new KeyTable(_RootInfo, _RootEntity)) != null)
            {
                InternalNullify(info, ee);
                return ;
            }
            else
            {
                throw new KeyNotExistsException("该实体已不存在，更新失败！");
            }

        }

        #endregion



        #region -- 公共的存储接口 --
        // 插入
        internal void Insert()
        {
            // 数据一致性保证
            if (_Loader.GetEntity(new KeyTable(_RootInfo, _RootEntity)) == null)
            {
                // The graph is inserted only when no row with the root's key is found; otherwise
                // KeyExistsException is thrown and nothing is written.
                InsertEntity(_RootInfo, _RootEntity);
            }
            else
            {
                throw new KeyExistsException("实体已存在，不允许再新增，请更换主键值！");
            }
        }

        // 更新
        internal void Update()
        {
            // 数据一致性保证
            Entity newEntity = null;
            // The reloaded copy is the baseline for every diff, so only columns that differ from
            // the current database state are written.
            newEntity = _Loader.GetEntity(new KeyTable(_RootInfo, _RootEntity));
            if (newEntity != null)
            {
                UpdateEntity(_RootInfo, _RootEntity, newEntity);
            }
            else
            {

                throw new KeyNotExistsException("该实体已不存在，更新失败！");
            }
        }

        // 删除
        internal void Delete()
        {
            DeleteEntity(_RootInfo, _RootEntity);
        }

        internal void Nullify()
        {
            NullifyEntity(_RootInfo, _RootEntity);
        }

        // 是否有更新
        internal bool HasModified
        {
            get { return _HasModified; }
        }

        /// <summary>
        /// Writes bytes into one column of the root table, with the row selected by key. blobField
        /// serves as both column name and parameter name, and the parameter is typed VarBinary;
        /// _HasModified is not set.
        /// </summary>
        internal void SaveBlob(object pkValue, string blobField, byte[] bytes)
        {
            string sql = "update {0} set {1}= @{1} where {2}=@{2}";
            sql = string.Format(sql, _RootInfo.SourceTable, blobField, _RootInfo.PKField.SourceColumn);
            SqlParameter pThePicture = new SqlParameter(string.Format("@{0}", blobField), SqlDbType.VarBinary);
            pThePicture.Value = bytes;
            SqlParameter p = Common.GetParameter(_RootInfo.PKField, pkValue);
            _DbContext.Execute(sql, pThePicture, p);
        }

        internal void Approve(object pkValue,string userNo)
        {
            // The conditional WHERE makes approval one-time, with a NULL ApproveFlag counting as
            // 0. When Execute reports no changed row, because the row is already approved or the
            // key matched nothing, an exception is thrown. ApproveOper gets userNo or an empty
            // string, ApproveDate gets the server's getDate(), and the key is passed as a string.
            if (_DbContext.Execute(string.Format("Update {0} set ApproveFlag=1,ApproveOper=@ApproveOper,ApproveDate=getDate() where {1}=@{1} and IsNull(ApproveFlag,0)<>1",
                _RootInfo.SourceTable, _RootInfo.PKField.SourceColumn),
                new SqlParameter("@ApproveOper", userNo ?? string.Empty),
                new SqlParameter("@" + _RootInfo.PKField.SourceColumn, pkValue.ToString())) == 0)
            {
                throw new System.Exception("本单据已经被他人审核,请勿再执行此操作！");
            }
        }

        internal void Destroy(object pkValue)
        {
            // Only rows already approved (ApproveFlag = 1) get CancelState=1; an unapproved row or
            // an unknown key changes no row and throws.
            if (_DbContext.Execute(string.Format("Update {0} set CancelState=1 where {1}=@{1} and IsNull(ApproveFlag,0) = 1",
                _RootInfo.SourceTable, _RootInfo.PKField.SourceColumn),
                new SqlParameter("@" + _RootInfo.PKField.SourceColumn, pkValue.ToString())) == 0)
            {
                throw new System.Exception("本单据已经被他人作废,请勿再执行此操作！");
            }
        }

        #endregion

    }



}
