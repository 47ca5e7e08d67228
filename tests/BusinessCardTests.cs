/*
 * xUnit tests that write vCard text to temporary files or pass it directly, then check what
 * BusinessCard exposes. They cover file reading with encodings, several cards per file, line
 * folding, escapes, repeatable properties in order, embedded photos, and the empty values given
 * when fields are missing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using com.mivenia.vCards.types;
using Xunit;

namespace com.mivenia.vCards.Tests
{
    public class BusinessCardTests
    {
        /// <summary>
        /// Joins with CRLF and ends with one more, so the last line is terminated like every other.
        /// </summary>
        private static String Lines(params String[] pLines)
        {
            return String.Join("\r\n", pLines) + "\r\n";
        }

        private static String WriteFile(String pText, Encoding pEncoding)
        {
            String fileName = Path.GetTempFileName();
            // UTF8Encoding(false) writes no byte order mark, so the file starts directly with
            // BEGIN:VCARD.
            File.WriteAllText(fileName, pText, pEncoding);
            return fileName;
        }

        [Fact]
        public void ReadsOneCardFromFileWithUmlautsAndFoldedLines()
        {
            String fileName = WriteFile(Lines("BEGIN:VCARD", "VERSION:3.0", "N:Müller;Jürgen;;Dr.;", "NICKNAME:Jü,Jay",
                "GENDER:m", "BDAY:1970-05-04", "TITLE:Leiter Entwick", " lung", "ROLE:IT", "ORG:Größe GmbH;Vertrieb", "END:VCARD"),
                new UTF8Encoding(false));

            BusinessCard card = new BusinessCard(fileName);
            // Opening with FileShare.None fails while any other handle is open, so this checks
            // that reading left the file unlocked.
            File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            // The expected display puts the prefix before the given and family names and the birth
            // year in parentheses after two spaces.
            Assert.Equal("Dr. Jürgen Müller  (1970)", card.Display);
            Assert.Equal("Jü", card.Spitzname);
            Assert.Equal(VCardGender.Male, card.Geschlecht);
            Assert.Equal(new DateTime(1970, 5, 4), card.Birtdate);
            // The folded TITLE line must come back joined, and only the first ORG component
            // appears.
            Assert.Equal("Leiter Entwicklung(IT) bei Größe GmbH ", card.Occupaton);
        }

        [Fact]
        public void MissingFileThrowsTheResourceTextAndTheName()
        {
            // A fresh GUID makes the name one that no earlier run has created.
            String fileName = Path.Combine(Path.GetTempPath(), "fehlt-" + Guid.NewGuid() + ".vcf");

            // Assert.Throws requires exactly Exception, not a derived type.
            Exception e = Assert.Throws<Exception>(() => new BusinessCard(fileName));

            Assert.Equal("Die vCard-Datei wurde nicht gefunden: " + fileName, e.Message);
        }

        [Fact]
        public void ReadsEveryCardOfAFileInOrderAndTheFirstAlone()
        {
            // The NOTE is folded with a tab, so "Hallo " and "Welt" join into "Hallo Welt" with
            // the trailing space kept.
            String fileName = WriteFile(Lines("BEGIN:VCARD", "VERSION:3.0", "N:Alpha;Anna;;;", "NOTE:Hallo ", "\tWelt",
                "END:VCARD", "BEGIN:VCARD", "VERSION:3.0", "N:Beta;Bert;;;", "END:VCARD",
                "BEGIN:VCARD", "VERSION:3.0", "N:Gamma;Gina;;;", "END:VCARD"), new UTF8Encoding(false));

            // ReadCards must yield all three cards in file order, while the constructor reads only
            // the first one.
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, BusinessCard.ReadCards(fileName).Select(c => c.Nachname));
            Assert.Equal("Alpha", new BusinessCard(fileName).Nachname);
            Assert.Equal("Hallo Welt", BusinessCard.ReadCards(fileName).First().Note);
        }

        [Fact]
        public void ReadCardsHandsTheEncodingOnForOneCard()
        {
            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
            // Written in ISO-8859-1, so umlauts come back right only if ReadCards hands the given
            // encoding on.
            String fileName = WriteFile(Lines("BEGIN:VCARD", "VERSION:3.0", "N:Müller;Jörg;;;", "END:VCARD"), latin1);

            Assert.Equal("Müller", BusinessCard.ReadCards(fileName, latin1).Single().Nachname);
        }

        [Fact]
        public void CreateReadsListsInOrderWithEscapes()
        {
            // The input covers a group prefix, a lower-case name, an escaped colon in a URL, an
            // escaped comma in ADR, and a NOTE after END:VCARD that must not be counted.
            BusinessCard card = BusinessCard.Create(Lines("BEGIN:VCARD", "VERSION:3.0", "N:Berg;Anna;;;", "X-GENDER:Female",
                "BDAY:19850317T103000", "EMAIL;TYPE=work:anna@berg.de", "item1.EMAIL:anna.privat@berg.de",
                "TEL;TYPE=cell:+49 170 1", "tel:+49 30 2", "URL:http\\://berg.de", "URL:https://anna.berg.de",
                "ADR;TYPE=work:;;Hauptstr. 1\\, Hof;Berlin;BE;10115;Deutschland", "ADR:;;Weg 2;Hamburg;;20095;",
                "NOTE:Zeile 1\\nZeile 2\\; mit \\\\ und \\,", "NOTE:zweite", "END:VCARD", "NOTE:nach dem Ende"));

            Assert.Equal(VCardGender.Female, card.Geschlecht);
            Assert.Equal(new DateTime(1985, 3, 17), card.Birtdate);
            Assert.Equal(2, card.CountEmails);
            Assert.Equal("anna@berg.de", card.EmailAddress);
            Assert.Equal(new[] { "anna@berg.de", "anna.privat@berg.de" }, card.Emails.Select(e => e.Address));
            Assert.Equal(2, card.CountPhones);
            Assert.Equal("+49 170 1", card.PhoneNumber);
            Assert.Equal(new[] { "+49 170 1", "+49 30 2" }, card.Phones.Select(p => p.FullNumber));
            Assert.Equal(2, card.CountWebsites);
            Assert.Equal("http://berg.de", card.WebsiteUrl);
            Assert.Equal(new[] { "http://berg.de", "https://anna.berg.de" }, card.Websites.Select(w => w.Url));
            Assert.Equal(2, card.CountAddresses);
            Assert.Equal(new[] { "Hauptstr. 1, Hof|Berlin|BE|10115|Deutschland", "Weg 2|Hamburg||20095|" },
                card.Addresses.Select(a => String.Join("|", a.Street, a.City, a.Region, a.PostalCode, a.Country)));
            Assert.Equal(2, card.CountNotes);
            // \n becomes Environment.NewLine, and \;, \\ and \, become ;, \ and ,.
            Assert.Equal("Zeile 1" + Environment.NewLine + "Zeile 2; mit \\ und ,", card.Note);
            Assert.Equal("zweite", card.Notes.Last().Text);
        }

        [Fact]
        public void ReadsBase64PhotosAndPassesOverPhotoUrls()
        {
            String base64;
            // A 3 by 2 PNG is encoded to base64 to build the embedded photo.
            using (Bitmap bitmap = new Bitmap(3, 2))
            using (MemoryStream png = new MemoryStream())
            {
                bitmap.Save(png, ImageFormat.Png);
                base64 = Convert.ToBase64String(png.ToArray());
            }

            // The URL photo is skipped, and the base64 value is folded after 40 characters with a
            // leading space.
            BusinessCard card = BusinessCard.Create(Lines("BEGIN:VCARD", "VERSION:3.0", "N:Bild;Berta;;;",
                "PHOTO;VALUE=uri:http://example.invalid/berta.png",
                "PHOTO;ENCODING=b;TYPE=PNG:" + base64.Substring(0, 40), " " + base64.Substring(40), "END:VCARD"));

            // Only the embedded photo counts, and its decoded size must be 3 by 2.
            Assert.Equal(1, card.CountPhotos);
            Assert.Equal(new Size(3, 2), card.Photo.Size);
            Assert.All(card.Photos, photo => Assert.Equal(new Size(3, 2), photo.Size));
        }

        [Fact]
        public void CardWithoutFieldsGivesEmptyValues()
        {
            // BDAY:unbekannt cannot be parsed, so the birth date stays null and the display shows
            // no year.
            BusinessCard card = BusinessCard.Create(Lines("BEGIN:VCARD", "VERSION:3.0", "N:Leer;;;;", "BDAY:unbekannt", "END:VCARD"));

            Assert.Equal("Leer", card.Display);
            Assert.Equal(String.Empty, card.Spitzname);
            Assert.Equal(String.Empty, card.EmailAddress);
            Assert.Equal(String.Empty, card.PhoneNumber);
            Assert.Equal(String.Empty, card.WebsiteUrl);
            Assert.Equal(String.Empty, card.Note);
            Assert.Null(card.Photo);
            Assert.Null(card.Birtdate);
            Assert.Equal(VCardGender.Unknown, card.Geschlecht);
        }
    }
}
