/*
 * Holds the fields read from one vCard: names and job data as strings, nicknames as a list, a
 * gender, an optional birth date, and one list per repeatable property, each filled in file order
 * by the reader.
 */
using System;
using System.Collections.Generic;
using com.mivenia.vCards.collections;
using com.mivenia.vCards.types;

namespace com.mivenia.vCards
{
    /// <summary>
    /// Die Daten einer gelesenen vCard.
    /// </summary>
    /// <since>2.0.290</since>
    public class VCard
    {
        /// <summary>
        /// Every string starts empty, so a card without the matching property gives String.Empty
        /// rather than null.
        /// </summary>
        public String NamePrefix { get; set; } = String.Empty;

        public String NameSuffix { get; set; } = String.Empty;

        public String GivenName { get; set; } = String.Empty;

        public String FamilyName { get; set; } = String.Empty;

        public String Role { get; set; } = String.Empty;

        public String JobTitle { get; set; } = String.Empty;

        public String Organization { get; set; } = String.Empty;

        public List<String> Nicknames { get; } = new List<String>();

        /// <summary>
        /// Without a GENDER or X-GENDER line this stays Unknown, which is the enum's first member
        /// and so its default.
        /// </summary>
        public VCardGender Gender { get; set; }

        /// <summary>
        /// Null when no BDAY line was read, or when the last one could not be parsed as a date.
        /// </summary>
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// The lists are get-only and created once per card, so callers add to them rather than
        /// replace them.
        /// </summary>
        public VCardEmailAddressCollection EmailAddresses { get; } = new VCardEmailAddressCollection();

        public VCardPhoneCollection Phones { get; } = new VCardPhoneCollection();

        public VCardWebsiteCollection Websites { get; } = new VCardWebsiteCollection();

        public VCardDeliveryAddressCollection DeliveryAddresses { get; } = new VCardDeliveryAddressCollection();

        public VCardNoteCollection Notes { get; } = new VCardNoteCollection();

        public VCardPhotoCollection Photos { get; } = new VCardPhotoCollection();
    }
}
