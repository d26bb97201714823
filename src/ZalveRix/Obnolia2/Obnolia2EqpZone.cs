namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// Obnolia2 EquipmentZone
    /// </summary>
    public class Obnolia2EqpZone
    {
        /// <summary>
        /// Zone identifier and name.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
    }
}
