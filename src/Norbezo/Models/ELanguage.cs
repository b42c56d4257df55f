namespace Norbezo.Models
{
    /// <summary>
    /// Languages of the stored texts; the member names are the XML element names.
    /// </summary>
    public enum ELanguage
    {
        French,
        English,
        German,
        Italian
    }
}
