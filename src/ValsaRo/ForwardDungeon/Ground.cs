/*
 * Links a walkable tile to its Room so that Player can detect room changes.
 */
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    [ExecuteInEditMode]
    public class Ground : MonoBehaviour
    {
        public Room room;

        void Start()
        {
            if (room == null)
                room = GetComponentInParent<Room>();
        }
    }
}
