using System.Collections.Generic;
using com.mivenia.vCards.objects;

namespace com.mivenia.vCards.collections
{
    /// <summary>
    /// Die Postanschriften einer vCard.
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardDeliveryAddressCollection : List<VCardDeliveryAddress>
    {
    }
}
