/*
 * Request for translations, carrying language ID, code and text values.
 */
namespace EldeLio.Models.AdminObjects
{
    public class LanguagesReadRequest
    {
        public byte LanguageID { get; set; }
        public string TranslationCode { get; set; }
        public string TranslationText { get; set; }
    }
}
