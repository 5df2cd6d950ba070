/*
 * Screen-space label that follows one enemy, showing a name from ListName and a fill bar tied to
 * that enemy's EnemyMovement.lastTimeActiveSkill. It stays idle until UpdateNameAndEnemyTarget
 * assigns a target; it then repositions itself each LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
public class EnemyName : MonoBehaviour
{
    public Transform enemyTarget;
    public ListName listNameScr;
    [SerializeField] EnemyMovement enemyMovement;
    private void Awake()
    {
         
    }
    public void UpdateNameAndEnemyTarget(Transform target)
    {
        gameObject.SetActive(true);
        transform.GetChild(0).GetComponent<Text>().text = listNameScr.GenarateName();
        enemyTarget = target;
        // The EnemyMovement is looked up from the target's parents, so the target can be a child
        // transform of the enemy.
        enemyMovement = target.GetComponentInParent<EnemyMovement>();
    }
    private void LateUpdate()
    {
        if (enemyTarget == null)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            return;
        }
        if (!enemyTarget.gameObject.activeInHierarchy)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }
        if(enemyTarget != null)
        {
            // WorldToScreenPoint gives pixel coordinates, so this suits a screen-space canvas.
            transform.position = Camera.main.WorldToScreenPoint(enemyTarget.position);
            UpdateTimeActiveSkill();
        }
    }
    void UpdateTimeActiveSkill()
    {
        float time = enemyMovement.lastTimeActiveSkill;
        if (time < 0) time = 0;
         // A negative time is clamped to 0, giving a full bar; time 4 gives 1 - 4/10 = 0.6.
         transform.GetChild(1).GetComponent<Image>().fillAmount = 1 - time/10; 
    }
}
