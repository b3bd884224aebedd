/*
 * Holds a list of waypoint positions taken from the bones of the "waypoints" model and answers
 * index questions about them. LoadNPCWaypoints must run first to fill the list. Next and previous
 * wrap around, and a spawn point is looked up in a precomputed table. The nearest, next and
 * previous helpers all read Game1.Instance.waypoints.WayPointsList, not this instance's list.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using KiloWatt.Animation;
using KiloWatt.Animation.Animation;
using KiloWatt.Animation.Graphics;

namespace DraroRia
{
    // Represents waypoints used by NPCs
    public class NPC_Waypoints
    {
        System.Random rand = new System.Random();
        public System.Collections.Generic.List<Vector3> WayPointsList = new System.Collections.Generic.List<Vector3>();

        Model waypointsMod;

        public void LoadNPCWaypoints()
        {
            waypointsMod = Game1.Instance.gameContent.Load<Model>("waypoints");

            foreach (ModelMesh mesh in waypointsMod.Meshes)
            {
                // Each mesh gives the translation of its parent bone's parent. Mesh order sets the
                // order the next and previous helpers follow.
                WayPointsList.Add(mesh.ParentBone.Parent.Transform.Translation);
            }
        }

        public int GetRandomBestNearPoint(int npcID)
        {
                // Returns the entry in GlobalVariables.nearWaypoints for that ID. The table must
                // hold an entry for each ID passed in.
                return GlobalVariables.nearWaypoints[npcID];
        }

        public int GetNearestWayPoint(Vector3 PosToCompare)
        {
            // Returns 0 if the list is empty or if no waypoint is closer than 1000.
            int Index = 0;
            float detect = 1000;
            float dist = 1000;
            Vector3 pos = PosToCompare;

            for (int i = 0; i < Game1.Instance.waypoints.WayPointsList.Count; i++)
            {
                Vector3 waypointPos = Game1.Instance.waypoints.WayPointsList[i];
                Vector3.Distance(ref pos, ref waypointPos, out dist);
                if (dist < detect)
                {
                    detect = dist;
                    Index = i;
                }
            }

            return Index;
        }

        public int GetNextWaypoint(int TargetPointIndex)
        {
            TargetPointIndex += 1;
            int index = TargetPointIndex;
            // Wraps past the end to 0. With 10 waypoints, 9 gives 0. The count comes from
            // Game1.Instance.waypoints.
            if (TargetPointIndex >= Game1.Instance.waypoints.WayPointsList.Count)
            {
                index = 0;
                TargetPointIndex = 0;
            }
            return index;
        }

        public int GetPrevWaypoint(int TargetPointIndex)
        {
            TargetPointIndex -= 1;
            int index = TargetPointIndex;
            // Wraps below 0 to the last index. With 10 waypoints, 0 gives 9.
            if (TargetPointIndex < 0)
            {
                index = Game1.Instance.waypoints.WayPointsList.Count - 1;
                TargetPointIndex = Game1.Instance.waypoints.WayPointsList.Count - 1;
            }
            return index;
        }
    }
}
