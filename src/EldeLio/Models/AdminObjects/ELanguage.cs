namespace EldeLio.Models.AdminObjects
{
    /// <summary>
    /// Languages the app's texts come in.
    /// </summary>
    public enum ELanguage
    {
        English,
        French
    }
}
