/*
 * Root entity type holding the 64-bit Id that BaseAuditEntity and User inherit.
 */
namespace Tally.Engage.Models
{
    public class BaseEntity
    {
        public long  Id { get; set; }
    }
}
