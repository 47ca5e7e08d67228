namespace com.mivenia.vCards.types
{
    /// <summary>
    /// Das Geschlecht einer vCard (GENDER, X-GENDER).
    /// </summary>
    /// <since>2.0.290</since>
    public enum VCardGender
    {
        Unknown,
        Female,
        Male
    }
}
