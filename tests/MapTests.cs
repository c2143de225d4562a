/*
 * These tests load Level1, show the HUD and check every map against world positions. OnMap turns a
 * world x, z into a point on a map of a given side, assuming the minimap camera's 200 m view
 * centred on the origin. The minimap moves its Map by the negative of the player marker, so the
 * player stays at its centre, and it clamps that offset at the edges. Quest zone markers are
 * placed and sized from mission zones. The local map adds base and car markers and a teleport, and
 * the global map opens a trip popup only for another location.
 */
using System.Linq;
using Host;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MapTests : GameTest
    {
        Transform player;

        /// <summary>
        /// The half second after showing the last screen lets the HUD settle. The player's
        /// transform is kept so the tests can move the player directly.
        /// </summary>
        void LoadLevel()
        {
            LevelScene.Load();
            GUIController.Instance.ShowLastScreen();
            EngineLoop.RunSeconds(0.5f);
            player = LevelScene.Player.transform;
        }

        /// <summary>The minimap camera sees a 200 m square around the origin: where a world point lands on a map of that side.</summary>
        static Vector2 OnMap(float x, float z, float side)
        {
            // For example, the player at (5, -15) on the 1024-unit minimap lands at ((5 + 100) /
            // 200 × 1024, (-15 + 100) / 200 × 1024) = (537.6, 435.2).
            return new Vector2((x + 100) / 200 * side, (z + 100) / 200 * side);
        }

        static void AssertAt(Vector2 expected, Transform marker)
        {
            // Both axes are compared to two decimal places.
            Assert.Equal(expected.x, marker.localPosition.x, 2);
            Assert.Equal(expected.y, marker.localPosition.y, 2);
        }

        static Transform[] QuestZones(Transform map)
        {
            // Only direct children of the map are searched, matched by the "QuestZoneMarker" name
            // prefix.
            return map.Cast<Transform>().Where(t => t.name.StartsWith("QuestZoneMarker")).ToArray();
        }

        [Fact]
        public void MinimapFollowsThePlayerAndMarksTheActiveMissionZone()
        {
            LoadLevel();
            Transform mini = LevelScene.Screen<PlayerScreen>().transform.Find("MiniMap"), map = mini.Find("Map");
            AssertAt(OnMap(5, -15, 1024), map.Find("PlayerMarker"));
            // The Map sits at the negative of the player marker's position, which keeps the player
            // at the minimap's centre.
            AssertAt(-OnMap(5, -15, 1024), map);
            Transform zone = Assert.Single(QuestZones(map));
            AssertAt(OnMap(30, -20, 1024), zone);
            // The expected width is a zone of radius 8 m scaled to the map: 16 / 200 × 1024 =
            // 81.92.
            Assert.Equal(2 * 8 / 200f * 1024, ((RectTransform)zone).sizeDelta.x, 2);

            // Moving the player directly and running one frame shows that the minimap follows
            // within a single frame.
            player.position = new Vector3(20, 0, 10);
            EngineLoop.Frame();
            AssertAt(OnMap(20, 10, 1024), map.Find("PlayerMarker"));
            AssertAt(-OnMap(20, 10, 1024), map);

            // The player reaches storyMission1; storyMission2 takes its place on the map.
            EngineLoop.BeginTrigger(GameObject.Find("storyMission1").GetComponent<Collider>(), LevelScene.Player.GetComponent<CapsuleCollider>());
            EngineLoop.RunFrames(5);
            zone = Assert.Single(QuestZones(map));
            AssertAt(OnMap(-20, 20, 1024), zone);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void MinimapStopsAtTheMapEdgesAndShowsBaseAndCarOnceLaterMissionsRun()
        {
            LoadLevel();
            Transform map = LevelScene.Screen<PlayerScreen>().transform.Find("MiniMap/Map");
            // At (-150, -150) the unclamped offset would be -OnMap = (256, 256), but it is held at
            // (-100, -100).
            player.position = new Vector3(-150, 0, -150);
            EngineLoop.Frame();
            AssertAt(new Vector2(-100, -100), map);
            // At (150, 150) the unclamped offset would be (-1280, -1280), but it is held at 100 -
            // 1024 = -924. So the offset ranges over -924 to -100 on each axis.
            player.position = new Vector3(150, 0, 150);
            EngineLoop.Frame();
            AssertAt(new Vector2(100 - 1024, 100 - 1024), map);
            Assert.False(map.Find("HouseMarker").gameObject.activeSelf);
            Assert.False(map.Find("CarMarker").gameObject.activeSelf);

            // Activating sideMission2 adds a second zone marker and turns on the house and car
            // markers. Before that, a fresh start with only storyMission1 running shows neither.
            MissionManager.Instance.ActivateMission("sideMission2");
            EngineLoop.Frame();
            Assert.Equal(2, QuestZones(map).Length);
            Assert.True(map.Find("HouseMarker").gameObject.activeSelf);
            AssertAt(OnMap(0, 0, 1024), map.Find("HouseMarker"));
            Vector3 car = LevelScene.Car.transform.position;
            AssertAt(OnMap(car.x, car.z, 1024), map.Find("CarMarker"));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void LocalMapShowsPlayerBaseCarAndQuestZoneAndTeleportsToBase()
        {
            LoadLevel();
            // Even with the canvas at half scale, markers keep the same local positions and zones
            // keep unit scale, so the map's layout does not depend on the canvas scale.
            GUIController.Instance.transform.localScale = new Vector3(0.5f, 0.5f, 1f); // the canvas's scale factor
            Vector3 carHome = LevelScene.Car.transform.position;
            // The car is moved to (60, 60) so its marker visibly follows it. Its start position is
            // saved to check that the teleport brings it back.
            LevelScene.Car.transform.position = new Vector3(60, 0, 60);
            Commands.Run("click PlayerScreen.OpenMap");
            LocalMapScreen screen = LevelScene.Screen<LocalMapScreen>();
            Transform map = screen.transform.Find("Map");
            Assert.True(screen.IsShowed);
            Assert.Equal("Frozen Valley", screen.transform.Find("Title").GetComponent<Text>().text);
            AssertAt(OnMap(5, -15, 600), map.Find("PlayerMarker"));
            AssertAt(OnMap(0, 0, 600), map.Find("HouseMarker"));
            AssertAt(OnMap(60, 60, 600), map.Find("CarMarker"));
            Transform zone = Assert.Single(QuestZones(map));
            AssertAt(OnMap(30, -20, 600), zone);
            Assert.Equal(2 * 8 / 200f * 600, ((RectTransform)zone).sizeDelta.x, 2);
            Assert.Equal(Vector3.one, zone.localScale);

            Commands.Run("click LocalMapScreen.TeleportToBase");
            // Teleporting moves the player to the base spawn and puts the car back where it
            // started.
            Assert.Equal(LevelScene.Level.MainBaseSpawn.transform.position, player.position);
            Assert.Equal(carHome, LevelScene.Car.transform.position);
            Commands.Run("click LocalMapScreen.BackButtonClick");
            Commands.Run("click PlayerScreen.OpenMap");
            // After reopening, the player marker reads the new spot (0, 2), so markers are
            // refreshed each time the map opens, and the zone marker is not duplicated.
            AssertAt(OnMap(0, 2, 600), map.Find("PlayerMarker"));
            Assert.Single(QuestZones(map));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void GlobalMapOpensTheTripPopupForAnotherLocationOnly()
        {
            LoadLevel();
            Commands.Run("click PlayerScreen.OpenMap");
            Commands.Run("click LocalMapScreen.GlobalMapButtonClick");
            GlobalMapScreen global = LevelScene.Screen<GlobalMapScreen>();
            LocationTripPopup trip = LevelScene.Screen<LocationTripPopup>();
            Assert.True(global.IsShowed);
            Assert.Equal("Frozen Valley", global.transform.Find("Place").GetComponent<Text>().text);
            Transform level1 = global.transform.Find("WorldMap/Level1"), level2 = global.transform.Find("WorldMap/Level2");
            Assert.Equal("Frozen Valley", level1.Find("LocationName").GetComponent<Text>().text);
            Assert.Equal("Northern Pass", level2.Find("LocationName").GetComponent<Text>().text);
            Assert.True(level1.Find("PlayerHere").gameObject.activeSelf);
            Assert.False(level2.Find("PlayerHere").gameObject.activeSelf);

            // Pressing the current location (Level1) opens no popup, while pressing Level2 shows
            // its name, description and power value "120".
            level1.GetComponent<GUILocationOnMap>().OnPointerDown(new PointerEventData(null));
            Assert.False(trip.IsShowed);
            level2.GetComponent<GUILocationOnMap>().OnPointerDown(new PointerEventData(null));
            Assert.True(trip.IsShowed);
            Assert.Equal("Northern Pass", trip.transform.Find("LocationName").GetComponent<Text>().text);
            Assert.Equal("A mountain pass beyond the valley. The car needs more power to get there.", trip.transform.Find("LocationDescription").GetComponent<Text>().text);
            Assert.Equal("120", trip.transform.Find("PowerValue").GetComponent<Text>().text);

            // Back closes only the popup and leaves the global map showing.
            Commands.Run("click LocationTripPopup.BackButtonClick");
            Assert.False(trip.IsShowed);
            Assert.True(global.IsShowed);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
