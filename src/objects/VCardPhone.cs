using System;

namespace com.mivenia.vCards.objects
{
    /// <summary>
    /// Eine Telefonnummer der vCard (TEL).
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardPhone
    {
        public String FullNumber { get; set; } = String.Empty;
    }
}
