/*
 * The sky: a textured cube centred on the camera, drawn first and without depth so that the whole
 * world draws over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroRia
{
    public class SkyBox
    {
        BasicEffect effect;
        VertexPositionTexture[] vertices;

        public void SkyBoxLoad()
        {
            // This must run before SkyBoxDraw, which uses the effect and vertices it sets up.
            GraphicsDevice device = Game1.Instance.GraphicsDevice;
            effect = new BasicEffect(device);
            effect.TextureEnabled = true;
            effect.Texture = Game1.Instance.gameContent.Load<Texture2D>("skybox");

            // Two triangles for each of the six faces of a unit cube.
            Vector3[] c = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                // Bits 0, 1 and 2 of i choose the sign of x, y and z; for example, i = 5 (binary
                // 101) gives (1, -1, 1).
                c[i] = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1);
            }
            // Four corner indices per face. The first face, 0 1 3 2, has bit 2 clear in every
            // index, so it is the z = -1 face.
            int[] faces = { 0, 1, 3, 2, 4, 6, 7, 5, 0, 4, 5, 1, 2, 3, 7, 6, 0, 2, 6, 4, 1, 5, 7, 3 };
            vertices = new VertexPositionTexture[36];
            for (int f = 0; f < 6; f++)
            {
                int[] q = { faces[f * 4], faces[f * 4 + 1], faces[f * 4 + 2], faces[f * 4 + 3] };
                // Each face gets the same corner-to-texture mapping, so the whole texture covers
                // every face.
                Vector2[] uv = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
                // Each quad is split into triangles 0-1-2 and 0-2-3.
                int[] tri = { 0, 1, 2, 0, 2, 3 };
                for (int k = 0; k < 6; k++)
                {
                    vertices[f * 6 + k] = new VertexPositionTexture(c[q[tri[k]]], uv[tri[k]]);
                }
            }
        }

        public void SkyBoxDraw(Matrix view, Matrix projection)
        {
            GraphicsDevice device = Game1.Instance.GraphicsDevice;
            // The camera position is the translation of the inverted view matrix.
            Vector3 eye = Matrix.Invert(view).Translation;

            // With no depth test or depth write, anything drawn afterwards covers the sky, so it
            // must be drawn before the world.
            device.DepthStencilState = DepthStencilState.None;
            // With culling off, the faces show from inside the cube whatever their winding.
            device.RasterizerState = RasterizerState.CullNone;
            device.BlendState = BlendState.Opaque;
            // Clamping keeps samples at face edges from wrapping to the opposite side of the
            // texture.
            device.SamplerStates[0] = SamplerState.LinearClamp;

            // The cube is scaled to 200 units across and then centred on the eye, so it moves with
            // the camera and the viewer never reaches its walls.
            effect.World = Matrix.CreateScale(100) * Matrix.CreateTranslation(eye);
            effect.View = view;
            effect.Projection = projection;
            // The sky is tinted by the same ambient light as the water.
            effect.DiffuseColor = Game1.Instance.AmbientLight;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The 36 vertices make 12 triangles, two for each face.
                device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, 12);
            }

            // Depth and culling go back to their defaults; the blend and sampler states set above
            // are left as they are.
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
