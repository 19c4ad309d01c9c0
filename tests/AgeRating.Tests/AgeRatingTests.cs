/*
 * Tests the age-rating lookup tables and the form that edits a list of ratings. The resource tests
 * look up countries, rating systems, ratings and descriptors and check each answer. Each form test
 * fills a SimpleAgeRatingData with items built by Item and opens an AgeRatingForm on it. The first
 * form test saves through the accept button and checks the order the items are written back in.
 * The second checks that duplicate entries and unknown ratings are caught.
 */
using System.Linq;
using System.Windows.Forms;
using AgeRating;
using NUnit.Framework;

namespace AgeRating.Tests
{
    public class AgeRatingTests
    {
        /// <summary>
        /// MinimumAge is set to 12 for every item, and no test here reads it back.
        /// </summary>
        private static AgeRatingDataItem Item(string country, string system, string rating)
        {
            AgeRatingDataItem item = new AgeRatingDataItem();
            item.CountryCode = country;
            item.RatingSystem = system;
            item.Rating = rating;
            item.MinimumAge = 12;
            return item;
        }

        [Test]
        public void RatingDataLoadsSystemsCountriesAndDescriptors()
        {
            Country gb = AgeRatingResources.GetCountryByCode("GB");
            // Is.EqualTo compares sequences in order, so GB must list bbfc before pegi.
            Assert.That(gb.RatingSystems.Select(s => s.Name), Is.EqualTo(new[] { "bbfc", "pegi" }));
            Assert.That(AgeRatingResources.RatingSystems["pegi"].Countries, Does.Contain("GB"));
            Assert.That(AgeRatingResources.GetCountryByCode("AU").RatingSystems.Single().DisplayName, Is.EqualTo("AU"));
            // The display name "E10+" resolves to the rating whose Name is "E10".
            Assert.That(AgeRatingResources.GetRatingFromDisplayName(AgeRatingResources.RatingSystems["esrb"], "E10+").Name, Is.EqualTo("E10"));
            Assert.That(AgeRatingResources.GetDescriptorFromCode("pegi_2"), Is.EqualTo("Fear"));
            Assert.That(AgeRatingResources.GetCodeFromDescriptor(AgeRatingResources.RatingSystems["pegi"], "Fear"), Is.EqualTo("pegi_2"));
        }

        [Test]
        public void FormSavesEditedEntriesDefaultsFirst()
        {
            SimpleAgeRatingData data = new SimpleAgeRatingData();
            data.AgeRatingData.Add(Item("GB", "bbfc", "15"));
            // A null country code is kept as given; when the result is joined into a string
            // further down it becomes an empty country field.
            data.AgeRatingData.Add(Item(null, "pegi", "12"));
            using (AgeRatingForm form = new AgeRatingForm(data, "Age Rating", "Item", "", "Save"))
            {
                form.Show();
                // The two answers go together: UpdateSummaryPanel gives true when the data passes,
                // and IsAllDataValid gives null when there is no problem to report.
                Assert.That(form.UpdateSummaryPanel(), Is.True);
                Assert.That(form.IsAllDataValid(), Is.Null);
                ((Button)form.AcceptButton).PerformClick();
                Assert.That(form.DialogResult, Is.EqualTo(DialogResult.OK));
            }
            // The item with no country was added second but comes back first, shown as
            // ":pegi:12:12" because a null joins as an empty string; DisplayedRating equals Rating
            // for both items.
            Assert.That(data.AgeRatingData.Select(i => i.CountryCode + ":" + i.RatingSystem + ":" + i.Rating + ":" + i.DisplayedRating),
                Is.EqualTo(new[] { ":pegi:12:12", "GB:bbfc:15:15" }));
        }

        [Test]
        public void DuplicatesAndMissingRatingsAreCaught()
        {
            SimpleAgeRatingData data = new SimpleAgeRatingData();
            data.AgeRatingData.Add(Item(null, "pegi", "12"));
            // The two pegi entries with no country clash with each other, and "no such rating" is
            // not an esrb rating.
            data.AgeRatingData.Add(Item(null, "pegi", "16"));
            data.AgeRatingData.Add(Item("US", "esrb", "no such rating"));
            using (AgeRatingForm form = new AgeRatingForm(data, "Age Rating", "Item", "", "Save"))
            {
                Assert.That(form.UpdateSummaryPanel(), Is.False);
                // The message names the country in full ("United States") rather than by its code
                // "US".
                Assert.That(form.IsAllDataValid(), Does.Contain("United States"));
            }
        }
    }
}
