/*
 * Public entry point for entity persistence over one DbContext. Each query method builds a new
 * EntityLoader and casts its untyped result to List<T>, and each write builds a new EntitySaver
 * for the given entity. Both paths need an ISqlAdapter set through BindSqlAdapter first; otherwise
 * InternalSqlAdapter throws. Stored procedure, raw SQL and timeout calls go straight to the
 * DbContext. Destroy, Approve and SaveBlob pass a new blank T, which the saver uses only for its
 * table and key metadata.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using LanteTec.Model;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace LanteTec.Bll
{
    // 封装对象操作接口
    public partial class EntitySession
    {
        private DbContext _DbContext;
        private ISqlAdapter _SqlAdapter;

        public EntitySession(object dbContext)
        {
            // Cast with as, so a value that is not a DbContext leaves _DbContext null.
            _DbContext = dbContext as DbContext;
        }


        // ** 内部使用
        private ISqlAdapter InternalSqlAdapter
        {
            get
            {
                // Every loader and saver is created through here, so all entity operations require
                // BindSqlAdapter to have been called first.
                if (_SqlAdapter == null)
                {
                    throw new Exception("EntitySession's SqlAdapter is null!");
                }
                return _SqlAdapter;
            }
        }

        private EntityLoader CreateLoader(Type entityType, IPagerInfo pagerInfo, string orderBy)
        {
            // A new loader per call, with metadata for the entity type looked up in EntityGlobal's
            // registry.
            return new EntityLoader(InternalSqlAdapter, _DbContext,
                EntityGlobal.Instance.GetEntityInfo(entityType), pagerInfo, orderBy);
        }


        private EntitySaver CreateSaver(Entity ee)
        {
            return new EntitySaver(InternalSqlAdapter, _DbContext, ee);
        }


        // 对象操作接口
        public void BindSqlAdapter(ISqlAdapter value)
        {
            _SqlAdapter = value;
        }

        public List<T> ListAll<T>() where T : Entity
        {
            return ListAll<T>("");
        }

        public List<T> ListAll<T>(string orderBy) where T : Entity
        {
            return ListAll<T>(orderBy, null);
        }

        public List<T> ListAll<T>(IPagerInfo pagerInfo) where T : Entity
        {
            return ListAll<T>(null, pagerInfo);
        }

        public List<T> ListAll<T>(string orderBy, IPagerInfo pagerInfo) where T : Entity
        {
            // The other ListAll overloads all end here, with "" or null when no ordering is given
            // and null when there is no pager; the result is cast with as, so a list of any other
            // type comes back null.
            return CreateLoader(typeof(T), pagerInfo, orderBy).GetListIn(null) as List<T>;
        }

        public List<T> ListIn<T>(object[] keyValues, string orderBy = null) where T : Entity
        {

            // Null or empty keys return an empty list without running a query.
            if (keyValues == null || keyValues.Length == 0)
            {
                return new List<T>();
            }

            return CreateLoader(typeof(T), null, orderBy).GetListIn(keyValues) as List<T>;
        }


        public List<T> ListBy<T>(string fieldNames, params object[] fieldValues) where T : Entity
        {
            return CreateLoader(typeof(T), null, null).GetListBy(fieldNames, fieldValues) as List<T>;
        }

        public List<T> ListBy<T>(string fieldNames, object[] fieldValues, string orderBy) where T : Entity
        {
            return CreateLoader(typeof(T), null, orderBy).GetListBy(fieldNames, fieldValues) as List<T>;
        }


        public List<T> ListByParams<T>(EntityParams dynParams) where T : Entity
        {
            // Null parameters fall back to ListAll<T>(), meaning no ordering and no pager.
            if (dynParams == null)
            {
                return ListAll<T>();
            }
            else
            {
                return CreateLoader(typeof(T), dynParams.PagerInfo, dynParams.OrderBy).GetListByParams(dynParams) as List<T>;
            }
        }

        public DataTable GetStatisticsParams<T>(EntityParams dynParams ,List<StatisticsFieldModel> StatisticsField) where T : Entity
        {
            // Null parameters give null rather than an empty table, so callers must check for it.
            if (dynParams == null)
            {
                return null;
            }
            else
            {
                return CreateLoader(typeof(T), dynParams.PagerInfo, dynParams.OrderBy).GetStatisticsParams(dynParams, StatisticsField) as DataTable;
            }
        }

        public List<ReportCondiItem2> GetSqlColumnFilter<T>(EntityParams dynParams,List<ReportCondiItem2> FilterParam) where T : Entity
        {
            if (dynParams == null)
            {
                return null;
            }
            else
            {
                // The loader gets no pager or ordering here, even though dynParams carries them.
                return CreateLoader(typeof(T), null, null).GetSqlColumnFilter(dynParams,FilterParam);
            }
        }

        public List<T> ListFrom<T>(IDataReader reader) where T : Entity
        {
            return CreateLoader(typeof(T), null, null).GetListFrom(reader) as List<T>;
        }

        public List<T> ListFromFree<T>(IDataReader reader) where T : Entity
        {
            return CreateLoader(typeof(T), null, null).GetListFromFree(reader) as List<T>;
        }

        public List<T> ListFromTable<T>(DataTable dt) where T : Entity
        {
            return CreateLoader(typeof(T), null, null).GetListFromTable(dt) as List<T>;
        }


        public bool Exists<T>(object pkValue)
        {
            return CreateLoader(typeof(T), null, null).Exists(pkValue);
        }

        public T SearchBy<T>(string fieldNames, params object[] fieldValues) where T : Entity
        {
            // Two steps: the loader finds the matching key, then Find<T> is called with it.
            object pkValue = CreateLoader(typeof(T), null, null).GetSearchBy(fieldNames, fieldValues);

            return Find<T>(pkValue);
        }


        public object SearchKeyBy<T>(string fieldNames, params object[] fieldValues) where T : Entity
        {
            return CreateLoader(typeof(T), null, null).GetSearchBy(fieldNames, fieldValues);
        }

        /// <summary>
        /// The saver reloads by key first and throws KeyExistsException when the row already
        /// exists.
        /// </summary>
        public void Insert(Entity ee)
        {
            // 因为存储接口是一个对象一个进行操作，以下就仅用一个变量
            CreateSaver(ee).Insert();
        }

        /// <summary>
        /// Throws KeyNotExistsException when the row is gone; otherwise only differences from the
        /// stored graph are written.
        /// </summary>
        public void Update(Entity ee)
        {
            // 因为存储接口是一个对象一个进行操作，以下就仅用一个变量
            CreateSaver(ee).Update();
        }

        public void Delete<T>(object pkValue) where T : Entity
        {
            // The entity is loaded first because deletion walks its child collections and removes
            // their rows before the root.
            Entity ee = CreateLoader(typeof(T), null, null).GetEntityOf(pkValue);
            // 因为存储接口是一个对象一个进行操作，以下就仅用一个变量
            CreateSaver(ee).Delete();
        }


        public void Destroy<T>(object pkValue) where T : Entity
        {
            // A blank T is enough, since Destroy only needs the table and key column taken from
            // the entity's type.
            CreateSaver(Activator.CreateInstance<T>()).Destroy(pkValue);
        }

        public void Nullify<T>(object pkValue) where T : Entity
        {
            // Loaded first; the saver checks that the row still exists before clearing its flags.
            Entity ee = CreateLoader(typeof(T), null, null).GetEntityOf(pkValue);
            // 因为存储接口是一个对象一个进行操作，以下就仅用一个变量
            CreateSaver(ee).Nullify();
        }

        public void Approve<T>(object pkValue,string userNo) where T : Entity
        {
            // A blank T supplies the metadata; the call throws when the row is already approved or
            // not found.
            CreateSaver(Activator.CreateInstance<T>()).Approve(pkValue, userNo);
        }

        public void ExecProc(StoredProc proc)
        {
            // Stored procedure and raw SQL calls go to the DbContext directly, without needing an
            // adapter.
            _DbContext.ExecProc(proc);
        }

        public void Execute(string sql, params SqlParameter[] parameters)
        {
            _DbContext.Execute(sql, parameters);
        }

        public IDataReader GetProcDataReader(StoredProc proc)
        {
            return _DbContext.GetProcDataReader(proc);
        }

        public DataTable GetProcDataTable(StoredProc proc)
        {
            return _DbContext.GetProcDataTable(proc);
        }

        public DataSet GetProcDataSet(StoredProc proc)
        {
            return _DbContext.GetProcDataSet(proc);
        }




        public DbBlobReader LoadBlob<T>(object pkvalue, string blobField) where T : Entity
        {
            return CreateLoader(typeof(T), null, null).GetBlob(pkvalue, blobField);
        }

        public void SaveBlob<T>(object pkValue, string blobField, byte[] bytes)
            where T : Entity
        {
            // A blank instance supplies table and key metadata; the bytes go into blobField of the
            // row with pkValue.
            CreateSaver(Activator.CreateInstance(typeof(T)) as Entity).SaveBlob(pkValue, blobField, bytes);
        }


        public void SetTimeout(int value)
        {
            _DbContext.SetTimeout(value);
        }
    }


}
