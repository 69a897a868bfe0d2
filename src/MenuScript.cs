/*
 * Drives the main menu scene. Awake updates saved data (daily counter, starting inventory,
 * first-run quality and resolution), shows the first page and the saved character, drops any
 * Photon connection and adds two extra UI labels beside the Start button. UI buttons then call the
 * public methods: ShowMenu switches child pages, the shop methods either preview or persist
 * depending on CurrentShopType, and Play loads the online lobby or an offline game. Static fields
 * such as firstStart, ScreenW/ScreenH and Disconnected survive scene reloads and carry state
 * between visits to the menu.
 */
using ControlFreak2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

public class MenuScript : MonoBehaviour
{
    public string firstMenu = "Main";
    public Text MenuName;
    /// <summary>
    /// Static, so the value set by ChangeItem outlives the menu scene.
    /// </summary>
    public static int ChangeItemIndex;
    public GameObject[] CharacterPrefabs;
    public GameObject CurrentCharacter;
    AudioSource audioSource;
    /// <summary>
    /// Filled only while still zero, so the 0.7 and 0.6 factors in Awake always scale the first
    /// reading, not a resolution that was already reduced.
    /// </summary>
    public static int ScreenW, ScreenH;
    public GameObject BuyButton, Donthaveenught;
    /// <summary>
    /// Points at the most recent menu instance; it is set in Awake.
    /// </summary>
    public static MenuScript instatiate;
    public bool OnFirst = true;
    /// <summary>
    /// Hours added to the current time before the daily check; a value of 24 makes a full day
    /// appear to have passed.
    /// </summary>
    public int debugTime;
    public GameObject InstagramAlert;
    public GameObject RewardAlert;

    [SerializeField]
    private GameObject NotEnoughRamPanel;

    [SerializeField]
    private GameObject DisconnectedPanel;

    /// <summary>
    /// Item ids written as inventory0 to inventory5 when the menu finds no inventory0 key.
    /// </summary>
    public static int[] FirstStartWeapons = new int[] { 4, 11, 2, 51,40, 21 };

    /// <summary>
    /// When true on Awake, DisconnectedPanel is spawned once and the flag is cleared, so the next
    /// visit does not show it again.
    /// </summary>
    public static bool Disconnected = false;

    /// <summary>
    /// Static, so only the first menu Awake in a run skips SaveSystem.SaveToDisk; every later
    /// return to the menu saves first.
    /// </summary>
    private static bool firstStart = true;

    public void GoToHudLayoutTool()
    {
        SceneManager.LoadScene("hudlayoutTool");
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            // Random.Range with int bounds excludes the upper bound, so names run from Pic1.png to
            // Pic999.png, and a repeated number overwrites the older shot.
            ScreenCapture.CaptureScreenshot("Pic" + UnityEngine.Random.Range(1, 1000) + ".png");
        }
    }

    /// <summary>
    /// Order matters here: the daily check runs before ShowMenu so the reward flag is already set,
    /// ScreenW/ScreenH are filled before the first-run scaling uses them, and the saved resolution
    /// is applied after that scaling may have stored it.
    /// </summary>
    void Awake()
    {
        if (firstStart)
        {
            firstStart = false;
        }
        else
        {
            SaveSystem.SaveToDisk();
        }

        if (PlayerPrefs.GetInt("getmoreopened") == 1)
            InstagramAlert.SetActive(false);

        // Dates are stored as midnight of the day in round-trip "O" format, which ParseExact below
        // reads back with the invariant culture.
        var dt = DateTime.Today.ToString("O");
        // True when StartTime already existed, meaning the game ran before; the lbCheck block uses
        // it.
        bool isntfirststart = false;
        if (!SaveSystem.HasKey("StartTime"))
        {
            SaveSystem.SetString("StartTime", dt);
        } else
        {
            isntfirststart = true;
        }
        Debug.LogError("dfsd: " + SaveSystem.GetString("StartTime"));
        var pt = DateTime.ParseExact(SaveSystem.GetString("StartTime"), "O", CultureInfo.InvariantCulture);
        var ct = DateTime.Now;

        ct = ct.AddHours(debugTime);

        var timeInterval = ct - pt;

        Debug.Log(" Last claim was " + (long)timeInterval.TotalHours + " hours ago.");
        // d counts whole days since the stored midnight, and Math.Abs also counts a stored date in
        // the future. Example: stored yesterday, now 10:00 with debugTime 0 gives 34 hours and d =
        // 1; 23:00 on the stored day gives 23 hours and d = 0.
        var d = (int)(Math.Abs(timeInterval.TotalHours) / 24);

        Debug.LogError("keramia " + d);
        // StartTime is reset to today, so the next increment needs another full day counted from
        // this midnight.
        if (d >=1 )
        {
            SaveSystem.SetInt("Daily",SaveSystem.GetInt("Daily")+1);
            SaveSystem.SetString("StartTime", DateTime.Today.ToString("O"));
            // The flag is set only while Daily is below 12. ShowMenu("DailyReward") resets it to
            // 0, and a value of 0 hides RewardAlert further down.
            if (SaveSystem.GetInt("Daily") < 12)
                PlayerPrefs.SetInt("DailyRewardOpened", 1);
        }

        instatiate = this;
        // -1 equals SleepTimeout.NeverSleep, which keeps the screen on.
        Screen.sleepTimeout = -1;
        audioSource = GetComponent<AudioSource>();
        CFCursor.lockState = CursorLockMode.None;
        CFCursor.visible = true;
        // With OnFirst false, no page switch happens and the child pages keep their state as
        // placed in the scene.
        if (OnFirst)
            ShowMenu(firstMenu);

        // Only inventory0 is checked: if it exists, nothing is written, whatever the other five
        // keys hold.
        if(!PlayerPrefs.HasKey("inventory"+0))
        {
            for (int i = 0; i < FirstStartWeapons.Length; i++)
            {
                PlayerPrefs.SetInt("inventory" + i, FirstStartWeapons[i]);
            }
        }

        // Goes through ChangeCharacter, so the saved index (default 0) is written back before the
        // prefab is spawned.
        ChangeCharacter(SaveSystem.GetInt("Character", 0));

        // Any open connection is closed here, so Play starts from a disconnected state in both
        // branches.
        if (PhotonNetwork.connected)
        {
            print("photonDisconnect");
            PhotonNetwork.Disconnect();
        }

        if (ScreenW == 0)
        {
            var resCur = Screen.currentResolution;
            ScreenW = resCur.width;
            ScreenH = resCur.height;
        }

        // Runs once per install: when lbCheck is missing and a StartTime already existed, the
        // quality level is raised by one step.
        if (!PlayerPrefs.HasKey("lbCheck"))
        {
            PlayerPrefs.SetInt("lbCheck", 1);
            if (isntfirststart)
            {
                QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() + 1);
            }

        }

        if (Disconnected)
        {
            Disconnected = false;
            Instantiate(DisconnectedPanel);
        }

        // Runs on the very first start. The first memory threshold exceeded wins: 1800 MB fails
        // 2700, 2300 and 2000, then gets level 2 with no resolution change. 1200 MB gets level 1
        // and, from a 1920x1080 reading, stores 1344x756.
        if (!SaveSystem.HasKey("FirstStart"))
        {
            SaveSystem.SetInt("FirstStart", 1);

            if (SystemInfo.systemMemorySize > 2700)
            {
                QualitySettings.SetQualityLevel(5);
            }
            else if (SystemInfo.systemMemorySize > 2300)
            {
                QualitySettings.SetQualityLevel(4);
            }
            else if (SystemInfo.systemMemorySize > 2000)
            {
                QualitySettings.SetQualityLevel(3);
            }
            else if (SystemInfo.systemMemorySize > 1350)
            {
                QualitySettings.SetQualityLevel(2);
            }
            else if (SystemInfo.systemMemorySize > 1000)
            {
                QualitySettings.SetQualityLevel(1);
                PlayerPrefs.SetInt("ResW", Mathf.RoundToInt(ScreenW * 0.7f));
                PlayerPrefs.SetInt("ResH", Mathf.RoundToInt(ScreenH * 0.7f));
            }
            else
            {
                Instantiate(NotEnoughRamPanel);
                QualitySettings.SetQualityLevel(0);
                PlayerPrefs.SetInt("ResW", Mathf.RoundToInt(ScreenW * .6f));
                PlayerPrefs.SetInt("ResH", Mathf.RoundToInt(ScreenH * .6f));
            }
        }

        // Applied on every Awake, so a reduced resolution stored on the first run persists across
        // runs; the fullscreen state is kept as it is.
        if (PlayerPrefs.HasKey("ResW"))
        {
            Screen.SetResolution(PlayerPrefs.GetInt("ResW"), PlayerPrefs.GetInt("ResH"), Screen.fullScreen);
        }
        // The coroutine's first wait delays the ad and the credits by one second after the menu
        // starts.
        StartCoroutine(MoneyAddWait());

        // The default of 1 keeps the alert visible until a value has been written.
        if (PlayerPrefs.GetInt("DailyRewardOpened",1) == 0)
            RewardAlert.SetActive(false);

        Debug.Log("按钮:" + GameObject.Find("Start"));
        Debug.Log("事件系统:" + GameObject.Find("EventSystem"));
        // 找到开始按钮, 参考其坐标 添加 文本
        {
            GameObject startButton = GameObject.Find("Start");
            // The YSTK check keeps the labels from being added twice under the same parent, and
            // the Vignette from being looked up again.
            if (startButton.transform.parent.FindChild("YSTK") == null)
            {
                // The Text also serves as the Button's targetGraphic with raycastTarget on, so
                // clicking the text itself fires the listener.
                GameObject obj = new GameObject("YSTK", typeof(RectTransform), typeof(Text), typeof(Button));
                obj.layer = LayerMask.NameToLayer("UI");
                obj.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 80);
                obj.GetComponent<Button>().interactable = true;
                // 给这个按钮添加 点击回调
                obj.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    Debug.Log("打开网址");
                    YSEvent();
                });

                Text t = obj.GetComponent<Text>();
                t.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
                t.text = "隐私条款";
                t.color = Color.white;
                t.fontSize = 30;
                t.alignment = TextAnchor.MiddleCenter;
                t.horizontalOverflow = HorizontalWrapMode.Overflow;
                t.raycastTarget = true;
                obj.GetComponent<Button>().targetGraphic = t;

                // Setting transform.parent keeps the world position, so the assignment below does
                // the placing: 100 units above the Start button. SetAsLastSibling draws it above
                // its siblings.
                obj.transform.parent = startButton.transform.parent;
                obj.transform.SetAsLastSibling();
                obj.transform.position = startButton.transform.position + new Vector3(0, 100);

                /// 隐藏 Vignette
                GameObject.Find("Vignette").SetActive(false);
                // 添加 客服QQ
                {
                    GameObject QQobj = new GameObject("KFQQ", typeof(RectTransform), typeof(Text));
                    Text t_QQ = QQobj.GetComponent<Text>();
                    t_QQ.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
                    t_QQ.text = "客服QQ：" + "10000001";
                    t_QQ.color = Color.white;
                    t_QQ.fontSize = 30;
                    t_QQ.alignment = TextAnchor.MiddleCenter;
                    t_QQ.horizontalOverflow = HorizontalWrapMode.Overflow;

                    // KFQQ sits 80 units below the Start button; it has no Button, so clicking it
                    // does nothing.
                    QQobj.transform.parent = startButton.transform.parent;
                    QQobj.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
                    QQobj.transform.position = startButton.transform.position + new Vector3(0, -80);
                }
            }
        }
    }
    /// <summary>
    /// Credits values left pending in save data. A flagged ad is shown and its flag cleared first.
    /// After one second, pending money (wam) is added; after another second, pending XP (wax) is
    /// added. Each value is zeroed right after it is added so a later Awake cannot add it twice;
    /// zero or negative values are skipped.
    /// </summary>
    IEnumerator MoneyAddWait()
    {
        yield return new WaitForSeconds(1f);
        if(PlayerPrefs.GetInt("showAds",0)==1)
        {
            PlayerPrefs.SetInt("showAds", 0);
            UnityAds.ShowDefaultAd();
        }
        var pendingMoney = SaveSystem.GetInt("wam");
        if(pendingMoney>0)
        {
            MoneyPanelScript.AddMoney(pendingMoney, 0f);
            SaveSystem.SetInt("wam",0);
        }
        yield return new WaitForSeconds(1f);
        var pendingXp = SaveSystem.GetInt("wax");
        if (pendingXp > 0)
        {
            MoneyPanelScript.AddXp(pendingXp, 0f);
            SaveSystem.SetInt("wax", 0);
        }
    }

    /// <summary>
    /// -1 means the hat saved for the current character, read from Hat plus its index (Hat2 for
    /// character 2, default 0). Nothing is shown when no character exists.
    /// </summary>
    public void ShowHat(int id)
    {
        if (id == -1)
        {
            id = SaveSystem.GetInt("Hat" + SaveSystem.GetInt("Character"), 0);
        }

        if (CurrentCharacter)
        {
            CurrentCharacter.GetComponent<SkinManager>().ShowHat(id);
        }
    }
    /// <summary>
    /// Same lookup as ShowHat, keyed Skin plus the character index.
    /// </summary>
    public void ShowSkin(int id)
    {
        if (id == -1)
        {
            id = SaveSystem.GetInt("Skin" + SaveSystem.GetInt("Character"), 0);
        }

        if (CurrentCharacter)
        {
            CurrentCharacter.GetComponent<SkinManager>().ShowSkin(id);
        }
    }
    [Serializable]
    public enum ShopType
    {
        Character,
        Hat,
        ChainSaw,
        Parachute,
        Skins
    }
    public ShopType CurrentShopType;
    /// <summary>
    /// Key under which the chosen item of the current shop tab is stored. Hats and skins are per
    /// character, so with character 3 the Hat tab uses Hat3.
    /// </summary>
    public string SelectedPrefName
    {
        get
        {
            switch (CurrentShopType)
            {
                case ShopType.Character:
                    return "Character";
                case ShopType.Hat:
                    return "Hat" + SaveSystem.GetInt("Character");
                case ShopType.ChainSaw:
                    return "ChainS";
                case ShopType.Parachute:
                    return "Para";
                case ShopType.Skins:
                    return "Skin" + SaveSystem.GetInt("Character");
                default:
                    return string.Empty;
            }
        }
    }
    /// <summary>
    /// Key prefix for the current tab. For skins it embeds the character index and a trailing
    /// underscore, so character 3 gives Skinav3_.
    /// </summary>
    public string AvailablePrefName
    {
        get
        {
            switch (CurrentShopType)
            {
                case ShopType.Character:
                    return "char";
                case ShopType.Hat:
                    return "Hatav";
                case ShopType.ChainSaw:
                    return "ChainSav";
                case ShopType.Parachute:
                    return "Parav";
                case ShopType.Skins:
                    return "Skinav" + SaveSystem.GetInt("Character") + "_";
                default:
                    return string.Empty;
            }
        }
    }
    public int selectedID;
    public int selectedcost;
    /// <summary>
    /// Persists and shows the choice for the current tab. Characters go through ChangeCharacter,
    /// which saves under Character; the other tabs store id under SelectedPrefName. For chainsaws
    /// and parachutes, id indexes clothItems' model arrays and the model goes into slot 0 or 1 of
    /// ItemShowPos.
    /// </summary>
    public void SetShopItem(int id)
    {
        switch (CurrentShopType)
        {
            case ShopType.Character:
                ChangeCharacter(id);
                break;
            case ShopType.Hat:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowHat(id);
                break;
            case ShopType.ChainSaw:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowShopItem(clothItems.ChainSawModels[id], 0);
                break;
            case ShopType.Parachute:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowShopItem(clothItems.ParachuteModels[id], 1);
                break;
            case ShopType.Skins:
                SaveSystem.SetInt(SelectedPrefName, id);
                ShowSkin(id);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Preview only: same dispatch as SetShopItem, but nothing is written, so the saved choice
    /// stays unchanged.
    /// </summary>
    public void ShowShopItem(int id)
    {
        switch (CurrentShopType)
        {
            case ShopType.Character:
                ShowCharacter(id);
                break;
            case ShopType.Hat:
                ShowHat(id);
                break;
            case ShopType.ChainSaw:
                ShowShopItem(clothItems.ChainSawModels[id], 0);
                break;
            case ShopType.Parachute:
                ShowShopItem(clothItems.ParachuteModels[id], 1);
                break;
            case ShopType.Skins:
                ShowSkin(id);
                break;
            default:
                break;
        }
    }

    [SerializeField]
    private Transform ItemShowPos;

    [SerializeField]
    private ClothItems clothItems;

    /// <summary>
    /// Clears earlier previews by destroying the grandchildren of ItemShowPos while the slot
    /// children stay. It then hides the character and spawns pref under slot index.
    /// CurrentCharacter must exist; HideShopItem reverses the visibility changes.
    /// </summary>
    public void ShowShopItem(GameObject pref, int index)
    {
        foreach (Transform child in ItemShowPos)
        {
            if (child.childCount > 0)
            {
                foreach (Transform item in child)
                {
                    Destroy(item.gameObject);
                }
            }
        }
        CurrentCharacter.SetActive(false);
        ItemShowPos.gameObject.SetActive(true);
        Instantiate(pref, ItemShowPos.GetChild(index));
    }

    public void HideShopItem()
    {
        CurrentCharacter.SetActive(true);
        ItemShowPos.gameObject.SetActive(false);
    }

    public void Click()
    {
        audioSource.Play();
    }

    /// <summary>
    /// Mode 5 goes online to the Lobby scene. Any other mode, including the default 1, disconnects
    /// before switching offlineMode on and loads Loading through PhotonNetwork.
    /// </summary>
    public void Play()
    {
        if (PlayerPrefs.GetInt("Mode", 1) == 5)
        {
            PhotonNetwork.offlineMode = false;
            SceneManager.LoadScene("Lobby");
        }
        else
        {
            PhotonNetwork.Disconnect();
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.LoadLevel("Loading");
        }
    }
    public void ChangeItem(int Index)
    {
        ChangeItemIndex = Index;
    }
    /// <summary>
    /// -1 loads the saved index. The previous model is destroyed before the new one is spawned, so
    /// repeated calls do not stack characters.
    /// </summary>
    public void ShowCharacter(int Index)
    {
        if (Index == -1)
        {
            Index = SaveSystem.GetInt("Character");
        }
        if (CurrentCharacter)
            Destroy(CurrentCharacter);
        CurrentCharacter = Instantiate(CharacterPrefabs[Index]);
    }
    public void ChangeCharacter(int Index)
    {
        SaveSystem.SetInt("Character", Index);
        ShowCharacter(Index);
    }
    /// <summary>
    /// Opening GetMore or DailyReward hides its alert and stores the flag for later visits. The
    /// title gets a space before each capital, so DailyReward shows as "| Daily Reward |". Children
    /// named menuName are activated and every other child is deactivated, so a name with no
    /// matching child hides every page.
    /// </summary>
    public void ShowMenu(string menuName)
    {
        if(menuName== "GetMore")
        {
            PlayerPrefs.SetInt("getmoreopened", 1);
            InstagramAlert.SetActive(false);
        }
        if (menuName == "DailyReward")
        {
            PlayerPrefs.SetInt("DailyRewardOpened", 0);
            RewardAlert.SetActive(false);
        }
        string spacedName = string.Empty;
        for (int i = 0; i < menuName.Length; i++)
        {
            if (char.IsLetter(menuName[i]) && char.IsUpper(menuName[i]))
            {
                spacedName += " ";
            }
            spacedName += menuName[i];
        }
        MenuName.text = "|" + spacedName + " |";

        for (int i = 0; i < this.transform.childCount; i++)
        {
            if (this.transform.GetChild(i).name == menuName)
            {
                this.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                this.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Click handler of the YSTK label; it calls the static Java method Open on an Android class
    /// through AndroidJavaClass.
    /// </summary>
    public void YSEvent()
    {
        Debug.Log("隐私条款");
        AndroidJavaClass jc = new AndroidJavaClass("com.agreemeng.JieKou");
        jc.CallStatic("Open");
    }
}
