/*
 * Shows the saved player name in this object's first child and keeps that label over the player on
 * screen. UpdateName is called by SceneController.Play. LateUpdate hides the label while the
 * player is inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerName : MonoBehaviour
{
    private UIManager uiManager;

    public GameObject Player;

    private void Awake()
    {
        uiManager = GetComponentInParent<UIManager>();
    }

    public void UpdateName()
    {
        string playerName = string.Empty;

        // With no saved name, the label falls back to "No Name".
        if (!PlayerPrefs.HasKey(uiManager.key_player_name))
        {
            playerName = "No Name";
        }
        else
        {
            playerName = PlayerPrefs.GetString(uiManager.key_player_name);
        }

        transform.GetChild(0).GetComponent<Text>().text = playerName;
    }

    private void LateUpdate()
    {
        if (!Player.activeInHierarchy)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            return;
        }
        else
            transform.GetChild(0).gameObject.SetActive(true);

        // The label is placed 0.5 units above the player's world position, converted to screen
        // space. It runs in LateUpdate so it uses this frame's final position.
        transform.GetChild(0).position = Camera.main.WorldToScreenPoint(Player.transform.position + new Vector3(0, 0.5f, 0));
    }
}
