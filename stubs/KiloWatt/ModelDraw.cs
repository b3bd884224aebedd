/*
 * Stand-in for the KiloWatt model renderer (outside code, not to be had): it draws a model's
 * meshes at Transform with the lights and fog of a DrawDetails, without skinning. BasicEffect
 * meshes are lit by the effect; other effects get the same values through their parameters World,
 * ViewProj, LightAmbient, LightDiffuse, LightDir, FogColor and FogDistance where they have them.
 * A model whose ambient alpha is below 1 is drawn in the transparent pass only.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using KiloWatt.Animation.Graphics;

namespace KiloWatt.Animation.Animation
{
    public class ModelDraw : ISceneRenderable
    {
        readonly Matrix[] bones;
        readonly BoundingSphere modelBounds;

        public ModelDraw(Model model, string name)
        {
            Model = model;
            Name = name;
            Transform = Matrix.Identity;
            bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);

            bool first = true;
            foreach (ModelMesh mesh in model.Meshes)
            {
                BoundingSphere s = mesh.BoundingSphere.Transform(bones[mesh.ParentBone.Index]);
                modelBounds = first ? s : BoundingSphere.CreateMerged(modelBounds, s);
                first = false;
            }
        }

        public Model Model { get; private set; }

        public string Name { get; private set; }

        public AnimationBlender CurrentAnimation { get; set; }

        public Matrix Transform { get; set; }

        /// <summary>
        /// The model's bounds in its own space.
        /// </summary>
        public BoundingSphere Bounds
        {
            get { return modelBounds; }
        }

        public void Attach(IScene scene)
        {
            scene.AddRenderable(this);
        }

        public void ScenePrepare(DrawDetails dd)
        {
            Model.CopyAbsoluteBoneTransformsTo(bones);
        }

        /// <summary>
        /// Draws the opaque model; false when it is out of view, so no transparent pass follows.
        /// </summary>
        public bool SceneDraw(DrawDetails dd, int technique)
        {
            if (!new BoundingFrustum(dd.viewProj).Intersects(modelBounds.Transform(Transform)))
            {
                return false;
            }
            if (dd.lightAmbient.W >= 1)
            {
                Draw(dd, BlendState.Opaque);
            }
            return true;
        }

        public void SceneDrawTransparent(DrawDetails dd, int technique)
        {
            if (dd.lightAmbient.W < 1)
            {
                Draw(dd, BlendState.AlphaBlend);
            }
        }

        void Draw(DrawDetails dd, BlendState blend)
        {
            GraphicsDevice device = dd.dev;
            device.BlendState = blend;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullNone;

            Matrix view = Matrix.Invert(dd.viewInv);
            Matrix projection = dd.viewInv * dd.viewProj;

            foreach (ModelMesh mesh in Model.Meshes)
            {
                Matrix world = bones[mesh.ParentBone.Index] * Transform;
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect basic = effect as BasicEffect;
                    if (basic != null)
                    {
                        basic.World = world;
                        basic.View = view;
                        basic.Projection = projection;
                        basic.LightingEnabled = true;
                        basic.AmbientLightColor = new Vector3(dd.lightAmbient.X, dd.lightAmbient.Y, dd.lightAmbient.Z);
                        basic.DirectionalLight0.Enabled = true;
                        basic.DirectionalLight0.Direction = -dd.lightDir;
                        basic.DirectionalLight0.DiffuseColor = new Vector3(dd.lightDiffuse.X, dd.lightDiffuse.Y, dd.lightDiffuse.Z);
                        basic.DirectionalLight0.SpecularColor = Vector3.Zero;
                        basic.SpecularColor = Vector3.Zero;
                        basic.Alpha = dd.lightAmbient.W;
                        basic.FogEnabled = true;
                        basic.FogColor = new Vector3(dd.fogColor.X, dd.fogColor.Y, dd.fogColor.Z);
                        basic.FogStart = dd.fogDistance / 2;
                        basic.FogEnd = dd.fogDistance;
                    }
                    else
                    {
                        effect.Parameters["World"]?.SetValue(world);
                        effect.Parameters["ViewProj"]?.SetValue(dd.viewProj);
                        effect.Parameters["LightAmbient"]?.SetValue(dd.lightAmbient);
                        effect.Parameters["LightDiffuse"]?.SetValue(dd.lightDiffuse);
                        effect.Parameters["LightDir"]?.SetValue(dd.lightDir);
                        effect.Parameters["FogColor"]?.SetValue(dd.fogColor);
                        effect.Parameters["FogDistance"]?.SetValue(dd.fogDistance);
                    }
                }
                mesh.Draw();
            }
        }
    }
}
