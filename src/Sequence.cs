/*
 * One step of a cut scene: a view of the cut scene picture, given by the top-left point in picture
 * pixels and a zoom (the scale the picture is drawn at). MOVETO pans and zooms from the start view
 * to the end view; CROSSFADE fades from the end view into the target view; FADETOBLACK fades the
 * end view to black in its first half and the target view in from black in its second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroRia
{
    public class Sequence
    {
        public enum action { MOVETO, CROSSFADE, FADETOBLACK }

        Vector2 startPos, endPos, targetPos;
        float startZoom, endZoom, targetZoom;
        float duration;
        float elapsed;
        action kind;
        Texture2D texture;
        SpriteBatch spriteBatch;
        GraphicsDevice device;

        public Sequence(Vector2 startPos, float startZoom, Vector2 endPos, float endZoom, Vector2 targetPos, float targetZoom,
                        float duration, action kind, Texture2D texture, SpriteBatch spriteBatch, GraphicsDevice device)
        {
            this.startPos = startPos;
            this.startZoom = startZoom;
            this.endPos = endPos;
            this.endZoom = endZoom;
            this.targetPos = targetPos;
            this.targetZoom = targetZoom;
            this.duration = duration;
            this.kind = kind;
            this.texture = texture;
            this.spriteBatch = spriteBatch;
            this.device = device;
        }

        /// <summary>
        /// Advances the step by deltaTime milliseconds and draws it; false once it has run its
        /// duration, and then it draws nothing.
        /// </summary>
        public bool update(float deltaTime)
        {
            if (elapsed >= duration)
            {
                return false;
            }
            elapsed += deltaTime;
            float t = MathHelper.Clamp(elapsed / duration, 0, 1);

            device.Clear(Color.Black);
            spriteBatch.Begin();
            switch (kind)
            {
                case action.MOVETO:
                    DrawView(Vector2.Lerp(startPos, endPos, t), MathHelper.Lerp(startZoom, endZoom, t), 1);
                    break;
                case action.CROSSFADE:
                    DrawView(endPos, endZoom, 1 - t);
                    DrawView(targetPos, targetZoom, t);
                    break;
                case action.FADETOBLACK:
                    if (t < 0.5f)
                        DrawView(endPos, endZoom, 1 - t * 2);
                    else
                        DrawView(targetPos, targetZoom, t * 2 - 1);
                    break;
            }
            spriteBatch.End();
            return true;
        }

        void DrawView(Vector2 position, float zoom, float alpha)
        {
            spriteBatch.Draw(texture, -position * zoom, null, Color.White * alpha, 0, Vector2.Zero, zoom, SpriteEffects.None, 0);
        }
    }
}
