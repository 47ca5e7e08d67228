using System;

namespace com.mivenia.vCards.objects
{
    /// <summary>
    /// Eine E-Mail-Adresse der vCard (EMAIL).
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardEmailAddress
    {
        public String Address { get; set; } = String.Empty;
    }
}
