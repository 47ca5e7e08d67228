using System.Collections.Generic;
using com.mivenia.vCards.objects;

namespace com.mivenia.vCards.collections
{
    /// <summary>
    /// Die E-Mail-Adressen einer vCard.
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardEmailAddressCollection : List<VCardEmailAddress>
    {
    }
}
