/*
 * Runs the main menu's profile slots, each showing either a new-profile object or an existing
 * profile with its saved name and last-launch text from SaveData. Creating a profile opens a name
 * panel, saves the name into the chosen slot, makes that slot the current save and loads scene 2.
 * Loading does the same without saving. Deleting wipes the slot and switches its display back. The
 * three slot arrays share one slot index.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DrasaZoSystem;

namespace ValsaRo.ForwardDungeon
{
    public class UIMainMenu : MonoBehaviour
    {
        public TextMeshProUGUI versionText;
        public GameObject[] newProfilObjects;
        public GameObject[] profilObjects;
        public ProfilButtonInfo[] profilButtonInfos;
        public GameObject writingPlayerNamePanel;
        public TMP_InputField playerNameInputField;
        public Button validatePlayerNameButton;

        private int currentProfilCreate;

        void Awake()
        {
            // Without LLSystem initialised, the init scene is loaded and the rest of Awake is
            // skipped.
            if (!LLSystem.isInit)
            {
                LLUtils.LoadOnlyInitScene();
                return;
            }
            
            // The first character of the version decides the suffix: "0.3.1" shows "0.3.1 alpha"
            // and "1.0" shows "1.0 " with an empty suffix; int.Parse throws if that character
            // isn't a digit.
            versionText.text = string.Format("{0} {1}", Application.version, int.Parse(Application.version[0].ToString()) > 0 ? "" : "alpha");
            writingPlayerNamePanel.SetActive(false);
        }
        
        void Start()
        {
            // Bounded by newProfilObjects.Length, so profilObjects and profilButtonInfos need at
            // least as many entries.
            for(int i = 0; i < newProfilObjects.Length; i++)
            {
                if (SaveData.CheckExist(i))
                {
                    newProfilObjects[i].SetActive(false);
                    profilObjects[i].SetActive(true);
                    profilButtonInfos[i].playerNameText.text = SaveData.Load<string>("playerName", i);
                    profilButtonInfos[i].lastLaunchDateText.text = SaveData.Load<string>("lastLaunch", i);
                }
                else
                {
                    newProfilObjects[i].SetActive(true);
                    profilObjects[i].SetActive(false);
                }
            }
            
            // Slot 0 is the current save while in the menu; create and load clicks overwrite it.
            SaveData.currentLoadedSave = 0;
        }

        void Update()
        {
            // Polled every frame, so the validate button is clickable only while the name field
            // has text.
            if (playerNameInputField.text == "")
            {
                validatePlayerNameButton.interactable = false;
                return;
            }
            else
            {
                validatePlayerNameButton.interactable = true;
            }
        }

        public void OnClick_NewGame(int profilIndex)
        {
            // Remembers the slot so OnClick_CreateProfil later saves into it.
            currentProfilCreate = profilIndex;
            writingPlayerNamePanel.SetActive(true);
        }

        public void OnClick_CancelCreateProfil()
        {
            playerNameInputField.text = string.Empty;
            writingPlayerNamePanel.SetActive(false);
        }

        public void OnClick_CreateProfil()
        {
            // Repeats the empty-name check that Update uses to disable the button.
            if (playerNameInputField.text.Length < 1) return;
            SaveData.Save<string>(playerNameInputField.text, "playerName", currentProfilCreate);
            SaveData.currentLoadedSave = currentProfilCreate;
            LLUtils.LoadScene(2);
        }

        public void OnClick_LoadProfil(int profilIndex)
        {
            SaveData.currentLoadedSave = profilIndex;
            LLUtils.LoadScene(2);
        }

        public void OnClick_DeleteProfil(int profilIndex)
        {
            // Only the display switches; the slot's name and date texts stay as they were, hidden
            // along with profilObjects.
            SaveData.DeleteSave(profilIndex);
            newProfilObjects[profilIndex].SetActive(true);
            profilObjects[profilIndex].SetActive(false);
        }

        public void OnClick_ExitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// Serializable so each slot's text references can be set in the Inspector.
        /// </summary>
        [System.Serializable]
        public struct ProfilButtonInfo
        {
            public TextMeshProUGUI playerNameText;
            public TextMeshProUGUI lastLaunchDateText;
        }
    }
}
