/*
 * Counts an enemy's hits from sword triggers, and at zero life hides its shape and collider.
 * ToSpawn, which Room calls on enter and on exit, restores both of these and the life recorded in
 * Start.
 */
using DG.Tweening;
using UnityEngine;


namespace ValsaRo.ForwardDungeon
{
    public class Enemy : MonoBehaviour
    {
        public Collider col;
        public GameObject shapeObject;
        public int life = 1;

        int startLife;

        void Start()
        {
            startLife = life;
        }

        void OnTriggerEnter(Collider col)
        {
            if (col.CompareTag("PlayerSword"))
            {
                life--;
                if (life == 0)
                    ToDefeat();
            }
        }

        public void ToDefeat()
        {
            col.enabled = false;
            shapeObject.SetActive(false);
        }

        public void ToSpawn()
        {
            col.enabled = true;
            life = startLife;
            shapeObject.SetActive(true);
        }
    }
}
