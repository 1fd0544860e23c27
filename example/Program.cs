// The start: plays Unity's part for the game's scripts. It builds the scene with the fields that
// the inspector would set, runs the frames and reads typed commands (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene {
    /// <summary>
    /// Seconds per simulated frame; each wait command and Build's closing frame advance time by
    /// exactly this much.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// A null parent leaves the object at the root. A child made here stays inert while any
    /// ancestor is hidden, whatever its own flag says.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active = true) {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent?.transform);
        obj.SetActive(active);
        return obj;
    }

    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new() {
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// Relies on every GameObject having a RectTransform as its transform, which the GameObject
    /// constructor adds.
    /// </summary>
    static RectTransform Rect(string name, GameObject parent, float x, float y, float width = 0f, float height = 0f) {
        RectTransform rect = Make(name, parent).GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    /// <summary>
    /// Each sprite carries only its name, which the game's code reads as an id, as BallShopItemCtrl
    /// does.
    /// </summary>
    static Sprite[] Sprites(params string[] names) {
        return names.Select(n => new Sprite { name = n }).ToArray();
    }

    /// <summary>
    /// A fresh scene with empty PlayerPrefs, or on reload the scene loaded again with PlayerPrefs and
    /// the services kept. Its objects wake, in order, once all fields are set.
    /// </summary>
    public static void Build(bool reload = false) {
        // A reload keeps PlayerPrefs and service state, so a test can check what survives a scene
        // load. A plain build starts from nothing.
        if (reload) {
            Engine.Unload();
        } else {
            Engine.Reset();
        }
        // The root starts hidden so that adding components below it calls no Awake. Every Awake
        // waits for scene.SetActive(true) at the end of Build.
        GameObject scene = Make("Scene", null, false);
        // Prefabs stays hidden for good, so the prefab components never wake; the pool copies the
        // digit prefab with Instantiate.
        GameObject prefabs = Make("Prefabs", scene, false);

        Add<Purchaser>("Purchaser", scene);
        Add<AdCtrl>("AdCtrl", scene);
        GameObject audio = Make("Audio", scene);
        audio.AddComponent<AudioSource>();
        AudioCtrl audioCtrl = audio.AddComponent<AudioCtrl>();
        audioCtrl.rewardStar = new AudioClip { name = "rewardStar" };
        audioCtrl.bestScore = new AudioClip { name = "bestScore" };
        Add<PoolCtrl>("Pool", scene).digitPrefab = Add<SpriteRenderer>("Digit", prefabs).gameObject;
        GameCtrl game = Add<GameCtrl>("Game", scene);
        game.promoUrl = "market://details?id=com.example.promo";

        MenuGameOverCtrl over = Add<MenuGameOverCtrl>("GameOver", scene);
        GameObject o = over.gameObject;
        over.starText = Add<Text>("StarText", o);
        over.scoreText = Add<Text>("ScoreText", o);
        over.bestScoreText = Add<Text>("BestScoreText", o);
        over.bestScoreIcon1 = Make("BestScoreIcon1", o);
        over.bestScoreIcon2 = Make("BestScoreIcon2", o);
        over.shareBtn = Make("ShareBtn", o);
        over.checkpointText = Add<Text>("CheckpointText", o);
        over.removeAdsBtn = Make("RemoveAdsBtn", o);
        over.shopBtn = Make("ShopBtn", o);
        // The shop button's scaler and rotater start disabled, so neither moves the button until
        // game code enables them, and show lists them as (off).
        over.shopBtn.AddComponent<UIScaler>().enabled = false;
        over.shopBtn.AddComponent<UIRotater>().enabled = false;
        over.watchAdsBtn = Make("WatchAdsBtn", o);
        over.waitVideoAds = Make("WaitVideoAds", o, false);
        over.promoIconObject = Make("PromoIcon", o);
        MenuRateCtrl rate = Add<MenuRateCtrl>("Rate", o, false);
        rate.neverBtn = Make("NeverBtn", rate.gameObject);
        over.menuRate = rate.gameObject;

        MenuShopCtrl shop = Add<MenuShopCtrl>("Shop", scene, false);
        game.menuShopCtrl = shop;
        shop.waitPanel = Make("ShopWaitPanel", shop.gameObject, false);
        shop.ballSprites = Sprites("ball1", "ball2", "ball3").ToList();
        shop.ballListContent = Make("BallList", shop.gameObject);
        shop.starText = Add<Text>("ShopStarText", shop.gameObject);
        shop.bonusRemoveAds = Make("BonusRemoveAds", shop.gameObject);
        BallShopItemCtrl item = Add<BallShopItemCtrl>("BallItem", prefabs);
        item.ballImage = Add<Image>("BallImage", item.gameObject);
        item.lockObj = Make("Lock", item.gameObject);
        item.bounder = Make("Bounder", item.gameObject);
        shop.ballItemPrefab = item.gameObject;

        MenuPromoCtrl promo = Add<MenuPromoCtrl>("Promo", scene, false);
        promo.container = Add<Image>("PromoContainer", promo.gameObject).gameObject;
        promo.promoSprites = Sprites("promo1", "promo2");

        MenuTutorCtrl tutor = Add<MenuTutorCtrl>("Tutor", scene, false);
        GameObject t = tutor.gameObject;
        t.GetComponent<RectTransform>().sizeDelta = new Vector2(720f, 1280f);
        tutor.bounder = t.AddComponent<EdgeCollider2D>();
        tutor.bottomLine = Rect("BottomLine", t, 0f, -300f);
        tutor.topLine = Rect("TopLine", t, 0f, 400f);
        // Three 30 by 30 balls named TutorBall1 to TutorBall3, all at the panel's centre.
        tutor.balls = Enumerable.Range(1, 3).Select(i => Rect("TutorBall" + i, t, 0f, 0f, 30f, 30f)).ToList();
        tutor.balls.ForEach(b => b.gameObject.AddComponent<Rigidbody2D>());
        tutor.hand = Rect("Hand", t, 0f, 0f);
        tutor.touchDot = Rect("TouchDot", t, 0f, 0f);
        tutor.touchLine = Rect("TouchLine", t, 0f, 0f);
        tutor.arrow = Rect("Arrow", t, 0f, 0f);
        tutor.tutorText = Add<Text>("TutorText", t);
        tutor.howPlayTextObj = Add<Text>("HowPlayText", t).gameObject;
        tutor.playBtn = Add<Image>("PlayBtn", t).gameObject;

        // Digit sprites named "0" to "9" in order, so a digit's value is its index in the array.
        Add<NumberCtrl>("Number", scene).source = new NumberSpriteSource {
            sprites = Sprites(Enumerable.Range(0, 10).Select(i => i.ToString()).ToArray())
        };
        Add<TargetCtrl>("Target", scene);

        // Showing the root wakes the tree depth first: each object's behaviours in the order they
        // were added, then its children in order.
        scene.SetActive(true);
        // One frame, so every live behaviour's Start runs before the first command.
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// An object by name, then by child index: "BallList/1" is the second item of the list.
    /// </summary>
    public static GameObject Find(string path) {
        // The first segment is matched by name against every object made since the last unload,
        // hidden or not and at any depth, and the first one made wins. An index past the last
        // child gives null, and text that is not a number throws, which Main prints.
        string[] parts = path.Split('/');
        GameObject obj = Engine.objects.FirstOrDefault(x => x.name == parts[0]);
        foreach (string part in parts.Skip(1)) {
            int i = int.Parse(part);
            obj = obj != null && i < obj.transform.childCount ? obj.transform.GetChild(i).gameObject : null;
        }
        return obj;
    }

    public static void Exec(string line) {
        // Extra spaces are harmless because empty words are dropped, and a blank line does
        // nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }
        switch (words[0]) {
            case "wait":
                // Runs whole frames of FrameTime. "wait 0.05" runs 3 frames, with 0.05, 0.03 and
                // 0.01 left. The small tolerance keeps float rounding from adding a 51st frame
                // after "wait 1".
                for (float left = float.Parse(words[1], CultureInfo.InvariantCulture); left > 0.0001f; left -= FrameTime) {
                    Engine.Frame(FrameTime);
                }
                return;
            case "key":
                // The key counts as released during that one frame only, because Frame clears it
                // afterwards.
                Engine.Frame(FrameTime, Enum.Parse<KeyCode>(words[1]));
                return;
            case "pause":
            case "resume":
                Engine.Pause(words[0] == "pause");
                return;
            case "show":
                GameObject shown = Find(words[1]);
                if (shown == null) {
                    Console.WriteLine("no object " + words[1]);
                } else {
                    Show(shown, "");
                }
                return;
        }
        // Any other first word is taken as NAME.Method, and the words after it as its arguments.
        Call(words[0], words.Skip(1).ToArray());
    }

    /// <summary>
    /// NAME.Method args: on a component of the object NAME or on the object itself, else the static
    /// Method of the game's class NAME.
    /// </summary>
    static void Call(string target, string[] args) {
        // Splits at the last dot, so "Game.OpenPromoPage" gives the object Game and the method
        // OpenPromoPage. Without a dot, the whole word is both name and method.
        int dot = target.LastIndexOf('.');
        string name = dot > 0 ? target.Substring(0, dot) : target;
        string method = target.Substring(dot + 1);
        GameObject obj = Find(name);
        // The class is looked up in the assembly that defines Setting, by full name.
        Type type = typeof(Setting).Assembly.GetType(name);
        if (obj == null && type == null) {
            Console.WriteLine("no object or class " + name);
            return;
        }
        // An object is tried first as the GameObject itself, then through its components in order.
        // Without an object, a single null target stands for the class's statics, so a class that
        // shares its name with an object never has its statics reached.
        object[] targets = obj != null ? obj.GetComponents<Component>().Prepend<object>(obj).ToArray() : new object[] { null };
        foreach (object t in targets) {
            // Matches on name and argument count only: the first public method found with that
            // many parameters wins.
            MethodInfo m = (t?.GetType() ?? type).GetMethods(BindingFlags.Public | (t == null ? BindingFlags.Static : BindingFlags.Instance))
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m != null) {
                object[] values = m.GetParameters()
                    .Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                object result = m.Invoke(t, values);
                if (m.ReturnType != typeof(void)) {
                    // A null result prints an empty line.
                    Console.WriteLine(result);
                }
                return;
            }
        }
        Console.WriteLine("no method " + method + " on " + name);
    }

    /// <summary>
    /// Returns nothing when the value prints as its usual default, so show lists only what differs.
    /// </summary>
    static string Field(string name, object value, string usual) {
        string text = value.ToString();
        return text == usual ? "" : " " + name + "=" + text;
    }

    static void Show(GameObject obj, string indent) {
        string line = indent + obj.name + (obj.activeSelf ? "" : " (hidden)");
        foreach (Component c in obj.GetComponents<Component>()) {
            switch (c) {
                // Every object's first component is its transform, so pos, scale and rot come
                // first on each line.
                case Transform tr:
                    line += Field("pos", tr.localPosition, "(0, 0, 0)") + Field("scale", tr.localScale, "(1, 1, 1)")
                        + Field("rot", Math.Round(tr.localRotation.eulerAngles.z, 1), "0");
                    break;
                case Text text:
                    line += " text=\"" + text.text + "\"" + Field("alpha", text.color.a, "1");
                    break;
                case Image image:
                    line += " sprite=" + image.sprite?.name + Field("alpha", image.color.a, "1");
                    break;
                case SpriteRenderer renderer:
                    line += " sprite=" + renderer.sprite?.name;
                    break;
                case Rigidbody2D body:
                    line += " velocity=" + body.velocity;
                    break;
                // Only behaviours not matched above reach this case, so a disabled Text or Image
                // is shown without (off).
                case Behaviour b when !b.enabled:
                    line += " " + b.GetType().Name + "(off)";
                    break;
            }
        }
        Console.WriteLine(line);
        for (int i = 0; i < obj.transform.childCount; i++) {
            Show(obj.transform.GetChild(i).gameObject, indent + "  ");
        }
    }
}

public static class Program {
    public static void Main() {
        // Makes parsing and printing use dots and fixed formats whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.Build();
        Console.WriteLine("Ready. Commands: NAME.Method args, wait SECONDS, key KEY, pause, resume, show NAME, quit");
        string line;
        // Stops at the end of input, or at a line that is "quit" with only spaces around it.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
            try {
                Scene.Exec(line);
            } catch (Exception e) {
                // Reflected calls wrap the game's exception, so its inner message is the one that
                // explains the failure.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }
}
