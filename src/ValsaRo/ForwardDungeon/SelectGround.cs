/*
 * Holds per-tile data in a component that also runs in edit mode: the ground type and facing,
 * hidden fields for the last type, facing and current object, the item for a chest, and one prefab
 * per placeable kind. It defines no methods.
 */
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    [ExecuteInEditMode]
    public class SelectGround : MonoBehaviour
    {
        public enum eGroundType { Ground, Rift, Hole, Chest, Door, Checkpoint, Arrow, Enemy }
        public enum eWaySlab { forward, left, back, right }

        [HideInInspector] public eGroundType lastGroundType;
        public eWaySlab waySlab;
        [HideInInspector] public eWaySlab lastWaySlab;
        [HideInInspector] public GameObject currentGroundObject;

        public Chest.eItemType itemOnChest;
        [HideInInspector] public GameObject ground;

        [Header("")]
        public GameObject riftPrefab;
        public GameObject holePrefab;
        public GameObject chestPrefab;
        public GameObject doorPrefab;
        public GameObject checkpointPrefab;
        public GameObject arrowPrefab;
        public GameObject enemyPrefab;
    }
}
