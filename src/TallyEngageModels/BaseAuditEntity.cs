/*
 * Adds nullable insert and update audit stamps (time, user and process) to the Id inherited from
 * BaseEntity, so every stamp may be unset.
 */
using System;

namespace Tally.Engage.Models
{
    public class BaseAuditEntity : BaseEntity
    {
        public DateTime? InsertDateTime { get; set; }
        public string? InsertUser { get; set; }
        public string? InsertProcess { get; set; }
        public DateTime? UpdateDateTime { get; set; }
        public string? UpdateUser { get; set; }
        public string? UpdateProcess { get; set; }
    }
}
