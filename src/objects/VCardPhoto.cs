using System;
using System.Drawing;
using System.IO;

namespace com.mivenia.vCards.objects
{
    /// <summary>
    /// Ein eingebettetes Foto der vCard (PHOTO) mit den dekodierten Bilddaten.
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardPhoto
    {
        private readonly byte[] data;

        public VCardPhoto(byte[] pData)
        {
            data = pData;
        }

        /// <summary>
        /// Liefert bei jedem Aufruf eine neue Bitmap aus den Bilddaten.
        /// </summary>
        public Bitmap GetBitmap()
        {
            // The stream stays open, because a Bitmap needs its stream for as long as it lives.
            return new Bitmap(new MemoryStream(data));
        }
    }
}
