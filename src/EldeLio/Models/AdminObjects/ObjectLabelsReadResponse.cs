/*
 * Reply listing the label links for an object.
 */
using System.Collections.Generic;

namespace EldeLio.Models.AdminObjects
{
    public class ObjectLabelsReadResponse
    {
        public List<ObjectLabel> ObjectLabels { get; set; }
    }
}
