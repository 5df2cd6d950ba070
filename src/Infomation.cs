/*
 * Holds a ball's size, kill count, speed and push stats, resets them on enable, grows them on each
 * kill and runs a short speed skill. UpdateInformation rescales the ball and recomputes speed,
 * attack and inertia from the new size and the enemy count. SkillActive stores the current stats
 * and swaps in boosted ones; ReturnToNormalStatus, called each Update, restores the stored ones
 * when the timer runs out. During a skill, growth from a kill goes into the stored values, so it
 * is kept when the boost ends.
 */
using UnityEngine;

public class Infomation : MonoBehaviour
{
    [Header("Body Component")]
    public float size;
    public int countKill;
    private float maxTime = 0.4f;
    public float timeDown;
    public float normalSpeed;
    private float originSeed = 1.8f;
    private float saveSpeed;
    
    public float timeActiveSkill = 0.2f;

    public float atackPower = 5;
    public float inertiaPower = 3f;
    private float saveHitPower;

    private Transform myTransform;
    public bool isDead;
    public bool activeSkill;

    public float saveAtackPower;
    public float saveIneriaPower;

    public GameManager gameManager;
    public bool isDebug;

    public GameObject funnyEffect;
    private UIManager uIManager;
    private void OnEnable()
    {
        this.transform.localScale = new Vector3(1f, 1, 1f);
        size = 0.25f;
        atackPower = 5f;
        inertiaPower = 3f;
        countKill = 0;
        timeDown = maxTime;
        normalSpeed = originSeed;
        saveSpeed = normalSpeed;
        isDead = false;
        saveAtackPower = atackPower;
        saveIneriaPower = inertiaPower;
    }

    // Start is called before the first frame update
    void Start()
    {
        myTransform = GetComponent<Transform>();
        gameManager = GetComponentInParent<GameManager>();
        uIManager = GetComponentInParent<UIManager>();
    }

    /// <summary>
    /// When isDebug is set, scales the ball to 4, sets size to numOfEnemy times 0.25 and raises its
    /// stats, then clears the flag so this runs once.
    /// </summary>
    void Debug()
    {
        if(isDebug)
        {
            Vector3 newScale = new Vector3(1, 1, 1) * 4f;
            iTween.ScaleTo(this.gameObject, newScale, 0.5f);
            size = (gameManager.numOfEnemy * 0.25f);
            normalSpeed = 2.6f;
            atackPower = 7f;
            inertiaPower = 4.5f;
            isDebug = false;
        }
    }
    // Update is called once per frame
    void Update()
    {
        ReturnToNormalStatus();
    }
    public void UpdateInformation(float newsize)
    {
        // With newsize 0.5 and 10 enemies the scale is 1 + 0.5 / 0.25 * 3 / 10 = 1.6.
        Vector3 newScale = new Vector3(1, 1, 1) * (1f + (newsize / 0.25f * 3f/gameManager.numOfEnemy));
        iTween.ScaleTo(this.gameObject, newScale, 0.5f);
        countKill += 1;
        if (this.gameObject.CompareTag("ballPlayer"))
        {
            uIManager.UpdateCoundKill(countKill);
        }
        float maxRange = newsize / 0.25f;
        if (activeSkill)
        {
            // Same inputs: speed 1.8 + 0.15 * 2 = 2.1, attack 5 + 2 * 3.5 / 10 = 5.7, inertia 3 +
            // 2 * 1.5 / 10 = 3.3.
            saveSpeed = originSeed + 1.5f / gameManager.numOfEnemy * (newsize / 0.25f);
            saveAtackPower = 5f + maxRange * 3.5f / gameManager.numOfEnemy;
            saveIneriaPower = 3f + maxRange * 1.5f / gameManager.numOfEnemy;
        }
        else
        {
            normalSpeed = originSeed + 1.5f / gameManager.numOfEnemy * (newsize / 0.25f);
            atackPower = 5f + maxRange * 3.5f / gameManager.numOfEnemy;
            inertiaPower = 3f + maxRange * 1.5f / gameManager.numOfEnemy;
        }
        ActiveFunnyEffect();
        // Shows the number of enemies in listUsed plus one.
        uIManager.UpdateAlive(gameManager.enemyPool.listUsed.Count + 1);
    }
    public float getMinSize()
    {
        return 1f;
    }
    private void ReturnToNormalStatus()
    {
        if (activeSkill)
        {
            timeActiveSkill -= Time.deltaTime;
            // Once the timer drops below zero, restores the stored stats, ends the skill and calls
            // SpeedUp with the ball's local position.
            if (timeActiveSkill < 0) 
            {
                normalSpeed = saveSpeed;
                atackPower = saveAtackPower;
                inertiaPower = saveIneriaPower;
                activeSkill = false;
                gameManager.SpeedUp(myTransform.localPosition);
                
                
                
            }
        }
    }
    public void SkillActive()
    {

        // Saved first so ReturnToNormalStatus has the values to restore.
        saveSpeed = normalSpeed;
        saveAtackPower = atackPower;
        saveIneriaPower = inertiaPower;
        activeSkill = true;
        // The skill lasts 0.5 s of frame time; this overrides the 0.2 field default.
        timeActiveSkill = 0.5f;
        normalSpeed = 8f;
        atackPower = 10;
        inertiaPower = 3f;

    }
    public void ActiveFunnyEffect()
    {
        // Turns on one random child and returns; the other children are not switched off here.
        // With no children the range is 0 to 0 and the loop never runs, so nothing changes.
        int random = Random.Range(0, funnyEffect.transform.childCount);
        for (int i = 0; i < funnyEffect.transform.childCount; i++)
        {
            var child = funnyEffect.transform.GetChild(i).gameObject;
            if(random == i)
            {
                child.SetActive(true);
                return;
            }
        }
    }

}
