/*
 * Parses vCard text line by line into a VCard. ReadInto unfolds continuation lines and hands each
 * complete logical line to ReadProperty. ReadProperty splits off the name and parameters and maps
 * known property names onto the card's fields and lists. Split and Unescape handle backslash
 * escapes in two steps: Split finds unescaped separators while keeping the escapes, and Unescape,
 * called per component through Component, removes them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using com.mivenia.vCards.objects;
using com.mivenia.vCards.types;

namespace com.mivenia.vCards.io
{
    /// <summary>
    /// Liest eine Standard-vCard 3.0 in eine <see cref="VCard"/>.
    /// </summary>
    /// <since>2.0.290</since>
    public class VCardStandardReader : VCardReader
    {
        /// <summary>
        /// A logical line is only processed once the next physical line shows it is complete. So
        /// when END:VCARD ends the card, the line after it has already been taken from pReader.
        /// </summary>
        public override void ReadInto(VCard pCard, TextReader pReader)
        {
            StringBuilder line = null;
            while (true)
            {
                String next = pReader.ReadLine();
                // Blank lines are skipped without ending a pending line, and this also guarantees
                // that next[0] below has a character to read.
                if (next != null && next.Trim().Length == 0)
                {
                    continue;
                }
                // A line led by a space or a tab continues the line before it, less that character.
                if (next != null && line != null && (next[0] == ' ' || next[0] == '\t'))
                {
                    // Index 1 drops just the single fold character, so "TITLE:Leiter Entwick"
                    // followed by " lung" becomes "TITLE:Leiter Entwicklung".
                    line.Append(next, 1, next.Length - 1);
                    continue;
                }
                // The pending line is processed before the end-of-input check, so the last
                // property is kept even when the text has no END:VCARD.
                if ((line != null && !ReadProperty(pCard, line.ToString())) || next == null)
                {
                    return;
                }
                line = new StringBuilder(next);
            }
        }

        /// <returns><code>false</code> at END:VCARD, which ends the card.</returns>
        private static bool ReadProperty(VCard pCard, String pLine)
        {
            int colon = pLine.IndexOf(':');
            if (colon < 0)
            {
                return true;
            }
            String[] parameters = pLine.Substring(0, colon).Split(';');
            // A group prefix such as "item1." is dropped.
            String name = parameters[0].Substring(parameters[0].IndexOf('.') + 1).Trim().ToUpperInvariant();
            String value = pLine.Substring(colon + 1);
            switch (name)
            {
                case "END":
                    // Only an END whose value is VCARD stops reading; any other END line is passed
                    // over.
                    return !value.Trim().Equals("VCARD", StringComparison.OrdinalIgnoreCase);
                case "N":
                    // The components are family, given, additional, prefix and suffix, and the
                    // additional names at index 2 are not stored. For example,
                    // "Müller;Jürgen;;Dr.;" gives family Müller, given Jürgen and prefix Dr.
                    List<String> names = Split(value, ';');
                    pCard.FamilyName = Component(names, 0);
                    pCard.GivenName = Component(names, 1);
                    pCard.NamePrefix = Component(names, 3);
                    pCard.NameSuffix = Component(names, 4);
                    break;
                case "NICKNAME":
                    // Every NICKNAME line appends its comma-separated names, so nicknames from
                    // several lines accumulate.
                    foreach (String nickname in Split(value, ','))
                    {
                        pCard.Nicknames.Add(Unescape(nickname));
                    }
                    break;
                case "BDAY":
                    DateTime birthDate;
                    // A time part is dropped, so "19850317T103000" becomes "19850317" and matches
                    // yyyyMMdd. An unparseable date sets null, overwriting an earlier value.
                    String date = value.Split('T')[0].Trim();
                    pCard.BirthDate = DateTime.TryParseExact(date, new[] { "yyyy-MM-dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out birthDate)
                        ? birthDate
                        : (DateTime?)null;
                    break;
                case "GENDER":
                case "X-GENDER":
                    String gender = value.Trim().ToUpperInvariant();
                    // Only the first letter counts: "m" and "Male" give Male, "Female" gives
                    // Female, and anything else, including an empty value, gives Unknown.
                    pCard.Gender = gender.StartsWith("M") ? VCardGender.Male : gender.StartsWith("F") ? VCardGender.Female : VCardGender.Unknown;
                    break;
                case "TITLE":
                    // TITLE, ROLE and ORG overwrite, so the last line wins. ORG keeps only its
                    // first component: "Größe GmbH;Vertrieb" becomes "Größe GmbH".
                    pCard.JobTitle = Unescape(value);
                    break;
                case "ROLE":
                    pCard.Role = Unescape(value);
                    break;
                case "ORG":
                    pCard.Organization = Component(Split(value, ';'), 0);
                    break;
                case "EMAIL":
                    // EMAIL, TEL, URL and NOTE each add one entry per line in file order, and
                    // parameters such as TYPE are ignored.
                    pCard.EmailAddresses.Add(new VCardEmailAddress { Address = Unescape(value) });
                    break;
                case "TEL":
                    pCard.Phones.Add(new VCardPhone { FullNumber = Unescape(value) });
                    break;
                case "URL":
                    pCard.Websites.Add(new VCardWebsite { Url = Unescape(value) });
                    break;
                case "NOTE":
                    pCard.Notes.Add(new VCardNote { Text = Unescape(value) });
                    break;
                case "ADR":
                    // The components are PO box, extended address, street, city, region, postal
                    // code and country. The first two are not stored, and missing trailing ones
                    // become empty.
                    List<String> parts = Split(value, ';');
                    pCard.DeliveryAddresses.Add(new VCardDeliveryAddress
                    {
                        Street = Component(parts, 2),
                        City = Component(parts, 3),
                        Region = Component(parts, 4),
                        PostalCode = Component(parts, 5),
                        Country = Component(parts, 6)
                    });
                    break;
                case "PHOTO":
                    // A photo given by a URL is passed over.
                    foreach (String parameter in parameters)
                    {
                        String encoding = parameter.Trim().ToUpperInvariant();
                        // The ENCODING parameter is compared case-insensitively. The break adds
                        // the photo once even if the parameter repeats. A value that is not valid
                        // base64 makes Convert.FromBase64String throw a FormatException, which
                        // leaves this method.
                        if (encoding == "ENCODING=B" || encoding == "ENCODING=BASE64")
                        {
                            pCard.Photos.Add(new VCardPhoto(Convert.FromBase64String(value)));
                            break;
                        }
                    }
                    break;
            }
            return true;
        }

        private static String Component(List<String> pParts, int pIndex)
        {
            // An index past the last component gives an empty string, so "Leer;;;;" or a short ADR
            // line never throws.
            return pIndex < pParts.Count ? Unescape(pParts[pIndex]) : String.Empty;
        }

        /// <summary>
        /// Teilt an jedem Trennzeichen, vor dem kein Backslash steht; die Escapes bleiben stehen.
        /// </summary>
        private static List<String> Split(String pValue, char pSeparator)
        {
            // A backslash skips the character after it, so "a\;b;c" splits into "a\;b" and "c".
            // The result always has at least one element, and an empty value gives one empty
            // string.
            List<String> parts = new List<String>();
            int start = 0;
            for (int i = 0; i < pValue.Length; i++)
            {
                if (pValue[i] == '\\')
                {
                    i++;
                }
                else if (pValue[i] == pSeparator)
                {
                    parts.Add(pValue.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(pValue.Substring(start));
            return parts;
        }

        /// <summary>
        /// \n und \N werden zum Zeilenumbruch, ein Backslash vor jedem anderen Zeichen steht für dieses Zeichen.
        /// </summary>
        private static String Unescape(String pValue)
        {
            // A lone trailing backslash has nothing after it and is kept as is. "Zeile 2\; mit \\
            // und \," becomes "Zeile 2; mit \ und ,".
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < pValue.Length; i++)
            {
                char c = pValue[i];
                if (c == '\\' && i + 1 < pValue.Length)
                {
                    c = pValue[++i];
                    if (c == 'n' || c == 'N')
                    {
                        text.Append(Environment.NewLine);
                        continue;
                    }
                }
                text.Append(c);
            }
            return text.ToString();
        }
    }
}
