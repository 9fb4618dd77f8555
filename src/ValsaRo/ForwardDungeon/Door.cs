/*
 * Opens a key door once. It spends one key, shakes both halves, then slides them apart and
 * disables the blocking collider when the slide starts; Player calls OpenDoor only when
 * GameManager.numberKey is above 0.
 */
using DG.Tweening;
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    public class Door : MonoBehaviour
    {
        public Collider col;
        public Transform leftDoor;
        public Transform rightDoor;
        public bool isOpen;

        public void OpenDoor()
        {
            if (isOpen)
                return;

            isOpen = true;
            GameManager.numberKey--;
            leftDoor.DOMoveY(0.07f, 0.07f).SetRelative(true).SetLoops(6, LoopType.Yoyo);
            rightDoor.DOMoveY(0.07f, 0.07f).SetRelative(true).SetLoops(6, LoopType.Yoyo);

            leftDoor.DOMoveX(-1, 0.7f).SetRelative().SetDelay(0.3f).OnStart(() => col.enabled = false);
            rightDoor.DOMoveX(1, 0.7f).SetRelative().SetDelay(0.3f);
        }
    }
}
