/*
 * Holds the positions cars drive between, read from a model in which each mesh marks one point,
 * and answers index queries on that list. The queries find the nearest point to a position and
 * step to the next or previous point, wrapping around so cars can loop. They read the list through
 * Game1.Instance.car_waypoints rather than through this object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroRia
{
    public class CAR_Waypoints
    {
        private Model waypointsMod;

        /// <summary>
        /// Filled in mesh order by LoadCARWaypoints, which appends without clearing, so a second
        /// call duplicates every point.
        /// </summary>
        public List<Vector3> WayPointsList = new List<Vector3>();

        private Random rand = new Random();

        public void LoadCARWaypoints()
        {
            waypointsMod = Game1.Instance.gameContent.Load<Model>("car_waypoints");

            foreach (ModelMesh mesh in waypointsMod.Meshes)
            {
                // Each point is the translation of the parent of the mesh's own bone.
                WayPointsList.Add(mesh.ParentBone.Parent.Transform.Translation);
            }
        }

        /// <summary>
        /// Returns the entry stored for npcID in GlobalVariables.nearCARWaypoints; no random pick
        /// or search happens here.
        /// </summary>
        public int GetRandomBestNearPoint(int npcID)
        {
            return GlobalVariables.nearCARWaypoints[npcID];
        }

        /// <summary>
        /// Linear scan for the closest point. Only points nearer than 1000 units can win, so an
        /// empty list or one with no point that close returns index 0.
        /// </summary>
        public int GetNearestWayPoint(Vector3 PosToCompare)
        {
            int nearestPoint = 0;
            float distanceDif = 1000;
            float distance = 1000;
            Vector3 SphereCenter = PosToCompare;

            for (int i = 0; i < Game1.Instance.car_waypoints.WayPointsList.Count; i++)
            {
                Vector3 wp = Game1.Instance.car_waypoints.WayPointsList[i];
                Vector3.Distance(ref SphereCenter, ref wp, out distance);
                if (distance < distanceDif)
                {
                    distanceDif = distance;
                    nearestPoint = i;
                }
            }
            return nearestPoint;
        }

        /// <summary>
        /// Wraps past the end: with 5 points, index 4 gives 0.
        /// </summary>
        public int GetNextWaypoint(int TargetPointIndex)
        {
            TargetPointIndex++;
            int res = TargetPointIndex;
            if (TargetPointIndex >= Game1.Instance.car_waypoints.WayPointsList.Count)
            {
                res = 0;
                TargetPointIndex = 0;
            }
            return res;
        }

        /// <summary>
        /// Wraps before the start: with 5 points, index 0 gives 4.
        /// </summary>
        public int GetPrevWaypoint(int TargetPointIndex)
        {
            TargetPointIndex--;
            int res = TargetPointIndex;
            if (TargetPointIndex < 0)
            {
                res = Game1.Instance.car_waypoints.WayPointsList.Count - 1;
                TargetPointIndex = Game1.Instance.car_waypoints.WayPointsList.Count - 1;
            }
            return res;
        }
    }
}
