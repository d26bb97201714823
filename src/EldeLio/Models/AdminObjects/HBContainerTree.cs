/*
 * A recursive tree node: one HBContainer with its SPDetails and GPDetails lists, and child trees
 * of the same shape; any list may be null.
 */
using System.Collections.Generic;
using EldeLio.Models.AdminObjects;
using EldeLio.Models.RptObjects;

namespace EldeLio.Models.AdminObjects
{
    public class HBContainerTree
    {
        public HBContainer HBContainer { get; set; }
        public List<SPDetails> SPointDetailsList { get; set; }
        public List<GPDetails> GPointDetailsList { get; set; }
        public List<HBContainerTree> HBSubContainerTreesList { get; set; }
    }
}
