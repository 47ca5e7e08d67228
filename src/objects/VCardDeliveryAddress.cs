/*
 * Holds one postal address from an ADR line as its street, city, region, postal code and country.
 */
using System;

namespace com.mivenia.vCards.objects
{
    /// <summary>
    /// Eine Postanschrift der vCard (ADR).
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardDeliveryAddress
    {
        /// <summary>
        /// Each part starts empty and stays so when the ADR line has too few components.
        /// </summary>
        public String Street { get; set; } = String.Empty;

        public String City { get; set; } = String.Empty;

        public String Region { get; set; } = String.Empty;

        public String PostalCode { get; set; } = String.Empty;

        public String Country { get; set; } = String.Empty;
    }
}
