/*
 * Stand-in for the KiloWatt scene interfaces and draw settings (outside code, not to be had).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace KiloWatt.Animation.Graphics
{
    /// <summary>
    /// What a frame is drawn with: device, fog, lights and camera.
    /// </summary>
    public class DrawDetails
    {
        public GraphicsDevice dev;
        public Vector4 fogColor;
        public float fogHeight;
        public float fogDistance;
        public float fogDepth;
        public Vector4 lightAmbient;
        public Vector4 lightDiffuse;
        public Vector3 lightDir;
        public Matrix viewInv;
        public Matrix viewProj;
        public Matrix world;
    }

    public interface ISceneRenderable
    {
        void ScenePrepare(DrawDetails dd);
        bool SceneDraw(DrawDetails dd, int technique);
        void SceneDrawTransparent(DrawDetails dd, int technique);
    }

    public interface ISceneTexture
    {
    }

    /// <summary>
    /// What models attach to.
    /// </summary>
    public interface IScene
    {
        void AddRenderable(ISceneRenderable sr);
    }
}
