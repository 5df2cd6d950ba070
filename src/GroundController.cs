/*
 * Picks a random arena each round, shrinks it over time and keeps the navigation mesh in step.
 * GetRandomMap resets every ground child and point child to scale 10, shows one arena, sizes it
 * with RandomScale, sets its material and bakes the NavMesh. ActiveScale then shows the matching
 * point group and starts the shrink. FixedUpdate shrinks the arena and the points together until
 * the arena's x scale reaches 3, while Update refreshes the NavMesh every 50 frames during the
 * shrink.
 */
using UnityEngine;
using UnityEngine.AI;
public class GroundController : MonoBehaviour
{
    public NavMeshSurface navMeshSurface;
    public GameObject MapGround;
    public Transform[] Map;
    [SerializeField]
    private Transform MapPlay;
    public GameObject AllPoint;
    private Vector3 finalSize;
    /// <summary>
    /// Taken off once per physics step, so going from 10 down to 3 takes 3500 steps.
    /// </summary>
    private Vector3 reduceSize = new Vector3(0.002f, 0f, 0.002f);
    private bool needScale;
    /// <summary>
    /// Starting above 50 makes the first frame of a shrink refresh the NavMesh straight away.
    /// </summary>
    private int count = 100;
    [SerializeField]
    private SceneController sceneController;
    public GameObject point;
    /// <summary>
    /// -1 matches no index, so the first call may pick any map.
    /// </summary>
    private int lastMap = -1;
    // Start is called before the first frame update
    void Start()
    {
        
    }
    public void GetRandomMap(int num)
    {
        
        ResetMap();
        AllPoint.transform.SetParent(point.transform);
        AllPoint.transform.localScale = new Vector3(10f, 1, 10f);
        int random = Random.Range(0, Map.Length);
        // Draws again so the same arena doesn't come up twice in a row; the length check keeps a
        // single map from looping forever.
        while (random == lastMap && Map.Length > 1)
        {
            random = Random.Range(0, Map.Length);
        }
        lastMap = random;
        for(int i = 0; i < MapGround.transform.childCount; i++)
        {
            if(i == random)
            {
                MapGround.transform.GetChild(i).gameObject.SetActive(true);
            } else
            {
                MapGround.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        // The same index selects both a MapGround child and a Map entry, so the two must list the
        // arenas in the same order.
        MapPlay = Map[random];
        sceneController.indexMap = random;
        MapPlay.transform.localScale = new Vector3(10f, MapPlay.transform.localScale.y, 10f);
        RandomScale(num);
        MapPlay.transform.GetComponentInChildren<MeshRenderer>().sharedMaterial =
        GetComponent<GameManager>().RandomMapMaterial();
        // Target scale for the end of the shrink; y is kept so only the width changes.
        finalSize = new Vector3(3f, MapPlay.transform.localScale.y, 3f);
        navMeshSurface.BuildNavMesh();
    }

    private void RandomScale(int num)
    {
        float size;
        // Below 15 the inner scale falls between 8 and 9, otherwise between 9 and 10.
        if(num < 15)
        {
            size = Random.Range(8f, 9f);
        } else
        {
            size = Random.Range(9f, 10f);
        }
        MapPlay.transform.GetChild(0).localScale = new Vector3(size, 1, size);
        for(int i = 0; i < AllPoint.transform.childCount; i++)
        {
            var child = AllPoint.transform.GetChild(i);
            child.localScale = new Vector3(size, 1, size);
        }

    }

    private void ResetMap()
    {
        for(int i = 0; i < MapGround.transform.childCount; i++)
        {
            var child = MapGround.transform.GetChild(i);
            child.localScale = new Vector3(10f, 1, 10f);
        }
        for (int i = 0; i < AllPoint.transform.childCount; i++)
        {
            var child = AllPoint.transform.GetChild(i);
            child.localScale = new Vector3(10f, 1, 10f);
        }
    }
    public void ActiveScale()
    {
       // Only AllPoint's child at index 1 holds per-map groups; the one at indexMap is shown and
       // the rest are hidden.
       for(int i = 0; i < AllPoint.transform.GetChild(1).childCount; i++)
        {
            if(i == sceneController.indexMap)
            {
                AllPoint.transform.GetChild(1).GetChild(i).gameObject.SetActive(true);
            } else
            {
                AllPoint.transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
            }
        }
        needScale = true;
    }
    private void FixedUpdate()
    {
        // Pauses while isWin is set; the shrink carries on if isWin is cleared while needScale is
        // still true.
        if (!needScale || sceneController.isWin)
            return;
        MapPlay.localScale -= reduceSize;
        AllPoint.transform.localScale -= reduceSize;
        // Snaps to exactly 3, since repeated 0.002 steps can end slightly below it.
        if (MapPlay.localScale.x <= 3f)
        {
            MapPlay.localScale = finalSize;
            AllPoint.transform.localScale = finalSize;
            needScale = false;
        }
    }
    void Update()
    {
        if(needScale)
        {
            if(count >= 50)
            {
                count = 0;
                // Refreshing only once every 50 frames keeps NavMesh rebuilds from running every
                // frame.
                navMeshSurface.UpdateNavMesh(navMeshSurface.navMeshData);
                
            }
            count += 1;
        }
    }
}
