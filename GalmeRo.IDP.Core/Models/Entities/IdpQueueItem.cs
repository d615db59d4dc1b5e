/*
 * Database entity for one file queued under a process. It records its status, creation time,
 * optional finish time and an optional JSON result.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.IDP.Core.Models.Entities
{
    public class IdpQueueItem: IGuidEntity
    {
        [Key]
        public long Id { get; set; }

        public Guid Guid { get; set; }

        public long ProcessId { get; set; }

        public IdpProcess Process { get; set; }

        public long FileId { get; set; }

        public IdpFile File { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime? FinishedDate { get; set; }

        public IdpQueueItemStatus Status { get; set; }
        
        public string? ResultJson { get; set; }

        /// <summary>
        /// RowVersion is a concurrency token, so two concurrent updates of one item conflict
        /// instead of silently overwriting each other.
        /// </summary>
        [Timestamp]
        public byte[] RowVersion { get; set; }
    }
}
