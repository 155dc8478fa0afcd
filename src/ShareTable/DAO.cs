/*
 * TableDAO keeps added rows in memory and inserts them on Save into the table named after T.
 * Dispose drops them without writing. actMainDAO also remembers each row returned by getData, so
 * changes made to those objects are written back on Save by deleting and reinserting. The SQL goes
 * through SqlHelper, so a caller's TransactionScope makes all of it commit or roll back together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;

namespace ShareTable.DAO
{
    /// <summary>Add 的資料於 Save 時新增至資料表</summary>
    public class TableDAO<T> : IDisposable where T : new()
    {
        private readonly List<T> added = new List<T>();

        public void Add(T row)
        {
            added.Add(row);
        }

        public virtual void Save()
        {
            // The table name is T's class name, so actVisa rows go to table actVisa; the list is
            // cleared only after every insert has run.
            added.ForEach(row => SqlHelper.Insert(typeof(T).Name, row));
            added.Clear();
        }

        public virtual void Dispose()
        {
            added.Clear();
        }
    }

    /// <summary>getData 取得的資料於 Save 時寫回</summary>
    public class actMainDAO : TableDAO<DBModel.actMain>
    {
        private readonly List<DBModel.actMain> loaded = new List<DBModel.actMain>();

        public override void Save()
        {
            // Loaded rows are written before the added rows in base.Save.
            foreach (var row in loaded)
            {
                // The delete uses the row's current acmYear and acmNo; Insert then writes every
                // property of the object.
                SqlHelper.Execute("DELETE FROM actMain WHERE acmYear = @p0 AND acmNo = @p1", row.acmYear, row.acmNo);
                SqlHelper.Insert("actMain", row);
            }
            loaded.Clear();
            base.Save();
        }

        public override void Dispose()
        {
            loaded.Clear();
            base.Dispose();
        }

        public DBModel.actMain getData(int acmYear, int acmNo)
        {
            var row = SqlHelper.Query<DBModel.actMain>("SELECT * FROM actMain WHERE acmYear = @p0 AND acmNo = @p1", acmYear, acmNo).FirstOrDefault();
            // A missing row returns null and is not tracked.
            if (row != null) loaded.Add(row);
            return row;
        }
    }

    public class actVisaDAO : TableDAO<DBModel.actVisa>
    {
        public void DelAll(int acmYear, int acmNo)
        {
            // This runs at once, not at Save like Add.
            SqlHelper.Execute("DELETE FROM actVisa WHERE acmYear = @p0 AND acmNo = @p1", acmYear, acmNo);
        }
    }
}
