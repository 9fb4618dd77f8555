using DG.Tweening;
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    /// <summary>
    /// On the main camera: moves it over the tile where the player enters a room, kept within that
    /// room's camera limits, at the camera's own height.
    /// </summary>
    public class CameraOnRoom : MonoBehaviour
    {
        public void EnterRoom(Room room, Vector3 position)
        {
            float x = Mathf.Clamp(position.x, room.limitCameraPosX.x, room.limitCameraPosX.y);
            float z = Mathf.Clamp(position.z, room.limitCameraPosZ.x, room.limitCameraPosZ.y);
            transform.DOMove(new Vector3(x, transform.position.y, z), 0.5f);
        }
    }
}
