/*
 * Holds one list of HBContainer, which is null until something assigns it.
 */
using System.Collections.Generic;

namespace EldeLio.Models.AdminObjects
{
    public class EntityContainersResponseData
    {
        public List<HBContainer> EntityContainerList { get; set; }
    }
}
