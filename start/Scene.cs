// The game's one scene, built in code as the editor would have saved it: the real scripts with every
// field that they read, blank placeholder art, and the prefabs under an inactive holder, as assets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
    // The ball rolls this far from the tube's axis.
    const float Radius = 3f;

    // The statics of the game's classes, the engine and the stand-ins as the process loaded them.
    static Dictionary<FieldInfo, object> launch;

    [ModuleInitializer]
    internal static void Load()
    {
        launch = typeof(Scene).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition && !t.IsDefined(typeof(CompilerGeneratedAttribute)) && t != typeof(Scene))
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
    }

    // Builds the scene as at a fresh launch: the statics start as loaded (each collection anew), then
    // every object of the scene wakes.
    public static void Build()
    {
        foreach (KeyValuePair<FieldInfo, object> f in launch)
        {
            object v = f.Value;
            f.Key.SetValue(null, v == null || v is string || v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType()));
        }

        GameObject scene = Make("Scene", null, false);
        Transform root = scene.transform;
        Transform prefabs = Make("Prefabs", root, false).transform;
        GameManager gm = Make("GameManager", root).AddComponent<GameManager>();
        sound sd = Make("sound", root).AddComponent<sound>();
        sd.audioSd = sd.gameObject.AddComponent<AudioSource>();
        sd.click = new AudioClip { name = "click" };
        sd.dead = new AudioClip { name = "dead" };
        sd.scoresd = new AudioClip { name = "score" };
        sd.finishsd = new AudioClip { name = "finish" };
        sd.coinsd = new AudioClip { name = "coin" };
        sd.loginsd = new AudioClip { name = "login" };
        AdManage ads = Make("AdManage", root).AddComponent<AdManage>();
        AdRemover remover = Make("AdRemover", root).AddComponent<AdRemover>();
        Purchaser purchaser = Make("Purchaser", root).AddComponent<Purchaser>();
        Make("AppsflyerMgr", root).AddComponent<AppsflyerMgr>();
        Make("StartUI", root).AddComponent<StartUI>();
        controlball control = Make("controlball", root).AddComponent<controlball>();
        gm.purchase = purchaser;
        gm.camTransform = Make("Main Camera", root, true, new Vector3(0, 0, -10)).transform;
        gm.camTransform.gameObject.AddComponent<FasterBloom>().mask = new Texture2D { name = "mask" };

        // The world: the tube around the z axis, the helixes scrolling along it towards the ball.
        gm.Tube = Make("Tube", root);
        gm.Tube.AddComponent<MeshCollider>().size = new Vector3(8, 8, 60);
        gm.Helixes = Make("Helixes", root);
        gm.HelixPrefabs = Enumerable.Range(0, 24).Select(i => Helix(i, prefabs)).ToArray();
        gm.Balls = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            gm.Balls[i] = Box(Make("ball" + i, prefabs, true, new Vector3(0, -Radius, 0)), "ball", new Vector3(1, 1, 1));
            gm.Balls[i].AddComponent<ball>();
            gm.Balls[i].AddComponent<Renderer>().material = new Material(null) { name = "ball" + i };
        }
        gm.BallImages = Enumerable.Range(0, 10).Select(i => new Sprite { name = "ball" + i }).ToArray();
        gm.icoin = Box(Make("icoin", prefabs, true, new Vector3(0, -Radius, 0)), "Untagged", new Vector3(1, 1, 2));
        gm.icoin.AddComponent<coinsc>();
        Make("spin", gm.icoin.transform);
        gm.finishLine = Box(Make("finishLine", prefabs), "finish", new Vector3(8, 8, 4));
        gm.finishLine.AddComponent<finish>();
        gm.deadPart = Make("deadPart", prefabs);
        gm.deadPart.AddComponent<Renderer>();

        // The screens, shaped the way GameManager reaches into them.
        Transform canvas = Make("Canvas", root).transform;
        gm.startUI = Make("startUI", canvas);
        Transform menu = gm.startUI.transform;
        Click("start", menu, gm.StartGame);
        Click("shop", menu, gm.ShowBallUI);
        Click("levels", menu, gm.ShowChallengeLevels);
        Click("rate", menu, ads.OpenAppStore);
        gm.promoAds = Click("game", menu, gm.GotoGameUrl);
        remover.objectToDisableWhenAdsAreSuccesfullyRemoved = Click("noads", menu, remover.BuyNonConsumable);
        Click("restore", menu, remover.RestorePurchases).GetComponent<Button>().onClick.AddListener(purchaser.RestorePurchases);
        gm.price1Text = Label("price1", Click("buy300", menu, purchaser.Get300coins).transform);
        gm.price2Text = Label("price2", Click("buy700", menu, purchaser.Get700coins).transform);
        gm.price3Text = Label("price3", Click("buy1600", menu, purchaser.Ge1600coins).transform);
        gm.NoAdsText = Label("NoAdsText", menu, "REMOVE ADS");
        gm.soundBtn = Make("soundBtn", menu);
        gm.soundBtn.AddComponent<Toggle>();
        Click("speed+", menu, control.SpeedUp);
        Click("speed-", menu, control.SpeedDown);
        control.speedText = Label("speed", menu);
        gm.coinUI = Make("coinUI", canvas);
        gm.coinText = Label("coinText", gm.coinUI.transform, "0");
        gm.scoreText = Label("scoreText", canvas);
        gm.scoreText.gameObject.SetActive(false);
        gm.pauseBtn = Click("pause", canvas, gm.PauseGame);
        gm.pauseBtn.AddComponent<Image>();
        gm.pauseBtn.SetActive(false);
        gm.PauseImg = new Sprite { name = "pause" };
        gm.ContinueImg = new Sprite { name = "continue" };
        gm.pauseText = Label("pauseText", canvas, "PAUSED").gameObject;
        gm.pauseText.SetActive(false);
        gm.OverUI = Make("OverUI", canvas, false);
        gm.scoreOVText = Label("scoreOV", gm.OverUI.transform);
        gm.bestText = Label("best", gm.OverUI.transform);
        gm.countText = Label("count", gm.OverUI.transform);
        gm.rebornBtn = Click("revive", gm.OverUI.transform, gm.PlayAdsBtnClick);
        gm.replayBtn = Click("replay", gm.OverUI.transform, gm.Replay);
        gm.ballUI = Panel("ballUI", canvas, "BALLS", "closeShop", gm.CloseBallUI);
        gm.challengeUI = Panel("challengeUI", canvas, "LEVELS", "closeLevels", gm.CloseChallengeUI);
        gm.unlockUI = Make("unlockUI", canvas, false);
        Transform dialog = Make("dialog", gm.unlockUI.transform).transform;
        Label("title", dialog, "UNLOCK FOR 100 COINS");
        Label("level", dialog);
        Click("unlock", dialog, null);
        Click("closeUnlock", dialog, gm.CloseUnlockUI);
        gm.exitUI = Make("exitUI", canvas, false);
        Label("question", gm.exitUI.transform, "QUIT?");
        Click("yes", gm.exitUI.transform, gm.QuitGame);
        Click("no", gm.exitUI.transform, gm.ShowCloseExit);
        gm.buyTag = Make("buyTag", prefabs);
        Make("image", gm.buyTag.transform).AddComponent<Image>();
        Label("label", gm.buyTag.transform, "Ball");
        Click("select", gm.buyTag.transform, null);
        Click("buy", gm.buyTag.transform, null);
        gm.levelBtn = Make("levelBtn", prefabs);
        Label("label", gm.levelBtn.transform);

        scene.SetActive(true);
    }

    // A helix: an obstacle at its own angle around the axis, at the ball's distance, and behind it a
    // score trigger across the whole ring.
    static GameObject Helix(int i, Transform prefabs)
    {
        GameObject h = Make("helix" + i, prefabs);
        h.AddComponent<helix>();
        double angle = (90 + 45 * i) * Math.PI / 180;
        Box(Make("obstacle", h.transform, true, new Vector3((float)(Radius * Math.Sin(angle)), (float)(-Radius * Math.Cos(angle)), 0)), "helix", new Vector3(1.5f, 1.5f, 4));
        Box(Make("score", h.transform, true, new Vector3(0, 0, 5)), "score", new Vector3(8, 8, 4));
        return h;
    }

    static GameObject Make(string name, Transform parent, bool active = true, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    static GameObject Box(GameObject go, string tag, Vector3 size)
    {
        go.tag = tag;
        go.AddComponent<Collider>().size = size;
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Click(string name, Transform parent, UnityAction onClick)
    {
        GameObject go = Make(name, parent);
        Button button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return go;
    }

    // A panel with child 0 its title, 1 its close button and 2 a scroll view whose child 0 holds the items.
    static GameObject Panel(string name, Transform parent, string title, string close, UnityAction onClose)
    {
        GameObject panel = Make(name, parent, false);
        Label("title", panel.transform, title);
        Click(close, panel.transform, onClose);
        Make("content", Make("scroll", panel.transform).transform);
        return panel;
    }
}
