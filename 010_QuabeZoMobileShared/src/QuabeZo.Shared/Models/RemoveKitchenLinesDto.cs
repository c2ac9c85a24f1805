/*
 * Lists the integer ids of kitchen lines to remove.
 */
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class RemoveKitchenLinesDto
    {
        public IEnumerable<int> LineIds { get; set; }
    }
}
