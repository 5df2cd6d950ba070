/*
 * Creates 30 inactive EnemyName labels under this object at startup and gives each the ListName
 * found in its parents. DisActive hides all of them before a round assigns new targets.
 */
using UnityEngine;

public class GenarateEnemyName : MonoBehaviour
{
    [SerializeField] GameObject EnemyNamePrefab;
    int limit = 30;
    private void Awake()
    {
        Genarate();
    }
    private void Genarate()
    {
        for(int i = 0 ; i < limit;i++)
        {
            GameObject Name = Instantiate(EnemyNamePrefab);
            Name.transform.SetParent(transform);
            // Scale is reset to 1 after parenting, because SetParent keeps world scale and would
            // otherwise change it.
            Name.transform.localScale = new Vector3(1, 1, 1);
            Name.SetActive(false);
            Name.GetComponent<EnemyName>().listNameScr = GetComponentInParent<ListName>();
        }
    }
    public void DisActive()
    {
        for(int i = 0 ; i < transform.childCount;i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
