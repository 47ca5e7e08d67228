using System;
using System.Resources;

namespace com.mivenia.vCards
{
    /// <summary>
    /// Liefert die Texte der Bibliothek aus der Ressource Messages.
    /// </summary>
    /// <since>2.0.290</since>
    public static class Messages
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("com.mivenia.vCards.Messages", typeof(Messages).Assembly);

        /// <since>2.0.290</since>
        public static String getString(String pKey)
        {
            return resourceManager.GetString(pKey);
        }
    }
}
