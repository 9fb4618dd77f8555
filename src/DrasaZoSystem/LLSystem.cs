using UnityEngine;

namespace DrasaZoSystem
{
    /// <summary>
    /// The component of the init scene: marks the system initialised, then opens the main menu.
    /// </summary>
    public class LLSystem : MonoBehaviour
    {
        public static bool isInit;

        void Awake()
        {
            isInit = true;
            LLUtils.LoadScene(1);
        }
    }
}
