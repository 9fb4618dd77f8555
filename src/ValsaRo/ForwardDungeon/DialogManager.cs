using TMPro;
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    /// <summary>
    /// Speech bubble of the dungeon: while it shows, a Fire1 press hides it and lets the game go on.
    /// </summary>
    public class DialogManager : MonoBehaviour
    {
        public static DialogManager instance;

        public GameObject bubble;
        public TextMeshProUGUI bubbleText;

        void Awake()
        {
            instance = this;
        }

        void Update()
        {
            if (bubble.activeSelf && Input.GetButtonDown("Fire1"))
            {
                bubble.SetActive(false);
                GameManager.instance.stopGameAction = false;
            }
        }

        public void EnableBubbleText(string text)
        {
            bubbleText.text = text;
            bubble.SetActive(true);
        }
    }
}
