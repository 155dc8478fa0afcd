/*
 * A DTO for codBgtOrigin rows, plus a service whose inherited SelectAllData reads every row of
 * table codBgtOrigin, matching orgCode and orgName by name.
 */
using System;
using System.Collections.Generic;
using codBgtOriginT.Domain.DTOs;

namespace codBgtOriginT.Domain.DTOs
{
    [Serializable]
    public class codBgtOriginDTO
    {
        public string orgCode { get; set; }
        public string orgName { get; set; }
    }
}

namespace codBgtOriginT.Interface.Service
{
    public interface IcodBgtOriginService
    {
        IEnumerable<codBgtOriginDTO> SelectAllData();
    }

    public class codBgtOriginService : Core.CodeTableService<codBgtOriginDTO>, IcodBgtOriginService
    {
    }
}
