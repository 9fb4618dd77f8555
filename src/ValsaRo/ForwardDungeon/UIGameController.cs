/*
 * Drives the in-game HUD and pause menu. It shows gold and key counts with a short pop animation,
 * shows the sword action icon with a cooldown fill, and pauses by freezing Time.timeScale.
 * GameManager's static setters reach this code through the instance set in Awake, so this
 * component has to wake before any resource is assigned. Menu buttons put timeScale back to 1
 * before leaving or quitting, because the value carries over into the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace ValsaRo.ForwardDungeon
{
    public class UIGameController : MonoBehaviour
    {
        public static UIGameController instance;

        Player player;

        public GameObject pauseDisplay;
        public Text keyCountText;
        public Text goldCountText;
        public GameObject swordActionImageObject;
        public Image swordActionBackgroundImage;
        public Image swordActionCountdownImage;
        public Color swordActionColorOn;
        public Color swordActionColorOff;

        /// <summary>
        /// Assigning here re-runs UpdateSwordAction, so the cooldown fill can be driven just by
        /// setting this value; out-of-range values are clamped there.
        /// </summary>
        public float swordActionCountdown
        { 
            get { return m_swordActionCountdown; }
            set { m_swordActionCountdown = value; UpdateSwordAction(); }
        }		
        private float m_swordActionCountdown;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            player = FindObjectOfType<Player>();
            // Goes through the property so the icon is drawn once at start; the player has to be
            // found first, because UpdateSwordAction may read player.canMove.
            swordActionCountdown = 0;
            pauseDisplay.SetActive(false);
        }

        public static void UpdatePlayerResources(string type, int value)
        {
            // Any type string other than "GOLD" or "KEY" falls through and changes nothing.
            switch (type)
            {
                case "GOLD":
                    // DOKill stops any running pop and the scale is reset to 1, so rapid updates
                    // don't stack; DOScale to 1.2 over 0.1s with two yoyo loops grows and shrinks
                    // back, 0.2s in total.
                    instance.goldCountText.transform.DOKill();
                    instance.goldCountText.transform.localScale = Vector3.one;
                    instance.goldCountText.transform.DOScale(1.2f, .1f).SetLoops(2, LoopType.Yoyo);
                    instance.goldCountText.text = "x" + value;
                    break;
                case "KEY":
                    instance.keyCountText.transform.DOKill();
                    instance.keyCountText.transform.localScale = Vector3.one;
                    instance.keyCountText.transform.DOScale(1.2f, .1f).SetLoops(2, LoopType.Yoyo);
                    instance.keyCountText.text = "x" + value;
                    break;		
            }
        }

        public void UpdateSwordAction()
        {
            if (!GameManager.swordAccess)
            {
                swordActionImageObject.SetActive(false);
                swordActionBackgroundImage.color = Color.gray;
            }
            else
            {
                swordActionImageObject.SetActive(true);
                // Clamps the field directly, not through the property, which would call this
                // method again without end; for example 1.5 becomes 1 and -0.2 becomes 0.
                m_swordActionCountdown = Mathf.Clamp(m_swordActionCountdown, 0, 1);
                // A non-zero value means cooling down: the background goes grey and the fill shows
                // the remaining fraction, so 0.25 fills a quarter.
                if (m_swordActionCountdown != 0)
                {
                    swordActionBackgroundImage.color = Color.gray;
                    swordActionCountdownImage.fillAmount = m_swordActionCountdown;
                }
                else
                {
                    // In the ready state the "on" colour shows while player.canMove is false, and
                    // the "off" colour otherwise.
                    swordActionBackgroundImage.color = !player.canMove ? swordActionColorOn : swordActionColorOff;
                    swordActionCountdownImage.fillAmount = 0;
                }
            }
        }
        
        void Update()
        {
            if (Input.GetButtonDown("Pause"))
            {
               // Toggles the panel and then reads its new state, so timeScale is 0 exactly while
               // the pause panel is showing.
               pauseDisplay.SetActive(!pauseDisplay.activeInHierarchy);
               Time.timeScale = pauseDisplay.activeInHierarchy ? 0 : 1;
            }
        }
        
        public void OnClick_Resume()
        {
            pauseDisplay.SetActive(false);
            Time.timeScale = 1;
        }
        
        public void OnClick_Parameter()
        {
        
        }
        
        public void OnClick_MainMenu()
        {
            Time.timeScale = 1;
            LLUtils.LoadScene(1);
        }
        
        public void OnClick_ExitGame()
        {
            Time.timeScale = 1;
            Application.Quit();
        }
    }
}
