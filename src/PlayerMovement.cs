/*
 * Steers and moves the player's rigidbody from EasyTouch drag gestures, and handles knockback when
 * an Enemy-tagged object hits it. On_Drag only sets the Y rotation. Each frame, Update turns that
 * rotation into velocity through MoveOnDirection, then checks the ground below through
 * DetectGameOver. OnCollisionEnter switches the player to the HITTED state and records the push
 * direction and enemy power. OnHittedTime reads those values until timeDown has passed. The
 * SceneController flags isPLay, isGameOver and isWin decide whether the player moves at all and
 * whether a loss can be reported.
 */
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

public class PlayerMovement : MonoBehaviour
{
    private Rigidbody rig;
    public Transform ballModel;
    private PlayerState playerState;
    private Vector3 hitDirection;
    private float hittedTime;
    private SceneController sceneController;
    private Infomation myInformation;
    private GameObject lastEnemy;
    private float enemyPower;
    private GameManager gameManager;
    private AudioController audioController;

    [SerializeField] private MeshRenderer catMesh;
    [SerializeField] private GameObject crown;

    private enum PlayerState { NORMAL, HITTED }

    private void Awake()
    {
        InitVarible();
    }

    /// <summary>
    /// SceneController, GameManager and AudioController are found with GetComponentInParent, so the
    /// player must sit under them in the hierarchy.
    /// </summary>
    private void InitVarible()
    {
        rig = GetComponent<Rigidbody>();
        playerState = PlayerState.NORMAL;
        sceneController = GetComponentInParent<SceneController>();
        myInformation = GetComponent<Infomation>();
        gameManager = GetComponentInParent<GameManager>();
        audioController = GetComponentInParent<AudioController>();
    }

    private void OnEnable()
    {        
        // Removing the handler first keeps a single subscription even if OnEnable runs more than
        // once.
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_Drag += On_Drag;
    }

    public void On_Drag(Gesture gesture)
    {
        Vector2 pos = gesture.position - gesture.startPosition;
        // Atan2(x, y) measures from screen-up, so a straight upward drag gives 0 degrees and a
        // rightward drag 90, turned by the camera's yaw.
        float angle = (Mathf.Atan2(pos.x, pos.y) * Mathf.Rad2Deg + Camera.main.transform.eulerAngles.y);
        // Only the yaw is set. MoveOnDirection turns local forward into world velocity, so the
        // drag angle becomes the travel direction.
        transform.rotation = Quaternion.Euler(Vector3.up * angle);
    }

    private void OnDestroy()
    {
        EasyTouch.On_Drag -= On_Drag;
    }

    private void Start()
    {
        RandomMaterial();
    }

    void RandomMaterial()
    {
        catMesh.sharedMaterial = gameManager.GetPlayerSkin();
    }

    void Update()
    {
        MoveOnDirection();
        DetectGameOver();
        
        if (crown.activeSelf)
        {
            // The crown turns 2 degrees about Z on each frame, so its spin speed depends on the
            // frame rate.
            crown.transform.Rotate(new Vector3(0, 0, 2));
        }
    }

    void MoveOnDirection()
    {
        // Horizontal velocity is zeroed while the vertical part is kept, so gravity still acts
        // before play starts and after a loss.
        if (!sceneController.isPLay || sceneController.isGameOver)
        {
            rig.velocity = new Vector3(0, rig.velocity.y, 0);
            return;
        }

        if (playerState == PlayerState.NORMAL)
        {
            Vector3 dir = transform.TransformDirection(Vector3.forward) * myInformation.normalSpeed;
            rig.velocity = new Vector3(dir.x, rig.velocity.y, dir.z);
        }
        else
        {
            // While the skill is active, a hit does not push the player, who keeps moving forward.
            // hittedTime does not advance in this branch.
            if (myInformation.activeSkill)
            {
                Vector3 dir = transform.TransformDirection(Vector3.forward) * myInformation.normalSpeed;
                rig.velocity = new Vector3(dir.x, rig.velocity.y, dir.z);
            }
            else
                OnHittedTime();
        }
    }

    void Gameover()
    {
        myInformation.isDead = true;
    }

    void DetectGameOver()
    {
        // The ray is cast 20 units straight down from the player. Ground tagged destroyenemy
        // beneath the player ends the game. GameOver sets isGameOver, so this fires only once.
        if (Physics.Raycast(transform.localPosition, Vector3.down, out RaycastHit hit, 20))
        {
            if (hit.collider.CompareTag("destroyenemy") && !sceneController.isWin && !sceneController.isGameOver)
            {
                Gameover();
                sceneController.GameOver();
                return;
            }
        }
    }

    void OnHittedTime()
    {
        hittedTime += Time.deltaTime;

        // The velocity below is still applied on the frame the state returns to NORMAL.
        if (hittedTime >= myInformation.timeDown)
            playerState = PlayerState.NORMAL;

        // The push points away from the enemy. With enemyPower 10 and inertiaPower 4, it is 6
        // units along -hitDirection. If inertiaPower is larger, the sign flips and the player is
        // pulled toward the enemy.
        Vector3 _power = -hitDirection * (enemyPower - myInformation.inertiaPower);

        // Each frame, the velocity blends halfway toward the push. Y is kept so the push stays
        // horizontal.
        rig.velocity = Vector3.Lerp(rig.velocity, new Vector3(_power.x, rig.velocity.y, _power.z), .5f);
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.CompareTag("Enemy"))
        {
            lastEnemy = col.gameObject;
            // The direction runs from the player to the enemy and is normalized, so only
            // enemyPower and inertiaPower scale the push.
            hitDirection = col.transform.position - transform.position;
            hitDirection = Vector3.Normalize(hitDirection);
            playerState = PlayerState.HITTED;
            hittedTime = 0;

            // The colliding enemy must have an Infomation component. Its attack power is read once
            // per hit.
            enemyPower = lastEnemy.GetComponent<Infomation>().atackPower;
            myInformation.timeActiveSkill = 0;

            Vector3 pos = col.contacts[0].point;
            gameManager.HitEffect(pos);
            audioController.PlayOneHit(0, false);
        }
        else if (col.gameObject.CompareTag("destroyenemy"))
            gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("dead"))
        {
            gameManager.DeadEffect(transform.localPosition);
        }
    }    
}
