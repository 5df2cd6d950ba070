using UnityEngine;

/// <summary>
/// Asks the player to rate the game after a win.
/// </summary>
public class RateMeNow : MonoBehaviour
{
    public GameObject dialogRate;

    public void ActiveRate()
    {
        dialogRate.SetActive(true);
    }

    public void RateNow()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public void CloseRate()
    {
        dialogRate.SetActive(false);
    }
}
