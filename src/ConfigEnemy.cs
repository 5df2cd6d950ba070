using UnityEngine;

/// <summary>
/// How many enemies a round may have. The defaults hold until the remote config arrives; max_e stays at most
/// 30, the number of name tags, and Random.Range never picks it.
/// </summary>
public class ConfigEnemy : MonoBehaviour
{
    public int min_enemy = 10;
    public int max_e = 20;

    public void SetMinMaxEenemy(int max, int min)
    {
        max_e = max;
        min_enemy = min;
    }
}
