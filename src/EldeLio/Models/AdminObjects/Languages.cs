/*
 * One translation row, holding a key, the language ID, a translation code and its text.
 */
namespace EldeLio.Models.AdminObjects
{
    public class Languages
    {
        public int PKey { get; set; }
        public byte LanguageID { get; set; }
        public string TranslationCode { get; set; }
        public string TranslationText { get; set; }
    }
}
