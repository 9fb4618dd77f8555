/*
 * Toggles a floor tile between a cracked rift and an open hole. Player calls ToHole when leaving a
 * Rift-tagged trigger. Room and Checkpoint call ToRift to restore the tile, which resets the
 * collider radius captured in Awake and puts the debris pieces back.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    public class GroundRift : MonoBehaviour
    {
        public SphereCollider col;
        public List<Transform> riftTransforms;
        float holeRadius = 0.15f;

        float riftRadius;

        void Awake()
        {
            riftRadius = col.radius;
        }

        public void ToRift()
        {
            tag = ("Rift");
            col.radius = riftRadius;
            for (int i = 0; i < riftTransforms.Count; i++)
            {
                riftTransforms[i].gameObject.SetActive(true);
                riftTransforms[i].DOKill();
                riftTransforms[i].transform.localPosition = Vector3.zero;
            }
        }

        public void ToHole()
        {
            tag = ("Hole");
            col.radius = holeRadius;
            // Shuffling plus the i/15 delay drops the pieces in random order; for example, the
            // fourth piece starts at 0.2 s, bumps up 0.09 and then falls.
            riftTransforms.Shuffle();
            for (int i = 0; i < riftTransforms.Count; i++)
            {
                riftTransforms[i].DOKill();
                riftTransforms[i].transform.localPosition = Vector3.zero;
                riftTransforms[i].transform.DOLocalMoveY(0.09f, 0.1f).SetDelay(i / 15f);
                riftTransforms[i].transform.DOLocalMoveY(-1f, 0.5f).SetDelay(i / 15f + 0.1f);
            }
        }
    }
}
