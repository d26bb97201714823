/*
 * Plain record for one equipment entry: an int key, text fields, a long profile key with its
 * description, and a byte measure method.
 */
using System;
namespace EldeLio.Models.Tdl
{
    public class TdlEquipmentMaster
    {
        public int PKey { get; set; }
        public string Unit { get; set; }
        public string Description { get; set; }
        public string ObnoliaID { get; set; }
        public Int64 ProfilePKey { get; set; }
        public Byte TempMeasureMethod { get; set; }
        public string ProfileDescription { get; set; }
    }
}
