/*
 * Boots a real game through GameRunner, starts a new game from the start menu with Start, Start,
 * A, and after 90 more frames checks that the world came up. It checks the mission's target
 * points, the vertex and normal arrays of the three collision models, the player's seven animation
 * clips, and the walking and driving waypoint lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using KiloWatt.Animation.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static DraroRia.Tests.GameRunner;

namespace DraroRia.Tests
{
    public class ContentTests
    {
        [Fact]
        public void ANewGameLoadsEveryAssetOfTheWorld()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                // Thirty frames for the start menu to come up before the first press.
                yield return 30;
                yield return Press(pad, Buttons.Start, Buttons.Start, Buttons.A);
                yield return 90;

                Assert.False(GlobalVariables.bGameDisposed);
                Assert.True(game.mission.TargetPoints.Count >= 50);
                foreach (Model collision in new[] { game.CollisionWalls, game.CollisionFloor, game.CollisionFloorNPC })
                {
                    var tag = (Dictionary<string, object>)collision.Tag;
                    Vector3[] vertices = (Vector3[])tag["Vertices"];
                    Assert.NotEmpty(vertices);
                    // One normal per triangle of three vertices: 36 vertices must come with 12
                    // normals.
                    Assert.Equal(vertices.Length / 3, ((Vector3[])tag["Normals"]).Length);
                }
                var player = (AnimationSet)((Dictionary<string, object>)game.GamePlayer.loadedModel_.Model.Tag)["AnimationSet"];
                Assert.Equal(7, player.NumAnimations);
                // Every clip must have a length, so none is empty.
                Assert.All(player.Animations, clip => Assert.True(clip.Duration > 0));
                Assert.True(game.waypoints.WayPointsList.Count >= 2);
                Assert.True(game.car_waypoints.WayPointsList.Count >= 2);
            }
        }
    }
}
