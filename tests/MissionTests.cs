/*
 * Walks through the world's people, cars and missions. People must walk to waypoints and cars must
 * move, a car must honk at a person in its way, standing by a person must offer a mission, and
 * each of eight mission kinds must be played to its end and scored. Accept generates a mission of
 * a given kind and confirms it with A, Reach keeps the player on a mission point until it is
 * counted, and StandByAPerson keeps the player next to the first person until an interaction
 * opens. Positions are forced every frame, since people, cars and the player keep moving between
 * frames.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static DraroRia.Tests.GameRunner;

namespace DraroRia.Tests
{
    public class MissionTests
    {
        /// <summary>
        /// Offers a mission of a kind as a person does and accepts it with A.
        /// </summary>
        static IEnumerable Accept(Game1 game, VirtualGamePad pad, int kind, bool evil)
        {
            // generate gets the kind directly; the game is then put in the message state with the
            // HUD shown, the state a person's offer leaves it in, so A accepts.
            game.mission.generate(false, evil, "Tester", kind);
            game.bEvil = evil;
            game.gameStatus = Game1.GameStatus.MESSAGE;
            game.missionHUD.bVisible = true;
            yield return Press(pad, Buttons.A);
            Assert.True(game.mission.bActive);
            Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
        }

        /// <summary>
        /// Stands the player on a mission point until the mission has counted it: a car passing
        /// there may push the player off before it does.
        /// </summary>
        static IEnumerable Reach(Game1 game, int point)
        {
            Vector3 at = game.mission.missionPoints[point];
            // At most 300 frames, stopping early once the point is counted or the mission is no
            // longer active.
            for (int i = 0; i < 300 && game.mission.bActive && !game.mission.missionPointsDone[point]; i++)
            {
                Teleport(game, at);
                yield return 0;
            }
        }

        [Fact]
        public void PeopleWalkTheirLoopAndCarsDriveTheirs()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                Vector3[] cars = game.newCarList.Select(c => c.CAR_loadedModel_.Transform.Translation).ToArray();
                // A person counts once it walks (clip 1) up to its waypoint from several units away.
                var walkedFrom = new Vector3?[game.newNpcList.Count];
                var reached = new bool[walkedFrom.Length];
                // Up to 1800 frames, stopping once three people have reached a waypoint.
                for (int frame = 0; frame < 1800 && reached.Count(r => r) < 3; frame++)
                {
                    for (int i = 0; i < walkedFrom.Length; i++)
                    {
                        NPC npc = game.newNpcList[i];
                        Vector3 at = npc.NPC_loadedModel_.Transform.Translation;
                        Vector3 target = game.waypoints.WayPointsList[(int)Field(npc, "NPC_TargetPointIndex")];
                        // ?? keeps the first walking position for as long as clip 1 plays.
                        walkedFrom[i] = npc.NPC_curAnimationInstance_ == 1 ? walkedFrom[i] ?? at : null;
                        // |= keeps a person counted once it has reached its waypoint.
                        reached[i] |= walkedFrom[i] != null && Vector3.Distance(at, target) < 0.8f && Vector3.Distance(at, walkedFrom[i].Value) > 4;
                    }
                    yield return 0;
                }
                Assert.True(reached.Count(r => r) >= 3);
                // No person's position may have become NaN.
                Assert.DoesNotContain(game.newNpcList, n => float.IsNaN(n.NPC_loadedModel_.Transform.Translation.X));
                // More than three cars must have moved from where they were at the start.
                Assert.True(game.newCarList.Where((c, i) => c.CAR_loadedModel_.Transform.Translation != cars[i]).Count() > 3);

                // A car honks at a person in its way, the louder the nearer the player, at most at
                // full volume.
                CAR car = game.newCarList[0];
                float loudest = 0;
                for (int i = 0; i < 30; i++)
                {
                    Matrix m = car.CAR_loadedModel_.Transform;
                    // Each frame the first person is set 2 units ahead of the first car with
                    // vertPos zeroed, and the player 0.5 units to the car's right.
                    game.newNpcList[0].NPC_loadedModel_.Transform = Matrix.CreateTranslation(m.Translation - m.Forward * 2);
                    game.newNpcList[0].vertPos = 0;
                    Teleport(game, m.Translation + m.Right * 0.5f);
                    yield return 0;
                    // The loudest horn volume over 30 frames must reach 1, to three decimals.
                    loudest = Math.Max(loudest, GameSound.soundClacsonInstance.Volume);
                }
                Assert.Equal(1f, loudest, 3);
            }
        }

        static IEnumerable StandByAPerson(Game1 game)
        {
            // For up to 300 frames the player is set half a unit along X from the first person,
            // until the game marks an interaction as active.
            for (int i = 0; i < 300 && !game.bInteractionActive; i++)
            {
                Teleport(game, game.newNpcList[0].NPC_loadedModel_.Transform.Translation + new Vector3(0.5f, 0, 0));
                yield return 0;
            }
            Assert.True(game.bInteractionActive);
        }

        [Fact]
        public void StandingByAPersonOffersAMissionThatAAcceptsAndBRefuses()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                yield return StandByAPerson(game);

                // A opens the offer with a non-empty MissionString; B then refuses it and leaves
                // no mission active.
                yield return Press(pad, Buttons.A);
                Assert.Equal(Game1.GameStatus.MESSAGE, game.gameStatus);
                Assert.NotEqual("", game.mission.MissionString);
                yield return Press(pad, Buttons.B);
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
                Assert.False(game.mission.bActive);

                // Zeroed again before the second offer, as PlayAfterTutorial does at the start.
                game.missionHUD.messageTimer = 0;
                yield return StandByAPerson(game);
                // The first A opens the offer and the second accepts it.
                yield return Press(pad, Buttons.A, Buttons.A);
                Assert.True(game.mission.bActive);
                Assert.Equal(Game1.GameStatus.GAME, game.gameStatus);
            }
        }

        [Fact]
        public void EveryKindOfMissionRunsToItsEndAndIsScored()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return PlayAfterTutorial(pad);
                // Kinds 0 to 7; only kind 7 is played as evil, and it must raise the water
                // (bAlluvion), which has to be gone again once the mission ends.
                for (int kind = 0; kind < 8; kind++)
                {
                    // Experience is reset for each kind, so a score above 0 belongs to that kind
                    // alone.
                    game.mission.experiencePoint = 0;
                    // On the sidewalk, where no target point lies, so no mission is done at once.
                    Teleport(game, new Vector3(8, 0, -30));
                    yield return 2;
                    yield return Accept(game, pad, kind, kind == 7);
                    if (kind == 7)
                        Assert.True(GlobalVariables.bAlluvion && game.water.Position.Y > 0);

                    switch (kind)
                    {
                        case 1:
                            // The person follows to the shop.
                            game.mission.npcId = 0;
                            // npcId 0 ties the mission to the first person, placed 2 units along X
                            // from the shop point.
                            game.newNpcList[0].NPC_loadedModel_.Transform = Matrix.CreateTranslation(game.mission.missionPoints[0] + new Vector3(2, 0, 0));
                            yield return Reach(game, 0);
                            break;
                        case 2:
                            // The thief runs; after its head start the player catches it.
                            yield return WaitFor(() => !GlobalVariables.bPlayerStopped);
                            Teleport(game, game.newEnyList[0].ENY_loadedModel_.Transform.Translation + new Vector3(1, 0, 0));
                            break;
                        case 3:
                            // Every bomb in its time.
                            for (int bomb = 0; bomb < 20 && game.mission.bActive; bomb++)
                            {
                                // Up to 20 visits of 3 frames each to the start point, stopping as
                                // soon as the mission ends.
                                Teleport(game, game.mission.missionStartPoint);
                                yield return 3;
                            }
                            break;
                        case 4:
                        case 6:
                            // Reaching the place starts a fight with five enemies plus one per
                            // level, seven at level 2; killing them all lets the mission end.
                            yield return Reach(game, 0);
                            Assert.Equal(5 + game.mission.level, game.newEnyList.Count(e => e.bAlive));
                            foreach (ENY enemy in game.newEnyList)
                                enemy.ENY_dead();
                            break;
                        case 5:
                            // The person to kill waits at the place; the energy shot, fired toward
                            // it from two steps away, kills it. The place is the marker farthest
                            // from the cars' road, where no passing car knocks the player aside;
                            // a press that falls in a blend is made again.
                            game.mission.missionPoints[0] = game.mission.TargetPoints.OrderByDescending(
                                p => game.car_waypoints.WayPointsList.Min(c => Vector3.Distance(p, c))).First();
                            // Half a unit in front of the marker brings the fight on; each shot is
                            // then fired from 2 units in front.
                            Teleport(game, game.mission.missionPoints[0] + game.GamePlayer.loadedModel_.Transform.Forward * 0.5f);
                            yield return WaitFor(() => game.mission.bFightStarted);
                            // Up to five shots, stopping when the mission ends; each waits for the
                            // player to be idle before A and for the attack to finish afterwards.
                            for (int shot = 0; shot < 5 && game.mission.bActive; shot++)
                            {
                                Teleport(game, game.mission.missionPoints[0] + game.GamePlayer.loadedModel_.Transform.Forward * 2);
                                yield return WaitFor(() => game.GamePlayer.blendTime == 0 && !game.GamePlayer.bHit && !game.GamePlayer.bAttacking);
                                yield return Press(pad, Buttons.A);
                                yield return WaitFor(() => !game.GamePlayer.bAttacking || !game.mission.bActive);
                            }
                            break;
                        default:
                            // The kinds left here, 0 and 7, visit every mission point in order,
                            // then go back to the start point to finish.
                            for (int point = 0; point < game.mission.missionPoints.Count; point++)
                                yield return Reach(game, point);
                            if (kind == 0 || kind == 7)
                                Teleport(game, game.mission.missionStartPoint);
                            break;
                    }
                    // Up to 900 frames for the mission to end and be scored.
                    yield return WaitFor(() => !game.mission.bActive, 900);
                    Assert.True(game.mission.experiencePoint > 0, "kind " + kind + " scored " + game.mission.experiencePoint);
                    Assert.False(GlobalVariables.bAlluvion);
                    // Zeroed before the next kind, as PlayAfterTutorial does at the start.
                    game.missionHUD.messageTimer = 0;
                    yield return 2;
                }
            }
        }
    }
}
