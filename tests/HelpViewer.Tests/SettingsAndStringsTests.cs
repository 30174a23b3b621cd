/*
 * Writes the localization sample of the UI strings and checks that it loads back as the defaults.
 * It then changes one string in the file and checks that only that string takes the file's value.
 * The file is deleted afterwards.
 */
using System.IO;
using Xunit;

namespace EvteRio.HelpViewer.Tests
{
    public class SettingsAndStringsTests
    {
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
                // Deleted even when an assert fails, so later loads see only the defaults.
                File.Delete(path);
            }
        }
    }
}
