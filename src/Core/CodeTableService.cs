/*
 * Loads every row of the code table named after T minus "DTO"; for example, codBizNameDTO reads
 * table codBizName.
 */
using System.Collections.Generic;

namespace Core
{
    /// <summary>代碼檔服務：資料表名稱為 DTO 名稱去掉 DTO</summary>
    public class CodeTableService<T> where T : new()
    {
        public IEnumerable<T> SelectAllData()
        {
            return SqlHelper.Query<T>("SELECT * FROM " + typeof(T).Name.Replace("DTO", ""));
        }
    }
}
