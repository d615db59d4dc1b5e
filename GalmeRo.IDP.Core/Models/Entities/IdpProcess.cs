/*
 * Database entity for a named process bound to one template. It holds a status, a string of image
 * processing settings, a row version and audit fields for creation and modification.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.Common.Models.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GalmeRo.IDP.Core.Models.Entities
{
    public class IdpProcess: IGuidEntity, IAuditableEntity
    {
        [Key]
        public long Id { get; set; }

        public Guid Guid { get; set; }

        [MaxLength(100)]
        public string Name { get; set; }

        public long TemplateId { get; set; }

        public IdpTemplate Template { get; set; }

        public IdpProcessStatus Status { get; set; }

        /// <summary>
        /// Timestamp makes RowVersion a concurrency token, so Entity Framework rejects a save whose
        /// version no longer matches the stored row.
        /// </summary>
        [Timestamp]
        public byte[] RowVersion { get; set; }

        public string ImageProcessingString { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public string ModifiedBy { get; set; }
    }
}
