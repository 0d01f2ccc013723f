/*
 * Loads a fixed control tree into Racks with a given number of parameters per page and checks how
 * its pages are split and counted. It also checks lookups by id, in place module updates, added
 * pages and deletes.
 */
using bellavel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Bellavel.Tests
{
    // Rules of the control tree (Racks over Rack/Module/Page/Parameter), fed the control JSON the device sends.
    public class RacksRulesTests
    {
        // Ids: low two bits give the type (rack 0, module 1, parameter 2, page 3).
        const string Tree = @"[{""id"":4,""name"":""main"",""title"":""Main"",""modules"":[
            {""id"":5,""name"":""synth"",""title"":""Synth"",
             ""parameters"":[{""id"":6,""name"":""cutoff"",""title"":""Cutoff"",""type"":""float"",""minimum"":0,""maximum"":1,""value"":0.5},
                             {""id"":10,""name"":""steps"",""title"":""Steps"",""type"":""int"",""minimum"":0,""maximum"":8,""value"":3.7},
                             {""id"":14,""name"":""on"",""title"":""On"",""type"":""bool"",""minimum"":0,""maximum"":1,""value"":1,""midi_cc"":20}],
             ""pages"":[{""id"":7,""name"":""p"",""title"":""Sound"",""parameters"":[""cutoff"",""steps"",""on""]}]},
            {""id"":9,""name"":""fx"",""title"":""FX"",
             ""parameters"":[{""id"":18,""name"":""mix"",""title"":""Mix"",""minimum"":0,""maximum"":1,""value"":0.2}],
             ""pages"":[{""id"":11,""name"":""q"",""title"":""Mix"",""parameters"":[""mix""]}]}]}]";

        static Racks Load(int perPage)
        {
            var racks = new Racks();
            // perPage is the largest number of parameters on one page. A page with more is split
            // into numbered pages.
            racks.Update(JToken.Parse(Tree), perPage);
            return racks;
        }

        [Fact]
        public void PagesSplitAndCountAcrossModules()
        {
            var racks = Load(2);
            Assert.Equal(3, racks.CountPages());
            // With 2 per page, "Sound" has three parameters, so it splits into "Sound 1" (cutoff,
            // steps) and "Sound 2" (on), while "Mix" stays whole. That gives 3 pages, and index 3
            // is past the end.
            Assert.Equal(new[] { "Sound 1", "Sound 2", "Mix" }, new[] { racks.GetPage(0).title, racks.GetPage(1).title, racks.GetPage(2).title });
            Assert.Null(racks.GetPage(3));
            // Steps is an int parameter, so its 3.7 is stored as 3, not rounded up to 4. Id 10 is
            // 0b1010, whose low bits 2 mark a parameter. Looking it up under module 9 fails
            // because it belongs to module 5.
            Assert.Equal(3f, racks.GetParameterById(5, 10).value);
            Assert.Null(racks.GetParameterById(9, 10));
            Assert.Equal(20, racks.GetParameterById(14).mappedCC);
        }

        [Fact]
        public void ChangedModuleKeepsItsPagesAndParameterObjects()
        {
            var racks = Load(2);
            var cutoff = racks.GetParameterById(6);
            var module = (JObject)JArray.Parse(Tree)[0]["modules"][0];
            module["parameters"][0]["value"] = 0.9;
            // Updates module 5 of rack 4 in place. The existing Parameter object takes the new
            // value, and the page count stays the same.
            racks.UpdateModule(module, 4, 5, 2);
            Assert.Equal(3, racks.CountPages());
            Assert.Same(cutoff, racks.GetParameterById(6));
            Assert.Equal(0.9f, cutoff.value, 3);
        }

        [Fact]
        public void DeletesRepageAndNewObjectsAreFound()
        {
            var racks = Load(2);
            // Without steps, "Sound" holds two parameters, which fit on one page titled without a
            // number.
            racks.DeleteObject(10);
            Assert.Null(racks.GetParameterById(10));
            Assert.Equal(2, racks.CountPages());
            Assert.Equal(new[] { "cutoff", "on" }, racks.GetPage(0).Parameters.ConvertAll(p => p.name));

            // Page 15 (low bits 3) is added to module 5 of rack 4 and counts as one more page.
            racks.UpdatePage(JToken.Parse(@"{""id"":15,""title"":""More"",""parameters"":[""cutoff""]}"), 4, 5, 15, 2);
            Assert.IsType<Page>(racks.FindObjectById(15));
            Assert.Equal(3, racks.CountPages());

            // Deleting module 9 removes its "Mix" page, and deleting rack 4 leaves no pages.
            racks.DeleteObject(9);
            Assert.Null(racks.FindObjectById(9));
            Assert.Equal(2, racks.CountPages());
            racks.DeleteObject(4);
            Assert.Equal(0, racks.CountPages());
        }
    }
}
