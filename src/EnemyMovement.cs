/*
 * Drives a pooled enemy ball over a NavMesh: the agent only plans paths while the Rigidbody
 * velocity does the moving. Each frame during play or demo it steers toward a random point or
 * another ball, applies knockback after collisions, and counts down a skill timer. OnEnable resets
 * state for reuse, and OnStartPlay must run before Update, as it fills myInfomation, myTransform
 * and sceneController. When the ball hits a destroyenemy object, the pool kills it and the ball
 * that last hit it takes on its size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyMovement : MonoBehaviour
{
    enum EnemyState
    {
        NORMAL,
        HITTED
    }
    public enum Strategy
    {
        STRATEGY_POINT,
        STRATEGY_OBJ
    }
    [Header("Info Techinal")]
    public float lastTimeActiveSkill = 10;
    private Vector3 target;
    public GameObject objTarget;
    public Vector3 nextPoint;
    public NavMeshPath path;
    public NavMeshAgent navMeshAgent;
    private GameManager gameManager;
    private Transform myTransform;
    private Rigidbody myRigidbody;
  
    private PlayerMovement playerMovement;

    /// <summary>
    /// Interval given to RandomStrategyCor in OnStartPlay; the running coroutine keeps the value it
    /// was started with.
    /// </summary>
    private float timeChangeDirecton = 5;
    private float speedRotate = 5;
    private float lastHitPower, hittedTime, distanceToactiveSkill;
    /// <summary>
    /// Countdown after which lastHitObject is cleared, limiting who gets credit for a kill.
    /// </summary>
    private float deleteLashitObject = 2;
    /// <summary>
    /// Unit vector from this ball toward the one that hit it; knockback pushes the opposite way.
    /// </summary>
    private Vector3 hitDirection;
    private Infomation myInfomation;
    public Strategy strategy;
    EnemyState enemyState;
    private GameObject lastHitObject;
    private SceneController sceneController;
    [SerializeField]
    private MeshRenderer enemyMesh;
    public string test;
    public bool activeSkill;
    private AudioController audi;
    private bool blocked;
    NavMeshHit navMeshHit;
    private InitSkinComponent initSkinComponent;

    private void OnEnable()
    {
        lastTimeActiveSkill = 10;
        path = new NavMeshPath();
        navMeshAgent = GetComponent<NavMeshAgent>();
        myRigidbody = GetComponent<Rigidbody>();
        gameManager = GetComponentInParent<GameManager>();
        audi = GetComponentInParent<AudioController>();
        deleteLashitObject = 2;

        objTarget = null;
        lastHitObject = null;
        timeChangeDirecton = 5;
    }

    /// <summary>
    /// ResetPath and isStopped are only touched while the agent sits on a NavMesh, which
    /// NavMeshAgent requires for them.
    /// </summary>
    private void OnDisable()
    {
        if(navMeshAgent.isOnNavMesh) {
            navMeshAgent.ResetPath();
            navMeshAgent.isStopped = true;
        }

        navMeshAgent.enabled = false;
        enemyState = EnemyState.NORMAL;
        strategy = Strategy.STRATEGY_POINT;
        path.ClearCorners();
    }

    public void OnStartPlay()
    {
        navMeshAgent.enabled = true;
        // The agent no longer moves the transform; MoveDirection feeds the Rigidbody position back
        // into nextPosition each frame.
        navMeshAgent.updatePosition = false;
        myInfomation = GetComponent<Infomation>();
        myTransform = GetComponent<Transform>();

        enemyState = EnemyState.NORMAL;
        // The coroutine's first RandomStrategy call runs before its first yield, so a strategy and
        // target exist before Update steers; myInfomation must already be set above.
        StartCoroutine(RandomStrategyCor(timeChangeDirecton));
        playerMovement = gameManager.Player.GetComponent<PlayerMovement>();
        sceneController = GetComponentInParent<SceneController>();
        initSkinComponent = GetComponentInParent<InitSkinComponent>();
        RandomMaterial();
        test = this.GetInstanceID().ToString();
    }

    /// <summary>
    /// Rolls 0 to 9; 0 to 2 (30%) shows the wearable group and gives each piece i a random material
    /// from listMat row i, so listMat needs a row per piece.
    /// </summary>
    private void RandomMaterial()
    {
        enemyMesh.sharedMaterial = gameManager.getRandomMaterialEnemy();

        int randWearItem = Random.Range(0, 10);
        if(randWearItem < 3) //0-2
        {
            transform.GetChild(1).GetChild(0).gameObject.SetActive(true);

            for(int i = 0; i < transform.GetChild(1).GetChild(0).childCount; i++)
            {
                transform.GetChild(1).GetChild(0).GetChild(i).gameObject.SetActive(true);
                transform.GetChild(1).GetChild(0).GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = initSkinComponent.listMat[i][Random.Range(0, initSkinComponent.listMat[i].Length)];
            }
        }
        else
        {
            transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
        }
    }
    private void Update()
    {
        DetectOnNavMesh();
        // DetectOnNavMesh runs every frame, but steering, the kill-credit timer and skills run
        // only during play or demo.
        if (sceneController.isPLay || sceneController.isDemo) {
            MoveDirection();
            DeleteLastHitObject();
            ActiveSkill();
        }
    }

    /// <summary>
    /// After the timer runs out, each frame in object strategy rolls 1 in 150 (certain when chasing
    /// a ballPlayer target) and sets activeSkill if the forward ray hits and the target is between
    /// 0.3 and 3 units away. Firing, including from an activeSkill set elsewhere, disables the
    /// agent and restarts the timer.
    /// </summary>
    void ActiveSkill()
    {
        lastTimeActiveSkill -= Time.deltaTime;

        if(lastTimeActiveSkill > 0) {
            return;
        }

        if(strategy == Strategy.STRATEGY_OBJ) {
            int atkRate = Random.Range(0, 150);
            if (objTarget.CompareTag("ballPlayer"))
            {
                atkRate = 0;
            }
            if(atkRate == 0 && DetectOnHit()) {
                distanceToactiveSkill = (myTransform.localPosition - objTarget.transform.localPosition).magnitude;
                if(distanceToactiveSkill <= 3 && distanceToactiveSkill > 0.3f) {
                    activeSkill = true;
                }
            }
        }

        if (activeSkill) {
            myInfomation.SkillActive();
            activeSkill = false;
            navMeshAgent.enabled = false;
            lastTimeActiveSkill = 10;
        }
    }

    void DeleteLastHitObject()
    {
        deleteLashitObject -= Time.deltaTime;
        if(deleteLashitObject < 0) {
            lastHitObject = null;
        }
    }
    void MoveDirection()
    {
        // Dead balls, or balls that fell below y -1, lose their agent and get no steering.
        if(myInfomation.isDead || myTransform.localPosition.y < -1) {
            if(navMeshAgent.isActiveAndEnabled)
                navMeshAgent.enabled = false;
            return;
        }
        // Knockback replaces steering until timeDown has passed.
        if(enemyState == EnemyState.HITTED) {
            ChangeVelocityByHitted();
            return;
        }

        if (strategy == Strategy.STRATEGY_POINT) {
            Vector3 posAdjust = myTransform.localPosition;
            float distanceToPoint = (posAdjust - target).magnitude;
            // NavMesh.Raycast returns true when an edge lies between the ball and the point, so a
            // blocked or nearly reached point (under 2 units) triggers a new strategy.
            blocked = NavMesh.Raycast(transform.position, target, out navMeshHit, -1);
            if (distanceToPoint < 2 || blocked) {
                RandomStrategy();
            }
        }
        if (strategy == Strategy.STRATEGY_OBJ) {
            if(objTarget != null) {
                blocked = NavMesh.Raycast(transform.position, objTarget.transform.position, out navMeshHit, -1);
            }
            // A chase with an edge in the way falls back to a random point.
            if(blocked && !myInfomation.isDead) { //Char is blocked and chase after char, but the char is not dead
                StartStrategyPoint();
                return;
            }
            else if (objTarget == null || objTarget.GetComponent<Infomation>().isDead || !objTarget.activeSelf)
            {
                if(blocked) {
                    StartStrategyPoint();
                }
                return;
            }
            else {
                target = objTarget.transform.position;
            }
        }

        if(navMeshAgent.isActiveAndEnabled) {
            // The path is replanned each frame; nextPosition is synced to the physics position
            // because updatePosition is off.
            navMeshAgent.CalculatePath(target, path);
            navMeshAgent.nextPosition = myTransform.localPosition;


            // corners[0] is the start, so corners[1] is the next waypoint; it is flattened to the
            // ball's height so turning stays horizontal. Velocity is set outright (Lerp t 1) to
            // forward times normalSpeed.
            if (path.status == NavMeshPathStatus.PathComplete &&  path.corners.Length > 1) {
                nextPoint = path.corners[1];
                Vector3 newDirection = new Vector3(nextPoint.x, myTransform.localPosition.y, nextPoint.z);
                Quaternion lookRotation = Quaternion.LookRotation(newDirection - myTransform.localPosition);

                myTransform.localRotation = Quaternion.Slerp(myTransform.localRotation, lookRotation, speedRotate * Time.deltaTime);
                myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, myTransform.forward * myInfomation.normalSpeed, 1);
            }
        }
        else if(!navMeshAgent.isActiveAndEnabled) {
            // With the agent off after a hit or skill, the ball keeps rolling along its facing at
            // normalSpeed.
            myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, myTransform.forward * myInfomation.normalSpeed, 1);
        }

        Debug.DrawLine(myTransform.localPosition, nextPoint, strategy == Strategy.STRATEGY_POINT ? Color.green : Color.red);
    }

    /// <summary>
    /// Moves velocity halfway toward v per call.
    /// </summary>
    private void ChangeVelocitySmooth(Vector3 v)
    {
        myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, v, 0.5f);
    }
    /// <summary>
    /// hittedTime grows until timeDown, then the ball returns to normal and regains its agent,
    /// though velocity is still set this frame. Velocity points away from the hitter at its
    /// atackPower, less this ball's inertiaPower unless the hitter's skill is active, with y
    /// zeroed; e.g. power 10, inertia 3 gives speed 7.
    /// </summary>
    private void ChangeVelocityByHitted()
    {
        if (myInfomation.isDead) {
            return;
        }
        if(enemyState == EnemyState.HITTED) {

            hittedTime += Time.deltaTime;

            if (hittedTime >= myInfomation.timeDown) {
                enemyState = EnemyState.NORMAL;
                if(!myInfomation.isDead) {
                    navMeshAgent.enabled = true;
                }
            }

            Vector3 lastVel = Vector3.zero;
            if(lastHitObject.GetComponent<Infomation>().activeSkill) {
                lastVel = -hitDirection * lastHitPower;
            }
            else {
                lastVel = -hitDirection * (lastHitPower - myInfomation.inertiaPower);
            }

            myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, new Vector3(lastVel.x, 0, lastVel.z), 1);
        }
    }

    /// <summary>
    /// Rerolls the strategy every time seconds until the ball dies.
    /// </summary>
    IEnumerator RandomStrategyCor(float time)
    {
        while (!myInfomation.isDead) {
            RandomStrategy();
            yield return new WaitForSeconds(time);
        }
    }

    /// <summary>
    /// Point chance is 50% with all numOfEnemy balls alive and falls as listUsed shrinks. Example:
    /// numOfEnemy 5, one left gives 50 - 4*20/4 = 30, so a 70% chance to chase.
    /// </summary>
    void RandomStrategy()
    {
        if (myInfomation.isDead) {
            return;
        }
        int rand = Random.Range(0, 100);
        int numCandidate = gameManager.enemyPool.listUsed.Count;
        float range = 50;

        if(numCandidate == gameManager.numOfEnemy) {
            range = 50;
        }
        else {
            range = 50 - (gameManager.numOfEnemy - numCandidate) * 20 / (gameManager.numOfEnemy - 1);
        }

        if (rand < range) {
            StartStrategyPoint();
        }
        else {
            StartStrategyObj();
        }
        timeChangeDirecton = Random.Range(0.5f, 2f);
    }

    /// <summary>
    /// Picks a random point from targetPoint and clears blocked.
    /// </summary>
    void StartStrategyPoint()
    {
        strategy = Strategy.STRATEGY_POINT;
        target = gameManager.targetPoint.getRandomGotarget();
        blocked = false;
    }

    /// <summary>
    /// Loops until the chosen target is not this ball: with more than one pooled enemy a random one
    /// is taken, swapped for the player if it is dead and the player is active; otherwise the
    /// player is chased if active, else point strategy is used.
    /// </summary>
    void StartStrategyObj()
    {
        strategy = Strategy.STRATEGY_OBJ;

        while (!myInfomation.isDead) {

            int rand = Random.Range(0, 10);
            rand = 5;
            if (rand < 3) {
                objTarget = gameManager.Player;
                break;
            }
            
            if (gameManager.enemyPool.listUsed.Count > 1) {
                objTarget = gameManager.enemyPool.listUsed[Random.Range(0, gameManager.enemyPool.listUsed.Count)];
                if (objTarget.GetComponent<Infomation>().isDead && gameManager.Player.activeSelf) {
                    objTarget = gameManager.Player;
                }
            }
            else if (gameManager.Player.activeSelf) {
                objTarget = gameManager.Player;
            }
            else {
                StartStrategyPoint();
            }

            if (objTarget != gameObject) {
                break;
            }
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        // Ball contact starts knockback and plays a hit effect at the first contact point.
        if (col.gameObject.CompareTag("ballPlayer") || col.gameObject.CompareTag("Enemy")) {

            HandelOnCollision(col);
            Vector3 hitPoint = col.contacts[0].point;
            gameManager.HitEffect(hitPoint);
        }

        else if (col.gameObject.CompareTag("destroyenemy")) {
            gameManager.enemyPool.KillEnemy(gameObject);
            // IncreasingStrong runs here, while lastHitObject still holds the recent hitter.
            IncreasingStrong();
            gameManager.GetComponentInParent<UIManager>().UpdateAlive(gameManager.enemyPool.listUsed.Count + 1);
        }
    }

    private void OnTriggerEnter(Collider c)
    {
        // Only plays the effect; the death flag is set by DetectOnNavMesh.
        if (c.CompareTag("dead")) {
            gameManager.DeadEffect(myTransform.localPosition);
        }
    }

    /// <summary>
    /// Casts forward without length limit against layers 8 and 9 and reports whether anything is
    /// hit.
    /// </summary>
    bool DetectOnHit()
    {
        RaycastHit raycastHit;
        Ray ray = new Ray(myTransform.position, myTransform.forward);

        int layerMask = 1 << 8 | 1 << 9;

        if (Physics.Raycast(ray, out raycastHit, Mathf.Infinity, layerMask))
        {
            if (raycastHit.collider != null) {
                return true;
            }
            else {
                return true;
            }
        }

        Debug.DrawRay(myTransform.position, myTransform.forward, Color.black);
        return false;
    }
    /// <summary>
    /// Casts straight down on layer 8; landing over a collider tagged dead marks the ball dead,
    /// every frame it stays there.
    /// </summary>
    void DetectOnNavMesh()
    {
        RaycastHit raycastHit;

        int layerMask = 1 << 8;

        if (Physics.Raycast(myTransform.localPosition, Vector3.down, out raycastHit, Mathf.Infinity, layerMask))
        {
            if (raycastHit.collider.CompareTag("dead"))
            {
                OnDeadCol(raycastHit.collider);
            }
        }
    }

    void HandelOnCollision(Collision col)
    {
        // Stores the normalized direction to the other ball, restarts the hit timer, grants the
        // hitter 2.5 seconds of kill credit, disables the agent and takes the hitter's atackPower.
        hitDirection = col.transform.localPosition - transform.localPosition;
        hitDirection = Vector3.Normalize(hitDirection);
        hittedTime = 0;
        lastHitObject = col.gameObject;
        deleteLashitObject = 2.5f;
        navMeshAgent.enabled = false;
        enemyState = EnemyState.HITTED;
        lastHitPower = lastHitObject.GetComponent<Infomation>().atackPower;
    }

    void OnDeadCol(Collider col)
    {
        // isDead ends RandomStrategyCor and stops MoveDirection steering.
        myInfomation.isDead = true;
        if (lastHitObject == null) {
            print(GetInstanceID() + " Enemy kill Itself");
            return;
        }
    }

    /// <summary>
    /// Adds this ball's size to the last hitter's. For a ballPlayer hitter the view angle is 40 +
    /// 10 / numOfEnemy * size / 0.25; e.g. size 1 with 5 enemies gives 40 + 2 * 4 = 48, and a sound
    /// plays.
    /// </summary>
    void IncreasingStrong()
    {
        if(lastHitObject == null) {
            return;
        }
        float size;
        Infomation info = lastHitObject.GetComponent<Infomation>();
        size = info.size;
        size += GetComponent<Infomation>().size;
        info.size = size;
        lastHitObject.GetComponent<Infomation>().UpdateInformation(size);

        if (lastHitObject.CompareTag("ballPlayer")) {
            float growSize = size / 0.25f;
            float newAngle = 40 + 10f / gameManager.numOfEnemy * growSize;
            Camera.main.GetComponent<CameraController>().SetFieldOfView(newAngle);
            audi.PlayOneHit(3, false);
        }
    }
}
