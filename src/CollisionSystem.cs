#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace DraroRia
{
    public class CollisionSystem
    {

        /// <summary>
        /// Shared scratch state of Coll_Test; concurrent callers would overwrite each other's
        /// values.
        /// </summary>
        public static Vector3 l2 = Vector3.Zero;
        public static Vector3 pa1 = Vector3.Zero, pa2 = Vector3.Zero, pa3 = Vector3.Zero;
        public static double D = 0, denom = 0, a0 = 0, a1 = 0, a2 = 0, a3 = 0, mu = 0, total = 0;
        public static bool bOnFloor = false;
        static float ray = 0.7f;





        public static void chekCollision(Model cModel, bool isFloor, Matrix pMatrix, ref Vector2 result)
        {

                // The library we use is slightly unusual in that we need to get the vertex data
                // from a Dictionary stored in the model's Tag. This will be set up for you if you
                // built the model using the TrianglePickingProcessor.
                Dictionary<string, object> ModelData = (Dictionary<string, object>)cModel.Tag;
                if (ModelData == null)
                {
                    throw new InvalidOperationException("Model.Tag is not set correctly. " +
                        "Make sure your model was built using the custom TrianglePickingProcessor.");
                }

                // Retrieve the vertices and normals from the Tag
                Vector3[] allVertices = (Vector3[])ModelData["Vertices"];
                Vector3[] allNormals = (Vector3[])ModelData["Normals"];


                bool bFloorFound = false;
                
                float distanceC = 0;
                Vector3 v4 = Vector3.Zero;
                int count = 0;

                Vector3 rayLift = new Vector3(0, 0.8f, 0);
                // Raises the test point 0.8 units so the wall ray passes above floor-level
                // geometry; pMatrix is a copy, so the caller's matrix is unchanged.
                pMatrix.Translation += rayLift;
                // Enumerate each triangle in the model
                for (int i = 0; i < allVertices.Length; i += 3)
                {

                    // Perform a Ray to Triangle test. If this is NOT the floor, we also need to
                    // make sure the triangle normal is as we expect it to be (otherwise we
                    // we might get false positives if we are able to see the world from below)
                    if (Coll_Test(allNormals[count], allVertices[i], allVertices[i + 1], allVertices[i + 2], pMatrix, isFloor, ref distanceC, v4))
                    {
                        if (!isFloor)
                        {
                            // It isn't the floor, so scoot the position away from the wall gently, to
                            // prevent it from assuming new positions that collide.
                            //
                            // The amount that the position is moved is based upon the
                            // distance we travelled along the triangle normal.
                            distanceC = Math.Abs(distanceC);
                            // Pushes back along the wall normal by 2*ray minus that distance; for
                            // example a distance of 0.4 gives a push of 1.4 - 0.4 = 1.0 normal
                            // lengths. The normal's Z goes into result.Y because result is a
                            // ground-plane X/Z offset.
                            result.X -= allNormals[count].X * (2 * ray - distanceC);
                            result.Y -= allNormals[count].Z * (2 * ray - distanceC);
                        }
                        else
                        {
                            bFloorFound = true;
                            break;
                        }

                    }
                    // Normals are stored one per triangle, so this index advances once for every
                    // three vertices.
                    count++;
                }

                if (!bFloorFound)
                {
                    // Nothing under the position was found, so the vertical slope is reset; a hit
                    // sets it inside Coll_Test instead.
                    if (isFloor) GlobalVariables.Vertical_slope = 0;
                }
        }











        // This function performs the Ray to Triangle intersection test
        public static bool Coll_Test(Vector3 inputNv, Vector3 p1, Vector3 p2, Vector3 p3, Matrix pMatrix, bool floor, ref float distanceC, Vector3 P)
        {
            Vector3 cPos = pMatrix.Translation;
            if (floor)
            {
                // Only X and Z enter the floor test, so this fixed height affects nothing below.
                cPos.Y = 0.239f;
                // Create two edges of the triangle
                Vector2 Edge1 = new Vector2(p3.X - p1.X, p3.Z - p1.Z);
                Vector2 Edge2 = new Vector2(p2.X - p1.X, p2.Z - p1.Z);
                Vector2 ppos = new Vector2(cPos.X - p1.X, cPos.Z - p1.Z);


                // Figure out where that intersection happened
                float a = Vector2.Dot(Edge1, Edge1);
                float b = Vector2.Dot(Edge1, Edge2);
                float c = Vector2.Dot(Edge1, ppos);

                float d = Vector2.Dot(Edge2, Edge2);
                float e = Vector2.Dot(Edge2, ppos);


                // A triangle whose edges are parallel in X/Z (zero area seen from above) makes
                // this divide by zero, and the lambda comparisons then fail or give NaN, so it
                // never counts as floor.
                float denom = 1.0f / ((a * d) - (b * b));
                float lambda1 = (d * c - b * e) * denom;
                float lambda2 = (a * e - b * c) * denom;

                // See if that point is within the triangle
                if ((lambda1 >= 0.0f) && (lambda2 >= 0.0f) && (lambda1 + lambda2 < 1.0f))
                {
                    bOnFloor = true;
                    GlobalVariables.Vertical_slope = 0.239f;
                }
                else
                {
                    bOnFloor = false;
                }



                return bOnFloor;
            }
            else
            {
                Vector3 direction = pMatrix.Forward;
                direction.Normalize();
                // Skips walls whose normal points with the facing direction, so only walls the
                // character is turned toward push back.
                if (Vector3.Dot(direction, inputNv) > 0.2f)
                {

                    return false;
                }





                D = Vector3.Dot(Vector3.Negate(inputNv), p1);



                // The test segment runs from ray behind to ray in front of the position along the
                // wall normal, so it is 2*ray (1.4) long and only walls within 0.7 units are
                // found.
                Vector3 m_direction = Vector3.Multiply(inputNv, ray);
                l2.X = (cPos.X - m_direction.X);
                l2.Y = cPos.Y;
                l2.Z = (cPos.Z - m_direction.Z);
                cPos.X = (cPos.X + m_direction.X);
                cPos.Z = (cPos.Z + m_direction.Z);

                denom = Vector3.Dot(inputNv, Vector3.Subtract(l2, cPos));
                if (denom == 0)
                {
                    return false;
                }

                // mu is the fraction along the segment from cPos to l2 where it crosses the wall
                // plane; outside 0..1 the plane is beyond the segment's ends.
                mu = -(D + Vector3.Dot(inputNv, cPos)) / denom;

                if ((mu > 1) || (mu < 0))
                {
                    return false;
                }

                P.X = cPos.X + (float)mu * (l2.X - cPos.X);
                P.Y = cPos.Y + (float)mu * (l2.Y - cPos.Y);
                P.Z = cPos.Z + (float)mu * (l2.Z - cPos.Z);




                pa1 = Vector3.Normalize(Vector3.Subtract(p1, P));
                pa2 = Vector3.Normalize(Vector3.Subtract(p2, P));
                pa3 = Vector3.Normalize(Vector3.Subtract(p3, P));

                a1 = Vector3.Dot(pa1, pa2);
                a2 = Vector3.Dot(pa2, pa3);
                a3 = Vector3.Dot(pa3, pa1);
                total = Math.Acos(a1) + Math.Acos(a2) + Math.Acos(a3);
                // Acos of a dot product that rounding pushed just past 1 or -1 yields NaN, so the
                // hit is dropped rather than compared.
                if (double.IsNaN(total))
                {
                    return false;
                }
                // Accept only when the angles from P to the three corners add up to a full turn
                // (about 6.283 radians, 2*pi); a point outside the triangle gives a smaller sum,
                // so the narrow band also absorbs float rounding.
                if (Math.Abs(total) > 6.284f || Math.Abs(total) < 6.282f)
                {
                    return false;
                }

                // Signed distance of the unshifted position from the wall plane, measured in X and
                // Z only and offset by ray; chekCollision uses its absolute value to size the
                // push.
                distanceC = -(float)(inputNv.X * pMatrix.Translation.X + inputNv.Z * pMatrix.Translation.Z + D - ray);




                return true;
            }
        }

        public static bool bSphereTest(Matrix obj1, ref Matrix playerP, float radius1, float radius2)
        {
            // input the sum of the two radii of the collision spheres  
            float sumOfRadii = radius1 + radius2;
            float distance = 0;
            Vector3 v1 = playerP.Translation;

            Vector3 v2 = obj1.Translation;

            // find the distance between the spheres  

            Vector3.Distance(ref v1, ref v2, out distance);

            // 如果被测实体与场景实体间的距离小于他们半径之和则测试通过.
            if (distance <= sumOfRadii)
            {

                Vector2 tempP = new Vector2(v1.X - obj1.Translation.X, v1.Z - obj1.Translation.Z);



                // A centre lying exactly on the other sphere's centre is reported as a hit but not
                // pushed apart, which avoids dividing by a zero length.
                if (tempP.X != 0 || tempP.Y != 0)
                {

                    float length = tempP.Length();
                    // Overlap scaled to the offset: for a radius sum of 2 and a gap of 1.5, the
                    // factor is (2 - 1.5) / 1.5, which stretches the offset to length 0.5.
                    length = (radius1 + radius2 - length) / length;
                    tempP = Vector2.Multiply(tempP, length);
                    // The mover takes a share of the overlap in proportion to radius1; with equal
                    // radii it moves half of it.
                    length = radius1 / (radius1 + radius2);
                    tempP = Vector2.Multiply(tempP, length);
                    Vector3 target = new Vector3(tempP.X, 0, tempP.Y);
                    // The push is applied in world space and only in X and Z, so height is kept.
                    playerP = playerP * Matrix.CreateTranslation(target);

                }



                return true;

            }
            else
                return false;
        }



        /// <summary>
        /// Returns 0 when the position stands over any triangle of the mesh and 0.239 otherwise;
        /// chekCollisionENY returns the reverse.
        /// </summary>
        public static float chekCollisionNPC(Vector3 npc_pos, Model cModel)
        {
            Dictionary<string, object> ModelData = (Dictionary<string, object>)cModel.Tag;
            if (ModelData == null)
            {
                throw new InvalidOperationException("Model.Tag is not set correctly. " +
                    "Make sure your model was built using the custom TrianglePickingProcessor.");
            }

            // Retrieve the vertices from the Tag
            Vector3[] allVertices = (Vector3[])ModelData["Vertices"];


            // Enumerate each triangle in the model
            for (int i = 0; i < allVertices.Length; i += 3)
            {

                if (Coll_TestNPC(allVertices[i], allVertices[i + 1], allVertices[i + 2], npc_pos))
                {
                    return 0;
                }

            }



            return 0.239f;
        }

        public static float chekCollisionENY(Vector3 npc_pos, Model cModel)
        {
            Dictionary<string, object> ModelData = (Dictionary<string, object>)cModel.Tag;
            if (ModelData == null)
            {
                throw new InvalidOperationException("Model.Tag is not set correctly. " +
                    "Make sure your model was built using the custom TrianglePickingProcessor.");
            }

            // Retrieve the vertices from the Tag
            Vector3[] allVertices = (Vector3[])ModelData["Vertices"];

            // Enumerate each triangle in the model
            for (int i = 0; i < allVertices.Length; i += 3)
            {

                if (Coll_TestNPC(allVertices[i], allVertices[i + 1], allVertices[i + 2], npc_pos))
                {
                    return 0.239f;
                }

            }

            return 0;
        }

        /// <summary>
        /// Same X/Z barycentric test as the floor branch of Coll_Test, but it leaves Vertical_slope
        /// untouched; it still overwrites the shared bOnFloor.
        /// </summary>
        public static bool Coll_TestNPC(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 l1)
        {
            l1.Y = 0.239f;
                Vector2 Edge1 = new Vector2(p3.X - p1.X, p3.Z - p1.Z);
                Vector2 Edge2 = new Vector2(p2.X - p1.X, p2.Z - p1.Z);
                Vector2 ppos = new Vector2(l1.X - p1.X, l1.Z - p1.Z);


                // Figure out where that intersection happened
                float a = Vector2.Dot(Edge1, Edge1);
                float b = Vector2.Dot(Edge1, Edge2);
                float c = Vector2.Dot(Edge1, ppos);

                float d = Vector2.Dot(Edge2, Edge2);
                float e = Vector2.Dot(Edge2, ppos);


                float denom = 1.0f / ((a * d) - (b * b));
                float lambda1 = (d * c - b * e) * denom;
                float lambda2 = (a * e - b * c) * denom;

                // See if that point is within the triangle
                if ((lambda1 >= 0.0f) && (lambda2 >= 0.0f) && (lambda1 + lambda2 < 1.0f))
                {
                    bOnFloor = true;
                   
                }
                else
                {
                    bOnFloor = false;
                }



                return bOnFloor;
        }
    }
}
