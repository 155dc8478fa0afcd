/*
 * A DTO for codDepartName rows, plus a service whose inherited SelectAllData reads every row of
 * table codDepartName, matching dptCode and dptName by name.
 */
using System;
using System.Collections.Generic;
using codDepartNameT.Domain.DTOs;

namespace codDepartNameT.Domain.DTOs
{
    [Serializable]
    public class codDepartNameDTO
    {
        public string dptCode { get; set; }
        public string dptName { get; set; }
    }
}

namespace codDepartNameT.Interface.Service
{
    public interface IcodDepartNameService
    {
        IEnumerable<codDepartNameDTO> SelectAllData();
    }

    public class codDepartNameService : Core.CodeTableService<codDepartNameDTO>, IcodDepartNameService
    {
    }
}
