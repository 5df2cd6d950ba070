/*
 * Groups HatMat, ScrafMat and NoseMat into listMat at indexes 0, 1 and 2; each call to
 * InitListMaterial appends all three again.
 */
using System.Collections.Generic;
using UnityEngine;

public class InitSkinComponent : MonoBehaviour
{
    public Material[] HatMat;
    public Material[] ScrafMat;
    public Material[] NoseMat;
    public List<Material[]> listMat = new List<Material[]>();
    public void InitListMaterial()
    {
        listMat.Add(HatMat);
        listMat.Add(ScrafMat);
        listMat.Add(NoseMat);
    }
}
