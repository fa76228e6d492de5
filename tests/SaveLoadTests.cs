// SaveLoadManager: the prefs store keeps each scenario under its ID and lists the IDs once under
// "scenarios"; delete removes both; a file that cannot be written is reported through the callback.
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveLoadTests
    {
        private static (bool ok, string message) Save(Scenario scenario, string path)
        {
            (bool, string) result = (false, null);
            SaveLoadManager.Instance.SaveScenario(scenario, path, (ok, message) => result = (ok, message));
            return result;
        }

        [Fact]
        public void SavingListsTheIdOnceAndDeleteRemovesIt()
        {
            string folder = Scenes.NewRunFolder();
            Scenes.Start("vr", folder);
            string file = Path.Combine(folder, "saved", "s1.json");

            Assert.True(Save(new Scenario { scenarioID = "s1" }, file).ok);
            Assert.True(Save(new Scenario { scenarioID = "s1", atakes = { new jAtaka { ID = 1 } } }, file).ok);
            Assert.True(Save(new Scenario { scenarioID = "s2" }, Path.Combine(folder, "saved", "s2.json")).ok);

            Assert.Equal(new[] { "s1", "s2" }, SaveLoadManager.Instance.LoadSavedScenarios());
            Assert.Equal(PlayerPrefs.GetString("s1"), File.ReadAllText(file));
            Assert.Single(JsonUtility.FromJson<Scenario>(File.ReadAllText(file)).atakes);

            SaveLoadManager.Instance.DeleteScenarioID("s1");

            Assert.False(PlayerPrefs.HasKey("s1"));
            Assert.Equal(new[] { "s2" }, SaveLoadManager.Instance.LoadSavedScenarios());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AFileThatCannotBeWrittenIsReportedFalse()
        {
            string folder = Scenes.NewRunFolder();
            Scenes.Start("vr", folder);
            // The path is a folder: it exists, but no file can be written at it.
            string path = Path.Combine(folder, "taken");
            Directory.CreateDirectory(path);

            (bool ok, string message) = Save(new Scenario { scenarioID = "s1" }, path);

            Assert.False(ok);
            Assert.False(string.IsNullOrEmpty(message));
            Assert.Equal(new[] { "s1" }, SaveLoadManager.Instance.LoadSavedScenarios());
        }
    }
}
