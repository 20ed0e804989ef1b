// Registers the single-player scenes and builds the horde scenes: classic (horde) and open world (horde_OpenWorld).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Kit;

public static partial class Scenes
{
    // horde is the game's first scene: index 0.
    public static void RegisterSinglePlayer()
    {
        // The indexes set SceneOrder positions for LoadLevel(int). Both horde entries share one
        // builder and differ only in the adventure flag passed to Horde.
        Register(0, "horde", () => Horde(false));
        Register(1, "horde_OpenWorld", () => Horde(true));
        Register(2, "Shop", Shop);
        Register(3, "NameChangeScene", NameChange);
    }

    // The skins: PlayerScript.playerMods and the Shop's Holder have one entry per colour.
    public static readonly Color[] Skins = { new Color(0.95f, 0.95f, 0.95f), new Color(1, 0.8f, 0.2f), new Color(0.3f, 0.8f, 1), new Color(1, 0.4f, 0.7f) };

    /// <summary>
    /// One foe colour fills all three Z slots, and the fake camera colour equals the real one.
    /// </summary>
    static ColorDefiner Theme(Color cam, Color player, Color foe, bool glow = false) =>
        new ColorDefiner { CamColor = cam, CamColor_Fake = cam, PlayerColor = player, Z1 = foe, Z2 = foe, Z3 = foe, GlowInThis = glow };

    /// <summary>
    /// Returns the object before it becomes a prefab, so callers can add parts (ZombieCover,
    /// mouths, scripts) first and then call Prefab themselves.
    /// </summary>
    static GameObject Foe(string name, string tag, float radius, Color color)
    {
        GameObject e = Sprite(name, null, 0, 0, color);
        e.tag = tag;
        Body(e);
        Circle(e, radius);
        e.AddComponent<EnemyScript>();
        return e;
    }

    // A growing ring whose child makes the enemies it reaches shrink (or vanish while they are still spawning).
    static GameObject Wave(string name, float speed, float time)
    {
        // A translucent white sprite at the origin with no parent.
        GameObject w = Sprite(name, null, 0, 0, new Color(1, 1, 1, 0.4f));
        Add<ShockOut>(w, s => { s.IncrementSpeed = speed; s.DestroyTime = time; });
        // Add returns the StillObject on the new "Ring" child, so .gameObject gives that child to
        // Circle. The ring collider has radius 0.5.
        Circle(Add<StillObject>(Obj("Ring", w.transform)).gameObject, 0.5f);
        // Callers keep the returned object; the pickups store it as their wave prefabs.
        return Prefab(w);
    }

    /// <summary>
    /// The thank-you button sits inside the inactive GiftOpenImg panel, so it stays unreachable
    /// until that panel is activated. The whole panel also starts inactive. This builds both
    /// RatedObj and ComeBack.
    /// </summary>
    static GameObject GiftPanel(string name, Transform ui, string message)
    {
        GameObject panel = Panel(name, ui, false);
        var rated = panel.AddComponent<RatedScript>();
        Text("Text", panel.transform, message);
        Button("OpenGiftButton", panel.transform, rated.OpenGiftButton, "O p e n   g i f t");
        rated.GiftOpenImg = Panel("GiftOpenImg", panel.transform, false);
        Button("DailyGift_ThankYouButton", rated.GiftOpenImg.transform, rated.DailyGift_ThankYouButton, "+ 30 $");
        return panel;
    }

    public static void Horde(bool adventure)
    {
        Singletons();
        GameObject cam = MainCamera(new Color(0.1f, 0.1f, 0.15f));
        cam.AddComponent<Animator>();
        // All four effects start disabled, so show on the camera prints an empty effects list at
        // load.
        Add<VignetteAndChromaticAberration>(cam, e => e.enabled = false);
        Add<Vortex>(cam, e => e.enabled = false);
        Add<Grayscale>(cam, e => e.enabled = false);
        Add<MotionBlur>(cam, e => e.enabled = false);
        // The sound and rank buttons are children of the camera, so they keep their screen place
        // when CamFollow moves the camera in open world.
        GameObject sound = SpriteButton("SoundBtn", cam.transform, 2.2f, 4.4f);
        Sprite("SoundCrossed", sound.transform);
        SpriteButton("rankBtn", cam.transform, -2.2f, 4.4f).AddComponent<RayCastButton>();
        GameObject music = Obj("MusicPlayer");
        music.AddComponent<AudioSource>();
        Add<MusicManager>(music, m => { m.ttl1 = 0.02f; m.ttl2 = 0.02f; });
        GameObject fader = Fader();

        // Manager comes before Player so that its Start (theme) runs before the player's (skin).
        GameObject manager = Obj("Manager");
        var mgr = manager.AddComponent<ManagerScript>();
        var notifier = manager.AddComponent<LocalNotificationHandler>();

        // Prefabs: waves, shield, pickups, enemies, bosses, particles.
        GameObject shock = Wave("ShockWave", 8, 1), stopper = Wave("StopperWave", 5, 2);
        GameObject shield = Sprite("Shield", null, 0, 0, new Color(1, 1, 1, 0.3f));
        shield.AddComponent<Animator>();
        Body(shield);
        Sprite("Ring", shield.transform);
        Sprite("Core", shield.transform);
        // Add returns the StillObject on the Guard child, which gets a 0.8 radius collider.
        Circle(Add<StillObject>(Obj("Guard", shield.transform)).gameObject, 0.8f);
        Add<ShieldScript>(shield, s => s.rotationSpeed = 180);
        Prefab(shield);
        string[] kinds = { "Shock", "Stopper", "SlowMo", "Shield" };
        // Array order sets Type: Shock 1, Stopper 2, SlowMo 3, Shield 4. Every pickup receives all
        // three prefabs whatever its type.
        GameObject[] pickups = kinds.Select((kind, i) =>
        {
            GameObject p = Sprite("Pickup_" + kind);
            Sprite("Icon", p.transform);
            Circle(p, 0.3f);
            Body(p);
            Add<PickupScript>(p, s => { s.Type = i + 1; s.ShockWave_Prefab = shock; s.StopperWave_Prefab = stopper; s.Shield_Prefab = shield; });
            return Prefab(p);
        }).ToArray();
        // The plain enemy is tagged Enemy and the green virus Virus. Both become prefabs at once,
        // with nothing added after Foe.
        GameObject enemy = Prefab(Foe("Enemy", "Enemy", 0.25f, Color.white));
        GameObject virus = Prefab(Foe("Enemy2", "Virus", 0.25f, new Color(0.4f, 1, 0.4f)));
        // ZombieCover is added before Prefab. The necromancer uses this object as its summon.
        GameObject zombie = Foe("Zombie", "Enemy", 0.2f, Color.white);
        zombie.AddComponent<ZombieCover>();
        Prefab(zombie);
        GameObject necro = Foe("Necromancer", "Enemy", 0.5f, new Color(0.6f, 0.3f, 0.9f));
        var boss = necro.GetComponent<EnemyScript>();
        boss.Boss = true;
        // The boss takes the same pickup array the player spawns from.
        boss.Pickups = pickups;
        // Four mouths sit 0.7 out, rotated 90 degrees times their index, so each faces away from
        // the centre. Index 1 is at (0, 0.7) and rotated 90 degrees.
        GameObject[] mouths = new[] { (0.7f, 0f), (0f, 0.7f), (-0.7f, 0f), (0f, -0.7f) }.Select((p, i) =>
        {
            GameObject m = Obj("Mouth", necro.transform, p.Item1, p.Item2);
            m.transform.localRotation = Quaternion.Euler(0, 0, 90 * i);
            return m;
        }).ToArray();
        Add<NecromancerScript>(necro, n => { n.RotateSpeed = 45; n.ZV = 1.5f; n.SummonTime = 3; n.mouths = mouths; n.zombie = zombie; });
        Prefab(necro);
        GameObject poison = Foe("Poison", "Poison", 0.15f, new Color(0.5f, 1, 0.2f));
        // Drag 1 slows each poison after the MyForce push.
        poison.GetComponent<Rigidbody2D>().drag = 1;
        Add<PoisonScript>(poison, p => { p.ttl = 0.2f; p.MyForce = 4; });
        Prefab(poison);
        GameObject scorpion = Foe("Scorpion", "Enemy", 0.45f, new Color(1, 0.5f, 0.1f));
        // Two stings at x ±0.25, 0.6 ahead of the scorpion's centre.
        GameObject[] stings = { Obj("Mouth", scorpion.transform, -0.25f, 0.6f), Obj("Mouth", scorpion.transform, 0.25f, 0.6f) };
        Add<ScorpionScript>(scorpion, s => { s.ZV = 2; s.SummonTime = 2; s.ttl = 0.1f; s.Poison = poison; s.mouths = stings; s.Pickups = pickups; });
        Prefab(scorpion);

        // The player: body, collider, mask with glow (child 0), glow object, trail, and the light (dl).
        GameObject player = Obj("Player");
        player.tag = "Player";
        Body(player);
        Circle(player, 0.3f);
        GameObject mask = Sprite("PlayerMask", player.transform);
        Sprite("Glow", mask.transform);
        // Starts inactive; PlayerScript gets it as GlowObj.
        GameObject glowObj = Hide(Sprite("GlowObj", player.transform));
        Add<TrailMove>(Sprite("Trail", player.transform), t => { t.Amp = 0.05f; t.freq = 0.05f; });
        // In classic the light is a child of the player and moves with it. In open world it is a
        // root object that LightFollowScript moves to the player.
        GameObject light = Obj("Light", adventure ? null : player.transform);
        light.AddComponent<Light>();
        var dl = light.AddComponent<DynamicLight>();
        if (adventure) Add<LightFollowScript>(light, l => l.Player = player.transform);
        GameObject dummy = Obj("Dummy");
        Add<PlayerScript>(player, p =>
        {
            // One mod per Skins colour, in order, with sprites named Skin0 to Skin3 and glow equal
            // to body colour.
            p.playerMods = Skins.Select((c, i) => new PlayerMods { spr = new Sprite { name = "Skin" + i }, PlayerColor = c, GlowColor = c, size = 1 }).ToArray();
            // Enemy3 holds necromancer then scorpion.
            p.Enemy = enemy; p.Enemy2 = virus; p.Enemy3 = new[] { necro, scorpion }; p.Pickups = pickups;
            p.PlayerMask = mask; p.Dummy = dummy; p.GlowObj = glowObj; p.dl = dl;
            p.ps = Prefab(Sprite("ps")); p.PoisonPs = Prefab(Sprite("PoisonPs")); p.VirusPs = Prefab(Sprite("VirusPs"));
            // The third spawn timer is 20, against 1 and 2 for the plain enemies.
            p.SpawnTime = 1; p.SpawnTime2 = 2; p.SpawnTime3 = 20; p.spawnDistance = 6; p.EnemySpeed = 0.5f; p.spee = 5;
            p.AdventureMode = adventure; p.Z1Col = Color.white;
        });
        if (adventure)
        {
            // Only open world moves the camera. Classic keeps it fixed inside four walls.
            Add<CamFollow>(cam, c => { c.Player = player; c.ttl = 0.1f; });
            // World obstacles on rings around the start; the farthest ring (Rock30-35) is beyond FieldNumberScript's Dist.
            float[] rings = { 2, 5, 9, 15, 22, 36 };
            // Six rocks per ring: i / 6 picks the ring and i % 6 the slot. Each ring turns half a
            // slot (30 degrees) further, so neighbouring rings are staggered. Example i = 8: ring
            // 1 (r = 5), slot 2, angle (2 + 0.5) × 60 = 150 degrees, position about (-4.33, 2.5).
            for (int i = 0; i < rings.Length * 6; i++)
            {
                double a = (i % 6 + (i / 6) * 0.5) * Math.PI / 3;
                float r = rings[i / 6];
                GameObject rock = Sprite("Rock" + i, null, r * (float)Math.Cos(a), r * (float)Math.Sin(a), new Color(0.6f, 0.6f, 0.65f));
                Add<FieldNumberScript>(rock, f => { f.Player = player.transform; f.Dist = 30; });
                GameObject hit = Obj("Hit", rock.transform);
                // Layer 8 is the layer that mgr.mask (1 << 8) selects, so the two must change
                // together.
                hit.layer = 8;
                Add<StillObject>(hit, s => { s.IsWorldObj = true; s.HitCol = new Color(1, 0.3f, 0.3f); s.DeadCol = Color.black; });
                Circle(hit, 0.5f);
            }
        }
        else
            foreach (var (x, y) in new[] { (-2.9f, 0f), (2.9f, 0f), (0f, 5.1f), (0f, -5.1f) })
                Sprite("Wall", null, x, y).AddComponent<WallsScript>();

        // UI
        Transform ui = Canvas().transform;
        GameObject title = Obj("Title", ui, 0, 300, true);
        title.AddComponent<Animator>();
        Text("TitleText", title.transform, "H O R D E");
        Button("_Btn_MultiPlayer", title.transform, mgr._Btn_MultiPlayer, "M u l t i p l a y e r");
        // The title offers a button to the other mode only: Classic in open world, Open World in
        // classic.
        if (adventure) Button("_Btn_Classic", title.transform, mgr._Btn_Classic, "C l a s s i c");
        else Button("_Btn_OpenWorld", title.transform, mgr._Btn_OpenWorld, "O p e n   W o r l d");
        GameObject final = Panel("FinalUi", ui, false);
        final.AddComponent<Animator>();
        Button("ButtonReplay", final.transform, mgr.ButtonReplay, "R e p l a y");
        Button("RateButton", final.transform, mgr.RateButton, "R a t e");
        GameObject adder = Obj("MoneyAdder", ui, 0, 0, true);
        adder.AddComponent<Animator>();
        GameObject settings = Panel("SettingsPanel", ui, false);
        Transform st = settings.transform;
        // These buttons get no label here; their Text children are made further down and handed to
        // the manager.
        Button shadow = Button("_Shadow_Toggle_Btn", st, mgr._Shadow_Toggle_Btn);
        Button controls = Button("_Btn_ControlsToggle", st, mgr._Btn_ControlsToggle);
        Transform notif = Button("_Btn_NotifToggle", st, mgr._Btn_NotifToggle).transform;
        Button("_settings_OK_Btn", st, mgr._settings_OK_Btn, "O K");
        Button("_settings_Cancel_Btn", st, mgr._settings_Cancel_Btn, "C a n c e l");
        // Stays null in classic, so the manager's OpenWorldHelpPanel is null there.
        GameObject help = null;
        if (adventure)
        {
            help = Panel("OpenWorldHelpPanel", ui, false);
            Text("Text", help.transform, "Use the joystick to explore the world");
            Button("_Btn_HelpClose", help.transform, mgr._Btn_HelpClose, "G o t   i t");
        }
        GameObject tutorial = Panel("FirstTutorial", ui, false);
        tutorial.AddComponent<Animator>();
        Text("Text", tutorial.transform, "Touch & Drag To Move");
        GameObject ratedObj = GiftPanel("RatedObj", ui, "Thanks for rating! Here is a gift");
        GameObject rateUs = Panel("RateUs", ui, false);
        // Add returns the RatusScript so the two buttons below can bind its methods.
        var ratus = Add<RatusScript>(rateUs, r => r.RatedObj = ratedObj);
        Button("RateUsButton", rateUs.transform, ratus.RateUsButton, "R a t e   u s");
        Button("CloseButton", rateUs.transform, ratus.CloseButton, "L a t e r");
        notifier.ComeBack = GiftPanel("ComeBack", ui, "Welcome back! Your daily gift");
        GameObject poll = Panel("UserOpenion", ui, false);
        var op = poll.AddComponent<UserOpenionScript>();
        Transform pt = poll.transform;
        op.EmailUrl = "mailto:feedback@example.com";
        op.DiscriptionText = Text("DiscriptionText", pt, "How do you like Horde?").gameObject;
        op.SubmittedText = Hide(Text("SubmittedText", pt, "Thank you!").gameObject);
        op.OkayBtn = Hide(Button("OkayBtn", pt, op._Close_Btn, "O k").gameObject);
        // Each Select call gets its own n, so the buttons labelled 1 to 4 pass 1 to 4 to
        // _Btn_Openion.
        GameObject[] votes = Enumerable.Range(1, 4).Select(n => Button("_Btn_Openion_" + n, pt, () => op._Btn_Openion(n), n.ToString()).gameObject).ToArray();
        (op.btn1, op.btn2, op.btn3, op.btn4) = (votes[0], votes[1], votes[2], votes[3]);
        Button("_Close_Btn", pt, op._Close_Btn, "X");
        GameObject exit = Obj("ExitDialogue", ui, 0, 0, true);
        Text("ExitMsg", exit.transform, "Press back again to exit", true);
        // An inactive root object carrying LB_tut, handed to the manager.
        GameObject lbTut = Hide(Obj("LB_tut"));
        lbTut.AddComponent<LB_tut>();

        mgr.AdventureMode = adventure;
        // Five themes; only the fourth sets the glow flag.
        mgr.CamColors = new[]
        {
            Theme(new Color(0.08f, 0.1f, 0.2f), Color.white, new Color(1, 0.3f, 0.3f)),
            Theme(new Color(0.05f, 0.2f, 0.1f), new Color(1, 0.9f, 0.3f), new Color(1, 0.6f, 0.2f)),
            Theme(new Color(0.2f, 0.05f, 0.25f), new Color(0.4f, 1, 1), new Color(1, 0.4f, 0.8f)),
            Theme(new Color(0.02f, 0.02f, 0.02f), Color.white, Color.white, true),
            Theme(new Color(0.25f, 0.15f, 0.05f), new Color(1, 0.95f, 0.8f), new Color(0.3f, 0.9f, 1)),
        };
        mgr.Tips = new[] { "Touch & Drag To Move", "Dodge the horde", "Pickups help you survive", "Green ones bring a virus" };
        // Starts empty and gets an Animator; the manager fills it from Tips.
        mgr.TipsText = Text("TipsText", ui, "", true);
        mgr.Score = Text("Score", ui, "0", true);
        mgr.FinalScore = Text("FinalScore", final.transform, "0");
        mgr.BestScore = Text("BestScore", final.transform, "Best 0");
        mgr.PlayBtn = Button("PlayBtn", ui, mgr.PlayButton, "P l a y").gameObject;
        mgr.StoreBtn = Button("_Btn_Store", ui, mgr._Btn_Store, "S t o r e").gameObject;
        mgr.SettingsBtn = Button("_settings_Btn", ui, mgr._settings_Btn, "S e t t i n g s").gameObject;
        mgr.Player = player; mgr.Title = title; mgr.MusicPlayer = music; mgr.soundSpr = sound; mgr.FinalUi = final; mgr.Fader = fader;
        mgr.LB_tut = lbTut; mgr.RateUs = rateUs; mgr.RatedObj = ratedObj; mgr.UserOpenionObj = poll; mgr.FirstTutorial = tutorial;
        // mask matches the rocks' layer 8.
        mgr.dl = dl; mgr.mask = 1 << 8; mgr.OpenWorldHelpPanel = help; mgr.exitDialogue = exit; mgr.CamTtl = 0.05f;
        mgr.LeftJoyCntrol = Panel("LeftJoyCntrol", ui, false);
        mgr.RightJoyCntrol = Panel("RightJoyCntrol", ui, false);
        mgr.MoneyAdderObj = adder;
        mgr.MoneyAddedTxt = Text("MoneyAddedTxt", adder.transform);
        mgr.SettingsPanel = settings;
        // The slider sits on a bare UI object with no Image or label.
        mgr.SensitivitySlider = Obj("SensitivitySlider", st, 0, 0, true).AddComponent<Slider>();
        mgr.SensitivityValueTxt = Text("SensitivityValueTxt", st);
        mgr.ShadowEnabledTxt = Text("ShadowEnabledTxt", shadow.transform);
        mgr.contrlTxt = Text("contrlTxt", controls.transform);
        mgr.notifBtnTxt = Text("notifBtnTxt", notif, "N o t i f i c a t i o n s");
        mgr.Snd_Icon = Panel("Snd_Icon", notif);
        mgr.Snd_Icon_Crossed = Panel("Snd_Icon_Crossed", notif);
        mgr.Vib_Icon = Panel("Vib_Icon", notif);
        mgr.Vib_Icon_Crossed = Panel("Vib_Icon_Crossed", notif);
        // GetComponent reaches the Image that Button added, so the manager can recolour the theme
        // button.
        mgr.ThemeBtnImg = Button("_Change_Theme", st, mgr._Change_Theme).GetComponent<Image>();
        mgr.RandomColorSprite = new Sprite { name = "RandomColor" };
        mgr.EnabledColor = Color.white;
    }
}
