/*
 * Update payload as a sequence of named string values, each flagged by IsDirty, which defaults to
 * false.
 */
using System.Collections.Generic;

namespace Tally.Engage.Models
{
    public class UpdatePayload
    {
        public IEnumerable<UpdateMember>? Members { get; set; }
    }

    public class UpdateMember
    {
        public string? Name { get; set; }
        public string? Value { get; set; }
        public bool IsDirty { get; set; }
    }
}
