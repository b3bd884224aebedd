/*
 * Stand-in for the bloom post-process (outside sample code and a renderer). It owns the render
 * target that the game draws its scene into and, when that scene has been drawn this frame, puts it
 * on the back buffer as it is: no bloom passes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroRia
{
    public class BloomSettings
    {
        public static BloomSettings[] PresetSettings = { new BloomSettings(), new BloomSettings(), new BloomSettings(), new BloomSettings(), new BloomSettings() };
    }

    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings Settings { get; set; }

        public RenderTarget2D sceneRenderTarget;

        SpriteBatch spriteBatch;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            sceneRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
                                                   pp.BackBufferFormat, pp.DepthStencilFormat);
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        public override void Draw(GameTime gameTime)
        {
            RenderTargetBinding[] bound = GraphicsDevice.GetRenderTargets();
            if (bound.Length == 0 || bound[0].RenderTarget != sceneRenderTarget)
            {
                return;
            }

            GraphicsDevice.SetRenderTarget(null);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            spriteBatch.Draw(sceneRenderTarget, GraphicsDevice.Viewport.Bounds, Color.White);
            spriteBatch.End();
        }
    }
}
