using System;

namespace com.mivenia.vCards.objects
{
    /// <summary>
    /// Eine Webseite der vCard (URL).
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardWebsite
    {
        public String Url { get; set; } = String.Empty;
    }
}
