/*
 * These tests boot only the managers, with no level, and query the LocalizationService. The first
 * gathers every key the configs refer to: item names, mission names and descriptions, parameters,
 * remarks and locations. Each key must map to a text that is neither empty nor the key itself, and
 * a few texts are checked word for word. The second checks that a text keeps its commas and spaces
 * and that an unknown key comes back unchanged. It also checks that CSVReader.SplitCsvGrid treats
 * CRLF line ends like plain ones, with the grid indexed by column first and one trailing null row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using OffroadSurvival;
using OffroadSurvival.Config;
using UnityEngine;
using VALRABEX.Localization;
using Xunit;

namespace Tests
{
    public class LocalizationTests : GameTest
    {
        /// <summary>
        /// One frame after BuildCommon lets the service load its table before Instance is read.
        /// </summary>
        static LocalizationService Service()
        {
            Boot.BuildCommon();
            EngineLoop.Frame();
            return LocalizationService.Instance;
        }

        [Fact]
        public void EveryItemMissionParameterRemarkAndLocationKeyHasAText()
        {
            LocalizationService service = Service();
            var items = Resources.Load<AllItemsConfig>("Configs/AllItemsConfig");
            var keys = new List<string>();
            keys.AddRange(items.consumedItems.items.Concat(items.equipmentItems.capItems).Concat(items.equipmentItems.bodywearItems)
                .Concat(items.equipmentItems.foodwearItems).Concat(items.equipmentItems.weaponItems).Concat(items.carModItems.items)
                .Select(i => i.itemPrefab).Concat(items.uniqueItemPrefabs).Select(p => p.GetComponent<Item>().Name));
            var missions = Resources.Load<AllMissionsConfig>("Configs/AllMissionsConfig");
            foreach (MissionInfo mission in missions.storyMissions.Concat(missions.otherMissions))
                keys.AddRange(new[] { mission.tag + ".name", mission.tag + ".description" });
            // Parameter keys use the lowercased enum name, so ColdResist gives
            // "parameter.coldresist".
            keys.AddRange(Enum.GetValues(typeof(ParameterType)).Cast<ParameterType>().Select(p => "parameter." + p.ToString().ToLower()));
            keys.AddRange(Resources.Load<RemarksConfig>("Configs/RemarksConfig").remarks.SelectMany(r => r.remarkTexts));
            foreach (LevelConfig level in Resources.Load<GlobalMapConfig>("Configs/GlobalMapConfig").levels)
                keys.AddRange(new[] { level.locationName, level.locationDescription });

            // A text equal to its key counts as missing, because the service returns an unknown
            // key unchanged, as the next test shows. The key is passed as the assert's message so
            // a failure names it.
            Assert.All(keys, key => Assert.False(string.IsNullOrEmpty(service.GetTextByKey(key)) || service.GetTextByKey(key) == key, key));
            Assert.Equal("Canned tuna", service.GetTextByKey("Consumed.CannedTuna"));
            Assert.Equal("Grandpa's old moonshine", service.GetTextByKey("Consumed.Moonshine.OldMoonshine"));
            Assert.Equal("The old hut", service.GetTextByKey("storyMission1.name"));
            Assert.Equal("Cold resistance", service.GetTextByKey("parameter.coldresist"));
            Assert.Equal("Frozen Valley", service.GetTextByKey("location.level1.name"));
        }

        [Fact]
        public void TextKeepsItsSpacesAndLaterCommasAndAnUnknownKeyShowsItself()
        {
            LocalizationService service = Service();

            Assert.Equal("Brr, it is cold out here.", service.GetTextByKey("remark.outdoor"));
            // An unknown key is returned as it is instead of an empty string.
            Assert.Equal("no.such.key", service.GetTextByKey("no.such.key"));
            // A table saved with Windows line ends reads the same.
            Assert.Equal(new[,] { { "a", "c", null }, { "b", "d", null } }, CSVReader.SplitCsvGrid("a,b\r\nc,d"));
        }
    }
}
