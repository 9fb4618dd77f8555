/*
 * Marks a respawn flag in a room: Player activates it when entering its trigger, dims the
 * previously active one, and on respawn calls ReplaceRift so the room's collapsed tiles become
 * rifts again.
 */
using DG.Tweening;
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    [ExecuteInEditMode]
    public class Checkpoint : MonoBehaviour
    {
        public Room room;

        public MeshRenderer meshRenderer;
        public Color activeColor;

        void Start()
        {
            // Falls back to the nearest Room up the hierarchy when none is assigned.
            if (room == null)
                room = GetComponentInParent<Room>();
        }

        public void ReplaceRift()
        {
            for (int i = 0; i < room.rifts.Length; i++)
            {
                room.rifts[i].ToRift();
            }
        }

        public void DODisactivate()
        {
            meshRenderer.material.color = Color.grey;
            transform.DOKill();
            transform.localScale = Vector3.one;
        }

        public void DOActivate()
        {
            meshRenderer.material.color = activeColor;
            transform.DOScale(1.2f, 0.5f).From().SetEase(Ease.OutBounce);
        }
    }
}
