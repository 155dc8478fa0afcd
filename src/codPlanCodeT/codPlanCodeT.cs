/*
 * A DTO for codPlanCode rows, plus a service whose inherited SelectAllData reads the whole table
 * named codPlanCode.
 */
using System;
using System.Collections.Generic;
using codPlanCodeT.Domain.DTOs;

namespace codPlanCodeT.Domain.DTOs
{
    [Serializable]
    public class codPlanCodeDTO
    {
        public int codCodeVer { get; set; }
        public string plnPlanCode { get; set; }
        public string plnPlanName { get; set; }
        public int plnLevel { get; set; }
        public int plnLevelEnd { get; set; }
    }
}

namespace codPlanCodeT.Interface.Service
{
    public interface IcodPlanCodeService
    {
        IEnumerable<codPlanCodeDTO> SelectAllData();
    }

    /// <summary>
    /// The body is empty; SelectAllData is inherited and returns rows for every codCodeVer.
    /// </summary>
    public class codPlanCodeService : Core.CodeTableService<codPlanCodeDTO>, IcodPlanCodeService
    {
    }
}
