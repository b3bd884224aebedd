/*
 * Plays street fights and other gameplay through the game pad, driven frame by frame by
 * GameRunner, and checks the game's rules. It covers enemies that appear and kick, the player's
 * kicks and energy shot, targeting, life and restart, food shops, cars and flight unlocked by
 * level, the slot machine's cost and pay table, mission scoring and level-ups, and the boss stage.
 * Most tests begin with PlayAfterTutorial so no hint interrupts input, then reach into private
 * fields through Field and SetField to force timers and states. Waits are bounded: WaitFor fails
 * its assertion when its frames run out, and Run throws past 5000 frames.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static DraroRia.Tests.GameRunner;

namespace DraroRia.Tests
{
    public class FightTests
    {
        /// <summary>
        /// Lets the street fight's delay run out.
        /// </summary>
        static IEnumerable StartStreetFight(Game1 game)
        {
            // Pushing fightPossibility to 40001 runs the delay out at once; the two frames that
            // follow give the mission's update a chance to start the fight.
            SetField(game.mission, "fightPossibility", 40001f);
            yield return 2;
            Assert.True(game.mission.bFightStarted);
        }

        [Fact]
        public void AStreetFightBringsEnemiesThatKickAndTheEnergyShotTheLockAndLifeWork()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                // Off the origin, where enemies take the player for no target.
                Teleport(game, new Vector3(2, 0, 2));
                yield return StartStreetFight(game);
                // Five enemies plus one per mission level: at level 2, seven must be alive.
                Assert.Equal(5 + game.mission.level, game.newEnyList.Count(e => e.bAlive));
                // While one enemy kicks, the others far off leave the player claimed by it.
                ENY kicker = game.newEnyList[1];
                // For up to 600 frames the kicker is set 0.8 units behind the player (the Backward
                // of the player's transform) and every other enemy 10 units along X, until the
                // kicker's private bAttacking turns on.
                for (int i = 0; i < 600 && !(bool)Field(kicker, "bAttacking"); i++)
                {
                    Matrix m = game.GamePlayer.loadedModel_.Transform;
                    // Only the translation is kept, so the kicker's facing is reset to identity
                    // each frame.
                    kicker.ENY_loadedModel_.Transform = Matrix.CreateTranslation(m.Translation + m.Backward * 0.8f);
                    foreach (ENY other in game.newEnyList.Where(e => e != kicker))
                        other.ENY_loadedModel_.Transform = Matrix.CreateTranslation(m.Translation + new Vector3(10, 0, 0));
                    yield return 0;
                }
                // Both sides must agree: the enemy is in its attack and the player is marked as
                // attacked.
                Assert.True((bool)Field(kicker, "bAttacking") && game.GamePlayer.bAttacked);
                // Skip(1) leaves only the first enemy in the list alive for the rest of the fight.
                foreach (ENY other in game.newEnyList.Skip(1))
                    other.ENY_dead();

                // Up to ten tries: each waits until the player is out of attack, hit and blend,
                // then taps B; the loop stops as soon as the second attack, bAttacking2, is on,
                // since a tap may not start it.
                for (int i = 0; i < 10 && !game.GamePlayer.bAttacking2; i++)
                {
                    yield return WaitFor(() => !game.GamePlayer.bAttacking && !game.GamePlayer.bHit && game.GamePlayer.blendTime == 0);
                    yield return Press(pad, Buttons.B);
                }
                Assert.True(game.GamePlayer.bAttacking2);
                // Enemies kick back; the shot goes once the player is free to fire.
                for (int i = 0; i < 10 && game.mission.angelPoint == 100; i++)
                {
                    // angelPoint still at 100 means no shot has gone yet; each try waits for the
                    // kick, the hit and the blend to end before pressing A.
                    yield return WaitFor(() => !game.GamePlayer.bAttacking2 && !game.GamePlayer.bHit && game.GamePlayer.blendTime == 0);
                    yield return Press(pad, Buttons.A);
                }
                // The shot costs 15 minus the level: at level 3, angelPoint drops from 100 to 88.
                Assert.Equal(100 - (15 - game.mission.level), game.mission.angelPoint);
                // The shot runs under the player's bAttacking, not the bAttacking2 that B set.
                Assert.True(game.GamePlayer.bAttacking);
                // The shot's twister puts the culling back once it is drawn.
                yield return WaitFor(() => game.twister.bVisible, 60);
                // Drawing the twister directly, outside the frame loop, lets the device's
                // rasterizer state be read straight after its own draw.
                game.twister.draw();
                // Assert.Same: the device must hold the shared CullCounterClockwise instance
                // itself, not an equal one.
                Assert.Same(RasterizerState.CullCounterClockwise, game.GraphicsDevice.RasterizerState);

                // Three frames of this held input must lock a target: currentTargetIndex at 0 or
                // more and naming a living enemy in newEnyList.
                pad.Hold(Vector2.Zero, Vector2.Zero, 1, 0);
                yield return 3;
                Assert.True(game.GamePlayer.currentTargetIndex >= 0 && game.newEnyList[game.GamePlayer.currentTargetIndex].bAlive);
                // Lets go of the held input so nothing stays pressed for the waits that follow.
                pad.Hold(Vector2.Zero, Vector2.Zero, 0, 0);

                // The enemy closes in and its kick costs 5 life; under 0 the player starts over.
                yield return WaitFor(() => game.mission.lifePoint == 95, 1200);
                // With 2 life left the next 5-point kick takes life to -3, below 0, which restarts
                // the player: life back at 100 and the player exactly at the origin.
                game.mission.lifePoint = 2;
                yield return WaitFor(() => game.mission.lifePoint == 100, 1200);
                Assert.Equal(Vector3.Zero, game.GamePlayer.loadedModel_.Transform.Translation);
            }
        }

        [Fact]
        public void FiveKicksBeatAnEnemy()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                yield return StartStreetFight(game);
                // The first enemy is the one kept; all others are killed so only it can kick back
                // or be hit.
                ENY enemy = game.newEnyList[0];
                foreach (ENY other in game.newEnyList.Skip(1))
                    other.ENY_dead();
                // The enemy kicks back and may break a kick off: kick again until each hit lands.
                int hits = 0;
                // At most 40 tries for five landed hits; a try counts only when the enemy's
                // private hitCounter rises past the hits counted so far.
                for (int tries = 0; tries < 40 && hits < 5; tries++)
                {
                    // Each try starts when the player is idle (no second attack, no hit, no blend)
                    // and the enemy is not mid-hit, so a new kick can start.
                    yield return WaitFor(() => !game.GamePlayer.bAttacking2 && !game.GamePlayer.bHit && game.GamePlayer.blendTime == 0 && !(bool)Field(enemy, "bHit"), 600);
                    // B is held for four frames, released once i reaches 3, while the enemy is
                    // kept 0.8 units behind the player; up to 90 frames are given for hitCounter
                    // to change.
                    pad.Hold(Buttons.B);
                    for (int i = 0; i < 90 && (int)Field(enemy, "hitCounter") == hits; i++)
                    {
                        Matrix m = game.GamePlayer.loadedModel_.Transform;
                        enemy.ENY_loadedModel_.Transform = Matrix.CreateTranslation(m.Translation + m.Backward * 0.8f);
                        yield return 0;
                        if (i == 3)
                            pad.Release(Buttons.B);
                    }
                    // Released again in case hitCounter changed before i reached 3 and the inner
                    // loop left early with B still down.
                    pad.Release(Buttons.B);
                    if ((int)Field(enemy, "hitCounter") > hits)
                    {
                        hits++;
                        Assert.Equal(hits, (int)Field(enemy, "hitCounter"));
                        // Only the fifth hit starts the death timer: after hits 1 to 4 deadTimer
                        // is still 0, after hit 5 it is above 0 while bAlive stays true, turning
                        // false later as the final WaitFor expects.
                        Assert.Equal(hits == 5, enemy.deadTimer > 0);
                        Assert.True(enemy.bAlive);
                    }
                }
                Assert.Equal(5, hits);
                yield return WaitFor(() => !enemy.bAlive);
            }
        }

        [Fact]
        public void FoodGivesLifeOnceAMinuteAndCarsAndFlightOpenWithTheLevels()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                // The third food shop; Teleport drops its height and sets the player at Y 0.
                Vector3 shop = game.mission.posFoodShops[2];
                game.mission.lifePoint = 50;
                Teleport(game, shop);
                yield return 3;
                // Food gives 30 life: 50 becomes 80.
                Assert.Equal(80, game.mission.lifePoint);
                Teleport(game, Vector3.Zero);
                yield return 3;
                Teleport(game, shop);
                yield return 3;
                // A second visit right after gives nothing; life stays at 80.
                Assert.Equal(80, game.mission.lifePoint);
                // foodTimer at 59990 puts the once-a-minute wait ten milliseconds from its end, so
                // the next visit counts; 80 plus 30 would be 110, and the expected 100 shows life
                // is capped.
                SetField(game.mission, "foodTimer", 59990f);
                yield return 3;
                Teleport(game, shop);
                yield return 3;
                Assert.Equal(100, game.mission.lifePoint);

                // Cars wait from level 2: stopped by the player, one can be boarded.
                yield return Press(pad, Buttons.DPadUp);
                // At the level a new game starts on, DPadUp must not board a car.
                Assert.False(GlobalVariables.bOnCar);
                game.mission.level = 2;
                // Each frame the player is set 1.5 units to the right of the first car until some
                // car becomes available; CarAvIndex then names that car, which need not be index
                // 0.
                for (int i = 0; i < 600 && !GlobalVariables.bCarAvailable; i++)
                {
                    CAR car = game.newCarList[0];
                    Matrix m = car.CAR_loadedModel_.Transform;
                    Teleport(game, m.Translation + m.Right * 1.5f);
                    yield return 0;
                }
                yield return Press(pad, Buttons.DPadUp);
                Assert.True(GlobalVariables.bOnCar);
                // On board, the player rides 1.8 units above the car's origin, compared to two
                // decimal places.
                Assert.Equal(1.8f, game.GamePlayer.loadedModel_.Transform.Translation.Y - game.newCarList[GlobalVariables.CarAvIndex].CAR_loadedModel_.Transform.Translation.Y, 2);
                yield return Press(pad, Buttons.DPadUp);
                Assert.False(GlobalVariables.bOnCar);

                // Flight from level 4.
                yield return Press(pad, Buttons.X);
                // Flight is refused below level 4 and allowed at 4; after 60 frames of flight the
                // player is above the ground.
                Assert.False(GlobalVariables.bFlying);
                game.mission.level = 4;
                yield return Press(pad, Buttons.X);
                Assert.True(GlobalVariables.bFlying);
                yield return 60;
                Assert.True(game.GamePlayer.loadedModel_.Transform.Translation.Y > 0);
                // A second X ends flight; up to 1200 frames are allowed for bFlying to clear.
                yield return Press(pad, Buttons.X);
                yield return WaitFor(() => !GlobalVariables.bFlying, 1200);
            }
        }

        [Fact]
        public void TheSlotMachineTakesTwoPointsSpinsPaysAndLetsGo()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                yield return Press(pad, Buttons.RightShoulder);
                // A point beside the slot machine; up to 60 frames for the game to offer it.
                Teleport(game, new Vector3(-4, 0, 4.5f));
                yield return WaitFor(() => GlobalVariables.bSlotmachAvailable, 60);
                // With exactly 2 points the spin is refused: the status turns to ERROR and the
                // points stay at 2.
                game.mission.experiencePoint = 2;
                yield return Press(pad, Buttons.A);
                Assert.Equal(Game1.GameStatus.MINIGAME, game.gameStatus);

                yield return Press(pad, Buttons.A);
                Assert.Equal("ERROR", Field(game.slotMachine, "slotStatus").ToString());
                Assert.Equal(2, game.mission.experiencePoint);
                // The ERROR state goes back to STOP on its own within 600 frames.
                yield return WaitFor(() => Field(game.slotMachine, "slotStatus").ToString() == "STOP", 600);

                game.mission.experiencePoint = 10;
                yield return Press(pad, Buttons.A);
                Assert.Equal("GO", Field(game.slotMachine, "slotStatus").ToString());
                // With 10 points the spin starts and takes 2, leaving 8.
                Assert.Equal(8, game.mission.experiencePoint);
                yield return WaitFor(() => Field(game.slotMachine, "slotStatus").ToString() == "STOP", 900);
                // After STOP the winnings are added on top: with wins of 20, the points reach 28.
                Assert.Equal(8 + (int)Field(game.slotMachine, "wins"), game.mission.experiencePoint);
                // Each reel shows the one symbol it stopped on: a fifth of the reel texture.
                Texture2D reel = (Texture2D)Field(game.slotMachine, "objsTex");
                // The reel texture holds five symbols stacked vertically, and objCCropZone is the
                // band at objCindex: with a 500-pixel-high reel and index 3, the rectangle starts
                // at y 300 and is 100 high.
                Assert.Equal(new Rectangle(0, (int)Field(game.slotMachine, "objCindex") * reel.Height / 5, reel.Width, reel.Height / 5), Field(game.slotMachine, "objCCropZone"));

                // B leaves the minigame and returns to play.
                yield return Press(pad, Buttons.B);
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
            }
        }

        [Fact]
        public void SlotMachinePaysByItsTable()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                // Three of a kind pay by symbol (0 pays 80, 1 pays 20, 2 pays 120, 3 pays 100, 4
                // pays 50), the mix 1, 2, 0 pays 10, and the other two mixes pay nothing.
                var table = new (int a, int b, int c, int pay)[]
                {
                    (0, 0, 0, 80), (1, 1, 1, 20), (2, 2, 2, 120), (3, 3, 3, 100), (4, 4, 4, 50),
                    (1, 2, 0, 10), (0, 0, 1, 0), (3, 1, 2, 0)
                };
                foreach (var (a, b, c, pay) in table)
                {
                    // Each row starts from reinit, then the three reel indices are forced.
                    game.slotMachine.reinit();
                    game.mission.experiencePoint = 10;
                    SetField(game.slotMachine, "objAindex", a);
                    SetField(game.slotMachine, "objBindex", b);
                    SetField(game.slotMachine, "objCindex", c);
                    // SetField turns the int 2 into the slotStatus enum value of that number; a
                    // single update with a new GameTime must then settle the payout from the
                    // forced reels, with no spin in between.
                    SetField(game.slotMachine, "slotStatus", 2);
                    game.slotMachine.update(new GameTime());
                    Assert.Equal(10 + pay, game.mission.experiencePoint);
                    Assert.Equal(pay, (int)Field(game.slotMachine, "wins"));
                }
            }
        }

        [Fact]
        public void MissionsScoreByLevelKindAndOutcomeAndEnoughExperienceLevelsUp()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                Mission mission = game.mission;
                // Level 4 for every scoring case.
                mission.level = 4;
                // Wins from 0: 60 normally, 100 when evil, 200 for evil kind 7. Losses: 100 drops
                // to 40, or to 60 when evil; 30 stops at 0 rather than going negative.
                var cases = new (bool win, bool evil, int kind, int start, int after)[]
                {
                    (true, false, 0, 0, 60), (true, true, 0, 0, 100), (true, true, 7, 0, 200),
                    (false, false, 0, 100, 40), (false, true, 0, 100, 60), (false, false, 0, 30, 0)
                };
                foreach (var (win, evil, kind, start, after) in cases)
                {
                    // SetField turns kind into typeM's enum when typeM is one.
                    SetField(mission, "typeM", kind);
                    game.bEvil = evil;
                    mission.experiencePoint = start;
                    mission.bWinning = win;
                    // end() scores at once, with no frame in between.
                    mission.end();
                    Assert.Equal(after, mission.experiencePoint);
                }

                // Level 1 on easy needs more than 133 points.
                mission.level = 1;
                GlobalVariables.difficulty = 0;
                mission.experiencePoint = 133;
                // Two frames for the mission's update to read the points: 133 keeps level 1, while
                // 134 moves to level 2, shows a cutscene and resets experience to 0.
                yield return 2;
                Assert.Equal(1, mission.level);
                mission.experiencePoint = 134;
                yield return 2;
                Assert.Equal(2, mission.level);
                Assert.Equal(Game1.GameStatus.CUTSCENE, game.gameStatus);
                Assert.Equal(0, mission.experiencePoint);
            }
        }

        [Fact]
        public void TheBossStageOpensAtLevelNineAndTheBossClimbsOnHitsFourAndEightAndFallsOnTheSeventeenth()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                game.mission.level = 8;
                // One point more than changeLevelMultiplier times 64 lifts level 8 to 9, which
                // opens the boss stage (bEifell) with a cutscene.
                game.mission.experiencePoint = game.mission.changeLevelMultiplier * 64 + 1;
                yield return 2;
                Assert.Equal(9, game.mission.level);
                Assert.True(GlobalVariables.bEifell);
                Assert.Equal(Game1.GameStatus.CUTSCENE, game.gameStatus);
                // A skips the cutscene.
                yield return Press(pad, Buttons.A);
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
                Assert.True(game.Boss.bAlive);
                Vector3 patrol = game.Boss.ENY_loadedModel_.Transform.Translation;
                yield return 60;
                // The boss must move on its own within 60 frames.
                Assert.NotEqual(patrol, game.Boss.ENY_loadedModel_.Transform.Translation);

                // hitUpdate is private to BOSS, so it is called by reflection with 16 as its
                // single float argument.
                MethodInfo hit = typeof(BOSS).GetMethod("hitUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
                // Expected boss level after hits 1 to 8: 0 up to the third hit, 1 from the fourth,
                // 2 from the eighth; after that it stays at 2.
                int[] rings = { 0, 0, 0, 1, 1, 1, 1, 2 };
                for (int i = 1; i <= 17; i++)
                {
                    // bHit is cleared before each call so every call counts as a new hit.
                    SetField(game.Boss, "bHit", false);
                    hit.Invoke(game.Boss, new object[] { 16f });
                    Assert.Equal(i < 8 ? rings[i - 1] : 2, game.Boss.actualBossLevel);
                    // Only the 17th hit starts deadTimer.
                    Assert.Equal(i == 17, game.Boss.deadTimer > 0);
                }
                // Once the boss dies, level 10 follows, the stage closes and another cutscene
                // plays.
                yield return WaitFor(() => !game.Boss.bAlive, 300);
                Assert.Equal(10, game.mission.level);
                Assert.False(GlobalVariables.bEifell);
                Assert.Equal(Game1.GameStatus.CUTSCENE, game.gameStatus);
            }
        }
    }
}
