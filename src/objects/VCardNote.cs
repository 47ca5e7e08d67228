using System;

namespace com.mivenia.vCards.objects
{
    /// <summary>
    /// Eine Notiz der vCard (NOTE).
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardNote
    {
        public String Text { get; set; } = String.Empty;
    }
}
