/*
 * Extends the framework's AppFileToEdit with an optional FileType value from the shared enums.
 */
using System.ComponentModel.DataAnnotations;
using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.Shared.Model
{
    public class ERPAppFileToEdit : Fenvanex.Framework.Net.Core.Model.DTO.AppFileToEdit
    {
        public Enums.Enums.FileType? FileType { get; set; }
    }
}
