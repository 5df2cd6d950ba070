/*
 * Sets up each round and plays visual effects. getEnemy clears the previous round's points,
 * materials, names and labels, then takes num enemies from the EnemyPool, places them at random
 * target points and binds one name label to each. The effect methods reuse child objects under the
 * effect roots. The remaining methods pick materials at random or from the stored skin index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
public class GameManager : MonoBehaviour
{
    [SerializeField] GenarateEnemyName genarateEnemyName;
    SceneController sceneController;
    [HideInInspector] public EnemyPool enemyPool;
    public GameObject enemyParent;
    public int numOfEnemy;
    public GameObject Player;
    public GameObject TargetController;
    public TargetPoint targetPoint;
    public Material[] CatMat;
    public GameObject enemyName;
    UIManager uIManager;
    [Header("Effect")]
    public GameObject hitEffect;
    public GameObject speedUpEffect;
    public GameObject deadEffect;
    public Material[] MatMap;
    List<int> listPointMat = new List<int>();
    private void Awake()
    {
        InitVariable();
    }
    void InitVariable()
    {
        sceneController = GetComponentInParent<SceneController>();
        uIManager = GetComponentInParent<UIManager>();
        enemyPool = GetComponentInChildren<EnemyPool>();
    }
    #region Effect
    public void HitEffect(Vector3 pos)
    {
        // Picks any child of hitEffect at random, so a child that is still playing can be
        // restarted at the new spot.
        int number = UnityEngine.Random.Range(0, hitEffect.transform.childCount);
        GameObject hit = hitEffect.transform.GetChild(number).gameObject;
        // localPosition is relative to the effect's parent, not world space.
        hit.transform.localPosition = pos;
        hit.GetComponent<ParticleSystem>().Play();
    }
    public void SpeedUp(Vector3 pos)
    {
        int number = UnityEngine.Random.Range(0, speedUpEffect.transform.childCount);
        GameObject speedUp = speedUpEffect.transform.GetChild(number).gameObject;
        speedUp.transform.localPosition = pos;
        speedUp.GetComponent<ParticleSystem>().Play();
    }
    /// <summary>
    /// Activates the first inactive child under deadEffect's first child. If every child is active,
    /// nothing is shown.
    /// </summary>
    public void DeadEffect(Vector3 pos)
    {
        GameObject effects = deadEffect.transform.GetChild(0).gameObject;
        for(int i = 0 ; i < effects.transform.childCount ; i++)
        {
            GameObject effect = effects.transform.GetChild(i).gameObject;
            if(!effect.activeSelf)
            {
                effect.transform.position = pos;
                effect.SetActive(true);
                return;
            }
        } 
    }
    #endregion
    public void getEnemy(int num)
    {
        targetPoint.listPoint.Clear();
        listPointMat.Clear();
        GetComponentInParent<ListName>().ClearName();
        genarateEnemyName.DisActive();
        numOfEnemy = num;
        // The alive count is one more than the enemy count; 10 enemies report 11.
        uIManager.UpdateAlive(numOfEnemy + 1);
        // num must not exceed the free enemies in the pool or the label children under enemyName,
        // since both are indexed without checks.
        for (int i = 0; i < numOfEnemy; i++)
        {
            GameObject enemy = enemyPool.getEnemy();
            // The position is set while the enemy is still under the pool. SetParent keeps the
            // world position by default, so the point is taken relative to the pool.
            enemy.transform.localPosition = targetPoint.getRandomTarget();
            enemy.transform.SetParent(enemyParent.transform);
            // Label i is bound to child 2 of the enemy, which the label follows on screen.
            enemyName.transform.GetChild(i).GetComponent<EnemyName>().UpdateNameAndEnemyTarget(enemy.transform.GetChild(2));
            enemy.GetComponent<EnemyMovement>().OnStartPlay();            
        }
    }
    public void KillAllEnemy()
    {
        enemyPool.KillAllEnemy();
    }
    public Material getRandomMaterialEnemy()
    {
        int number = UnityEngine.Random.Range(0, CatMat.Length);
         return CatMat[number];
    }
    public Material GetPlayerSkin()
    {
        // GetInt returns 0 when the key is missing, so the first material in CatMat is the
        // default.
        int index = PlayerPrefs.GetInt(sceneController.key_skin_player);
        Material skin = CatMat[index];
        return skin;
    }

    public Material RandomMapMaterial()
    {
        return MatMap[UnityEngine.Random.Range(0,MatMap.Length)];
    }
}
