using System.IO;
using Xunit;

namespace EvteRio.HelpViewer.Tests
{
    public class SettingsAndStringsTests
    {
        [Fact]
        public void SavedUserSettingsAreReadBackByANewSettingsObject()
        {
            Properties.Settings settings = new Properties.Settings();
            settings.NavigationPaneWidth = 321;
            settings.RecentSearchQueries = new System.Collections.Specialized.StringCollection { "grid rows" };
            settings.Save();
            try
            {
                Properties.Settings again = new Properties.Settings();
                Assert.Equal(321, again.NavigationPaneWidth);
                Assert.Equal("grid rows", again.RecentSearchQueries[0]);
            }
            finally
            {
                settings.Reset();
            }
        }

        [Fact]
        public void FavoritesRoundTripGivesEqualItems()
        {
            string path = Path.Combine(TestHelp.NewFolder(), "Favorites.xml");
            Assert.Empty(HVFavoritesSerializer.Deserialize(path));
            HVFavoritesItem[] items =
            {
                new HVFavoritesItem { HelpFileName = "A.mshc", Url = "hvarc://html/a.htm", Title = "A" },
                new HVFavoritesItem { HelpFileName = "B.mshc", Url = "hvarc://html/b.htm", Title = "B" }
            };
            HVFavoritesSerializer.Serialize(path, items);
            HVFavoritesItem[] read = HVFavoritesSerializer.Deserialize(path);
            Assert.Equal(items, read);
            Assert.Equal("B", read[1].Title);
            Assert.NotEqual(items[0], read[1]);
        }

        [Fact]
        public void LocalizationSampleLoadsBackAndAChangedStringReplacesTheDefault()
        {
            string path = Path.Combine(CommonUtils.GetLocalizationSpecificFolder(), HVUIStrings.FileName);
            HVUIStrings.WriteLocalizationSample();
            try
            {
                Assert.Equal(new HVUIStrings().TabIndexTitle, HVUIStrings.Load().TabIndexTitle);
                File.WriteAllText(path, File.ReadAllText(path).Replace(">Index<", ">Stichwortverzeichnis<"));
                HVUIStrings loaded = HVUIStrings.Load();
                Assert.Equal("Stichwortverzeichnis", loaded.TabIndexTitle);
                Assert.Equal(new HVUIStrings().TabSearchTitle, loaded.TabSearchTitle);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
