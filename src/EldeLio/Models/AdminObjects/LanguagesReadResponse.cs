/*
 * Reply listing translation rows, and the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace EldeLio.Models.AdminObjects
{
    public class LanguagesReadResponse
    {
        public List<Languages> Languages { get; set; }

        public LanguagesReadResponse()
        {
            Languages = new List<Languages>();
        }
    }
}
