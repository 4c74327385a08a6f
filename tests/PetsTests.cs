/*
 * Checks the pets variant built by SceneBuilder.Build(true): its music, which of the merge and
 * pets object groups is active, the card backs, the world buttons, and that it loads the
 * configuration named by petsObvenor instead of obvenorId.
 */
using System.IO;
using Example;
using obvenor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PetsTests : GameTest
    {
        AudioSource Music => scene.Sound.getBank(ClipType.MUSIC).audSource;

        /// <summary>
        /// The true argument includes inactive children, since the back that is not shown is
        /// inactive; a missing name makes the lookup throw.
        /// </summary>
        GameObject Back(string kind, string name) =>
            System.Array.Find(scene.Buttons()[kind].GetComponent<FishCard>().availableCard.GetComponentsInChildren<Transform>(true), t => t.gameObject.name == name).gameObject;

        [Fact]
        public void ThePetsVariantHasItsOwnMusicCardBacksAndWorldButtons()
        {
            Assert.Equal("MUSIC_MAIN", Music.clip.name);
            Assert.All(scene.Gui.mergeObjects, o => Assert.True(o.activeSelf));
            Assert.All(scene.Gui.petsObjects, o => Assert.False(o.activeSelf));
            Assert.True(Back("Lumberjack", "BackFirst0").activeSelf);
            Assert.False(Back("Lumberjack", "BackFirstPets0").activeSelf);

            // Restarts on the same save folder, this time as the pets variant.
            Start(pets: true);
            Assert.True(Music.isPlaying);
            Assert.Equal("MUSIC_PETS", Music.clip.name);
            Assert.All(scene.Gui.mergeObjects, o => Assert.False(o.activeSelf));
            Assert.All(scene.Gui.petsObjects, o => Assert.True(o.activeSelf));
            Assert.True(Back("Lumberjack", "BackFirstPets0").activeSelf);
            Assert.False(Back("Lumberjack", "BackFirst0").activeSelf);
            Press("Lumberjack");
            Press("ChangeWorld");
            // In the pets variant the world buttons are named SelectPetsWorld, so no SelectWorld0
            // exists.
            Assert.DoesNotContain("SelectWorld0", scene.Buttons().Keys);
            var forest = scene.Buttons()["SelectPetsWorld0"].GetComponent<WorldButton>();
            Assert.Equal("FOREST", forest.worldName.text);
            // The counter shows 1 after the single Lumberjack bought above.
            Assert.Equal("1", forest.peopleCounter.text);
        }

        [Fact]
        public void ThePetsVariantLoadsItsOwnAdsConfiguration()
        {
            string Config(string app)
            {
                string path = Path.Combine(saves, app + ".json");
                // A minimal configuration with empty networks and meta, named after its app so the
                // loaded one can be told apart.
                File.WriteAllText(path, "{\"app_id\":\"" + app + "\",\"config_ts\":\"1\",\"adn_ts\":\"1\",\"cdn_ts\":\"1\",\"meta_ts\":\"1\",\"networks\":[],\"meta\":[]}");
                return new System.Uri(path).AbsoluteUri;
            }
            string main = Config("main-app"), pets = Config("pets-app");
            // Both builds receive both URLs, so only the variant decides which configuration
            // loads; the one-second wait lets the download complete.
            foreach (var (isPets, app) in new[] { (false, "main-app"), (true, "pets-app") })
            {
                EngineLoop.Reset();
                EngineLoop.SetDataPath(saves);
                scene = SceneBuilder.Build(isPets);
                scene.Adverts.useObvenor = scene.Adverts.obvenorDebugMode = true;
                scene.Adverts.obvenorId = main;
                scene.Adverts.petsObvenor = pets;
                EngineLoop.LoadScene();
                Wait(1f);
                Assert.Equal(app, Obvenor.AppKey);
            }
        }
    }
}
