/*
 * Builds a collision model: the model keeps its BasicEffect meshes, and its Tag holds a dictionary
 * with "Vertices", every triangle's three corners in world space, and "Normals", one per triangle:
 * the mean of its corners' normals, in world space, as CollisionSystem reads them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace DraroRia.Pipeline
{
    [ContentProcessor(DisplayName = "Triangle Picking Processor")]
    public class TrianglePickingProcessor : ModelProcessor
    {
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            // The lists run in step: normals[n] belongs to the triangle at vertices[3n], [3n+1]
            // and [3n+2].
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            // The triangles are read from the input node tree before base.Process builds the
            // model.
            FindTriangles(input, vertices, normals);

            ModelContent model = base.Process(input, context);
            // Any Tag the model had is replaced, and readers find the arrays by these two key
            // strings.
            model.Tag = new Dictionary<string, object>
            {
                ["Vertices"] = vertices.ToArray(),
                ["Normals"] = normals.ToArray()
            };
            return model;
        }

        static void FindTriangles(NodeContent node, List<Vector3> vertices, List<Vector3> normals)
        {
            MeshContent mesh = node as MeshContent;
            if (mesh != null)
            {
                // AbsoluteTransform includes every parent node's transform, which puts the points
                // in the model's world space.
                Matrix transform = mesh.AbsoluteTransform;
                foreach (GeometryContent geometry in mesh.Geometry)
                {
                    // The normal channel is indexed the same way as Positions, so one index reads
                    // both.
                    var meshNormals = geometry.Vertices.Channels.Get<Vector3>(VertexChannelNames.Normal());
                    // It steps one triangle at a time and ignores one or two leftover indices; for
                    // example, 7 indices give triangles at 0 and 3.
                    for (int i = 0; i + 2 < geometry.Indices.Count; i += 3)
                    {
                        Vector3 normal = Vector3.Zero;
                        for (int k = 0; k < 3; k++)
                        {
                            int index = geometry.Indices[i + k];
                            vertices.Add(Vector3.Transform(geometry.Vertices.Positions[index], transform));
                            // The three normals are summed, not divided by three; the normalize
                            // below gives the same direction as their mean.
                            normal += meshNormals[index];
                        }
                        // TransformNormal leaves out the translation, so only rotation and scale
                        // act on the normal.
                        normals.Add(Vector3.Normalize(Vector3.TransformNormal(normal, transform)));
                    }
                }
            }

            // Children are searched depth first whether or not this node was a mesh, so meshes
            // under plain nodes or bones are found too.
            foreach (NodeContent child in node.Children)
                FindTriangles(child, vertices, normals);
        }
    }
}
