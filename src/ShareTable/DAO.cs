using System;
using System.Collections.Generic;
using System.Linq;
using Core;

namespace ShareTable.DAO
{
    /// <summary>Add 與 getData 取得的資料於 Save 時寫回資料表</summary>
    public abstract class TableDAO<T> : IDisposable where T : new()
    {
        protected readonly List<T> added = new List<T>();
        protected readonly List<T> loaded = new List<T>();

        protected abstract void DeleteRow(T row);

        public void Add(T row)
        {
            added.Add(row);
        }

        public void Save()
        {
            loaded.ForEach(DeleteRow);
            foreach (var row in loaded.Concat(added)) SqlHelper.Insert(typeof(T).Name, row);
            added.Clear();
            loaded.Clear();
        }

        public void Dispose()
        {
            added.Clear();
            loaded.Clear();
        }
    }

    public class actMainDAO : TableDAO<DBModel.actMain>
    {
        protected override void DeleteRow(DBModel.actMain row)
        {
            SqlHelper.Execute("DELETE FROM actMain WHERE acmYear = @p0 AND acmNo = @p1", row.acmYear, row.acmNo);
        }

        public DBModel.actMain getData(int acmYear, int acmNo)
        {
            var row = SqlHelper.Query<DBModel.actMain>("SELECT * FROM actMain WHERE acmYear = @p0 AND acmNo = @p1", acmYear, acmNo).FirstOrDefault();
            if (row != null) loaded.Add(row);
            return row;
        }
    }

    public class actVisaDAO : TableDAO<DBModel.actVisa>
    {
        protected override void DeleteRow(DBModel.actVisa row)
        {
        }

        public void DelAll(int acmYear, int acmNo)
        {
            SqlHelper.Execute("DELETE FROM actVisa WHERE acmYear = @p0 AND acmNo = @p1", acmYear, acmNo);
        }
    }
}
