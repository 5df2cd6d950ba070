/*
 * Object pool that builds 35 enemies up front and moves them between a free list and an in-use
 * list instead of instantiating or destroying them. Free enemies are inactive, kinematic, parented
 * to the pool and parked at originPos. getEnemy hands out the first free enemy with physics on.
 * KillEnemy or KillAllEnemy return enemies to the parked state.
 */
using System.Collections.Generic;
using UnityEngine;
public class EnemyPool : MonoBehaviour
{
    [SerializeField] GameObject enemyPrefab;
    int limit = 35;
    Vector3 originPos = new Vector3(-100, -100, -100);
    public List<GameObject> listEnemy = new List<GameObject>();
    public List<GameObject> listUsed = new List<GameObject>();
    private void Awake()
    {
        GenarateEnemy();
    }
    void GenarateEnemy()
    {
        for(int i = 0; i < limit; i++)
        {
            GameObject enemy = Instantiate(enemyPrefab); 
            // Kinematic keeps physics from moving parked enemies away from originPos.
            enemy.GetComponent<Rigidbody>().isKinematic = true;
            enemy.transform.localPosition = originPos;
            listEnemy.Add(enemy);
            enemy.transform.SetParent(transform); 
            enemy.SetActive(false);
        }
    }
    /// <summary>
    /// This needs at least one free enemy: on an empty listEnemy, index 0 throws.
    /// </summary>
    public GameObject getEnemy() 
    {
        GameObject enemy = listEnemy[0]; 
        // Physics is re-enabled only when an enemy is handed out.
        enemy.GetComponent<Rigidbody>().isKinematic = false;
        listUsed.Add(enemy); 
        listEnemy.Remove(enemy);
        enemy.SetActive(true); 
        return enemy;
    }
    public void KillEnemy(GameObject enemy) 
    {
        // The enemy is added to listEnemy whether or not it was in listUsed.
        listUsed.Remove(enemy);
        listEnemy.Add(enemy); 
        enemy.SetActive(false); 
        enemy.transform.localPosition = originPos;
        enemy.GetComponent<Rigidbody>().isKinematic = true;
        enemy.transform.SetParent(transform);
    }
    /// <summary>
    /// Each in-use enemy goes back to the free list, and listUsed is cleared after the loop. The
    /// second loop then resets scale, position, physics and parent on every free enemy, including
    /// those just returned.
    /// </summary>
    public void KillAllEnemy()
    {
        for (int i = 0; i < listUsed.Count; i++)
        {
            GameObject enemy = listUsed[i];
            enemy.transform.localScale = new Vector3(1f, 1f, 1f);
            listEnemy.Add(enemy);
            enemy.SetActive(false);
            enemy.transform.localPosition = originPos;
            enemy.GetComponent<Rigidbody>().isKinematic = true;
            enemy.transform.SetParent(transform);
        }
        listUsed.Clear();
        //init list
        for (int i = 0; i < listEnemy.Count; i++)
        {
            GameObject enemy = listEnemy[i];
            enemy.transform.localScale = new Vector3(1, 1, 1);
            enemy.SetActive(false);
            enemy.transform.localPosition = originPos;
            enemy.GetComponent<Rigidbody>().isKinematic = true;
            enemy.transform.SetParent(transform);
        }
    }
}
