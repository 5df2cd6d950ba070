/*
 * Positions the camera each physics step: in demo mode it jumps to a fixed offset from a randomly
 * chosen enemy under enemyParent, otherwise it eases toward target plus offset. Each step it also
 * spins the first grandchild while the first child is active, and copies timeScale into
 * Time.timeScale. SetFieldOfView, called at start and by EnemyMovement when the player grows, sets
 * the view angle and lifts the offset by the target's size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class CameraController : MonoBehaviour
{
    public Transform target;
    public Transform camView;
    public Vector3 offset;
    private Camera cam;
    private SceneController sceneController;
    [SerializeField]
    private GameObject demoTarget;
    public GameObject enemyParent;

    float smoothSpeed = 0.125f;
    public float timeScale = 1.0f;
    void Start()
    {
        sceneController = GetComponentInParent<SceneController>();
        cam = GetComponent<Camera>();
        // Needs target to carry an Infomation, since SetFieldOfView reads its size; this first
        // call also applies the first offset lift.
        SetFieldOfView(40);
    }
    private void FixedUpdate()
    {
        if(sceneController.isDemo) {
            DemoMap();
        }
        else {
            MoveCamera();
        }
        if (transform.GetChild(0).gameObject.activeSelf)
        {
            transform.GetChild(0).GetChild(0).Rotate(0, 0, 1);
        }
        Time.timeScale = timeScale;
    }

    public void ChangeDemoTarget()
    {
        StartCoroutine(SwapDemotarget(5));
    }

    /// <summary>
    /// Every time seconds, for as long as demo mode lasts, switches to a random enemy child; an
    /// empty parent just waits another round. ChangeDemoTarget runs it with 5 seconds.
    /// </summary>
    IEnumerator SwapDemotarget(float time)
    {
        while (sceneController.isDemo)
        {
            yield return new WaitForSeconds(time);
            if(enemyParent.transform.childCount == 0) {
                continue;
            }

            int index = Random.Range(0, enemyParent.transform.childCount);
            demoTarget = enemyParent.transform.GetChild(index).gameObject;
        }
    }

    public void DemoMap()
    {
        if(enemyParent.transform.childCount == 0) {
            return;
        }

        // A missing or deactivated target is replaced by a random child; an empty parent was
        // already ruled out above.
        if (demoTarget == null)
        {
            int rand = Random.Range(0, enemyParent.transform.childCount);
            demoTarget = enemyParent.transform.GetChild(rand).gameObject;
        }
        else if(!demoTarget.activeSelf) {
            int rand = Random.Range(0, enemyParent.transform.childCount);
            demoTarget = enemyParent.transform.GetChild(rand).gameObject;
        }

        if(demoTarget.GetComponent<Infomation>().isDead) {
            return;
        }

        Vector3 desiredPosition = demoTarget.transform.position + new Vector3(-5,7,-4);
        // Lerp with t 1 returns desiredPosition itself, so the camera snaps to (-5, 7, -4) from
        // the target each step with no easing.
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, 1);

        transform.position = smoothedPosition;
        Vector3 lookPos = demoTarget.transform.localPosition;
        transform.LookAt(lookPos);
    }
    private void MoveCamera()
    {
        // At game over the camera stays where it is.
        if (sceneController.isGameOver) {
            return;
        }
        Vector3 desiredPosition = target.position + offset;
        // With smoothSpeed 0.125 the camera closes one eighth of the remaining gap each fixed
        // step, e.g. 8 units away becomes 7.
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);

        transform.position = smoothedPosition;
        Vector3 lookPos = target.localPosition + camView.localPosition;
        transform.LookAt(lookPos);
    }

    public void SetFieldOfView(float size)
    {
        cam.fieldOfView = size;

        // Example: size 0.75 gives growSize 2 and raises offset.y by 0.5; the rise is at most 1. The
        // rise adds to the current offset, so each call stacks on earlier ones.
        float growSize = (target.GetComponent<Infomation>().size - 0.25f)/0.25f;
        if (growSize * 0.25f > 1) {
            growSize = 4;
        }
        offset = new Vector3(offset.x, offset.y + growSize * 0.25f, offset.z);
    }
}
