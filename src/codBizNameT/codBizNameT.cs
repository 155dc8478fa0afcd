/*
 * A DTO for codBizName rows, plus a service whose inherited SelectAllData reads every row of table
 * codBizName across all codCodeVer values, matching columns by name.
 */
using System;
using System.Collections.Generic;
using codBizNameT.Domain.DTOs;

namespace codBizNameT.Domain.DTOs
{
    [Serializable]
    public class codBizNameDTO
    {
        public int codCodeVer { get; set; }
        public string BizCode { get; set; }
        public string BizName { get; set; }
    }
}

namespace codBizNameT.Interface.Service
{
    public interface IcodBizNameService
    {
        IEnumerable<codBizNameDTO> SelectAllData();
    }

    public class codBizNameService : Core.CodeTableService<codBizNameDTO>, IcodBizNameService
    {
    }
}
