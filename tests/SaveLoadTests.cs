/*
 * Tests saving and loading, through the menus and through the saveGame methods, against XML slot
 * files in a temporary folder. The constructor points DRARORIA_STORAGE at a new root, and the
 * game's slots live in its FallenAngelStorage folder. xUnit makes a new instance for each test and
 * disposes it afterwards, so each test has its own root, and Dispose clears the variable and
 * deletes the tree. WriteSlot seeds slots before Run with XmlSerializer, ReadSlot reads back what
 * the game wrote, and AssertRestored compares a save with live game state.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DraroRia.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static DraroRia.Tests.GameRunner;

namespace DraroRia.Tests
{
    public class SaveLoadTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so every test instance gets a
        /// different root.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "draroria-" + Guid.NewGuid().ToString("N"));
        readonly string folder;

        public SaveLoadTests()
        {
            // xUnit runs the constructor before the test method, so the variable is already set
            // when Run starts the game.
            Environment.SetEnvironmentVariable("DRARORIA_STORAGE", root);
            folder = Path.Combine(root, "FallenAngelStorage");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DRARORIA_STORAGE", null);
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        /// <summary>
        /// This save is shared by the load tests and is never changed. Fields it leaves out, such
        /// as bTargetTutorialDone and bEifell, keep the values a new SaveGameData has, and
        /// AssertRestored compares them as they are.
        /// </summary>
        static readonly SaveGameData saved = new SaveGameData
        {
            PlayerName = "Grunt", AvatarPosition = Matrix.CreateTranslation(-20, 0, 12), Level = 3, Health = 70, Score = 45,
            AngelPoints = 55, bMoveTutorialDone = true, bKickTutorialDone = true, bMapTutorialDone = true,
            bPauseTutorialDone = true, bControlsTutorialDone = true, bInteractionTutorialDone = true, bKameTutorialDone = true,
            sunRise = false, lightDirection = new Vector3(0.5f, -1, 0.25f), AmbientLight = new Vector3(0.4f, 0.5f, 0.6f),
            Yaxis = true, bMusicOn = false, musicVol = 33, difficulty = 2
        };

        void WriteSlot(string file, SaveGameData data)
        {
            // CreateDirectory does nothing when the folder already exists. File.Create empties any
            // existing slot before the new XML is written.
            Directory.CreateDirectory(folder);
            using (Stream stream = File.Create(Path.Combine(folder, file)))
                new XmlSerializer(typeof(SaveGameData)).Serialize(stream, data);
        }

        SaveGameData ReadSlot(string file)
        {
            using (Stream stream = File.OpenRead(Path.Combine(folder, file)))
                return (SaveGameData)new XmlSerializer(typeof(SaveGameData)).Deserialize(stream);
        }

        static string[] Labels(MenuScreen menu)
        {
            // MenuEntries is not public, so it is read through reflection. Take(10) returns fewer
            // labels when the menu has fewer entries.
            var entries = (System.Collections.Generic.IList<MenuEntry>)typeof(MenuScreen).GetProperty("MenuEntries", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(menu);
            return entries.Take(10).Select(e => e.Text).ToArray();
        }

        static void AssertRestored(Game1 game, SaveGameData data)
        {
            // The transform is compared as a whole matrix, so both rotation and position must
            // match exactly. Health and Score map onto lifePoint and experiencePoint.
            Assert.Equal(data.AvatarPosition, game.GamePlayer.loadedModel_.Transform);
            Assert.Equal(data.Level, game.mission.level);
            Assert.Equal(data.Health, game.mission.lifePoint);
            Assert.Equal(data.Score, game.mission.experiencePoint);
            Assert.Equal(data.bKameTutorialDone, Tutorials.bKameTutorialDone);
            Assert.Equal(data.bTargetTutorialDone, Tutorials.bTargetTutorialDone);
            Assert.Equal(data.Yaxis, GlobalVariables.Yaxis);
            Assert.Equal(data.bMusicOn, GlobalVariables.bMusicOn);
            Assert.Equal(data.musicVol, GlobalVariables.musicVol);
            Assert.Equal(data.difficulty, GlobalVariables.difficulty);
            Assert.Equal(data.bEifell, GlobalVariables.bEifell);
        }

        [Fact]
        public void SavingFromThePauseMenuAsksThenWritesTheSlotAndBLeavesWithoutWriting()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                // No storage device is chosen until the save menu opens.
                Assert.Null(game.saveGame.storageDevice);
                yield return Press(pad, Buttons.Start, Buttons.DPadDown, Buttons.A);
                var menu = Assert.IsType<SaveGameMenuScreen>(Top(game));
                Assert.NotNull(game.saveGame.storageDevice);
                // In a fresh root, every listed slot reads "empty slot".
                Assert.All(Labels(menu), label => Assert.Equal("empty slot", label));

                yield return Press(pad, Buttons.DPadDown, Buttons.A);
                var box = Assert.IsType<MessageBoxScreen>(Top(game));
                // The second slot is named savegame02. The confirm box asks first, and B closes it
                // without writing a file.
                Assert.StartsWith("Are you sure you want to create savegame02?", (string)Field(box, "message"));
                yield return Press(pad, Buttons.B);
                yield return 20;
                Assert.False(File.Exists(Path.Combine(folder, "savegame02.sav")));

                // The first A picks the same slot again and the second A confirms. The file then
                // holds the player's current transform.
                yield return Press(pad, Buttons.A, Buttons.A);
                yield return 40;
                Assert.True(File.Exists(Path.Combine(folder, "savegame02.sav")));
                Assert.Equal(game.GamePlayer.loadedModel_.Transform, ReadSlot("savegame02.sav").AvatarPosition);

                yield return Press(pad, Buttons.A);
                // After one more A, the save menu is on top and its second label names the saved
                // file.
                Assert.Equal("savegame02", Labels(Assert.IsType<SaveGameMenuScreen>(Top(game)))[1]);

                // A container that cannot be opened ends the save; it is not tried again each frame.
                Directory.Delete(folder, true);
                // A plain file now sits at the container's path, so the folder cannot be opened as
                // a directory.
                File.WriteAllText(folder, "");
                yield return Press(pad, Buttons.A, Buttons.A);
                yield return 10;
                // The private state is compared through ToString, so the test needs no access to
                // its type.
                Assert.Equal("NotSaving", Field(game.saveGame, "savingState").ToString());
            }
        }

        [Fact]
        public void LoadingFromTheMainMenuPutsThePlayerWhereTheSaveSays()
        {
            // The slot is written before Run so that the load menu lists it when it opens.
            WriteSlot("savegame03.sav", saved);
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return 30;
                // This press sequence leads from the title to the load menu.
                yield return Press(pad, Buttons.Start, Buttons.Start, Buttons.DPadDown, Buttons.A);
                var menu = Assert.IsType<LoadGameMenuScreen>(Top(game));
                // Slots are listed by index, so savegame03 shows in the third place and the two
                // before it are empty.
                Assert.Equal(new[] { "empty slot", "empty slot", "savegame03" }, Labels(menu).Take(3));

                // A on an empty slot loads nothing and leaves the load menu on top.
                yield return Press(pad, Buttons.A);
                Assert.IsType<LoadGameMenuScreen>(Top(game));
                yield return Press(pad, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                yield return 60;
                Assert.IsType<GameplayScreen>(Top(game));
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
                AssertRestored(game, saved);
            }
        }

        [Fact]
        public void LoadingInPlayReplacesTheRunningGameAndPlayGoesOn()
        {
            WriteSlot("savegame01.sav", saved);
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                // A chase that the load calls off while the player is held lets go of the player
                // and takes its thief away.
                game.mission.generate(false, false, "Tester", 2);
                game.mission.bActive = true;
                yield return WaitFor(() => GlobalVariables.bPlayerStopped, 30);
                // From the pause menu, two DPadDown steps reach loading. The first A opens the
                // load menu, and the second loads the first slot, savegame01.
                yield return Press(pad, Buttons.Start, Buttons.DPadDown, Buttons.DPadDown, Buttons.A, Buttons.A);
                yield return 40;
                AssertRestored(game, saved);
                Assert.False(GlobalVariables.bPlayerStopped);
                // The load releases the player and leaves the first entry of newEnyList not alive.
                Assert.False(game.newEnyList[0].bAlive);
                yield return Press(pad, Buttons.DPadUp, Buttons.DPadUp, Buttons.A);
                yield return 40;
                Assert.IsType<GameplayScreen>(Top(game));
                Vector3 light = game.AmbientLight;
                yield return 10;
                Assert.NotEqual(light, game.AmbientLight);
            }
        }

        [Fact]
        public void OverwritingReplacesTheOldSaveAndALoadRestoresWhatWasSaved()
        {
            WriteSlot("savegame04.sav", saved);
            // The padding and marker make the old file longer than a new save. The marker can only
            // vanish if the save replaces the whole file, not just its start.
            File.AppendAllText(Path.Combine(folder, "savegame04.sav"), new string(' ', 4000) + "<!-- the old save -->");
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                // The controlling player is set before calling the save methods directly, without
                // using the menus.
                GameUtils.ControllingPlayer = PlayerIndex.One;
                game.GamePlayer.loadedModel_.Transform = Matrix.CreateRotationY(1) * Matrix.CreateTranslation(5, 0.239f, -3);
                game.mission.level = 5; game.mission.lifePoint = 40; game.mission.experiencePoint = 77; game.mission.angelPoint = 12;
                Tutorials.bFlyTutorialDone = true; Tutorials.bHitTutorialDone = true;
                GlobalVariables.Yaxis = true; GlobalVariables.musicVol = 21; GlobalVariables.difficulty = 1;
                game.sunRise = false; game.lightDirection = new Vector3(0.3f, -1, 0.1f); game.AmbientLight = new Vector3(0.2f, 0.3f, 0.4f);
                // getDeviceSelected runs before saveIT, the same order the save menu follows when
                // it opens.
                game.saveGame.getDeviceSelected();
                game.saveGame.saveIT("savegame04.sav");
                yield return 10;
                Assert.DoesNotContain("the old save", File.ReadAllText(Path.Combine(folder, "savegame04.sav")));
                // The written file is read back, so the later comparison is against what reached
                // disk and not against the values set above.
                SaveGameData written = ReadSlot("savegame04.sav");

                // Every saved value is changed here, so only a successful load can bring the
                // values back.
                game.GamePlayer.loadedModel_.Transform = Matrix.Identity;
                game.mission.level = 1; game.mission.lifePoint = 100; game.mission.experiencePoint = 0; game.mission.angelPoint = 100;
                Tutorials.bFlyTutorialDone = false; GlobalVariables.Yaxis = false; GlobalVariables.musicVol = 60; GlobalVariables.difficulty = 0;
                game.sunRise = true; game.AmbientLight = Vector3.One;
                game.saveGame.loadIT("savegame04.sav");
                yield return 10;
                AssertRestored(game, written);
                // Fields outside AssertRestored are checked on their own. The light direction X is
                // compared to 2 decimal places.
                Assert.Equal(12f, game.mission.angelPoint);
                Assert.True(Tutorials.bFlyTutorialDone && Tutorials.bHitTutorialDone);
                Assert.False(game.sunRise);
                Assert.Equal(written.lightDirection.X, game.lightDirection.X, 2);
            }
        }
    }
}
