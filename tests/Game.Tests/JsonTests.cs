/*
 * Pins the exact text that the JSON helpers write: a dictionary puts a space after each colon,
 * while encoded properties do not; numbers come out as quoted strings; and a dictionary's text
 * reads back into an equal dictionary.
 */
using System.Collections.Generic;
using Xunit;

public class JsonTests
{
    [Fact]
    public void DictionaryGoesToJsonAndBack() {
        var dict = new Dictionary<string, string> { ["Jaar"] = "1594", ["Money"] = "-250" };
        string json = dict.ToJson();
        Assert.Equal("{\"Jaar\": \"1594\",\"Money\": \"-250\"}", json);
        Assert.Equal(dict, json.JsonToDictionary());
    }

    private class Deal
    {
        public string Good { get; set; }
        public int Money { get; set; }
        public Dictionary<string, string> Extra { get; set; }
    }

    [Fact]
    public void ObjectAndListPropertiesGoToJson() {
        var deal = new Deal { Good = "Graan", Money = 900, Extra = new Dictionary<string, string> { ["Verzekerd"] = "True" } };
        Assert.Equal("{\"Good\":\"Graan\",\"Money\":\"900\",\"Extra\":{\"Verzekerd\": \"True\"}}", JsonExtension.JsonEncodeProperties(deal));
        // A null dictionary property is written as an empty string, and an unset int as "0".
        Assert.Equal("[{\"Good\":\"Graan\",\"Money\":\"900\",\"Extra\":{\"Verzekerd\": \"True\"}},{\"Good\":\"Zout\",\"Money\":\"0\",\"Extra\":\"\"}]",
            JsonExtension.JsonEncodeListProperties(new List<Deal> { deal, new Deal { Good = "Zout" } }));
    }
}
