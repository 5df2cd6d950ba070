/*
 * Drives the match HUD and end screen: the skill button's charge, the kill and alive counts, the
 * player name field, and the coin reward at game end. Start caches the needed components, taking
 * the end-screen texts from children 1 to 3 of UIGameEnd's first child. It then restores or saves
 * the name and watches the field for edits. Coins are re-read from PlayerPrefs before each change,
 * so values written elsewhere are kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public GameObject debugText;
    public GameObject btn_activeSkill;
    private Animator btnAnimator;
    public GameObject effectBtnSkill;

    public GameObject KillNumber;

    [SerializeField] private GameObject UIGameEnd;

    [SerializeField] private GameObject inputName;
    [SerializeField] private Text textAlive;
    private InputField mainInputField;

    //end game

    private Text topText;
    private Text killtext;
    private Text coinText;

    [SerializeField] private Text textCoinEnd;

    private int coin;

    public string key_player_name = "player_name";
    private string key_coin = "key_coin";

    private void Start()
    {
        btnAnimator = btn_activeSkill.GetComponent<Animator>();
        mainInputField = inputName.GetComponent<InputField>();
        btnAnimator.enabled = false;
        topText = UIGameEnd.transform.GetChild(0).GetChild(1).GetComponent<Text>();
        killtext = UIGameEnd.transform.GetChild(0).GetChild(2).GetComponent<Text>();
        coinText = UIGameEnd.transform.GetChild(0).GetChild(3).GetComponent<Text>();

        GetPlayerName();
        mainInputField.onValueChanged.AddListener(delegate { ValueChangeCheck(); });
        coin = PlayerPrefs.GetInt(key_coin);
    }

    /// <summary>
    /// An empty field deletes the saved key instead of saving a blank name, so GetPlayerName later
    /// keeps whatever the field shows.
    /// </summary>
    public void ValueChangeCheck()
    {
        string name = mainInputField.text;

        if (name.Equals(string.Empty) || name == null)
        {
            PlayerPrefs.DeleteKey(key_player_name);
        }
        else
        {
            PlayerPrefs.SetString(key_player_name, name);
        }
    }

    public void UpdateCoundKill(int number)
    {
        KillNumber.GetComponent<Text>().text = number.ToString();
    }

    /// <summary>
    /// time runs on a 0–100 scale. From 100 up, the button animation and effect switch on; below it
    /// they are off and the effect's scale is reset. The fill shows time / 100, so 50 fills half.
    /// </summary>
    public void UpdateTimeActiveSkill(float time)
    {
        if (time >= 100)
        {
            btnAnimator.enabled = true;
            effectBtnSkill.SetActive(true);
        }
        else
        {
            btnAnimator.enabled = false;
            effectBtnSkill.SetActive(false);
            effectBtnSkill.transform.localScale = new Vector3(1, 1, 1);
        }

        btn_activeSkill.transform.GetChild(0).GetComponent<Image>().fillAmount = time / 100;
    }

    public void DebugText(Vector3 v)
    {
        debugText.GetComponent<Text>().text = string.Empty + v;
    }

    /// <summary>
    /// The winner (top 1) gets 15 plus 2 per kill, and everyone else gets 2 per kill. For example,
    /// winning with 3 kills adds 21. The total is added to the freshly read coins and saved.
    /// </summary>
    public void UpdateUiGameEnd(int top, int kill)
    {
        coin = PlayerPrefs.GetInt(key_coin);
        topText.text = top.ToString();
        killtext.text = kill.ToString();
        effectBtnSkill.SetActive(false);

        var plusScore = 0;
        if (top == 1)
        {
            coinText.text = "+" + (15 + kill * 2);
            plusScore = (15 + kill * 2);
        }
        else
        {
            coinText.text = "+" + (kill * 2);
            plusScore = kill * 2;
        }

        coin += plusScore;
        PlayerPrefs.SetInt(key_coin, coin);
        textCoinEnd.text = coin.ToString();
    }

    /// <summary>
    /// Re-reads the saved coins after a reward has been added elsewhere.
    /// </summary>
    public void UpdateCoinAfterRerard()
    {
        coin = PlayerPrefs.GetInt(key_coin);
        textCoinEnd.text = coin.ToString();
    }

    /// <summary>
    /// Fills the field with the saved name. If none is saved, it saves the field's current text
    /// when that text isn't empty.
    /// </summary>
    public void GetPlayerName()
    {
        if (PlayerPrefs.HasKey(key_player_name))
        {
            string name = PlayerPrefs.GetString(key_player_name);
            inputName.GetComponent<InputField>().text = name;
        }
        else
        {
            string name = inputName.GetComponent<InputField>().text;
            if (!name.Equals(string.Empty) || name == null)
            {
                PlayerPrefs.SetString(key_player_name, name);
            }
        }
    }

    public void UpdateAlive(int num)
    {
        textAlive.text = num.ToString();
    }
}
