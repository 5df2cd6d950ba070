/*
 * Stores groups of marker transforms for each map and hands out random positions for the current
 * map. Awake treats child i of TargetObj, and of GotargetObj, as map i, and that child's own
 * children as its points. SetDefaultTargetAndGoTarget copies the current map's groups into
 * targetPos and goTargetPos, so it must run before either random getter. getRandomTarget never
 * returns an index already in listPoint, while getRandomGotarget may repeat points.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class TargetPoint : MonoBehaviour
{
    [SerializeField] private SceneController sceneController;

    public GameObject TargetObj;
    public GameObject GotargetObj;

    public List<Transform> targetPos = new List<Transform>();
    public List<Transform> goTargetPos = new List<Transform>();

    public List<int> listPoint = new List<int>();

    public List<List<Transform>> listTargetTranform = new List<List<Transform>>();
    public List<List<Transform>> listGoTargetTranform = new List<List<Transform>>();

    private void Awake()
    {
        InitTargetTranform();
    }

    private void InitTargetTranform()
    {
        //Init Targetpos
        for (int i = 0; i < TargetObj.transform.childCount; i++)
        {
            List<Transform> list = new List<Transform>();
            for (int j = 0; j < TargetObj.transform.GetChild(i).childCount; j++)
            {
                Transform getTransform = TargetObj.transform.GetChild(i).GetChild(j);
                list.Add(getTransform);
            }

            listTargetTranform.Add(list);
        }

        //Init GoTargetPos
        for (int i = 0; i < GotargetObj.transform.childCount; i++)
        {
            List<Transform> list = new List<Transform>();
            for (int j = 0; j < GotargetObj.transform.GetChild(i).childCount; j++)
            {
                Transform getTransform = GotargetObj.transform.GetChild(i).GetChild(j);
                list.Add(getTransform);
            }

            listGoTargetTranform.Add(list);
        }
    }

    /// <summary>
    /// Clears both lists first, so calling this again replaces the points instead of adding to
    /// them. indexMap must be below the number of map groups.
    /// </summary>
    public void SetDefaultTargetAndGoTarget()
    {
        targetPos.Clear();
        goTargetPos.Clear();

        var index = sceneController.indexMap;

        for (int i = 0; i < listTargetTranform[index].Count; i++)
        {
            var pos = listTargetTranform[index][i];
            targetPos.Add(pos);
        }

        for (int i = 0; i < listGoTargetTranform[index].Count; i++)
        {
            var pos = listGoTargetTranform[index][i];
            goTargetPos.Add(pos);
        }
    }

    public Vector3 getRandomTarget()
    {
        // The first draw is always replaced. The loop keeps drawing until it finds an index not in
        // listPoint, so it never ends if listPoint already holds every index of targetPos.
        int random = Random.Range(0, targetPos.Count);
        do
        {
            random = Random.Range(0, targetPos.Count);
        } while (listPoint.Contains(random));

        listPoint.Add(random);
        return targetPos[random].position;
    }

    public Vector3 getRandomGotarget()
    {
        // The int Random.Range leaves out Count, so any index of goTargetPos can come up,
        // including repeats.
        int random = Random.Range(0, goTargetPos.Count);
        return goTargetPos[random].position;
    }
}
