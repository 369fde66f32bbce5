/*
 * Starts the game once so the plug-in writes its settings file with defaults, then starts again
 * from an edited copy of that file. A limit of 6 cuts "Bronze sword" to "Bronze" in the panel's
 * field, and a modifier of None lets a plain right-click open the panel.
 */
using System.IO;
using Xunit;

namespace WeaponRename.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LoadWritesTheSettingsFileAndAChangedValueTakesEffectAtTheNextStart()
        {
            using (Game.Start())
            {
            }

            string written = File.ReadAllText(Game.ConfigFile);
            Assert.Contains("## Maximum length of a custom weapon name.", written);
            foreach (string setting in new[] { "RenameEnabled = true", "NameCharacterLimit = 40", "MenuModifier = LeftShift", "DarwinAwardsShowWeapon = true" })
            {
                Assert.Contains(setting, written);
            }

            using Host host = Game.Start(written.Replace("NameCharacterLimit = 40", "NameCharacterLimit = 6").Replace("MenuModifier = LeftShift", "MenuModifier = None"));
            host.Run("add SwordBronze OneHandedWeapon Swords Bronze sword");
            Assert.Contains("panel open, field: \"Bronze\"", host.Run("rightclick inv1"));
        }
    }
}
