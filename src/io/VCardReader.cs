using System;
using System.IO;

namespace com.mivenia.vCards.io
{
    /// <summary>
    /// Basisklasse der Leser, die eine vCard aus Text in eine <see cref="VCard"/> lesen.
    /// </summary>
    /// <since>2.0.290</since>
    public abstract class VCardReader
    {
        public abstract void ReadInto(VCard pCard, TextReader pReader);

        public void ReadInto(VCard pCard, String pText)
        {
            using (StringReader reader = new StringReader(pText))
            {
                ReadInto(pCard, reader);
            }
        }
    }
}
