/*
 * A DTO for codAccKindName rows, plus a service whose inherited SelectAllData reads every row of
 * table codAccKindName, matching accKind and accKindName by name.
 */
using System;
using System.Collections.Generic;
using codAccKindNameT.Domain.DTOs;

namespace codAccKindNameT.Domain.DTOs
{
    [Serializable]
    public class codAccKindNameDTO
    {
        public string accKind { get; set; }
        public string accKindName { get; set; }
    }
}

namespace codAccKindNameT.Interface.Service
{
    public interface IcodAccKindNameService
    {
        IEnumerable<codAccKindNameDTO> SelectAllData();
    }

    public class codAccKindNameService : Core.CodeTableService<codAccKindNameDTO>, IcodAccKindNameService
    {
    }
}
