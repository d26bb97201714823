namespace EldeLio.AppUtils
{
    /// <summary>
    /// A row of a selection or settings list: its key, label, detail and shown value.
    /// </summary>
    public class SelListItem
    {
        public long Key { get; set; }
        public string Label { get; set; }
        public string DetailText { get; set; }
        public string Value { get; set; }

        public SelListItem(long key, string label) : this(key, label, null)
        {
        }

        public SelListItem(long key, string label, string detail)
        {
            Key = key;
            Label = label;
            DetailText = detail;
        }
    }
}
