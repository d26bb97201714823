/*
 * Request carrying the label links for one object key.
 */
using System.Collections.Generic;

namespace EldeLio.Models.AdminObjects
{
    public class ObjectLabelsCreateUpdateRequest
    {
        public long ObjectPKey { get; set; }
        public List<ObjectLabel> ObjectLabels { get; set; }
    }
}
