/*
 * Drives the running game with scripted gamepad input and checks its state between steps. Each
 * test hands Run a local iterator; the iterator yields waits, presses and WaitFor conditions, and
 * between them asserts on the game object and on the static GlobalVariables, Tutorials and
 * GameSound members. Every test except the intro test begins with StartNewGame, so its checks
 * start from play. The tests cover the intro cutscene, walking and the camera, tutorial order, the
 * map and controls page, pausing, day and night, music, and the final cutscene.
 */
using System.Collections;
using System.Linq;
using DraroRia.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static DraroRia.Tests.GameRunner;

namespace DraroRia.Tests
{
    public class PlayTests
    {
        [Fact]
        public void NewGameLoadsTheWorldAndPlaysTheIntroThatASkips()
        {
            // The local Script function is an iterator, so none of its body runs until Run steps
            // through it.
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return 30;
                // Two Start presses followed by a held A must bring a LoadingScreen to the top
                // within a bound of 30.
                yield return Press(pad, Buttons.Start, Buttons.Start);
                // A is held rather than pressed so that it stays down across the wait. It is
                // released before the next check so that later presses begin from a released
                // button.
                pad.Hold(Buttons.A);
                yield return WaitFor(() => Top(game) is LoadingScreen, 30);
                pad.Release(Buttons.A);
                // The pad that started the game becomes the controlling player, here
                // PlayerIndex.One.
                Assert.Equal(PlayerIndex.One, GameUtils.ControllingPlayer);
                yield return WaitFor(() => Top(game) is GameplayScreen, 120);

                Assert.False(GlobalVariables.bGameDisposed);
                // A new game opens in CUTSCENE status with the level 1 intro of 20 sequences, and
                // the player model sits at the origin.
                Assert.Equal(Game1.GameStatus.CUTSCENE, game.gameStatus);
                Assert.Equal(20, game.cutScene.sequences.Count);
                Assert.Equal(1, game.mission.level);
                Assert.Equal(Vector3.Zero, game.GamePlayer.loadedModel_.Transform.Translation);

                // One A press skips the whole intro. All 20 sequences are cleared and the status
                // is GAME, checked with no wait after the press.
                yield return Press(pad, Buttons.A);
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
                Assert.Empty(game.cutScene.sequences);
            }
        }

        [Fact]
        public void TheLeftStickWalksTheRightStickTurnsTheCameraAndTheShoulderTogglesFirstPerson()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                Vector3 start = game.GamePlayer.loadedModel_.Transform.Translation;
                pad.Hold(new Vector2(0, 1), Vector2.Zero, 0, 0);
                yield return 60;
                float walked = Vector3.Distance(start, game.GamePlayer.loadedModel_.Transform.Translation);
                pad.Hold(new Vector2(0, 1), Vector2.Zero, 0, 1);
                start = game.GamePlayer.loadedModel_.Transform.Translation;
                yield return 60;
                float ran = Vector3.Distance(start, game.GamePlayer.loadedModel_.Transform.Translation);
                Assert.True(walked > 1, "walked " + walked);
                // The run must cover more than 1.5 times the walking distance. For example, a walk
                // of 2 needs a run of more than 3.
                Assert.True(ran > walked * 1.5f, "walked " + walked + ", ran " + ran);

                float rotation = game.GameCamera.cameraRotation, arc = game.GameCamera.cameraArc;
                // A right stick of (1, -1) raises cameraRotation and lowers cameraArc.
                pad.Hold(Vector2.Zero, new Vector2(1, -1), 0, 0);
                yield return 10;
                Assert.True(game.GameCamera.cameraRotation > rotation);
                Assert.True(game.GameCamera.cameraArc < arc);

                // The stick is still held, so with Yaxis set the same input must now raise the
                // arc. The flag is cleared before the assert, so it is reset even when the assert
                // fails.
                GlobalVariables.Yaxis = true;
                arc = game.GameCamera.cameraArc;
                yield return 10;
                GlobalVariables.Yaxis = false;
                Assert.True(game.GameCamera.cameraArc > arc);
                // The sticks are released so the camera stops moving before the shoulder checks.
                pad.Hold(Vector2.Zero, Vector2.Zero, 0, 0);

                yield return Press(pad, Buttons.RightShoulder);
                Assert.True(GlobalVariables.bFPS);
                // Turning on first person pulls the camera in to a distance of 0.5, and a second
                // press turns it off.
                Assert.Equal(0.5f, game.GameCamera.cameraDistance);
                yield return Press(pad, Buttons.RightShoulder);
                Assert.False(GlobalVariables.bFPS);
            }
        }

        [Fact]
        public void TutorialHintsComeInOrderAndEachEndsOnItsButton()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                // The hints run move, kick, map, pause, controls. Each flag moves to the next hint
                // only after the button of the current one.
                Assert.True(Tutorials.bMoveTutorialDoing);
                Assert.False(Tutorials.bKickTutorialDone);
                // A short run followed by letting go of the stick ends the move hint.
                pad.Hold(new Vector2(0, 1), Vector2.Zero, 0, 1);
                yield return 5;
                pad.Hold(Vector2.Zero, Vector2.Zero, 0, 0);
                yield return 5;
                Assert.False(Tutorials.bMoveTutorialDoing);
                Assert.True(Tutorials.bKickTutorialDoing);

                yield return Press(pad, Buttons.B);
                // The kick hint needs the wait of 90 after B before it hands over to the map hint.
                yield return 90;
                Assert.False(Tutorials.bKickTutorialDoing);
                Assert.True(Tutorials.bMapTutorialDoing);

                yield return Press(pad, Buttons.Y, Buttons.Y);
                Assert.False(Tutorials.bMapTutorialDoing);
                Assert.True(Tutorials.bPauseTutorialDoing);

                // Start opens the pause menu and B leaves it, which ends the pause hint.
                yield return Press(pad, Buttons.Start, Buttons.B);
                yield return 40;
                Assert.False(Tutorials.bPauseTutorialDoing);
                Assert.True(Tutorials.bControlsTutorialDoing);
                // bTutorialDone stays false until the last hint, the controls page, has been
                // opened and closed with Back.
                Assert.False(GlobalVariables.bTutorialDone);

                yield return Press(pad, Buttons.Back, Buttons.Back);
                Assert.False(Tutorials.bControlsTutorialDoing);
                Assert.True(GlobalVariables.bTutorialDone);
            }
        }

        [Fact]
        public void YOpensAndClosesTheMapAndBackTheControlsPage()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                yield return Press(pad, Buttons.Y);
                Assert.Equal(Game1.GameStatus.MAP, game.gameStatus);
                // After a wait of 10 the map is still open, so it closes only on the second Y.
                yield return 10;
                Assert.Equal(Game1.GameStatus.MAP, game.gameStatus);
                yield return Press(pad, Buttons.Y);
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);

                // Back opens the controls page as TUTORIAL status, and a second Back returns to
                // GAME.
                yield return Press(pad, Buttons.Back);
                Assert.Equal(Game1.GameStatus.TUTORIAL, game.gameStatus);
                yield return Press(pad, Buttons.Back);
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
            }
        }

        [Fact]
        public void StartPausesPlayUntilThePauseMenuIsClosed()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                yield return Press(pad, Buttons.Start);
                PauseMenuScreen pause = Assert.IsType<PauseMenuScreen>(Top(game));
                yield return 40;

                // While paused, the ambient light does not change over a wait of 30, so the day
                // clock is stopped.
                Vector3 light = game.AmbientLight;
                yield return 30;
                Assert.Equal(light, game.AmbientLight);

                // The first DPadDown from the pause menu selects saving.
                yield return Press(pad, Buttons.DPadDown, Buttons.A);
                Assert.IsType<SaveGameMenuScreen>(Top(game));
                yield return Press(pad, Buttons.B);
                yield return 40;
                // The second DPadDown after returning selects loading. This shows the pause menu
                // keeps the entry last chosen.
                yield return Press(pad, Buttons.DPadDown, Buttons.A);
                Assert.IsType<LoadGameMenuScreen>(Top(game));
                yield return Press(pad, Buttons.B);
                yield return 40;

                // Two DPadUp steps from the load entry reach the entry that resumes play. The
                // light changing again confirms that play has resumed.
                yield return Press(pad, Buttons.DPadUp, Buttons.DPadUp, Buttons.A);
                yield return 40;
                Assert.IsType<GameplayScreen>(Top(game));
                yield return 10;
                Assert.NotEqual(light, game.AmbientLight);
            }
        }

        [Fact]
        public void TheWorldTurnsDayToNightAndTheFloodRaisesTheRiver()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                // The bloom stand-in has put the scene, sky above ground, on the screen.
                var screen = new Color[game.GraphicsDevice.PresentationParameters.BackBufferWidth * game.GraphicsDevice.PresentationParameters.BackBufferHeight];
                game.GraphicsDevice.GetBackBufferData(screen);
                // These are row-major indexes into the back buffer. For an 800 by 480 buffer of
                // 384000 pixels, index 48000 is row 60 and index 336000 is row 420, so one pixel
                // falls near the top and one near the bottom.
                Color sky = screen[screen.Length / 8], ground = screen[screen.Length * 7 / 8];
                // The sky must be blue by more than 30 over red. The ground must not be blue by 10
                // or more over red.
                Assert.True(sky.B > sky.R + 30 && ground.B < ground.R + 10, "sky " + sky + ", ground " + ground);
                Vector3 light = game.AmbientLight, direction = game.lightDirection;
                yield return 60;
                // Over a wait of 60 the ambient light dims and the light direction swings in X.
                Assert.True(game.AmbientLight.X < light.X && game.lightDirection.X > direction.X);

                float river = game.water.Position.Y;
                game.water.SetAlluvion();
                // The flood lifts the water above 0 but keeps it below 0.239, the sidewalk height
                // checked in RuleTests.
                Assert.True(game.water.Position.Y > 0 && game.water.Position.Y < 0.239f);
                game.water.SetRiver();
                // SetRiver puts the water back at exactly the height it had before the flood.
                Assert.Equal(river, game.water.Position.Y);
            }
        }

        [Fact]
        public void MusicFollowsTheMenusPlayAndTheMusicOption()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                // A track that ends is started again on the next frame: look over a few frames.
                yield return WaitFor(() => GameSound.soundMenuInstance.State == SoundState.Playing, 60);
                // After the menu music, play must stop the menu track and start the ambient track
                // plus at least one of the three music tracks, within a bound of 300.
                yield return StartNewGame(pad);
                yield return WaitFor(() => GameSound.soundMenuInstance.State != SoundState.Playing
                    && GameSound.soundAmbientInstance.State == SoundState.Playing
                    && new[] { GameSound.soundMusicInstance1, GameSound.soundMusicInstance2, GameSound.soundMusicInstance3 }.Any(s => s.State == SoundState.Playing), 300);

                GlobalVariables.bMusicOn = false;
                yield return 2;
                // The flag is set back on before the check with no wait between. The assert
                // therefore sees only the stop made during the two-step wait, and the static flag
                // is on again for later tests.
                GlobalVariables.bMusicOn = true;
                Assert.DoesNotContain(SoundState.Playing, new[] { GameSound.soundMusicInstance1, GameSound.soundMusicInstance2, GameSound.soundMusicInstance3 }.Select(s => s.State));
            }
        }

        [Fact]
        public void TheLastCutSceneReturnsToTheMainMenuAndANewGameStartsAgain()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                // Level 10 and a level-10 cutscene are set directly, so skipping that cutscene
                // counts as ending the game.
                game.mission.level = 10;
                game.cutScene = new CutScene(game.GraphicsDevice, 10);
                game.gameStatus = Game1.GameStatus.CUTSCENE;
                yield return 5;
                yield return Press(pad, Buttons.A);
                yield return 60;
                Assert.Equal(Game1.GameStatus.MENU, game.gameStatus);
                // The screen stack is exactly the background and the main menu, in that order, and
                // the game has been disposed.
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) }, game.screenManager.GetScreens().Select(s => s.GetType()));
                Assert.True(GlobalVariables.bGameDisposed);

                yield return Press(pad, Buttons.A);
                yield return 60;
                Assert.Equal(Game1.GameStatus.CUTSCENE, game.gameStatus);
                // A new game after the end starts back at level 1 with its intro, which another A
                // skips.
                Assert.Equal(1, game.mission.level);
                yield return Press(pad, Buttons.A);
                yield return 30;
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
            }
        }
    }
}
