/*
 * Plays a chest-opening sequence and grants its contents. OpenChest uses isOpen so that repeated
 * bumps from Player do nothing. It then starts a coroutine that tilts the lid, lights the chest
 * and spawns the prefab for itemInChest. After 0.3 s plus 0.8 s, the coroutine calls
 * PlayerGetItem, which raises a GameManager counter or unlocks the sword.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    public class Chest : MonoBehaviour
    {
        public enum eItemType { Gold, Key, Sword }

        public Transform itemSpawnPosition;
        public Transform shapeTransform;
        public Transform chestUpParent;
        public Light pointLight;
        public bool isOpen;
        public eItemType itemInChest;

        /// <summary>
        /// Indexed by the eItemType value, so the order must match Gold, Key, Sword.
        /// </summary>
        public GameObject[] itemsPrefabs;

        GameObject itemInstantiate;
        Transform itemT;
        Vector3 startPosition;
        float startTime;
        float t;


        void Start()
        {
            pointLight.intensity = 0;
            pointLight.gameObject.SetActive(false);
        }

        public void OpenChest()
        {
            if (isOpen)
                return;

            isOpen = true;

            // A sword pick-up sets stopGameAction, which makes Player.Update return early.
            if (itemInChest == eItemType.Sword)
                GameManager.instance.stopGameAction = true;

            StartCoroutine(COOpenChest(GameManager.instance.player.bodyTransform));
        }

        IEnumerator COOpenChest(Transform player)
        {
            shapeTransform.DOLocalRotate(Vector3.right * 10, 0.15f).SetLoops(2, LoopType.Yoyo).SetRelative();
            chestUpParent.DOLocalRotate(Vector3.right * 80, 0.3f).SetDelay(0.2f);

            pointLight.gameObject.SetActive(true);
            pointLight.DOIntensity(0.8f, 0.3f);

            // Lets the lid start opening before the item appears.
            yield return new WaitForSeconds(0.3f);

            itemInstantiate = Instantiate(itemsPrefabs[(int)itemInChest], itemSpawnPosition.position, Quaternion.identity);
            itemInstantiate.transform.LookAt(Camera.main.transform, Vector3.forward);
            // The first child is animated separately, so its spin and scale don't fight the
            // parent's upward move.
            itemT = itemInstantiate.transform.GetChild(0);

            pointLight.DOIntensity(0, 0.5f).SetDelay(1);
            itemInstantiate.transform.DOMoveY(1, 0.7f).SetRelative();
            itemT.DOLocalRotate(Vector3.up * 360f, 0.7f, RotateMode.FastBeyond360).SetRelative();
            itemT.DOScale(0, 0.2f).From();
            // After a 1 s delay the item shrinks away; the completion callback destroys it and
            // hides the light.
            itemT.DOScale(0, 0.5f).SetEase(Ease.InBounce).SetDelay(1).OnComplete(() =>
            {
                itemT.DOKill();
                Destroy(itemInstantiate);
                pointLight.gameObject.SetActive(false);
            });

            // The reward is applied 1.1 s after opening begins, while the item is still visible,
            // because its shrink starts at 1.3 s.
            yield return new WaitForSeconds(0.8f);

            PlayerGetItem();
        }

        void PlayerGetItem()
        {
            switch (itemInChest)
            {
                case eItemType.Gold:
                    GameManager.numberGold++;
                    break;
                case eItemType.Key:
                    GameManager.numberKey++;
                    break;
                case eItemType.Sword:
                    DialogManager.instance.EnableBubbleText(GameManager.instance.settingDialogs.GetDialog("NPC_000_000"));
                    GameManager.swordAccess = true;
                    break;
            }
        }
    }
}
