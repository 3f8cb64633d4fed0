/*
 * Wraps a list of LookupValueDisplay code and value pairs. The backing list starts empty, so
 * reading lookupItemValues gives null only if null was assigned.
 */
using System.Collections.Generic;
using System.Linq;

namespace Tally.Engage.Models.Core
{
    public class Lookup
    {
        private List<LookupValueDisplay> _lookupItemValues = new();

        public List<LookupValueDisplay> lookupItemValues
        {
            get { return _lookupItemValues; }
            set { _lookupItemValues = value; }
        }
    }
}
