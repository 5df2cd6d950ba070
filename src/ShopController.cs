/*
 * Runs the accessory shop: it builds a grid of three accessory categories (hat, scarf, nose) with
 * prices, previews the chosen items on a model, and lets the player buy and equip them with coins
 * kept in PlayerPrefs under "key_coin". Awake builds the grid and resets the view. OnEnable runs
 * after it and does three things in order: it takes the accessory materials from a parent
 * InitSkinComponent, loads or creates the owned and equipped state as JSON under "skin_stage", and
 * reads the coin count. A click on an item goes to PreviewAtIndex, which stores its position for
 * UnlockSkin to buy. A separate carousel cycles the cat preview material and wraps at both ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using ToastPlugin;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ShopController : MonoBehaviour
{
    [SerializeField] private GameObject playerShop;
    [SerializeField] private MeshRenderer CatPreview;
    [SerializeField] private Text textNumofSkin;
    [SerializeField] private GameObject btnUnlock;
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject ContentListItem;
    [SerializeField] private GameObject groupItemPrefab;
    [SerializeField] private List<Sprite> listHat;
    [SerializeField] private List<Sprite> listScraf;
    [SerializeField] private List<Sprite> listNose;
    [SerializeField] private GameObject skinObj;
    [SerializeField] private Material[] catMatPreview;
    /// <summary>
    /// Index into catMatPreview that the preview shows. It is reset to 0 each time the shop opens.
    /// </summary>
    private int indexSkinPlayer;

    [SerializeField] private Text shopCoin;
    /// <summary>
    /// Cached copy of the saved coin count. UnlockSkin and AnimationAddScore change it and write it
    /// straight back to PlayerPrefs.
    /// </summary>
    private int currentCoin;

    [SerializeField] private List<int> listHatPrice;
    [SerializeField] private List<int> listScrafPrice;
    [SerializeField] private List<int> listNosePrice;
    private string[] Name = {"Hat", "Scaf", "Nose"};

    /// <summary>
    /// The last item passed to PreviewAtIndex: x is the category, y the item within it. UnlockSkin
    /// buys this item, so it acts on whatever was previewed last, or on (0,0) if nothing was.
    /// </summary>
    private Vector2 clickatIndex;

    /// <summary>
    /// These four lists, the skin components, skinObj's children and listMatSkin are all indexed by
    /// category first and item second, in the same Hat, Scarf, Nose order.
    /// </summary>
    private List<List<Sprite>> listItem = new List<List<Sprite>>();
    private List<Material[]> listMatSkin = new List<Material[]>();
    private List<List<GameObject>> listItemObj = new List<List<GameObject>>();
    private List<List<int>> listPrice = new List<List<int>>();

    /// <summary>
    /// Saved shop state, turned to and from JSON with LitJson's JsonMapper. The public properties
    /// are the serialized values, and the parameterless constructors let JsonMapper.ToObject build
    /// instances when it loads.
    /// </summary>
    public class SkinObject
    {
        public class SkinComponent
        {
            /// <summary>
            /// listSkin holds the item indices to walk, listBought the indices the player owns,
            /// isUse whether the category is worn, and indexDefault the selected item, with -1
            /// meaning none.
            /// </summary>
            public SkinComponent(string name, List<int> listSkin, List<int> listBought, bool isUse, int indexDefault)
            {
                this.name = name;
                this.listSkin = listSkin;
                this.listBought = listBought;
                this.isUse = isUse;
                this.indexDefault = indexDefault;
            }

            public SkinComponent()
            {
            }

            public string name { get; set; }
            public List<int> listSkin { get; set; }
            public List<int> listBought { get; set; }
            public bool isUse { get; set; }
            public int indexDefault { get; set; }
        }

        public List<SkinComponent> listSkinComponent { get; set; }
    }

    private SkinObject skin;

    #region sceneController

    private SceneController sceneController;

    #endregion

    /// <summary>
    /// Unity runs Awake before OnEnable, so listItemObj is already built when UnlockObjectHasbought
    /// indexes it here. Materials must be loaded before the skin state because that step ends in
    /// PreviewModel.
    /// </summary>
    private void OnEnable()
    {
        UpdateListMaterial();
        InitSkinOjbectToString();
        UpdateCoin();
    }

    public void UpdateCoin()
    {
        // PlayerPrefs.GetInt returns 0 when the key has never been saved.
        currentCoin = PlayerPrefs.GetInt("key_coin");
        shopCoin.text = currentCoin.ToString();
    }

    public void UpdateListMaterial()
    {
        // OnEnable runs this first, so PreviewModel and PreviewAtIndex find the materials.
        listMatSkin = GetComponentInParent<InitSkinComponent>().listMat;
    }

    /// <summary>
    /// The order of these Add calls sets the category index that GenarateItem, the saved skin and
    /// skinObj's children all rely on.
    /// </summary>
    private void Awake()
    {
        sceneController = GetComponentInParent<SceneController>();

        listItem.Add(listHat);
        listItem.Add(listScraf);
        listItem.Add(listNose);

        listPrice.Add(listHatPrice);
        listPrice.Add(listScrafPrice);
        listPrice.Add(listNosePrice);
        GenarateItem();
        OnOpenShop();
    }

    /// <summary>
    /// Makes one group prefab instance per category. Each child j of a group becomes item (i, j),
    /// gets its price, and shows its sprite in child 1. The price and sprite lists for each
    /// category need at least as many entries as the group has children.
    /// </summary>
    private void GenarateItem()
    {
        for (int i = 0; i < 3; i++)
        {
            List<GameObject> list = new List<GameObject>();

            GameObject g = Instantiate(groupItemPrefab, Vector3.zero, Quaternion.identity);
            // SetParent keeps the world transform by default, so the local scale, position and
            // rotation are reset afterwards to fit the layout.
            g.transform.SetParent(ContentListItem.transform);
            g.transform.localScale = new Vector3(1, 1, 1);
            g.transform.localPosition = Vector3.zero;
            g.transform.localRotation = Quaternion.identity;

            for (int j = 0; j < g.transform.childCount; j++)
            {
                g.transform.GetChild(j).GetComponent<ItemController>().index = new Vector2(i, j);

                g.transform.GetChild(j).GetComponent<ItemController>().OnSetPrice(listPrice[i][j]);
                g.transform.GetChild(j).GetChild(1).GetComponent<Image>().sprite = listItem[i][j];
                list.Add(g.transform.GetChild(j).gameObject);
            }

            listItemObj.Add(list);
        }
    }

    private void InitSkinOjbectToString()
    {
        // On first run, builds three components with nothing bought and nothing worn, then saves
        // them at once so later runs load them from JSON. All three share one listSkin list
        // holding 0, 1 and 2.
        if (!PlayerPrefs.HasKey("skin_stage"))
        {
            skin = new SkinObject();
            List<int> listindexSkin = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                listindexSkin.Add(i);
            }

            SkinObject.SkinComponent hatComponent = new SkinObject.SkinComponent("Hat", listindexSkin,
                new List<int>(), false, -1);
            SkinObject.SkinComponent scafComponent = new SkinObject.SkinComponent("Sraf", listindexSkin,
                new List<int>(), false, -1);
            SkinObject.SkinComponent nostComponent = new SkinObject.SkinComponent("Nose", listindexSkin,
                new List<int>(), false, -1);

            List<SkinObject.SkinComponent> listSkinComponent = new List<SkinObject.SkinComponent>();
            listSkinComponent.Add(hatComponent);
            listSkinComponent.Add(scafComponent);
            listSkinComponent.Add(nostComponent);

            skin.listSkinComponent = listSkinComponent;
            string jsonstring = JsonMapper.ToJson(skin);
            PlayerPrefs.SetString("skin_stage", jsonstring);
        }
        else
        {
            string jsonString = PlayerPrefs.GetString("skin_stage");
            skin = JsonMapper.ToObject<SkinObject>(jsonString);
        }

        UnlockObjectHasbought();
    }

    /// <summary>
    /// Child i of skinObj shows category i's worn item. It is hidden when no item is selected (-1)
    /// or the category is switched off.
    /// </summary>
    private void PreviewModel()
    {
        for (int i = 0; i < skin.listSkinComponent.Count; i++)
        {
            if (skin.listSkinComponent[i].indexDefault != -1 && skin.listSkinComponent[i].isUse)
            {
                skinObj.transform.GetChild(i).gameObject.SetActive(true);
                skinObj.transform.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial =
                    listMatSkin[i][skin.listSkinComponent[i].indexDefault];
            }
            else
            {
                skinObj.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Brings the grid in line with the saved state. Each owned item has its children 3 and 4
    /// hidden, and the first child of child 1 is shown only on the worn item of each category. It
    /// walks listSkin's entries, not the grid's children, and ends by refreshing the model.
    /// </summary>
    private void UnlockObjectHasbought()
    {
        for (int i = 0; i < skin.listSkinComponent.Count; i++)
        {
            for (int j = 0; j < skin.listSkinComponent[i].listSkin.Count; j++)
            {
                if (skin.listSkinComponent[i].listBought.Contains(j))
                {
                    listItemObj[i][j].transform.GetChild(4).gameObject.SetActive(false);
                    listItemObj[i][j].transform.GetChild(3).gameObject.SetActive(false);
                }

                var indexDefault = skin.listSkinComponent[i].indexDefault;
                var isUse = skin.listSkinComponent[i].isUse;

                if (isUse && indexDefault == j)
                {
                    listItemObj[i][j].transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    listItemObj[i][j].transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
                }
            }
        }

        PreviewModel();
    }

    /// <summary>
    /// Resets the view on close, so the next opening starts at the first cat material with no item
    /// highlighted.
    /// </summary>
    private void OnDisable()
    {
        OnOpenShop();
    }

    /// <summary>
    /// Hides the unlock button, goes back to cat material 0, hides every accessory on the model,
    /// and clears each item's highlight (child 2) and enlarged scale. When the shop opens, OnEnable
    /// runs afterwards and shows the worn accessories again.
    /// </summary>
    public void OnOpenShop()
    {
        btnUnlock.SetActive(false);
        indexSkinPlayer = 0;
        CatPreview.sharedMaterial = catMatPreview[indexSkinPlayer];
        UpdateTextNofSkin();

        for (int i = 0; i < skinObj.transform.childCount; i++)
        {
            skinObj.transform.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < listItemObj.Count; i++)
        {
            for (int j = 0; j < listItemObj[i].Count; j++)
            {
                listItemObj[i][j].transform.GetChild(2).gameObject.SetActive(false);
                listItemObj[i][j].transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    private void UpdateTextNofSkin()
    {
        // For example, index 0 with four materials shows "1/4".
        textNumofSkin.GetComponent<Text>().text = (indexSkinPlayer + 1) + "/" + catMatPreview.Length;
    }

    /// <summary>
    /// Wraps forward: with three materials, index 2 goes back to 0.
    /// </summary>
    public void NextSkin()
    {
        if (indexSkinPlayer >= catMatPreview.Length - 1)
        {
            indexSkinPlayer = 0;
        }
        else
        {
            indexSkinPlayer++;
        }

        CatPreview.sharedMaterial = catMatPreview[indexSkinPlayer];
        UpdateTextNofSkin();
    }

    public void PreviousSkin()
    {
        // Wraps backward: index 0 goes to the last material.
        if (indexSkinPlayer <= 0)
        {
            indexSkinPlayer = catMatPreview.Length - 1;
        }
        else
        {
            indexSkinPlayer--;
        }

        CatPreview.sharedMaterial = catMatPreview[indexSkinPlayer];
        UpdateTextNofSkin();
    }

    /// <summary>
    /// Puts item (x, y) on the model whether or not it is owned, highlights and enlarges it, and
    /// gives its child 3 a punch-scale effect. If the item isn't owned, the unlock button appears
    /// and nothing is saved. If it is owned, clicking it again toggles whether the category is
    /// worn, and clicking another owned item equips that one; then the state is saved and the grid
    /// and model are refreshed.
    /// </summary>
    public void PreviewAtIndex(Vector2 v)
    {
        clickatIndex = v;
        int x = (int) v.x;
        int y = (int) v.y;
        skinObj.transform.GetChild(x).gameObject.SetActive(true);
        skinObj.transform.GetChild(x).GetComponent<MeshRenderer>().sharedMaterial = listMatSkin[x][y];
        for (int i = 0; i < listItemObj[x].Count; i++)
        {
            if (i == y)
            {
                listItemObj[x][i].transform.GetChild(2).gameObject.SetActive(true);
                iTween.PunchScale(listItemObj[x][i].transform.GetChild(3).gameObject, new Vector3(1.05f, 1.05f, 1), 0.5f);
                listItemObj[x][i].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            }
            else
            {
                listItemObj[x][i].transform.GetChild(2).gameObject.SetActive(false);
                listItemObj[x][i].transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        if (!skin.listSkinComponent[x].listBought.Contains(y))
        {
            btnUnlock.SetActive(true);
        }
        else
        {
            // The body always updates category x and runs once per component. With three
            // components, clicking the worn item flips isUse three times, a net flip. Clicking
            // another owned item sets it as worn and then flips isUse twice, so it stays worn.
            for (int i = 0; i < skin.listSkinComponent.Count; i++)
            {
                if (skin.listSkinComponent[x].indexDefault == y)
                {
                    skin.listSkinComponent[x].isUse = !skin.listSkinComponent[x].isUse;
                }
                else
                {
                    skin.listSkinComponent[x].indexDefault = y;
                    skin.listSkinComponent[x].isUse = true;
                }
            }

            PlayerPrefs.SetString("skin_stage", JsonMapper.ToJson(skin));
            UnlockObjectHasbought();
            btnUnlock.SetActive(false);
        }
    }

    /// <summary>
    /// Buys the last previewed item. For example, with 50 coins and a price of 80 it only shows a
    /// toast. With enough coins it takes the price, saves the coins, adds the item to listBought if
    /// it isn't there yet, equips it, saves the state and refreshes the view.
    /// </summary>
    public void UnlockSkin()
    {
        var x = (int) clickatIndex.x;
        var y = (int) clickatIndex.y;
        var price = listPrice[x][y];

        if (currentCoin < price)
        {
            ToastHelper.ShowToast("Sorry, you do not have enough coin!", false);
            return;
        }

        currentCoin = currentCoin - price;
        PlayerPrefs.SetInt("key_coin", currentCoin);
        shopCoin.text = currentCoin.ToString();
        btnUnlock.SetActive(false);

        if (!skin.listSkinComponent[x].listBought.Contains(y))
        {
            skin.listSkinComponent[x].listBought.Add(y);
        }

        skin.listSkinComponent[x].isUse = true;
        skin.listSkinComponent[x].indexDefault = y;
        PlayerPrefs.SetString("skin_stage", JsonMapper.ToJson(skin));
        UnlockObjectHasbought();
    }

    private void Update()
    {
        RotatePlayer();
    }

    private void RotatePlayer()
    {
        // Turns one degree per frame, so the spin speed depends on the frame rate.
        playerShop.transform.Rotate(new Vector3(0, -1f, 0));
    }

    public void GetReward()
    {
        // The int overload of Random.Range leaves out its maximum, so this grants 10 to 19 coins.
        var random = Random.Range(10, 20);

        StartCoroutine(AnimationAddScore(0.01f, random));
    }

    /// <summary>
    /// Adds one coin per step and saves after each one, so coins already added stay saved if the
    /// coroutine stops early. It stops if this GameObject is deactivated.
    /// </summary>
    IEnumerator AnimationAddScore(float t, int max)
    {
        for (int i = 0; i < max; i++)
        {
            currentCoin += 1;
            shopCoin.text = currentCoin.ToString();
            PlayerPrefs.SetInt("key_coin", currentCoin);
            yield return new WaitForSeconds(t);
        }
    }
}
