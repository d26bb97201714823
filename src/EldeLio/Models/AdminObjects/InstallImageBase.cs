/*
 * Holds the key, file name and change date shared by install images. FileName goes through
 * StrUtils.Left with 50 on each set. LastChangeDate is stored as given but is read back through
 * DateTimeTools.ClearMilliseconds. The defaults are key 0, an empty name and DateTime.MinValue.
 */
using EldeLio.Utils;
using System;

namespace EldeLio.Models.AdminObjects
{
    public class InstallImageBase
    {
        public int Pkey { get; set; }
        private string _fileName { get; set; }
        public string FileName
        {
            get => _fileName;
            set => _fileName = StrUtils.Left(value, 50);
        }
        private DateTime _lastChangeDate { get; set; }
        public DateTime LastChangeDate
        {
            get => DateTimeTools.ClearMilliseconds(_lastChangeDate);
            set => _lastChangeDate = value;
        }

        public InstallImageBase()
        {
            Pkey = 0;
            FileName = string.Empty;
            LastChangeDate = DateTime.MinValue;
        }
    }
}
