/*
 * Requires that each resource file holds the same set of data names in English and in Dutch.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class LanguageFileTests
{
    [Theory]
    [InlineData("tutorial")]
    [InlineData("events")]
    [InlineData("goodnames")]
    [InlineData("ingame_events")]
    [InlineData("onscreen")]
    public void BothLanguagesHoldTheSameKeys(string file) {
        // The files sit in Resources beside the test binaries; the names are sorted ordinally, so
        // their order in each file does not matter, but a name listed twice in one file must also
        // be listed twice in the other.
        Func<string, string[]> keys = language => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", file + "." + language + ".xml"))
            .Descendants("data").Select(d => (string)d.Attribute("name")).OrderBy(k => k, StringComparer.Ordinal).ToArray();
        Assert.NotEmpty(keys("en"));
        Assert.Equal(keys("en"), keys("nl-NL"));
    }
}
