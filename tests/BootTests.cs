/*
 * Checks the boot path end to end. A settings file with an out-of-range active cassette is
 * written, and the game is restarted on the same save folder. The test then asserts that the
 * services are ready, the assets are loaded and the bad value is written back as 1. Finally it
 * runs one scene load to show that only the first AppRoot remains afterwards.
 */
using System.IO;
using NORDERIA.Bootstrap;
using NORDERIA.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace NORDERIA.Tests
{
    public class BootTests
    {
        [Fact]
        public void AppRoot_joins_the_services_loads_the_assets_and_survives_scene_loads_alone()
        {
            Game.Start();
            // The first start only creates a fresh save folder, so that this settings file can be
            // placed there before the second start reads it.
            File.WriteAllText(Path.Combine(Game.SaveDir, "defaultSettings.json"),
                "{\"friends\":[{\"friendId\":\"ana_0001\",\"displayName\":\"Ana\",\"activeSaveSlot\":7}],\"activeFriendId\":\"ana_0001\"}");
            // freshSaves false keeps the folder and environment setting from the first start, so
            // this boot loads the file with activeSaveSlot 7.
            Game.Start(freshSaves: false);

            var app = AppRoot.Instance;
            Assert.True(app.Save.IsReady);
            Assert.True(app.Friends.IsReady);
            Assert.NotNull(app.MenuFlow);
            Assert.NotNull(app.GetComponent<SaveHotkeysHandler>());
            Assert.Equal("Iniciar", app.Messages.mainMenuButtonStart);
            Assert.Equal("BedRoom", app.Config.firstPlayableScene);

            // The bad active cassette is corrected to 1 and written back.
            Assert.Equal(1, app.Friends.ActiveSaveSlot);
            // The space after the colon shows that the settings were written back with indentation
            // rather than left as the compact text written above.
            Assert.Contains("\"activeSaveSlot\": 1", File.ReadAllText(Path.Combine(Game.SaveDir, "defaultSettings.json")));

            // Back in the main menu, the scene's own AppRoot destroys itself.
            SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
            // LoadScene only records the pending scene, so without this frame the old roots are
            // neither destroyed nor rebuilt and the asserts below would prove nothing.
            StandInHost.RunFrame();
            Assert.Same(app, AppRoot.Instance);
            // After the reload the only root carrying an AppRoot is the one kept from boot, so no
            // duplicate survives next to it.
            Assert.Single(StandInHost.Roots, root => root.GetComponent<AppRoot>() != null);
        }
    }
}
