/*
 * Checks collision, sidewalk height and day-night rules against the collision models of a loaded
 * game. Each test still goes through Run and StartNewGame so the models exist. The collision tests
 * then call CollisionSystem directly with hand-built matrices instead of using pad input.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static DraroRia.Tests.GameRunner;

namespace DraroRia.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Push builds a world matrix that turns the body by facing about Y and places it at (x, 0,
        /// z). It passes (x, z) by ref to chekCollision and returns the point as the wall check
        /// leaves it.
        /// </summary>
        static Vector2 Push(Model walls, float x, float z, float facing)
        {
            Vector2 result = new Vector2(x, z);
            CollisionSystem.chekCollision(walls, false, Matrix.CreateRotationY(facing) * Matrix.CreateTranslation(x, 0, z), ref result);
            return result;
        }

        [Fact]
        public void WallsPushBackWhoWalksIntoThemTheSidewalkLiftsAndBodiesPushApart()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);

                // Walking east into the block's west wall (x = 10): the model faces back, west.
                Vector2 pushed = Push(game.CollisionWalls, 9.5f, -27, MathHelper.PiOver2);
                // Both wall pushes move the point 0.2 back toward the side it came from: x goes
                // from 9.5 to 9.3, and z goes from -40.5 to -40.7.
                Assert.Equal(9.3f, pushed.X, 3);
                Assert.Equal(-27f, pushed.Y, 3);
                // Walking south into its north wall (z = -40).
                pushed = Push(game.CollisionWalls, 15, -40.5f, 0);
                Assert.Equal(15f, pushed.X, 3);
                Assert.Equal(-40.7f, pushed.Y, 3);
                // Walking away from a wall, or far from it, moves nothing.
                Assert.Equal(new Vector2(9.5f, -27), Push(game.CollisionWalls, 9.5f, -27, -MathHelper.PiOver2));
                Assert.Equal(new Vector2(0, 0.5f), Push(game.CollisionWalls, 0, 0.5f, MathHelper.PiOver2));

                Vector2 none = Vector2.Zero;
                // With true as the flag, chekCollision reports the floor height through
                // GlobalVariables.Vertical_slope: 0.239 on the sidewalk at (8, -30) and 0 at the
                // origin.
                CollisionSystem.chekCollision(game.CollisionFloor, true, Matrix.CreateTranslation(8, 0, -30), ref none);
                Assert.Equal(0.239f, GlobalVariables.Vertical_slope);
                CollisionSystem.chekCollision(game.CollisionFloor, true, Matrix.CreateTranslation(0, 0, 0), ref none);
                Assert.Equal(0f, GlobalVariables.Vertical_slope);
                // chekCollisionNPC returns the same heights directly instead of through a global.
                Assert.Equal(0f, CollisionSystem.chekCollisionNPC(new Vector3(0, 0, 0), game.CollisionFloorNPC));
                Assert.Equal(0.239f, CollisionSystem.chekCollisionNPC(new Vector3(8, 0, -30), game.CollisionFloorNPC));

                Matrix player = Matrix.CreateTranslation(1.3f, 0, 0.4f);
                // The centres are sqrt(0.09 + 0.16) = 0.5 apart against a radius sum of 0.7. Half
                // of the 0.2 overlap, 0.1, along the unit direction (0.6, 0.8) gives x = 1.3 +
                // 0.06 and z = 0.4 + 0.08.
                Assert.True(CollisionSystem.bSphereTest(Matrix.CreateTranslation(1, 0, 0), ref player, 0.35f, 0.35f));
                // 0.5 apart with radii 0.35: the mover takes half of the 0.2 overlap.
                Assert.Equal(1.36f, player.Translation.X, 3);
                Assert.Equal(0.48f, player.Translation.Z, 3);
                Matrix same = Matrix.CreateTranslation(1, 0, 0.4f);
                // Here the centres are 0.4 apart, along +Z only, so half of the 0.3 overlap moves
                // z from 0.4 to 0.55.
                Assert.True(CollisionSystem.bSphereTest(Matrix.CreateTranslation(1, 0, 0), ref same, 0.35f, 0.35f));
                Assert.Equal(1f, same.Translation.X, 3);
                Assert.Equal(0.55f, same.Translation.Z, 3);
                Matrix far = Matrix.CreateTranslation(3, 0, 3);
                // At about 2.8 apart the spheres do not touch, so the test returns false.
                Assert.False(CollisionSystem.bSphereTest(Matrix.CreateTranslation(1, 0, 0), ref far, 0.35f, 0.35f));
            }
        }

        [Fact]
        public void DayTurnsToNightAndBack()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return StartNewGame(pad);
                // The light starts just above 0.1. After a wait of 40 it must be above 0.1 again,
                // with sunRise false.
                game.AmbientLight = new Vector3(0.1002f);
                yield return 40;
                Assert.False(game.sunRise);
                Assert.True(game.AmbientLight.X > 0.1f, "it brightens again: " + game.AmbientLight);

                // The light starts just below 1, with Z a little higher than X and Y. After a wait
                // of 40, sunRise must be true.
                game.AmbientLight = new Vector3(0.9999f, 0.9999f, 0.99995f);
                yield return 40;
                Assert.True(game.sunRise, "light " + game.AmbientLight);
            }
        }
    }
}
