/*
 * Prints every vCard in the file named by the single command-line argument. BusinessCard.ReadCards
 * yields the cards in file order. For each card it writes the display line, nickname, gender and
 * occupation, then one line per e-mail address, phone number, website, postal address, note and
 * photo, and finally a blank line. The exit code is 1 when the argument count is not exactly one,
 * and 0 otherwise.
 */
using System;
using System.Drawing;
using com.mivenia.vCards;
using com.mivenia.vCards.objects;

namespace com.mivenia.vCards.Example
{
    /// <summary>
    /// Liest alle vCards einer Datei und gibt ihre Felder aus.
    /// </summary>
    /// <since>2.0.290</since>
    public static class Program
    {
        public static int Main(String[] pArgs)
        {
            // With no argument or with several, only the usage line is written and no file is
            // opened.
            if (pArgs.Length != 1)
            {
                Console.WriteLine("Aufruf: dotnet run --project example -- <datei.vcf>");
                return 1;
            }
            foreach (BusinessCard card in BusinessCard.ReadCards(pArgs[0]))
            {
                Console.WriteLine(card.Display);
                Console.WriteLine("  Spitzname:  " + card.Spitzname);
                Console.WriteLine("  Geschlecht: " + card.Geschlecht);
                Console.WriteLine("  Beruf:      " + card.Occupaton);
                foreach (VCardEmailAddress email in card.Emails)
                {
                    Console.WriteLine("  E-Mail:     " + email.Address);
                }
                foreach (VCardPhone phone in card.Phones)
                {
                    Console.WriteLine("  Telefon:    " + phone.FullNumber);
                }
                foreach (VCardWebsite website in card.Websites)
                {
                    Console.WriteLine("  Webseite:   " + website.Url);
                }
                foreach (VCardDeliveryAddress address in card.Addresses)
                {
                    // Each address prints as street, postal code and city, region, country. Empty
                    // parts still leave their separators, as in "Weg 2, 20095 Hamburg, , ".
                    Console.WriteLine("  Anschrift:  " + address.Street + ", " + address.PostalCode + " " + address.City
                        + ", " + address.Region + ", " + address.Country);
                }
                foreach (VCardNote note in card.Notes)
                {
                    Console.WriteLine("  Notiz:      " + note.Text);
                }
                foreach (Bitmap photo in card.Photos)
                {
                    // Only the pixel size of each photo is shown, for example "3 x 2".
                    Console.WriteLine("  Foto:       " + photo.Width + " x " + photo.Height);
                }
                Console.WriteLine();
            }
            return 0;
        }
    }
}
