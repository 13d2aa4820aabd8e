// The scenes and prefabs, built in code as the editor would hold them: only the objects and the
// inspector values that the scripts use.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
    /// <summary>
    /// The ball count sets how many ball materials, gradients and ball buttons are built, so these
    /// three always agree.
    /// </summary>
    const int Balls = 10;

    /// <summary>
    /// Creates an object, attaches it under parent without keeping world position, and places it at
    /// local height y. Deactivation comes last, so children can still be built under an inactive
    /// object.
    /// </summary>
    static GameObject Go(Transform parent, string name, bool active = true, float y = 0)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(0, y, 0);
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Adds a Text component. When key is given, a LocalizedText carrying that key is added as well
    /// and the text starts as given, usually empty.
    /// </summary>
    static Text Label(Transform parent, string name, string text = "", string key = null, bool active = true)
    {
        var t = Go(parent, name, active).AddComponent<Text>();
        t.text = text;
        if (key != null) t.gameObject.AddComponent<LocalizedText>().key = key;
        return t;
    }

    /// <summary>
    /// Adds an Image component; a sprite is looked up by name only when one is named, otherwise the
    /// sprite stays unset.
    /// </summary>
    static Image Img(Transform parent, string name, string sprite = null, bool active = true)
    {
        var i = Go(parent, name, active).AddComponent<Image>();
        if (sprite != null) i.sprite = Sprite.Named(sprite);
        return i;
    }

    /// <summary>A button; call (with arg) is the handler the editor wires to it.</summary>
    static GameObject Btn(Transform parent, string name, string key = null, bool active = true, string call = null, object arg = null)
    {
        // Wire runs even when call is null, so every Btn object carries a Button; one with a null
        // call still answers a plain click but matches no METHOD.
        var g = Go(parent, name, active);
        Wire(g, call, arg);
        // A localized label is added as the child "Text" only when a key is given.
        if (key != null) Label(g.transform, "Text", "", key);
        return g;
    }

    static Button Wire(GameObject g, string call, object arg = null)
    {
        var b = g.AddComponent<Button>();
        b.call = call;
        // The argument is stored as text, so an int 3 becomes "3"; Player.Click compares ARG
        // against this string.
        b.argument = arg?.ToString();
        return b;
    }

    /// <summary>
    /// Adds the component, lets the optional callback fill its fields at once, and returns it so
    /// callers can keep a reference.
    /// </summary>
    static T Add<T>(GameObject g, Action<T> set = null) where T : Component
    {
        var c = g.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    /// <summary>A pop-up root with its background and "Window"; it is destroyed when closed.</summary>
    static T Popup<T>(string name, out Transform window, bool withWindow = true) where T : PopupUI
    {
        // The pop-up is a root object, never parented. It is marked destroyOnClose and always gets
        // a "Bg" image as its background.
        var root = Go(null, name);
        var p = root.AddComponent<T>();
        p.destroyOnClose = true;
        p.bg = Img(root.transform, "Bg");
        // With withWindow false, the fill callback puts its content directly on the root, as
        // FreeVideo and LeaderBoard do.
        window = withWindow ? Go(root.transform, "Window").transform : root.transform;
        return p;
    }

    /// <summary>
    /// Registers under the given resource name whatever asset Engine.BuildAsset makes from the
    /// build delegate.
    /// </summary>
    static void Prefab(string name, Func<GameObject> build) => Resources.Register(name, Engine.BuildAsset(build));

    /// <summary>
    /// Every pop-up prefab is registered under "Prefabs/" plus its name, and the fill callback
    /// receives both the component and the transform where content belongs.
    /// </summary>
    static void Pop<T>(string name, Action<T, Transform> fill, bool withWindow = true) where T : PopupUI =>
        Prefab("Prefabs/" + name, () =>
        {
            var p = Popup<T>(name, out var window, withWindow);
            fill(p, window);
            return p.gameObject;
        });

    /// <summary>A scroll view: ScrollView/Viewport/Content; returns Content.</summary>
    static RectTransform Scroll(Transform parent) =>
        (RectTransform)Go(Go(Go(parent, "ScrollView").transform, "Viewport").transform, "Content").transform;

    public static void Register(string songServer)
    {
        // The songServer URL is captured here, so every build of Loading uses the address passed
        // in at start.
        Engine.RegisterScene("Loading", () => Loading(songServer));
        Engine.RegisterScene("Home", Home);
        // "Home" and "Home2" are built by the same method and produce identical contents.
        Engine.RegisterScene("Home2", Home);
        Engine.RegisterScene("Theme0", Theme);
        // Materials are numbered from 1 to Balls, while the ball buttons in Home are numbered from
        // 0; button i shows sprite "ball" plus i+1, matching material i+1.
        for (int i = 1; i <= Balls; i++) Resources.Register("BallMaterials/" + i, new Material("ball" + i));
        Prefabs();
    }

    static void Loading(string songServer)
    {
        // Each object here is a root object created when Loading is built; these are the shared
        // managers.
        Go(null, "Configuration").AddComponent<Configuration>();
        Go(null, "RemoteCfg").AddComponent<RemoteCfg>();
        Add<RemoteFilesData>(Go(null, "RemoteFilesData"), r => r.serverUrl = songServer);
        Add<CoreData>(Go(null, "CoreData"), c =>
        {
            // The table is indexed by each AchievementType's integer value, so it needs one entry
            // for every value, and those values must run from 0 with no gaps. There are 24
            // entries.
            int[] targets = { 1, 1, 1, 100, 250, 500, 1000, 1, 10, 0, 5, 10, 0, 5, 10, 0, 2, 0, 50, 100, 20, 50, 1, 10 };
            c.achievementList = Enum.GetValues(typeof(AchievementType)).Cast<AchievementType>()
                .Select(t => new AchievementObj { type = t, value = targets[(int)t], icon = Sprite.Named("icon_" + t) }).ToList();
            // One gradient per ball, in the same count as the ball materials.
            c.ballGradient = Enumerable.Range(0, Balls).Select(_ => new Gradient()).ToArray();
        });
        Go(null, "AnalyticHelper").AddComponent<AnalyticHelper>();
        var sound = Go(null, "SoundManager");
        Add<SoundManager>(sound, s =>
        {
            s.source = sound.AddComponent<AudioSource>();
            s.buttonClip = AudioClip.Create("button");
            s.coinsClip = AudioClip.Create("coins");
            s.checkPointClip = AudioClip.Create("checkpoint");
            s.buyClip = AudioClip.Create("buy");
        });
        // Index 0 holds null and the listed identifiers fill the slots after it, so a lookup by
        // position starts at 1.
        Add<InAppPurchaser>(Go(null, "InAppPurchaser"), p => p.productIDs = new[] {
            null, "com.musicgame.noads", "com.musicgame.diamonds120", "com.musicgame.diamonds300",
            "com.musicgame.diamonds500", "com.musicgame.diamonds1000", "com.musicgame.album", "com.musicgame.song" });
        Go(null, "CoreUser").AddComponent<CoreUser>();
        Go(null, "FirebaseSDK").AddComponent<FirebaseSDK>();
        Go(null, "LocalizationManager").AddComponent<LocalizationManager>();
        var ads = Go(null, "AdsManager");
        // The ad network component shares the AdsManager object, and AdsManager.mainAdn points at
        // it.
        var network = Add<AdIronSource>(ads, a => a.androidAppKey = "stand-in-key");
        Add<AdsManager>(ads, a => a.mainAdn = network);

        var fader = Go(null, "SceneFader");
        Add<SceneFader>(fader, f =>
        {
            // The fader canvas starts inactive; its text, loading bar and overlay also start
            // hidden, under it.
            f.canvas = Go(fader.transform, "Canvas", false);
            f.img = Img(f.canvas.transform, "Fade");
            f.text = Label(f.canvas.transform, "Text", "", "LOADING", false);
            f.curve = AnimationCurve.Linear(0, 0, 1, 1);
            f.loadingBar = Go(f.canvas.transform, "LoadingBar", false);
            f.loadingProgress = Img(f.loadingBar.transform, "Progress");
            f.percent = Label(f.loadingBar.transform, "Percent");
            // The Abort button under the loading bar is wired to AbortDownload and is not stored
            // in a field.
            Btn(f.loadingBar.transform, "Abort", "CANCEL", call: "AbortDownload");
            f.overlay = Go(f.canvas.transform, "Overlay", false);
        });
        var loading = Go(null, "Loading");
        loading.AddComponent<LoadingScript>();
        Img(loading.transform, "Splash", "splash");
        Label(loading.transform, "Text", "", "LOADING");
    }

    static GameObject SongRow(Transform content, string name, float y, bool opened, string call = "ItemClick")
    {
        // Rows are inactive templates placed at y = -300; the whole row is a button with the given
        // call, which defaults to ItemClick.
        var row = Go(content, name, false, y);
        row.AddComponent<Image>().sprite = Sprite.Named("row");
        Wire(row, call);
        Add<SongItem>(row, s =>
        {
            s.nameText = Label(row.transform, "Name");
            s.bestScoreText = Label(row.transform, "Best");
            s.priceText = Label(row.transform, "Price");
            // Only an opened row gets a Rank button wired to ShowBoard, so rankPanel stays unset
            // on all other rows.
            if (opened)
            {
                s.rankPanel = Btn(row.transform, "Rank", call: "ShowBoard");
                Label(s.rankPanel.transform, "Text");
            }
            // All three stars start hidden.
            s.star1 = Img(row.transform, "Star1", "star", false).gameObject;
            s.star2 = Img(row.transform, "Star2", "star", false).gameObject;
            s.star3 = Img(row.transform, "Star3", "star", false).gameObject;
            var disk = Go(row.transform, "Disk");
            s.diskAnim = Go(disk.transform, "DiskImage").AddComponent<Animation>();
            // Play and Pause both call ItemPlaySong; Pause starts hidden.
            Btn(disk.transform, "Play", call: "ItemPlaySong");
            Btn(disk.transform, "Pause", null, false, "ItemPlaySong");
            Img(disk.transform, "Loading", "loading", false);
            // Try and Video buttons start hidden, and both reuse ItemClick.
            Btn(row.transform, "TryButton", "TRY", false, "ItemClick");
            Btn(row.transform, "VideoButton", "WATCH_A_VIDEO", false, "ItemClick");
        });
        return row;
    }

    static TopBar TopBarObject(Transform parent)
    {
        var top = Go(parent, "TopBar").AddComponent<TopBar>();
        top.diamondContainer = Go(top.transform, "Diamonds");
        // The digit count starts at "0"; the Plus label starts hidden and carries the Animation
        // used for it.
        top.diamiondText = Label(top.diamondContainer.transform, "Text", "0");
        top.diamondPlusText = Label(top.diamondContainer.transform, "Plus", "", null, false);
        top.diamondPlusAnim = top.diamondPlusText.gameObject.AddComponent<Animation>();
        return top;
    }

    static void Home()
    {
        var home = Go(null, "Home");
        var h = home.AddComponent<HomeManager>();
        var t = home.transform;
        // The Home object is its own container, and bg2 starts hidden behind bg1.
        h.homeContainer = home;
        h.bg1 = Img(t, "Bg1", "bg0");
        h.bg2 = Img(t, "Bg2", "bg0", false);
        h.bgs = new[] { "bg0", "bg1", "bg2", "bg3" }.Select(Sprite.Named).ToArray();
        h.songName = Label(t, "SongName");
        h.diskMain = Img(t, "DiskMain", "disk0");
        // disk and diskMain refer to the same Image.
        h.disk = h.diskMain;
        h.listDisks = new[] { Sprite.Named("disk0") };
        Btn(t, "Play", "PLAY", call: "Play");
        h.adminButton = Btn(t, "Admin", "ADMIN", false, "AdminButton_click");
        var gm = Go(t, "GroundMusic");
        Add<GroundMusic>(gm, g => { g.source = gm.AddComponent<AudioSource>(); g.homeMusic = AudioClip.Create("home"); });
        // Fetched after Add, so the field holds the same GroundMusic whose source and clip were
        // just set.
        h.groundMusic = gm.GetComponent<GroundMusic>();

        var top = TopBarObject(t);
        // The Shop, FreeGift and LeaderBoard buttons sit on the top bar but are not kept in
        // fields.
        Btn(top.transform, "Shop", call: "ShowShop");
        Btn(top.transform, "FreeGift", call: "ShowFreeVideo");
        Btn(top.transform, "LeaderBoard", call: "ShowLeaderBoard");
        var video = Go(t, "VideoDiamond");
        h.videoDiamondButton = video;
        // The bonus text is the "Text" label inside the BtnVideo button, which calls Video_Click.
        Add<VideoDiamondBtn>(video, v => v.bonusText = Label(Btn(video.transform, "BtnVideo", call: "Video_Click").transform, "Text"));
        Btn(video.transform, "BtnShop", "SHOP", call: "BtnDiamondShop_Click");

        var bottom = Go(t, "Bottom");
        // The bottom buttons follow the same order as contentTabs, so bottomButtons[i] belongs to
        // contentTabs[i].
        h.bottomButtons = new[] { ("HomeTab", "ShowHome_Click"), ("BallTab", "ShowBallList"), ("AchievementTab", "ShowAchievement"), ("SettingTab", "ShowSettings") }
            .Select(b => Btn(bottom.transform, b.Item1, call: b.Item2)).ToArray();
        h.achievementBadge = Go(bottom.transform, "Badge", false);
        h.achievementBadgeText = Label(h.achievementBadge.transform, "Text");
        Btn(t, "DailyGift", call: "ShowDailyGift");
        // The argument 1 is stored as "1".
        Btn(t, "Tips", call: "ShowTips", arg: 1);

        // Tab 0: the song list with its row templates.
        var songs = Go(t, "SongList");
        var list = songs.AddComponent<SongList>();
        var content = Scroll(songs.transform);
        songs.transform.Find("ScrollView").gameObject.AddComponent<ScrollRect>();
        list.container = content;
        // The profile button sits at Content/Menu/TopBar/Profile and carries a LeaderBoardUI
        // component.
        var profile = Btn(Go(Go(content, "Menu").transform, "TopBar").transform, "Profile", call: "FacebookLogin_Click");
        Add<LeaderBoardUI>(profile, l =>
        {
            // The avatar starts hidden, and the rank text starts as "--".
            l.profileImage = Img(profile.transform, "Avatar", "avatar", false);
            l.profileText = Label(profile.transform, "Rank", "--");
        });
        // Each row type is a separate template of the same build; only Opened gets a Rank button.
        list.openedItem = SongRow(content, "Opened", -300, true);
        list.lockedItem = SongRow(content, "Locked", -300, false);
        list.videoItem = SongRow(content, "Video", -300, false);
        list.pushItem = SongRow(content, "Push", -300, false);
        // Pay and Album rows click through ShopPaySingle and ShopPayPackage instead of ItemClick.
        list.payItem = SongRow(content, "Pay", -300, false, "ShopPaySingle");
        list.localItem = SongRow(content, "Local", -300, false);
        // Only the Local row gets a Details button.
        Btn(list.localItem.transform, "Details", "DETAILS", call: "ShowDetails_Click");
        list.stAlbumItem = SongRow(content, "Album", -300, false, "ShopPayPackage");
        // The three upload buttons share UploadButton_Click and are told apart by the arguments
        // "1", "2" and "3".
        Btn(content, "Button1", "ADD_SONG_FREE", false, "UploadButton_Click", 1);
        Btn(content, "Button2", "ADD_SONG_VIDEO", false, "UploadButton_Click", 2);
        Label(Go(Btn(content, "Button3", "ADD_SONG", false, "UploadButton_Click", 3).transform, "Icon").transform, "Text");
        // The Up button sits on the song list itself, outside the scroll content, and starts
        // hidden.
        list.upButton = Btn(songs.transform, "Up", null, false, "ScrollToTop");
        list.stBgs = new[] { Sprite.Named("row_hot"), Sprite.Named("row_new") };

        // Tab 1: the balls; child i of the container is ball i.
        var balls = Go(t, "BallList", false);
        Add<BallList>(balls, b =>
        {
            b.ballContainer = Go(balls.transform, "Balls");
            for (int i = 0; i < Balls; i++)
            {
                // Each ball button passes its 0-based index as its argument, so Ball0 clicks with
                // "0".
                var ball = Btn(b.ballContainer.transform, "Ball" + i, call: "Ball_Click", arg: i);
                Img(ball.transform, "Image", "ball" + (i + 1));
                Label(Go(ball.transform, "Lock").transform, "Text");
                Img(ball.transform, "Selected", "selected");
            }
        });
        h.ballList = balls.GetComponent<BallList>();

        // Tab 2: the achievements, rows cloned from "Item".
        var achievements = Go(t, "Achievements", false);
        var aContent = Scroll(achievements.transform);
        Add<Achievements>(achievements, a =>
        {
            a.container = aContent;
            // The login button is moved to y = -100 after it is built; the share buttons stay at
            // 0.
            Btn(aContent, "FBLogin", "LOGIN_FACEBOOK", true).transform.localPosition = new Vector3(0, -100, 0);
            Btn(aContent, "FBShare", "SHARE");
            Btn(aContent, "TwitterShare", "SHARE");
            // The hidden "Item" template is itself a Claim button and also holds an inner Claim
            // button.
            a.item = Btn(aContent, "Item", null, false, "Claim");
            Add<AchievementItem>(a.item, r =>
            {
                // row is read inside the callback, after a.item was assigned by the enclosing
                // line.
                var row = a.item.transform;
                r.titleText = Label(row, "Title");
                r.subText = Label(row, "Sub");
                r.diamondText = Label(Go(row, "Reward").transform, "Text");
                r.claimBtn = Btn(row, "Claim", call: "Claim");
                r.diamondClaimText = Label(r.claimBtn.transform, "Text");
                r.icon = Img(row, "Icon");
                r.statusIcon = Img(row, "Status", "status");
                // The progress image starts hidden while the status image shows.
                r.progressIcon = Img(row, "Progress", "progress", false);
                r.progressText = Label(row, "ProgressText");
            });
        });

        // Tab 3: the settings.
        var settings = Go(t, "Settings", false);
        var sContent = Scroll(settings.transform);
        Add<SettingList>(settings, s =>
        {
            Label(sContent, "Title", "", "SETTINGS");
            foreach (var row in new[] { "Sound", "Music" })
            {
                // For each of Sound and Music, the button name, its key (the name in upper case)
                // and its call (the name plus "Toggle") all derive from the row name; its "Toggle"
                // image is what is kept.
                var image = Img(Btn(sContent, row, row.ToUpper(), call: row + "Toggle").transform, "Toggle", "toggle");
                // Each toggle has an "Off" child that starts hidden and an "ON" label.
                Go(image.transform, "Off", false);
                Label(image.transform, "Text", "", "ON");
                if (row == "Sound") s.sound = image; else s.music = image;
            }
            s.langText = Label(Btn(sContent, "Language", "LANGUAGE", call: "ShowLanguageSelection").transform, "Value");
            Btn(sContent, "RemoveAds", "REMOVE_ADS", call: "ShowAdsPurchase");
            Btn(sContent, "Review", "RATE", call: "RateUs");
            Btn(sContent, "Credit", "CREDIT", call: "ShowCredit");
            // Close and Version sit on the settings root, outside the scroll content.
            Btn(settings.transform, "Close", "CLOSE", call: "Close");
            s.versionText = Label(settings.transform, "Version");
        });
        h.contentTabs = new[] { songs, balls, achievements, settings };
    }

    static void Theme()
    {
        var game = Go(null, "Game");
        game.AddComponent<Spawner>();
        var controller = game.AddComponent<GameController>();
        // The ball is a root object separate from Game, and its MeshRenderer is kept in mr.
        var ball = Go(null, "Ball");
        Add<Ball>(ball, b => b.mr = ball.AddComponent<MeshRenderer>());

        var canvas = Go(null, "UICanvas");
        var ui = canvas.AddComponent<UIController>();
        var t = canvas.transform;
        ui.gameui = Label(t, "TapToPlay", "", "TAP_TO_PLAY").gameObject;
        ui.songName = Label(t, "SongName");
        ui.songDetailButton = Btn(t, "SongDetails", "DETAILS", call: "ShowSongDetails");
        var top = TopBarObject(t);
        var score = Go(top.transform, "Score");
        top.scoreTextWhite = Label(score.transform, "White", "0");
        top.scoreTextBlack = Label(score.transform, "Black", "0");
        // Both animation fields come from two Animation components on the same Score object.
        top.scorePlusAnim = score.AddComponent<Animation>();
        top.highScoreAnim = score.AddComponent<Animation>();

        // The pause panel is a hidden button that calls CountDown; its countdown text starts
        // hidden.
        var pause = Btn(t, "Pause", null, false, "CountDown");
        Add<PauseUI>(pause, p =>
        {
            p.overlay = Img(pause.transform, "Overlay");
            p.pauseTitle = Label(pause.transform, "Title", "", "PAUSED").gameObject;
            p.pauseText = Label(pause.transform, "PauseText", "", "TAP_TO_RESUME").gameObject;
            p.countDownText = Label(pause.transform, "CountDown", "", null, false);
        });
        ui.pauseui = pause.GetComponent<PauseUI>();

        // The game-over panel starts hidden, though its three stars are active under it.
        var over = Go(t, "GameOver", false);
        ui.gameover = over;
        Add<GameCompletedUI>(over, g =>
        {
            var o = over.transform;
            g.scoreText = Label(o, "Score");
            g.bestText = Label(o, "Best");
            g.diamondText = Label(o, "Diamonds");
            g.stars = Enumerable.Range(1, 3).Select(i => Img(o, "Star" + i, "star").gameObject).ToArray();
            g.unlockBall = Btn(o, "UnlockBall", "NEXT_BALL", call: "NextBall_Click");
            // The next-ball button holds Container/Ball with a MeshRenderer.
            Go(Go(g.unlockBall.transform, "Container").transform, "Ball").AddComponent<MeshRenderer>();
            g.nextSongButton = Btn(o, "NextSong", call: "NextSong_Click");
            g.nextSongText = Label(g.nextSongButton.transform, "Text");
            Btn(o, "Replay", "REPLAY", call: "Replay");
            Btn(o, "Home", "HOME", call: "Home_Click");
            g.x2Button = Btn(o, "X2Diamond", "X2_DIAMONDS", call: "ShowX2Diamond");
            g.luckySpinButton = Btn(o, "LuckySpin", "LUCKY_SPIN", call: "ShowLuckySpin");
        });

        var tip = Go(t, "TouchTip", false);
        // Add returns the TouchTip, so the controller receives the same component whose fields are
        // set here; the tip starts hidden.
        controller.touchTip = Add<TouchTip>(tip, p =>
        {
            p.overlay = Img(tip.transform, "Overlay");
            p.title = Label(tip.transform, "Title", "", "TUTORIAL_TITLE");
            p.text = Label(tip.transform, "Text", "", "TUTORIAL_TEXT");
        });
    }

    static void Prefabs()
    {
        Pop<MessagePopup>("MessagePopup", (p, w) =>
        {
            p.message = Label(w, "Message");
            Btn(w, "Close", "OK", call: "Close");
        });
        Pop<NeedDiamonds>("NeedDiamonds", (p, w) =>
        {
            p.title = Label(w, "Title");
            Btn(w, "Video", "WATCH_A_VIDEO", call: "Video_Click");
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<Shop>("Shop", (p, w) =>
        {
            p.title = Label(w, "Title", "Shop");
            // Entries are indexed by package number; package 0 is the video offer and its amount
            // label starts empty.
            string[] amounts = { "", "", "+120", "+300", "+500", "+1000" };
            for (int i = 0; i <= 5; i++)
            {
                var package = Go(w, "Package" + i, true, -200);
                // Package 0 calls Video_Click with no argument, and the others call
                // PurchasePackage with their number; for example, package 3 passes "3", has the
                // title "Package 3" and the text "+300".
                Label(Btn(package.transform, "Btn", call: i == 0 ? "Video_Click" : "PurchasePackage", arg: i == 0 ? null : (object)i).transform, "Text");
                Label(package.transform, "Title", i == 0 ? "" : "Package " + i, i == 0 ? "WATCH_A_VIDEO" : null);
                var amount = Label(package.transform, "Text", amounts[i]);
                // For the video package, the amount label doubles as the VideoDiamondBtn bonus
                // text.
                if (i == 0) package.AddComponent<VideoDiamondBtn>().bonusText = amount;
            }
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<FreeVideo>("FreeVideo", (p, w) =>
        {
            p.ballSprite = Sprite.Named("gift_ball");
            p.diamondSprite = Sprite.Named("gift_diamond");
            p.musicSprite = Sprite.Named("gift_music");
            p.container = Scroll(w);
            FreeVideoItem Row(string name, FREEVIDEO_TYPE type, bool active)
            {
                // Rows are placed at y = -100 inside the scroll content, and each row is a
                // Button_Click button.
                var row = Go(p.container, name, active, -100);
                Wire(row, "Button_Click");
                var item = row.AddComponent<FreeVideoItem>();
                item.type = type;
                item.title = Label(row.transform, "Title");
                item.text = Label(row.transform, "Text");
                item.bg = Img(row.transform, "Icon");
                item.ballPreview = Img(row.transform, "Ball", null, false);
                Img(row.transform, "Image", "gift");
                Btn(row.transform, "Play", "PLAY", false, "Button_Click");
                item.giftColorInactive = new Color(0.5f, 0.5f, 0.5f);
                return item;
            }
            // The hourly gift row shows; the song row is a hidden template stored as p.button.
            Row("Gift", FREEVIDEO_TYPE.HOURLY, true);
            p.buttonVideoDiamond = Btn(p.container, "FreeDiamond", "WATCH_A_VIDEO", call: "Video_Click");
            p.buttonVideoDiamond.AddComponent<VideoDiamondBtn>().bonusText = Label(p.buttonVideoDiamond.transform, "Bonus");
            p.button = Row("Item", FREEVIDEO_TYPE.SONG, false).gameObject;
            Btn(w, "Close", "CLOSE", call: "Close");
        }, false);
        Pop<DailyGift>("DailyGift", (p, w) =>
        {
            Label(w, "Title", "", "DAILY_GIFT");
            p.dayText = Label(w, "Day");
            p.diamondText = Label(w, "Diamonds");
            p.claimButton = Btn(w, "Claim", "CLAIM", call: "Claim");
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<Tips>("Tips", (p, w) =>
        {
            p.title1 = Label(w, "Title1", "", "TIPS").gameObject;
            p.title2 = Label(w, "Title2", "", "DOWNLOADING").gameObject;
            Label(w, "Text", "", "TIPS_TEXT");
            p.closeBtn = Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<AchievementPopUp>("AchievementPopUp", (p, w) =>
        {
            p.achievementName = Label(w, "Name");
            p.diamondText = Label(w, "Diamonds");
            Btn(w, "Claim", "CLAIM", call: "Claim");
        });
        Pop<RateUs>("RateUs", (p, w) =>
        {
            Label(w, "Text", "", "RATE_US_TEXT");
            Btn(w, "Rate", "RATE", call: "Rate");
            Btn(w, "Later", "LATER", call: "RateLater");
            Btn(w, "DontAsk", "DONT_ASK", call: "DontAsk");
        });
        Pop<Credit>("Credit", (p, w) =>
        {
            Label(w, "Text", "", "CREDIT_TEXT");
            p.versionText = Label(w, "Version");
        });
        Pop<DevInfo>("DevInfo", (p, w) =>
        {
            p.info = Label(w, "Info");
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<LanguageSelection>("LanguageSelection", (p, w) =>
        {
            p.langContainer = Go(w, "Languages");
            foreach (var language in new[] { "English", "Vietnamese" })
                Label(Btn(p.langContainer.transform, language).transform, "LangText", "", language.ToUpper());
            p.langActive = Img(p.langContainer.transform, "Active", "selected").gameObject;
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<AdsPurchase>("AdsPurchase", (p, w) =>
        {
            Label(w, "Text", "", "REMOVE_ADS");
            Btn(w, "Buy", "BUY", call: "PurchaseButton");
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<SongDetails>("SongDetails", (p, w) =>
        {
            p.songLocalContainer = Go(w, "Local");
            p.songRemoteContainer = Go(w, "Remote");
            // Index 0 is the local title and index 1 the remote title.
            p.title = new[] { Label(p.songLocalContainer.transform, "Title"), Label(p.songRemoteContainer.transform, "Title") };
            Btn(p.songLocalContainer.transform, "Remove", "REMOVE", call: "Remove");
            p.info = Label(p.songRemoteContainer.transform, "Info");
            p.youtubeButton = Btn(p.songRemoteContainer.transform, "YouTube", "YOUTUBE", call: "ShowYouTube");
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<FileSelector>("FileSelector", (p, w) =>
        {
            p.folderText = Label(w, "Folder");
            Btn(w, "Up", "UP", call: "Up");
            Btn(w, "Close", "CLOSE", call: "Close");
            p.container = Scroll(w);
            // The entry template is hidden and has no call.
            p.item = Btn(p.container, "Entry", null, false);
            Label(p.item.transform, "Text");
        });
        Pop<PermissionNeeded>("PermissionNeeded", (p, w) =>
        {
            Label(w, "Text", "", "PERMISSION_NEEDED");
            Btn(w, "Confirm", "OK", call: "Confirm");
        });
        Pop<UnlockPushSong>("UnlockPushSong", (p, w) =>
        {
            p.title = Label(w, "Title");
            Btn(w, "Unlock", "WATCH_A_VIDEO", call: "Unlock_Click");
            Btn(w, "Cancel", "CLOSE", call: "Cancel");
        });
        Pop<BoardManager>("LeaderBoard", (p, w) =>
        {
            p.bgMe = Sprite.Named("bg_me");
            p.bgDefault = Sprite.Named("bg_row");
            p.avatarDefault = Sprite.Named("avatar");
            p.rankBgDefault = Sprite.Named("rank");
            p.total_rank1 = Sprite.Named("total_rank1");
            p.total_rank2 = Sprite.Named("total_rank2");
            p.total_rank3 = Sprite.Named("total_rank3");
            p.song_rank1 = Sprite.Named("song_rank1");
            p.song_rank2 = Sprite.Named("song_rank2");
            p.song_rank3 = Sprite.Named("song_rank3");
            p.titleText = Label(w, "Title");
            var tabs = Go(w, "Tabs");
            p.tab1Text = Label(tabs.transform, "FriendsText", "", "FRIENDS");
            p.tab2Text = Label(tabs.transform, "GlobalText", "", "GLOBAL");
            p.friendButton = Img(tabs.transform, "FriendsActive", "tab").gameObject;
            p.globalButton = Img(tabs.transform, "GlobalActive", "tab").gameObject;
            // The friends tab starts as the active one.
            p.activeTab = p.friendButton;
            Btn(tabs.transform, "Friends", call: "ShowFriendsBoard");
            Btn(tabs.transform, "Global", call: "ShowGlobalBoard");
            p.container = Scroll(w);
            BoardItem Row(Transform parent, string name, bool active)
            {
                var row = Go(parent, name, active);
                var b = row.AddComponent<BoardItem>();
                b.bg = row.AddComponent<Image>();
                b.avatarImage = Img(row.transform, "Avatar");
                b.nameText = Label(row.transform, "Name");
                b.scoreText = Label(row.transform, "Score");
                b.rankBg = Img(row.transform, "RankBg");
                b.rankText = Label(row.transform, "Rank");
                return b;
            }
            // The hidden row template goes in the scroll content, while the "Me" row sits directly
            // on the pop-up root.
            p.boardItem = Row(p.container, "Item", false);
            p.boardItemMe = Row(w, "Me", false);
            p.loading = Img(w, "Loading", "loading").gameObject;
            p.facebookLogin = Btn(w, "FacebookLogin", "LOGIN_FACEBOOK", call: "FacebookLogin_Click");
            Btn(w, "Close", "CLOSE", call: "Close");
        }, false);
        Pop<X2Diamond>("X2Diamond", (p, w) =>
        {
            p.diamondText = Label(w, "Diamonds");
            Btn(w, "Video", "WATCH_A_VIDEO", call: "X2Diamond_Click");
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        Pop<LuckySpin>("LuckySpin", (p, w) =>
        {
            var wheel = Go(w, "Wheel").transform;
            // Slot objects are named by these strings, so two pairs share a name; slots are told
            // apart by their order in p.items.
            string[] tiers = { "1", "2", "3", "4", "3", "4" };
            p.items = tiers.Select((tier, i) =>
            {
                var slot = Go(wheel, tier);
                // Slots are laid out 100 units apart along x, by index.
                slot.transform.localPosition = new Vector3(i * 100, 0, 0);
                slot.AddComponent<Image>().sprite = Sprite.Named("slot");
                Go(slot.transform, "Deactive", false);
                // Only the fourth slot (index 3, named "4") is a BallSong_Click button holding
                // hidden Ball and Song children; the other slots get a plain Text label.
                if (i != 3) Label(slot.transform, "Text");
                else
                {
                    Wire(slot, "BallSong_Click");
                    Go(slot.transform, "Ball", false).AddComponent<MeshRenderer>();
                    Label(Go(slot.transform, "Song", false).transform, "Text");
                }
                return slot;
            }).ToList();
            p.activeBg = Img(wheel, "ActiveBg", "active").gameObject;
            p.spinText = Label(Btn(Go(w, "Spin").transform, "Btn", call: "Spin_Click").transform, "Text");
            // The close button starts hidden.
            p.closeBtn = Btn(w, "Close", "CLOSE", false, "Close");
            p.effect = Go(w, "Effect").AddComponent<ParticleSystem>();
        });
        Pop<Challenge>("Challenge", (p, w) =>
        {
            Label(w, "Title", "", "NEW_CHALLENGE");
            p.desc = Label(w, "Desc");
            Btn(w, "Close", "CLOSE", call: "Close");
        });
        // Two prefabs, ContinueUI0 and ContinueUI1, are registered from the same build, so both
        // have the same contents.
        for (int style = 0; style <= 1; style++)
            Prefab("ContinueUI/ContinueUI" + style, () =>
            {
                // The root starts inactive and is named "ContinueUI" whichever style it is
                // registered under.
                var root = Go(null, "ContinueUI", false);
                var c = root.AddComponent<ContinueUI>();
                Label(root.transform, "Title", "", "CONTINUE");
                Btn(root.transform, "Video", "WATCH_A_VIDEO", call: "Video_Click");
                c.priceText = Label(Btn(root.transform, "Diamond", call: "Diamond_Click").transform, "Price");
                Btn(root.transform, "Cancel", "NO_THANKS", call: "Cancel");
                return root;
            });
    }
}
