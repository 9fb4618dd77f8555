/*
 * Holds a room's rifts, enemies and tiles. Player calls EnterRoom on the new room and ExitRoom on
 * the old one; both methods restore every rift and respawn every enemy, skipping null slots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    [ExecuteInEditMode]
    public class Room : MonoBehaviour
    {
        public GroundRift[] rifts;
        public Enemy[] enemies;
        public List<SelectGround> squares;
        public Vector2 limitCameraPosX;
        public Vector2 limitCameraPosZ;

        public void EnterRoom()
        {
            for (int i = 0; i < rifts.Length; i++)
            {
                rifts[i]?.ToRift();
            }

            for (int i = 0; i < enemies.Length; i++)
            {
                enemies[i]?.ToSpawn();
            }
        }

        public void ExitRoom()
        {
            for (int i = 0; i < rifts.Length; i++)
            {
                rifts[i]?.ToRift();
            }

            for (int i = 0; i < enemies.Length; i++)
            {
                enemies[i]?.ToSpawn();
            }
        }
    }
}
