/*
 * Reply listing labels, and the list stays null until it is assigned.
 */
using System.Collections.Generic;

namespace EldeLio.Models.AdminObjects
{
    public class LabelsReadResponse
    {
        public List<HBLabel> Labels { get; set; }
    }
}
