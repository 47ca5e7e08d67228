using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using com.mivenia.vCards.collections;
using com.mivenia.vCards.io;
using com.mivenia.vCards.objects;
using com.mivenia.vCards.types;

namespace com.mivenia.vCards
{
    /// <summary>
    /// Die Klasse <see cref="BusinessCard"/> ist in der Lage, eine vCard als Standard-vCard 3.0 zu lesen.
    /// </summary>
    /// <preliminary/>
    /// <since>2.0.290</since>
    public class BusinessCard
    {
        /// <since>2.1.298</since>
        private const string DEFAULT_PRODID = "PRODID:-//Apple Inc.//Mac";
        /// <since>2.1.298</since>
        private const string DEFAULT_END_VCARD = "END:VCARD";

        /// <since>2.0.290</since>
        private readonly VCard vCard;

        /// <since>2.0.290</since>
        private BusinessCard(VCard pVCard)
        {
            vCard = pVCard;
        }

        /// <param name="fileName">Name der VCard-Datei.</param>
        /// <exception cref="Exception">Wird geworfen, wenn der <paramref name="fileName"/> <code>null</code> ist</exception>
        /// <since>2.0.290</since>
        public BusinessCard(String fileName)
            : this(fileName, null)
        {
        }

        /// <param name="fileName">Name der VCard-Datei.</param>
        /// <exception cref="Exception">Wird geworfen, wenn der <paramref name="fileName"/> <code>null</code> ist</exception>
        /// <since>2.0.299</since>
        public BusinessCard(String fileName, Encoding userEncoding)
        {
            // The existence check comes first so a missing file fails with the file name in the
            // message rather than inside GetEncoding or CountVCards.
            if (!File.Exists(fileName))
            {
                throw new Exception(Messages.getString("vCard.FileNotFound") + fileName);
            }
            // An encoding passed by the caller always wins; only a null one makes the file be
            // probed.
            Encoding encoding = userEncoding ?? GetEncoding(fileName);

            VCardReader vRead = new VCardStandardReader();
            vCard = new VCard();
            // Exactly one BEGIN:VCARD line reads the whole file as it is. Zero or several such
            // lines take the other branch, which reads text cut off after the first END:VCARD line.
            if (CountVCards(fileName) == 1)
            {
                using (StreamReader rd = new StreamReader(fileName, encoding))
                {
                    vRead.ReadInto(vCard, rd);
                }
            }
            else
            {
                // GetFirstCard keeps every line up to and including the first END:VCARD line, so
                // with several cards only the first card reaches the reader.
                vRead.ReadInto(vCard, GetFirstCard(fileName, encoding));
            }

        }

        /// <since>2.0.290</since>
        public static BusinessCard Create(String data)
        {
            VCardReader vRead = new VCardStandardReader();
            VCard vc = new VCard();
            // The text is parsed as given, with no encoding probing and no splitting into several
            // cards.
            vRead.ReadInto(vc, data);
            return new BusinessCard(vc);
        }

        /// <since>2.0.290</since>
        public static IEnumerable<BusinessCard> ReadCards(String fileName)
        {
            return ReadCards(fileName, null);
        }

        /// <since>2.0.299</since>
        public static IEnumerable<BusinessCard> ReadCards(String fileName, Encoding userEncoding)
        {
            // The encoding is worked out once and used for splitting every card in the file.
            Encoding fileEncoding = userEncoding ?? GetEncoding(fileName);
            List<BusinessCard> vCardList = new List<BusinessCard>();

            // A count of 0 or 1 falls through to the single-file constructor, with the same
            // encoding.
            if (CountVCards(fileName) > 1)
            {
                foreach (String vcard in GetVCards(fileName, fileEncoding))
                {
                    vCardList.Add(Create(vcard));
                }
            }
            else
            {
                vCardList.Add(new BusinessCard(fileName, fileEncoding));
            }

            return vCardList;
        }

        /// <since>2.0.290</since>
        private static Encoding GetEncoding(String fileName)
        {
            // IsUtf8 reports true for a file with a "VERSION:" line whose bytes are all UTF-8 (a
            // byte order mark decides by itself), and UTF-8 is then used. Other bytes, such as an
            // ANSI umlaut, leave the file to the marks below and to Encoding.Default.
            if (IsUtf8(fileName))
            {
                return Encoding.UTF8;
            }

            // A file shorter than four bytes leaves the remaining entries 0, so none of the marks
            // below can match by accident except through those zeros.
            byte[] bom = new byte[4];
            using (FileStream f = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                f.Read(bom, 0, 4);
            }

            // The checks run in this order. The first match wins, so a two-byte match on FF FE is
            // taken before any longer mark is considered.
            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76)
            {
                return Encoding.UTF7;
            }
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf)
            {
                return Encoding.UTF8;
            }
            if (bom[0] == 0xff && bom[1] == 0xfe)
            {
                return Encoding.Unicode;
            }
            if (bom[0] == 0xfe && bom[1] == 0xff)
            {
                return Encoding.BigEndianUnicode;
            }
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff)
            {
                return Encoding.UTF32;
            }

            // With no recognised mark this is the system ANSI code page under .NET Framework.
            return Encoding.Default;
        }

        /// <since>2.0.290</since>
        private static bool IsUtf8(String fileName)
        {
            // FileShare.ReadWrite lets the probe open a file that another process still holds open
            // for writing.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader r = new StreamReader(stream, new UTF8Encoding(false, true)))
                {
                    try
                    {
                        while (true)
                        {
                            String s = r.ReadLine();
                            if (s != null)
                            {
                                // The match is case-sensitive and must be at the very start of the
                                // line, so " VERSION:" or "version:" is not counted. The rest of the
                                // file is still read, so that a byte that is no UTF-8 throws below.
                                if (s.StartsWith("VERSION:"))
                                {
                                    r.ReadToEnd();
                                    return true;
                                }
                                continue;
                            }
                            break;

                        }
                    }
                    catch (DecoderFallbackException)
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <since>2.0.290</since>
        private static int CountVCards(String fileName)
        {
            int vcardCount = 0;
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Counting always reads with Encoding.Default, whatever encoding the caller chose.
                // Only the "BEGIN:VCARD" prefix is compared, ignoring case.
                using (StreamReader r = new StreamReader(stream, Encoding.Default))
                {
                    while (true)
                    {
                        String s = ReadLine(r);
                        if (s == null)
                        {
                            break;
                        }
                        if (s.StartsWith("BEGIN:VCARD", StringComparison.OrdinalIgnoreCase))
                        {
                            vcardCount++;
                        }
                    }
                }
            }
            return vcardCount;
        }

        /// <since>2.0.290</since>
        private static String GetFirstCard(String fileName, Encoding pEncoding)
        {
            StringBuilder card = new StringBuilder();
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader r = new StreamReader(stream, pEncoding))
                {
                    while (true)
                    {
                        String s = ReadLine(r);
                        if (s == null)
                        {
                            break;
                        }
                        // The END:VCARD line itself is appended before the check, so it ends the
                        // returned text, followed by extra blank lines.
                        card.AppendLine(s);
                        if (s.StartsWith(DEFAULT_END_VCARD, StringComparison.OrdinalIgnoreCase))
                        {
                            card.AppendLine(Environment.NewLine);
                            break;
                        }
                    }
                }
            }
            return card.ToString();
        }


        /// <since>2.0.290</since>
        private static String ReadLine(TextReader r)
        {
            // Returns null only at end of input, which is what ends every reading loop in this
            // class.
            String result = r.ReadLine();
            if (result == null)
            {
                return null;
            }
            if (!result.StartsWith(" ") && !result.StartsWith("\t"))
            {
                // Lines not led by a space or a tab lose leading white space only, as a trailing
                // space may belong to a value folded after it, and never gather following lines.
                return result.TrimStart();
            }
            // Only a line that itself starts with a space or a tab takes in the following lines
            // that begin with a space or tab, dropping their first character. For example, " a",
            // " b", "\tc" gives " abc". The result is not trimmed.
            while (r.Peek() == ' ' || r.Peek() == '\t')
            {
                String s = r.ReadLine();
                if (s == null)
                {
                    continue;
                }
                result += s.Substring(1);
            }
            return result;
        }

        /// <since>2.0.290</since>
        private static IEnumerable<String> GetVCards(String fileName, Encoding pEncoding)
        {
            // Each chunk runs up to and including an END:VCARD line. Lines after the last
            // END:VCARD line are never added to the list.
            List<String> vcards = new List<String>();
            StringBuilder card = new StringBuilder();
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader r = new StreamReader(stream, pEncoding))
                {
                    while (true)
                    {
                        String s = ReadLine(r);
                        if (s == null)
                        {
                            break;
                        }
                        card.AppendLine(s);
                        if (s.StartsWith(DEFAULT_END_VCARD, StringComparison.OrdinalIgnoreCase))
                        {
                            card.AppendLine(Environment.NewLine);
                            // The chunk is stored before the builder is replaced, so no line
                            // belongs to two chunks.
                            vcards.Add(card.ToString());
                            card = new StringBuilder();
                        }
                    }
                }
            }
            return vcards.ToArray();
        }

        /// <summary>
        /// Anzeigename der VCard (muss alle vCard-Felder implementieren).
        /// </summary>
        /// <preliminary/>
        /// <since>2.0.290</since>
        public String Display
        {
            get
            {
                // An empty prefix still yields one space, which the final Trim removes when it is
                // leading.
                String namesPrefix = String.IsNullOrEmpty(NamensVorsatz) ? " " : NamensVorsatz + " ";
                String namesSuffix = String.IsNullOrEmpty(NamensZusatz) ? " " : " " + NamensZusatz + " ";
                // Only the year of the birth date is shown.
                String bdate = Birtdate.HasValue ? " (" + Birtdate.Value.Year + ")" : String.Empty;

                // Trim acts on the ends only. For example, prefix "Dr.", given name "Anna", family
                // name "Berg", no suffix and birth 1970 give "Dr. Anna Berg  (1970)", with two
                // inner spaces.
                return (namesPrefix + Rufname + ' ' + Nachname + namesSuffix + bdate).Trim();
            }
        }

        /// <since>2.0.290</since>
        public String NamensVorsatz
        {
            get
            {
                return vCard.NamePrefix;
            }
        }

        /// <since>2.0.290</since>
        public String NamensZusatz
        {
            get
            {
                return vCard.NameSuffix;
            }
        }

        /// <since>2.0.290</since>
        public String Rufname
        {
            get
            {
                return vCard.GivenName;
            }
        }

        /// <since>2.0.290</since>
        public String Spitzname
        {
            get
            {
                // With no nickname this returns an empty string, never null. Later nicknames are
                // ignored.
                if (vCard.Nicknames.Count > 0)
                {
                    return vCard.Nicknames[0];
                }
                return String.Empty;
            }
        }

        /// <since>2.0.290</since>
        public String Nachname
        {
            get
            {
                return vCard.FamilyName;
            }
        }

        /// <since>2.0.290</since>
        public VCardGender Geschlecht
        {
            get
            {
                return vCard.Gender;
            }
        }

        /// <since>2.0.290</since>
        public DateTime? Birtdate
        {
            get
            {
                return vCard.BirthDate;
            }
        }

        /// <since>2.0.290</since>
        public String Occupaton
        {
            get
            {
                // For example, job title "Lead", role "IT" and organisation "Org" give "Lead(IT)
                // bei Org ", including the trailing space. The German "bei" is fixed text.
                String role = !String.IsNullOrEmpty(vCard.Role) ? '(' + vCard.Role + ')' : String.Empty;
                String organization = !String.IsNullOrEmpty(vCard.Organization) ? " bei " + vCard.Organization + " " : String.Empty;
                return vCard.JobTitle + role + organization;
            }
        }

        /// <since>2.0.290</since>
        public int CountEmails
        {
            get
            {
                return vCard.EmailAddresses.Count;
            }
        }

        /// <since>2.0.290</since>
        public String EmailAddress
        {
            get
            {
                VCardEmailAddressCollection emails = vCard.EmailAddresses;
                // Unlike CountEmails, this tolerates a null collection and then returns an empty
                // string. The same holds for the first phone, website and note below.
                return emails != null && emails.Count != 0 ? emails[0].Address : String.Empty;
            }
        }

        /// <since>2.0.290</since>
        public IEnumerable<VCardEmailAddress> Emails
        {
            get
            {
                // Enumerating is deferred, so the collection is read only when the caller
                // iterates. The same holds for the other enumerations below.
                foreach (VCardEmailAddress email in vCard.EmailAddresses)
                {
                    yield return email;
                }
            }
        }

        /// <since>2.0.290</since>
        public int CountPhones
        {
            get
            {
                return vCard.Phones.Count;
            }
        }

        /// <since>2.0.290</since>
        public String PhoneNumber
        {
            get
            {
                VCardPhoneCollection phones = vCard.Phones;
                return phones == null || phones.Count == 0 ? String.Empty : phones[0].FullNumber;
            }
        }

        /// <since>2.0.290</since>
        public IEnumerable<VCardPhone> Phones
        {
            get
            {
                foreach (VCardPhone phone in vCard.Phones)
                {
                    yield return phone;
                }
            }
        }

        /// <since>2.0.290</since>
        public int CountWebsites
        {
            get
            {
                return vCard.Websites.Count;
            }
        }

        /// <since>2.0.290</since>
        public String WebsiteUrl
        {
            get
            {
                VCardWebsiteCollection websites = vCard.Websites;
                return websites == null || websites.Count == 0 ? String.Empty : websites[0].Url;
            }
        }

        /// <since>2.0.290</since>
        public IEnumerable<VCardWebsite> Websites
        {
            get
            {
                foreach (VCardWebsite website in vCard.Websites)
                {
                    yield return website;
                }
            }
        }

        /// <since>2.0.290</since>
        public int CountAddresses
        {
            get
            {
                return vCard.DeliveryAddresses.Count;
            }
        }

        /// <since>2.0.290</since>
        public IEnumerable<VCardDeliveryAddress> Addresses
        {
            get
            {
                foreach (VCardDeliveryAddress address in vCard.DeliveryAddresses)
                {
                    yield return address;
                }
            }
        }

        /// <since>2.0.290</since>
        public int CountNotes
        {
            get
            {
                return vCard.Notes.Count;
            }
        }

        /// <since>2.0.290</since>
        public String Note
        {
            get
            {
                VCardNoteCollection notes = vCard.Notes;
                return notes == null || notes.Count == 0 ? String.Empty : notes[0].Text;
            }
        }

        /// <since>2.0.290</since>
        public IEnumerable<VCardNote> Notes
        {
            get
            {
                foreach (VCardNote vCardNote in vCard.Notes)
                {
                    yield return vCardNote;
                }
            }
        }

        /// <since>2.0.290</since>
        public int CountPhotos
        {
            get
            {
                return vCard.Photos.Count;
            }
        }

        /// <since>2.0.290</since>
        public Bitmap Photo
        {
            get
            {
                VCardPhotoCollection photos = vCard.Photos;
                // Returns null when there is no photo. A Bitmap is produced on each read, both
                // here and for every item enumerated by Photos.
                return photos == null || photos.Count == 0 ? null : photos[0].GetBitmap();
            }
        }

        /// <since>2.0.290</since>
        public IEnumerable<Bitmap> Photos
        {
            get
            {
                foreach (VCardPhoto photo in vCard.Photos)
                {
                    yield return photo.GetBitmap();
                }
            }
        }

    }
}
