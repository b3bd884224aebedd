/*
 * Drives a spinning 3D twister model used as an attack effect, through two update paths that write
 * the same fields. updateEifell fires a timed shot in front of the camera when A is pressed.
 * update ties the effect to the player's ATTACK animation and sends it out along the negative of
 * the player transform's Forward vector. Each update leaves its world matrix in newMatrix and its
 * fade in alpha. draw renders the model loaded by load with those values, so load must run before
 * the first visible draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using KiloWatt.Animation.Graphics;
using KiloWatt.Animation;

namespace DraroRia
{
    public class Twister
    {

        /// <summary>
        /// TwisterSpeed grows by a fixed step per update call, not per second, and doubles as the
        /// distance travelled; alpha is the model's opacity.
        /// </summary>
        private float TwisterSpeed=0;
        private float TwisterRotation=0;
        private float alpha=0;
        public bool bVisible = false;
        public Model loadedModel_;
        public Matrix newMatrix = Matrix.Identity;
        bool bScaled = false;
        float shotTime=0;
        
        /// <summary>
        /// The effect stays visible until shotTime passes 1700 ms. With 16 ms frames that takes 107
        /// calls (1712 ms), by which point TwisterSpeed is about 4.9, putting the twister about
        /// 19.7 units ahead, and alpha has reached about 1.
        /// </summary>
        public void updateEifell(GameTime gameTime)
        {
            if (bVisible == false)
            {
                // A is read only while hidden, so a shot in flight cannot be retriggered.
                if (GameUtils.ButtonPressed(Buttons.A))
                {
                    bVisible = true;
                    GameSound.soundKamehamehaInstance.Play();     
                }
            }
            if (bVisible == true)
            {
                shotTime += gameTime.ElapsedGameTime.Milliseconds;
                if (alpha < 1.0f) { alpha += 0.01f; }
                TwisterSpeed += 0.046f;
                TwisterRotation += 0.5f;
            }
            if (shotTime>1700f)
            {
                shotTime = 0;
                bScaled = false;
                TwisterSpeed = 0;
                TwisterRotation = 0;
                bVisible = false;
                alpha = 0;
            }

            Matrix? newMatrix_ = Matrix.Identity;

            if (bVisible == true)
            {
                // Inverting the view gives the camera's world matrix. The twister moves ahead
                // along its forward direction in X and Z and sits 4 units below the camera.
                Matrix camInverse = Matrix.Invert(Game1.Instance.view);

               Vector3 position = new Vector3(camInverse.Translation.X + camInverse.Forward.X * (TwisterSpeed*4f),
                    camInverse.Translation.Y-4f ,
                    camInverse.Translation.Z + camInverse.Forward.Z * (TwisterSpeed*4f));

                newMatrix_ = Matrix.CreateScale(1f) * Matrix.CreateTranslation(position);

                Matrix rotTwist = Matrix.CreateRotationY(TwisterRotation);
                newMatrix_ = rotTwist * newMatrix_;
            }

            newMatrix = (Matrix)newMatrix_;
        
        }

        /// <summary>
        /// Per frame: visible only while the player's current animation is ATTACK. Any other
        /// animation resets speed, spin and the fade latch at once.
        /// </summary>
        public void update(GameTime gameTime)
        {
            if (Game1.Instance.GamePlayer.curAnimationInstance_ == (int)CharacterAnimId.ATTACK)
            {

                // Alpha follows TwisterSpeed up to 1, then bScaled latches and alpha falls as 2 −
                // 0.9·speed, e.g. speed 1.5 gives 0.65, reaching 0 near speed 2.22.
                if (bScaled == false&& TwisterSpeed<1.0f) { alpha = TwisterSpeed; }
                if (TwisterSpeed >= 1.0f) { bScaled = true; }
                if (bScaled == true) {alpha = (2.0f) - TwisterSpeed * 0.9f;}

                TwisterSpeed += 0.036f - (Game1.Instance.mission.level / 100);
                TwisterRotation += 0.5f;
                bVisible = true;
            }
            else
            {
                bScaled = false;
                TwisterSpeed = 0;
                TwisterRotation = 0;
                bVisible = false;
            }

            Matrix newMatrix_ = Matrix.Identity;

            if (bVisible == true)
            {
                Matrix _Matrix = Game1.Instance.GamePlayer.loadedModel_.Transform;
 
                Vector3 position = new Vector3(_Matrix.Translation.X - Game1.Instance.GamePlayer.loadedModel_.Transform.Forward.X * (TwisterSpeed + (Game1.Instance.mission.level / 20)),
                    -3.0f + (Game1.Instance.mission.level / 20),
                    Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z - Game1.Instance.GamePlayer.loadedModel_.Transform.Forward.Z * (TwisterSpeed + (Game1.Instance.mission.level / 20)));

                // The size grows with mission level, e.g. level 5 gives scale 1.5.
                newMatrix_ = Matrix.CreateScale(1 + (Game1.Instance.mission.level / 10f)) * Matrix.CreateTranslation(position);

                Matrix rotTwist = Matrix.CreateRotationY(TwisterRotation);
               // Rotating about Y leaves Up as (0,1,0), so this lifts the twister by TwisterSpeed
               // as it travels.
               newMatrix_.Translation = newMatrix_.Translation + rotTwist.Up * TwisterSpeed;
               // The rotation is multiplied in first, so the model spins about its own vertical
               // axis before being scaled and placed.
               newMatrix_ = rotTwist * newMatrix_;
            }

            newMatrix = (Matrix)newMatrix_;
        }

        public void load()
        {
            string twistColor = "twister";
            loadedModel_ = Game1.Instance.gameContent.Load<Model>(twistColor);
        }

        /// <summary>
        /// Draws only while visible. Device states are changed here and restored at the end, so the
        /// next draws get opaque blending, normal depth and counter-clockwise culling.
        /// </summary>
        public void draw()
        {
            if (bVisible == true)
            {
                Game1.Instance.device.BlendState = BlendState.AlphaBlend;
                Game1.Instance.device.DepthStencilState = DepthStencilState.DepthRead;

                // Absolute bone transforms are fetched on every draw, so each mesh is placed by
                // its parent bone combined with newMatrix.
                Matrix[] boneTransforms = new Matrix[loadedModel_.Bones.Count];
                loadedModel_.CopyAbsoluteBoneTransformsTo(boneTransforms);

                Game1.Instance.device.RasterizerState = RasterizerState.CullClockwise;

                foreach (ModelMesh mesh in loadedModel_.Meshes)
                {
                    Matrix worldMatrix = boneTransforms[mesh.ParentBone.Index] * newMatrix;

                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = worldMatrix;
                        effect.View = Game1.Instance.view;
                        effect.Projection = Game1.Instance.projection;
                        effect.EmissiveColor = new Vector3(0, 0, 0);
                        effect.DiffuseColor = new Vector3(.6f, .6f, .6f);
                        effect.AmbientLightColor = new Vector3(0, 0, 0);
                        effect.PreferPerPixelLighting = true;
                        effect.Alpha = alpha;
                    }


                    mesh.Draw();
                }

                // After drawing, the device targets bloom's scene render target again, so
                // Game1.Instance.bloom must exist whenever the twister is visible.
                Game1.Instance.device.SetRenderTargets(Game1.Instance.bloom.sceneRenderTarget);

                Game1.Instance.device.BlendState = BlendState.Opaque;
                Game1.Instance.device.DepthStencilState = DepthStencilState.Default;
                Game1.Instance.device.RasterizerState = RasterizerState.CullCounterClockwise;
            }
        }

    }

}
