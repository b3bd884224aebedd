/*
 * Renders the translucent layers of the scene from shared state on Game1.Instance. These are a
 * city model squashed onto a ground plane as a dark shadow, the tree model with its own fog and
 * light settings, and a glow mesh on every car when ambient light is low. It also draws named
 * marker meshes from GlowList, which appear only within 100 units of the camera. Each public
 * method sets its own blend and depth states before drawing. DrawFacingObjects sends each marker
 * through DrawAlphaMesh, which draws it in two passes, and it also updates the slot-machine flag
 * and explosion timer in GlobalVariables.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using KiloWatt.Animation;

namespace DraroRia
{
    class TranspObjectsUtils
    {
        public static void DrawShadowCity(Model model)
        {
            // The plane passes through three points at height 0.329, so it is horizontal just
            // above the ground. Its normal comes from the order of the points and decides which
            // side CreateShadow treats as the receiving face.
            Matrix tr = Matrix.Identity * Matrix.CreateTranslation(new Vector3(0.000f, 0.329f, 0.000f));
            Game1.Instance.wallPlane = new Plane(new Vector3(-500.0f, tr.Translation.Y, 0.0f), new Vector3(0.0f, tr.Translation.Y, -500.0f), new Vector3(500.0f, tr.Translation.Y, 500.0f)); //attention : l'ordre de plane est important : A-clockwise
            // CreateShadow squashes any geometry onto wallPlane along lightDirection. Every mesh
            // below is multiplied by this matrix after its bone transform, so the model is drawn
            // flat on the plane.
            Matrix wallTransform = Matrix.Identity * Matrix.CreateShadow(Game1.Instance.lightDirection, Game1.Instance.wallPlane);

            // Blending with read-only depth lets the flat shadow darken what is already drawn
            // without hiding anything drawn after it.
            Game1.Instance.device.BlendState = BlendState.AlphaBlend;
            Game1.Instance.device.DepthStencilState = DepthStencilState.DepthRead;

            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            Game1.Instance.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;

            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix world = transforms[mesh.ParentBone.Index] * wallTransform;

                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = world;
                    effect.View = Game1.Instance.view;
                    effect.Projection = Game1.Instance.projection;
                    // Black colours with alpha 0.25 turn each mesh into a quarter-strength
                    // darkening. With no depth writes, places where projected triangles overlap
                    // are blended more than once and come out darker.
                    effect.EmissiveColor = new Vector3(0, 0, 0);
                    effect.DiffuseColor = new Vector3(0, 0, 0);
                    effect.AmbientLightColor = new Vector3(0, 0, 0);
                    effect.PreferPerPixelLighting = true;
                    effect.Alpha = 0.25f;
                }
                mesh.Draw();
            }
            // Binds the bloom scene target so the drawing that follows goes there.
            Game1.Instance.GraphicsDevice.SetRenderTargets(Game1.Instance.bloom.sceneRenderTarget);

            Game1.Instance.device.BlendState = BlendState.Opaque;
            Game1.Instance.device.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Fills drawDetails_ with the tree fog and lighting, then asks treeModel to prepare and
        /// draw. The transparent part is drawn only when SceneDraw returns true. Fog distance is
        /// raised to 3320 for the trees and set to 320 at the end, so later users of drawDetails_
        /// see 320.
        /// </summary>
        public static void DrawTrees()
        {
            Game1.Instance.device.BlendState = BlendState.NonPremultiplied;
            Game1.Instance.device.DepthStencilState = DepthStencilState.DepthRead;

            Game1.Instance.drawDetails_.fogColor = new Vector4(0.1f, 0.1f, 0.1f, 0.50f);
            Game1.Instance.drawDetails_.fogHeight = 0;
            Game1.Instance.drawDetails_.fogDistance = 3320;
            Game1.Instance.drawDetails_.fogDepth = -1000;

            Game1.Instance.drawDetails_.lightAmbient = new Vector4(Game1.Instance.AmbientLight.X, Game1.Instance.AmbientLight.Y, Game1.Instance.AmbientLight.Z, 1);
            Game1.Instance.drawDetails_.lightDiffuse = new Vector4(Game1.Instance.DiffuseLight.X, Game1.Instance.DiffuseLight.Y, Game1.Instance.DiffuseLight.Z, 0);
            // The light direction is fixed to the +Y axis, whatever Game1.Instance.lightDirection
            // holds.
            Game1.Instance.drawDetails_.lightDir = new Vector3(0, 1, 0);

            Game1.Instance.treeModel.ScenePrepare(Game1.Instance.drawDetails_);
            if (Game1.Instance.treeModel.SceneDraw(Game1.Instance.drawDetails_, 0))
            {
                Game1.Instance.treeModel.SceneDrawTransparent(Game1.Instance.drawDetails_, 0);
            }

            // Unlike the other methods, this one leaves non-premultiplied blending and read-only
            // depth in place for the caller.
            Game1.Instance.device.BlendState = BlendState.NonPremultiplied;
            Game1.Instance.device.DepthStencilState = DepthStencilState.DepthRead;

            Game1.Instance.drawDetails_.fogDistance = 320;
        }

        /// <summary>
        /// Draws the shared CarLights model once per car in newCarList, at that car's transform, as
        /// a faint white glow that appears only in the dark.
        /// </summary>
        public static void DrawCarLights()
        {
            Game1.Instance.device.BlendState = BlendState.AlphaBlend;
            Game1.Instance.device.DepthStencilState = DepthStencilState.DepthRead;

            Game1.Instance.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;

            for (int c = 0; c < Game1.Instance.newCarList.Count; c++)
            {

                // A red ambient level of 0.5 or more counts as daylight, and the loop ends at once
                // without drawing any glow.
                if (Game1.Instance.AmbientLight.X >= 0.500f)
                {
                    break;
                }
                Matrix[] transforms = new Matrix[Game1.Instance.CarLights.Bones.Count];
                Game1.Instance.CarLights.CopyAbsoluteBoneTransformsTo(transforms);

                foreach (ModelMesh mesh in Game1.Instance.CarLights.Meshes)
                {
                    // The light mesh is posed by its own bone transform and then by the car's
                    // CAR_loadedModel_.Transform, so one model serves every car.
                    Matrix world = transforms[mesh.ParentBone.Index] * Game1.Instance.newCarList[c].CAR_loadedModel_.Transform;

                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = world;
                        effect.View = Game1.Instance.view;
                        effect.Projection = Game1.Instance.projection;
                        effect.EmissiveColor = new Vector3(1, 1, 1);
                        effect.DiffuseColor = new Vector3(1, 1, 1);
                        effect.AmbientLightColor = new Vector3(1, 1, 1);
                        effect.PreferPerPixelLighting = true;
                        // The glow fades as the ambient level rises: ambient 0 gives alpha 0.05,
                        // 0.2 gives 0.03, and 0.49 gives 0.001.
                        effect.Alpha = 0.050f - Game1.Instance.AmbientLight.X / 10.0f;
                    }
                    mesh.Draw();
                }
            }
            Game1.Instance.GraphicsDevice.SetRenderTargets(Game1.Instance.bloom.sceneRenderTarget);

            Game1.Instance.device.BlendState = BlendState.Opaque;
            Game1.Instance.device.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Draws each named mesh of GlowList as a marker when its target lies within 100 units of
        /// the camera, taking positions from mission, NPC, food-shop and explosion state. It must
        /// run every frame, because bSlotmachAvailable is cleared at the start and is only set
        /// again here.
        /// </summary>
        public static void DrawFacingObjects(Matrix view_, Matrix projection_, GameTime gameTime)
        {
            // Scaled game time drives the WindTime parameter, so markers animate at a third of
            // real seconds.
            float time = (float)gameTime.TotalGameTime.TotalSeconds * 0.333f;
            bool bFirstTimeMissionEnded = false;
            bool bFirstTimeSlotMachineAppear = false;

            GlobalVariables.bSlotmachAvailable = false;
            // Inverting Game1.Instance.view, not the view_ argument, gives the camera's world
            // matrix. Its Translation is the camera position used by every distance test below.
            Game1.Instance.CameraPos = Matrix.Invert(Game1.Instance.view);
            
            foreach(var mesh in Game1.Instance.GlowList.Meshes)
            {
                if (mesh.Name == "Billboards")
                {
                    float distance = 1000.0f;
                    Vector3 v1 = mesh.BoundingSphere.Center;
                    Vector3 v2 = Game1.Instance.CameraPos.Translation;
                    Vector3.Distance(ref v1, ref v2, out distance);
                    
                    // Billboards show only at night, using the same 0.5 ambient threshold as the
                    // car lights.
                    if(distance < 100.0f && Game1.Instance.AmbientLight.X < 0.500f)
                         DrawAlphaMesh(mesh, view_, projection_, time, Vector3.Zero);
                }
                else if (mesh.Name == "Arrows")
                {
                    // The guard makes the mission-point loop run at most once per call, even if
                    // several meshes are named Arrows.
                    if (Game1.Instance.mission.bActive && !bFirstTimeMissionEnded)
                    {
                        bFirstTimeMissionEnded = true;

                        for (int c = 0; c < Game1.Instance.mission.missionPoints.Count; c++)
                        {
                            if (!Game1.Instance.mission.missionPointsDone[c])
                            {
                                float distance = 1000.0f;
                                Vector3 v1 = Game1.Instance.mission.missionPoints[c];
                                Vector3 v2 = Game1.Instance.CameraPos.Translation;
                                Vector3.Distance(ref v1, ref v2, out distance);
                        
                                // An arrow is drawn at each unfinished point in range. The
                                // position passed is the offset from the mesh's own
                                // bounding-sphere centre to that point.
                                if(distance < 100.0f)
                                     DrawAlphaMesh(mesh, view_, projection_, time, Game1.Instance.mission.missionPoints[c] - mesh.BoundingSphere.Center);
                            }
                        }
                    }
                }
                else if (mesh.Name == "Slotmach")
                {
                    if (!GlobalVariables.bSlotmachAvailable && !Game1.Instance.mission.bActive)
                    {
                        float distance = 1000.0f;
                        Vector3 v1 = mesh.BoundingSphere.Center;
                        Vector3 v2 = Game1.Instance.CameraPos.Translation;
                        Vector3.Distance(ref v1, ref v2, out distance);

                        if (distance < 100.0f)
                            DrawAlphaMesh(mesh, view_, projection_, time, Vector3.Zero);

                        // Standing within 2.5 units, for example at 2.0, marks the slot machine
                        // usable for this frame only.
                        if (distance < 2.5f && !bFirstTimeSlotMachineAppear)
                        {
                            GlobalVariables.bSlotmachAvailable = true;
                            bFirstTimeSlotMachineAppear = true;
                        }
                    }
                }
                else if (mesh.Name == "FinalFlag")
                {
                    if (Game1.Instance.mission.bGoBackToStart && Game1.Instance.mission.bActive)
                    {
                        float distance = 1000.0f;
                        Vector3 v1 = Game1.Instance.mission.missionStartPoint;
                        Vector3 v2 = Game1.Instance.CameraPos.Translation;
                        Vector3.Distance(ref v1, ref v2, out distance);

                        if (distance < 100.0f)
                        {
                            v1.Y = 0.0f;
                            DrawAlphaMesh(mesh, view_, projection_, time, v1);
                        }
                    }
                }
                else if (mesh.Name == "Burger")
                {
                    if (!Game1.Instance.mission.bActive && !Game1.Instance.mission.bFoodEaten)
                    {
                        float distance = 1000.0f;
                        Vector3 v1 = Vector3.Zero;
                        Vector3 v2 = Game1.Instance.CameraPos.Translation;

                        for (int c = 0; c < Game1.Instance.mission.posFoodShops.Length; c++)
                        {
                            v1 = Game1.Instance.mission.posFoodShops[c];
                            Vector3.Distance(ref v1, ref v2, out distance);

                            if (distance < 100.0f)
                            {
                                // Each nearby food shop gets a burger at height 0.239, whatever
                                // the shop's own Y.
                                v1.Y = 0.239f;
                                DrawAlphaMesh(mesh, view_, projection_, time, v1);
                            }
                        }
                    }
                }
                else if (mesh.Name == "Balloon")
                {
                    if (!Game1.Instance.mission.bActive && !Game1.Instance.mission.bFightStarted)
                    {
                        float distance = 1000.0f;
                        Vector3 v1 = Vector3.Zero;
                        Vector3 v2 = Game1.Instance.CameraPos.Translation;

                        for (int c = 0; c < Game1.Instance.newNpcList.Count; c++)
                        {
                            v1 = Game1.Instance.newNpcList[c].NPC_loadedModel_.Transform.Translation;
                            Vector3.Distance(ref v1, ref v2, out distance);

                            if (distance < 100.0f)
                            {
                                // Balloons float at a fixed height of 2.1 over every NPC in range
                                // while no mission or fight is on.
                                v1.Y = 2.100f;
                                DrawAlphaMesh(mesh, view_, projection_, time, v1);
                            }
                        }
                    }
                }
                else if (mesh.Name == "Boom")
                {
                    if (GlobalVariables.bBoomOn)
                    {
                        // The timer grows by each frame's elapsed milliseconds only while this
                        // mesh is processed. At about 16 ms per frame, the explosion lasts roughly
                        // 157 frames before the 2500 ms limit switches it off.
                        GlobalVariables.BoomTimer += gameTime.ElapsedGameTime.Milliseconds;

                        float distance = 1000.0f;
                        Vector3 v1 = GlobalVariables.BoomPos;
                        Vector3 v2 = Game1.Instance.CameraPos.Translation;
                        Vector3.Distance(ref v1, ref v2, out distance);

                        if (distance < 100.0f)
                            DrawAlphaMesh(mesh, view_, projection_, time, v1);

                        if (GlobalVariables.BoomTimer > 2500.0f)
                        {
                            GlobalVariables.BoomTimer = 0.0f;
                            GlobalVariables.bBoomOn = false;
                        }
                    }
                }
            }

            // Puts back opaque blending, depth writes and counter-clockwise culling, which
            // DrawAlphaMesh leaves changed.
            Game1.Instance.device.BlendState = BlendState.Opaque;
            Game1.Instance.device.DepthStencilState = DepthStencilState.Default;
            Game1.Instance.device.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// Every effect on the mesh must expose NewPosition, View, Projection, LightDirection,
        /// WindTime and AlphaTestDirection. The mesh is drawn twice: first opaque with depth writes
        /// and AlphaTestDirection 1, then blended with read-only depth and AlphaTestDirection -1.
        /// This lets the shader split pixels between a solid pass and a soft-edged pass.
        /// </summary>
        private static void DrawAlphaMesh(ModelMesh mesh, Matrix view_, Matrix projection_, float time, Vector3 position)
        {
            foreach (Effect effect in mesh.Effects)
            {
                effect.Parameters["NewPosition"].SetValue(position);

                effect.Parameters["View"].SetValue(view_);
                effect.Parameters["Projection"].SetValue(projection_);
                effect.Parameters["LightDirection"].SetValue(Game1.Instance.lightDirection);
                effect.Parameters["WindTime"].SetValue(time);
                effect.Parameters["AlphaTestDirection"].SetValue(1f);
            }

            Game1.Instance.device.BlendState = BlendState.Opaque;
            Game1.Instance.device.DepthStencilState = DepthStencilState.Default;
            Game1.Instance.device.RasterizerState = RasterizerState.CullNone;
            Game1.Instance.device.SamplerStates[0] = SamplerState.LinearClamp;
            
            mesh.Draw();

            foreach (Effect effect in mesh.Effects)
            {
                effect.Parameters["AlphaTestDirection"].SetValue(-1f);
            }

            // The second pass writes no depth, so its blended pixels never hide one another or
            // markers drawn later.
            Game1.Instance.device.BlendState = BlendState.NonPremultiplied;
            Game1.Instance.device.DepthStencilState = DepthStencilState.DepthRead;
            mesh.Draw();
        }
    }
}
