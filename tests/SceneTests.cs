using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class, so the tests run one at a time: they share the scene and the game's static state.
public class SceneTests
{
    readonly StringWriter log = new StringWriter();

    public SceneTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("SYSTEM_MEMORY_SIZE", "4000");
        SetStatic(typeof(SaveSystem), "values", null);
        SetStatic(typeof(MenuScript), "firstStart", true);
        SetStatic(typeof(Modo), "count", 0);
        Screen.SetResolution(1920, 1080, true);
        Program.RegisterScenes();
        Console.SetOut(log);
    }

    static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    string Play(params string[] lines)
    {
        foreach (var line in lines)
            Program.Run(line);
        return log.ToString();
    }

    static int[] Saved(params string[] keys) => keys.Select(k => SaveSystem.GetInt(k)).ToArray();

    static MenuScript Menu => MenuScript.instatiate;

    static GameObject Find(string name) => GameObject.Find(name);

    static string[] Active(Transform parent) => parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

    static string[] Dots() => Find("MiniMap").transform.Cast<Transform>().Where(t => t.name == "EnemyPoint(Clone)").Select(t => t.localPosition.ToString()).ToArray();

    // Menu scene

    [Fact]
    public void MenuStartSeedsWeaponsShowsCharacterAndFirstMenu()
    {
        SaveSystem.SetInt("Character", 1);
        PhotonNetwork.offlineMode = true;
        MenuScript.Disconnected = true;
        PlayerPrefs.SetInt("ResW", 1000);
        PlayerPrefs.SetInt("ResH", 500);
        Play("load Menu");
        Assert.Equal(MenuScript.FirstStartWeapons, Enumerable.Range(0, 6).Select(i => PlayerPrefs.GetInt("inventory" + i)));
        Assert.Equal("Character1(Clone)", Menu.CurrentCharacter.name);
        Assert.False(PhotonNetwork.connected);
        Assert.NotNull(Find("DisconnectedPanel(Clone)"));
        Assert.Equal(1000, Screen.width);
        Assert.Equal("| Main |", Menu.MenuName.text);
        Assert.Equal(new[] { "Main" }, Active(Menu.transform));
        Assert.NotNull(Find("InstagramAlert"));
        Assert.NotNull(Find("RewardAlert"));
        Play("load Menu");
        Assert.Null(Find("DisconnectedPanel(Clone)"));
    }

    [Theory]
    [InlineData(2, 5, 6, 1)]
    [InlineData(2, 11, 12, 0)]
    [InlineData(0, 5, 5, 0)]
    public void DailyStep(int daysAgo, int daily, int expectedDaily, int rewardOpened)
    {
        SaveSystem.SetString("StartTime", DateTime.Today.AddDays(-daysAgo).ToString("O"));
        SaveSystem.SetInt("Daily", daily);
        Play("load Menu");
        Assert.Equal(expectedDaily, SaveSystem.GetInt("Daily"));
        Assert.Equal(DateTime.Today.ToString("O"), SaveSystem.GetString("StartTime"));
        Assert.Equal(rewardOpened, PlayerPrefs.GetInt("DailyRewardOpened"));
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void QualityStepOncePerInstallForOldSavesAndInventoryKept(bool hadStartTime, int step)
    {
        if (hadStartTime)
            SaveSystem.SetString("StartTime", DateTime.Today.ToString("O"));
        SaveSystem.SetInt("FirstStart", 1);
        PlayerPrefs.SetInt("inventory0", 99);
        var level = QualitySettings.GetQualityLevel();
        Play("load Menu", "load Menu");
        Assert.Equal(level + step, QualitySettings.GetQualityLevel());
        Assert.Equal(99, PlayerPrefs.GetInt("inventory0"));
        Assert.False(PlayerPrefs.HasKey("inventory1"));
    }

    [Theory]
    [InlineData(2701, 5, 0)]
    [InlineData(2700, 4, 0)]
    [InlineData(2300, 3, 0)]
    [InlineData(2000, 2, 0)]
    [InlineData(1350, 1, 1344)]
    [InlineData(1000, 0, 1152)]
    public void MemoryTiersOncePerSave(int memory, int level, int width)
    {
        Environment.SetEnvironmentVariable("SYSTEM_MEMORY_SIZE", memory.ToString());
        Play("load Menu");
        Assert.Equal(level, QualitySettings.GetQualityLevel());
        Assert.Equal(width, PlayerPrefs.GetInt("ResW"));
        Assert.Equal(width == 1152, Find("NotEnoughRamPanel(Clone)") != null);
        if (width > 0)
            Assert.Equal(width, Screen.width);
        Environment.SetEnvironmentVariable("SYSTEM_MEMORY_SIZE", "500");
        Play("load Menu");
        Assert.Equal(level, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void SaveIsWrittenOnlyWhenTheMenuIsEnteredAgain()
    {
        var file = Path.Combine(Application.persistentDataPath, "save.txt");
        Play("load Menu");
        Assert.False(File.Exists(file));
        Play("load Menu");
        Assert.Contains("Character=0", File.ReadAllLines(file));
    }

    [Fact]
    public void PrivacyLinkAndSupportLabelUnderTheStartButtonsParent()
    {
        var output = Play("load Menu", "click YSTK");
        Assert.Equal("Main", Find("YSTK").transform.parent.name);
        Assert.Equal("隐私条款", Find("YSTK").GetComponent<Text>().text);
        Assert.Equal("客服QQ：10000001", Find("KFQQ").GetComponent<Text>().text);
        Assert.Null(Find("Vignette"));
        Assert.Contains("com.agreemeng.JieKou.Open", output);
    }

    [Fact]
    public void PendingRewardsAreCreditedOnceAfterStart()
    {
        SaveSystem.SetInt("Money", 5);
        SaveSystem.SetInt("wam", 100);
        SaveSystem.SetInt("wax", 40);
        PlayerPrefs.SetInt("showAds", 1);
        Play("load Menu", "wait 1");
        Assert.Equal(new[] { 105, 0, 0 }, Saved("Money", "wam", "Xp"));
        var output = Play("wait 1", "load Menu", "wait 3");
        Assert.Equal(new[] { 105, 40, 0 }, Saved("Money", "Xp", "wax"));
        Assert.Single(output.Split('\n'), l => l.StartsWith("An ad was asked for"));
    }

    [Fact]
    public void ShowMenuShowsOnlyThatPanelAndHidesItsAlert()
    {
        Play("load Menu");
        Assert.NotNull(Find("RewardAlert"));
        Assert.NotNull(Find("InstagramAlert"));
        Play("MenuScript.ShowMenu DailyReward");
        Assert.Equal("| Daily Reward |", Menu.MenuName.text);
        Assert.Equal(new[] { "DailyReward" }, Active(Menu.transform));
        Assert.Equal(0, PlayerPrefs.GetInt("DailyRewardOpened", 1));
        Assert.Null(Find("RewardAlert"));
        Play("MenuScript.ShowMenu GetMore");
        Assert.Null(Find("InstagramAlert"));
        Play("MenuScript.ShowMenu Nowhere");
        Assert.Empty(Active(Menu.transform));
    }

    [Fact]
    public void CharactersShowTheirSavedHatsAndSkins()
    {
        SaveSystem.SetInt("Hat1", 1);
        Play("load Menu", "MenuScript.ChangeCharacter 1", "MenuScript.ShowHat -1", "MenuScript.ShowSkin 1");
        Assert.Equal(1, SaveSystem.GetInt("Character"));
        Assert.Null(Find("Character0(Clone)"));
        Assert.Equal(new[] { "Hat1", "Skin1" }, Active(Menu.CurrentCharacter.transform));
        Play("MenuScript.ShowCharacter 0", "MenuScript.ShowCharacter -1");
        Assert.Equal("Character1(Clone)", Menu.CurrentCharacter.name);
    }

    [Fact]
    public void SetShopItemSavesAndShowsEachType()
    {
        Play("load Menu", "MenuScript.SetShopItem 1", "MenuScript.CurrentShopType Hat", "MenuScript.SetShopItem 1",
            "MenuScript.CurrentShopType Skins", "MenuScript.SetShopItem 1", "MenuScript.CurrentShopType ChainSaw", "MenuScript.SetShopItem 1");
        Assert.Equal(new[] { 1, 1, 1, 1 }, Saved("Character", "Hat1", "Skin1", "ChainS"));
        Assert.Equal(new[] { "Hat1", "Skin1" }, Active(Menu.CurrentCharacter.transform));
        Assert.Equal("Slot0", Find("ChainSaw1(Clone)").transform.parent.name);
        Play("MenuScript.CurrentShopType Parachute", "MenuScript.SetShopItem 1");
        Assert.Equal(1, SaveSystem.GetInt("Para"));
        Assert.Equal("Slot1", Find("Parachute1(Clone)").transform.parent.name);
        Assert.Null(Find("ChainSaw1(Clone)"));
    }

    [Fact]
    public void ShowShopItemPreviewsWithoutSaving()
    {
        Play("load Menu", "MenuScript.CurrentShopType ChainSaw", "MenuScript.ShowShopItem 0", "MenuScript.ShowShopItem 1");
        Assert.False(SaveSystem.HasKey("ChainS"));
        Assert.Equal(new[] { "ChainSaw1(Clone)" }, Active(Find("Slot0").transform));
        Assert.False(Menu.CurrentCharacter.activeSelf);
        Play("MenuScript.HideShopItem");
        Assert.True(Menu.CurrentCharacter.activeSelf);
        Assert.Null(Find("ItemShowPos"));
    }

    [Theory]
    [InlineData("Character", "Character", "char")]
    [InlineData("Hat", "Hat1", "Hatav")]
    [InlineData("ChainSaw", "ChainS", "ChainSav")]
    [InlineData("Parachute", "Para", "Parav")]
    [InlineData("Skins", "Skin1", "Skinav1_")]
    public void PrefNamesPerShopType(string type, string selected, string available)
    {
        SaveSystem.SetInt("Character", 1);
        Play("load Menu", "MenuScript.CurrentShopType " + type);
        Assert.Equal(selected, Menu.SelectedPrefName);
        Assert.Equal(available, Menu.AvailablePrefName);
    }

    [Theory]
    [InlineData(5, "Lobby", false)]
    [InlineData(2, "Loading", true)]
    public void PlayGoesOnlineOnlyInMode5(int mode, string scene, bool offline)
    {
        PlayerPrefs.SetInt("Mode", mode);
        Assert.Contains("No scene \"" + scene + "\"", Play("load Menu", "MenuScript.Play"));
        Assert.Equal(offline, PhotonNetwork.offlineMode);
    }

    [Fact]
    public void MenuButtonsAndKeys()
    {
        var output = Play("load Menu", "MenuScript.Click", "key T", "MenuScript.GoToHudLayoutTool");
        Assert.Contains("AudioSource on Menu played", output);
        Assert.Single(Directory.GetFiles(Application.persistentDataPath, "Pic*.png"));
        Assert.Contains("No scene \"hudlayoutTool\"", output);
    }

    // Ingame scene

    [Fact]
    public void RegisterAndUnRegisterEnemies()
    {
        Play("load Ingame", "MiniMapScript.Register Enemy1", "MiniMapScript.Register Enemy2", "MiniMapScript.UnRegister Player");
        var enemiesCM = IngameManager.instance.GetComponent<SpawnEnemies>().enemiesCM;
        Assert.Equal(new[] { "(5, 4, 0)", "(56, -20, 0)" }, Dots());
        Assert.Equal(new[] { "Enemy1", "Enemy2" }, enemiesCM.Select(e => e.name));
        Play("MiniMapScript.UnRegister Enemy1");
        Assert.Equal(new[] { "(56, -20, 0)" }, Dots());
        Assert.Equal(new[] { "Enemy2" }, enemiesCM.Select(e => e.name));
        Play("MiniMapScript.UnRegister Enemy2");
        Assert.Empty(Dots());
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(5, true)]
    [InlineData(2, false)]
    public void StormShownInModes1And5(int mode, bool shown)
    {
        PlayerPrefs.SetInt("Mode", mode);
        Play("load Ingame");
        Assert.Equal(shown, Find("StormBG") != null);
        Assert.Equal(shown, Find("StormCircle") != null);
        IngameManager.instance.StormCylinder.localScale = new Vector3(2, 1, 2);
        Play("");
        if (shown)
            Assert.Equal("(10, -5, 0) (2, 2, 2)", Find("StormCircle").transform.localPosition + " " + Find("StormCircle").transform.localScale);
    }

    [Fact]
    public void TrackingFollowsTheTargetOrThePlaneAndClampsDots()
    {
        Play("load Ingame", "MiniMapScript.Register Enemy1", "MiniMapScript.Register Enemy2");
        Assert.Equal(-90, Find("Arrow").transform.rotation.eulerAngles.z);
        Assert.Equal("(7.8, -2.2, 0)", Find("Map").transform.localPosition.ToString());
        Find("Enemy1").transform.localPosition = new Vector3(-1000, 0, 1000);
        Find("Enemy2").transform.localPosition = new Vector3(900, 0, -1000);
        Play("");
        Assert.Equal(new[] { "(-56, 56, 0)", "(56, -56, 0)" }, Dots());
        Play("ThirdPersonCamera.Target null");
        Assert.Equal("(27.8, 27.8, -50)", Find("Map").transform.localPosition.ToString());
        Assert.Equal(0, Find("Arrow").transform.rotation.eulerAngles.z);
    }

    [Fact]
    public void ShowMapTogglesTheFullMapAndBack()
    {
        Play("load Ingame", "MiniMapScript.Register Enemy2", "MiniMapScript.ShowMap");
        var map = Find("MiniMap").GetComponent<RectTransform>();
        Assert.Equal("(960, 540, 0) (0.67, 0.67, 0.67) 720", map.localPosition + " " + map.localScale + " " + map.sizeDelta.x);
        Assert.Equal("HUD", Find("Map").transform.parent.name);
        Assert.NotNull(Find("FullMapOff"));
        Assert.Equal(new[] { "(62.2, -17.8, 0)" }, Dots());
        Play("MiniMapScript.ShowMap");
        Assert.Equal("(880, 460, 0) (1, 1, 1) 122", map.localPosition + " " + map.localScale + " " + map.sizeDelta.x);
        Assert.Equal("MapMask", Find("Map").transform.parent.name);
        Assert.Null(Find("FullMapOff"));
        Assert.Equal(new[] { "(56, -20, 0)" }, Dots());
    }

    [Theory]
    [InlineData(0, RenderingPath.UsePlayerSettings, true)]
    [InlineData(9, RenderingPath.UsePlayerSettings, false)]
    [InlineData(13, RenderingPath.DeferredShading, true)]
    [InlineData(14, RenderingPath.DeferredLighting, true)]
    [InlineData(15, RenderingPath.VertexLit, true)]
    public void ModoStartRunsItsSetup(int count, RenderingPath path, bool hidersShown)
    {
        SetStatic(typeof(Modo), "count", count);
        var output = Play("load Ingame");
        Assert.Equal("Modo: " + count, Find("ModoText").GetComponent<Text>().text);
        Assert.Contains("Modo setup " + count + " ran", output);
        Assert.Equal(path, Camera.main.renderingPath);
        Assert.Equal(hidersShown, Find("Hider0") != null);
    }

    [Fact]
    public void PressModoReloadsWithTheNextSetupUntilTheLast()
    {
        Play("load Ingame", "Modo.PressModo");
        Assert.Equal("Modo: 1", Find("ModoText").GetComponent<Text>().text);
        SetStatic(typeof(Modo), "count", 15);
        var modo = Find("Modo");
        Play("Modo.PressModo");
        Assert.Equal("Modo: Fin", Find("ModoText").GetComponent<Text>().text);
        Assert.Same(modo, Find("Modo"));
    }

    [Fact]
    public void RampsGetTheSetupsMaterialOnce()
    {
        Play("load Ingame");
        Assert.Null(Find("Surface").GetComponent<Renderer>().sharedMaterial);
        Play("Modo.PressModo", "");
        var surface = Find("Surface").GetComponent<Renderer>();
        Assert.Equal("Material1", surface.sharedMaterial.name);
        surface.sharedMaterial = null;
        Play("");
        Assert.Null(surface.sharedMaterial);
    }
}
