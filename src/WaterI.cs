/*
 * The river: a wide water plane at Position whose texture drifts with time. SetAlluvion raises it
 * over the streets for the flood; SetRiver puts it back at the river level it had.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroRia
{
    public class WaterI : GameComponent
    {
        /// <summary>
        /// FloodLevel is in world units. Size is the half-width, so the plane spans -1000 to 1000
        /// on x and z.
        /// </summary>
        const float FloodLevel = 0.15f;
        const float Size = 1000f;

        public Vector3 Position;

        /// <summary>
        /// riverLevel is captured from Position.Y in Initialize, so Position must be set first.
        /// Until Initialize runs, SetRiver sets Y to 0.
        /// </summary>
        float riverLevel;
        float flow;
        BasicEffect effect;
        VertexPositionTexture[] vertices = new VertexPositionTexture[4];

        public WaterI(Game game, string name)
            : base(game)
        {
        }

        public override void Initialize()
        {
            riverLevel = Position.Y;
            base.Initialize();
        }

        public void SetAlluvion()
        {
            // Only the height changes; x and z stay where they were.
            Position.Y = FloodLevel;
        }

        public void SetRiver()
        {
            Position.Y = riverLevel;
        }

        public void update(GameTime gameTime)
        {
            // The texture offset grows by 0.02 per second, so it shifts one whole tile every 50
            // seconds.
            flow += (float)gameTime.ElapsedGameTime.TotalSeconds * 0.02f;
        }

        public void draw(GameTime gameTime)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            // The effect and water texture are created on the first draw and reused after that.
            if (effect == null)
            {
                effect = new BasicEffect(device);
                effect.TextureEnabled = true;
                effect.Texture = Game1.Instance.gameContent.Load<Texture2D>("water");
                // With the AlphaBlend state set below, an alpha of 0.8 lets a fifth of what lies
                // under the water show through.
                effect.Alpha = 0.8f;
            }

            // 2000 / 8 = 250 would mean 8-unit tiles, but tiles is 1000 / 8 = 125, so the texture
            // repeats 125 times across the 2000-unit plane and each tile is 16 units wide.
            float tiles = Size / 8;
            // flow is added to both u and v, so the texture drifts diagonally. The LinearWrap
            // sampler repeats it at any offset.
            vertices[0] = new VertexPositionTexture(new Vector3(-Size, 0, -Size), new Vector2(flow, flow));
            vertices[1] = new VertexPositionTexture(new Vector3(Size, 0, -Size), new Vector2(tiles + flow, flow));
            vertices[2] = new VertexPositionTexture(new Vector3(-Size, 0, Size), new Vector2(flow, tiles + flow));
            vertices[3] = new VertexPositionTexture(new Vector3(Size, 0, Size), new Vector2(tiles + flow, tiles + flow));

            // The plane is built at y = 0, and this translation puts it at Position, so Position.Y
            // is the water height.
            effect.World = Matrix.CreateTranslation(Position);
            effect.View = Game1.Instance.view;
            effect.Projection = Game1.Instance.projection;
            effect.DiffuseColor = Game1.Instance.AmbientLight;

            device.BlendState = BlendState.AlphaBlend;
            device.RasterizerState = RasterizerState.CullNone;
            device.SamplerStates[0] = SamplerState.LinearWrap;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Four vertices in strip order 0, 1, 2, 3 make the two triangles of the quad.
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
            }
            // Blend and culling go back to their defaults; the sampler state is left at
            // LinearWrap.
            device.BlendState = BlendState.Opaque;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
