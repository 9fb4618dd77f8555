/*
 * Holds the player's gold, key count and sword access as static values whose setters push each
 * change straight into UIGameController, so the HUD follows every assignment. Awake registers this
 * object as the shared instance only when DOAwake returns true, and Start hands off to DOStart.
 */
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    public class GameManager : IGameManager
    {
        public static GameManager instance;
        public Player player;
        public bool stopGameAction;

        /// <summary>
        /// Static, so these values are shared by every GameManager and outlive any single instance.
        /// </summary>
        static int m_numberGold;
        static int m_numberKey;
        static bool m_swordAccess;

        public override void GetSettingGameValues()
        {
           
        }

        public static int numberGold
        {
            get { return m_numberGold; }
            set
            {
                m_numberGold = value;
                // Goes through UIGameController's static instance, so assigning gold before that
                // component's Awake has run would reach a null instance.
                UIGameController.UpdatePlayerResources("GOLD", m_numberGold);					
            }
        }

        public static int numberKey
        {
            get { return m_numberKey; }
            set
            {
                m_numberKey = value;
                UIGameController.UpdatePlayerResources("KEY", m_numberKey);					
            }
        }
        
        public static bool swordAccess
        {
            get { return m_swordAccess; }
            // UpdateSwordAction reads swordAccess back, so the field has to be written before the
            // call.
            set { m_swordAccess = value; UIGameController.instance.UpdateSwordAction(); }
        }		
        
        void Awake()
        {
            if (!DOAwake())
                return;
                
            instance = this;
        }

        void Start()
        {
            DOStart();
        }
    }
}
