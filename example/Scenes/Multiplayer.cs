// Builds the multiplayer scenes: ConnectionScene (host, find, join: the lobby) and Horde_MP (the networked match).
using System;
using System.Linq;
using TNet;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Kit;

public static partial class Scenes
{
    // The UDP port of the lobby that TNServerInstance starts and TNUdpLobbyClient asks.
    public const int LobbyPort = 5129;

    public static void RegisterMultiplayer()
    {
        // Indexes 4 and 5 follow the single-player scenes at 0 to 3 in SceneOrder.
        Kit.Register(4, "ConnectionScene", Connection);
        Kit.Register(5, "Horde_MP", Match);
    }

    static void Connection()
    {
        MainCamera(Color.black);
        Fader();
        Obj("FadeManager").AddComponent<FadeManagerConnectionScene>();
        Transform canvas = Canvas().transform;

        GameObject net = Obj("Network");
        // Asks the lobby on LobbyPort, the port the lobby server also uses.
        Add<TNUdpLobbyClient>(net, l => { l.remoteAddress = "127.0.0.1"; l.remotePort = LobbyPort; });
        var oms = net.AddComponent<OfflineMultiplayerScript>();
        GameObject panel = Obj("ConnectionPanel", canvas, 0, 0, true);
        panel.AddComponent<Animator>();
        Transform p = panel.transform;
        oms.ConnectionPanel = panel;
        oms.ShowMessage = Text("ShowMessage", p);
        oms.WhosGame = Text("WhosGame", p, "No Games Found");
        oms.WaitingToJoinMsg = Text("WaitingToJoinMsg", p, "Waiting for players ...");
        // Hidden until the script shows it.
        Hide(oms.WaitingToJoinMsg.gameObject);
        oms.PlayerListDisplay = Text("PlayerListDisplay", p);
        oms.HostBtn = Button("HostBtn", p, oms._Btn_CreateServer, "Host");
        oms.JoinButton = Button("JoinButton", p, oms._Btn_Join, "Join");
        // Starts disabled, so "click JoinButton" prints "is not an active button" until the script
        // makes it interactable.
        oms.JoinButton.interactable = false;
        oms.StopBtn = Hidden(Button("StopBtn", p, oms._Btn_StopServer, "Stop"));
        oms.DoneBtn = Hidden(Button("DoneBtn", p, oms._Btn_ConnectionDone, "Done"));
        oms.HelpBtn = Hidden(Button("HelpBtn", p, oms._Btn_Help, "?"));
        Button("_Btn_Disconnect", p, oms._Btn_Disconnect, "Disconnect");
        // GetComponentInChildren finds the "Text" label that Button created, so the script can
        // rewrite the mode label. The button is then hidden.
        Button mode = Button("ButtonGameMode", p, oms._SwitchGameMode, "Co - op");
        oms.GameModeBtnTxt = mode.GetComponentInChildren<Text>();
        oms.ButtonGameMode = Hidden(mode).gameObject;
        // Panel defaults to active, so this help panel shows when the scene loads.
        oms.MultiplayerHelpPanel = Panel("MultiplayerHelpPanel", canvas);
        Button("_Btn_Help_Close", oms.MultiplayerHelpPanel.transform, oms._Btn_Help_Close, "OK");

        ExitDialog(canvas);
    }

    // OfflineMultiplayerScript's back key opens _MpExit's child 0, with Cancel and Okay as its children 0 and 1.
    static void ExitDialog(Transform canvas)
    {
        // The panel starts inactive under an active holder. The two Button calls below must stay
        // in this order to keep Cancel at child 0 and Okay at child 1. Their onClick is null, so
        // neither gets a listener here.
        Transform dialog = Panel("ExitDialog", Obj("_MpExit", canvas, 0, 0, true).transform, false).transform;
        Button("Cancel", dialog, null, "Cancel");
        Button("Okay", dialog, null, "Okay");
    }

    /// <summary>
    /// Returns the same button so the hidden buttons can still be assigned inline.
    /// </summary>
    static Button Hidden(Button b) { b.gameObject.SetActive(false); return b; }

    static void Match()
    {
        GameObject cam = MainCamera(Color.black);
        cam.AddComponent<Grayscale>().enabled = false;
        cam.AddComponent<MotionBlur>().enabled = false;
        Fader();
        GameObject music = Obj("MusicPlayer");
        music.AddComponent<AudioSource>();
        // Shorter music timings than the single-player scenes' 0.02.
        Add<MusicManager>(music, mm => { mm.ttl1 = 0.01f; mm.ttl2 = 0.005f; });
        Transform canvas = Canvas().transform;
        ExitDialog(canvas);

        GameObject go = Obj("Local_Manager");
        go.tag = "Local_Manager";
        // The manager's network id is 1; the two rocks take 2 and 3, so these fixed ids stay
        // distinct.
        go.AddComponent<TNObject>().id = 1;
        var m = go.AddComponent<ManageMultiplayer>();
        m.SpawnTime = 1f;
        m.SpawnTime2 = 2.5f;
        m.SpawnTime3 = 16f;
        m.spawnDistance = 6f;
        m.EnemySpeed = 0.45f;
        // An empty array rather than null until players are added.
        m.AlivePlayers = new GameObject[0];
        m.Z1Col = new Color(0.9f, 0.3f, 0.3f);
        m.ReadyColor = new Color(0.3f, 0.9f, 0.3f);
        m.NotReadyColor = new Color(0.9f, 0.2f, 0.2f);
        m.EnabledColor = Color.white;
        // Selects layer 8, the layer the rocks and obstacles use.
        m.mask = 1 << 8;
        m.Tips = new[] { "Touch & Drag To Move" };
        m.CamColors = new[]
        {
            Theme(new Color(0.1f, 0.1f, 0.2f), Color.white, new Color(0.9f, 0.3f, 0.3f)),
            Theme(new Color(0.2f, 0.1f, 0.1f), new Color(1, 0.9f, 0.3f), new Color(0.3f, 0.9f, 0.3f)),
            Theme(new Color(0.05f, 0.05f, 0.05f), new Color(0.3f, 0.9f, 1), new Color(0.3f, 0.5f, 0.9f), true),
        };

        m.ReadyBtn = Button("ReadyBtn", canvas, m._Start_Btn, "Ready").gameObject;
        // The Ready button gets a SpriteRenderer next to its Image.
        m.ReadyBtn.AddComponent<SpriteRenderer>();
        m.TitleUi = Obj("TitleUi", canvas, 0, 0, true);
        m.TitleUi.AddComponent<Animator>();
        m.Score = Text("Score", canvas, "0", true);
        m.FadeUp = Obj("FadeUp", canvas, 0, 0, true);
        m.FadeUp.AddComponent<Animator>();
        m.FinalUi = Panel("FinalUi", canvas, false);
        m.FinalUi.AddComponent<Animator>();
        m.FinalScore = Text("FinalScore", m.FinalUi.transform);
        m.BestScore = Text("BestScore", m.FinalUi.transform);
        m.RestartBtn = Button("RestartBtn", m.FinalUi.transform, m._Restart_Btn, "Restart").gameObject;
        // Hidden until the match ends in victory.
        m.VictoryTxt = Hide(Text("VictoryTxt", canvas, "Victory").gameObject);
        m.MusicPlayer = music;
        m.TempLight = Obj("TempLight");
        m.TempLight.AddComponent<Light>();
        // Both joystick areas start hidden.
        m.RightJoyCntrol = Hide(Obj("RightJoyCntrol", canvas, 0, 0, true));
        m.LeftJoyCntrol = Hide(Obj("LeftJoyCntrol", canvas, 0, 0, true));
        // A root world sprite here, not a camera child as in horde. It has an inactive SoundOff
        // child.
        m.soundSpr = SpriteButton("SoundBtn", null, 2.2f, 4.4f);
        Sprite("SoundOff", m.soundSpr.transform).SetActive(false);

        m.SettingsBtn = Button("SettingsBtn", canvas, m._settings_Btn, "Settings").gameObject;
        m.SettingsPanel = Panel("SettingsPanel", canvas, false);
        Transform s = m.SettingsPanel.transform;
        m.SensitivitySlider = Add<Slider>(Obj("SensitivitySlider", s, 0, 0, true));
        m.SensitivityValueTxt = Text("SensitivityValueTxt", s);
        m.ShadowEnabledTxt = Text("ShadowEnabledTxt", s);
        m.contrlTxt = Text("contrlTxt", s);
        m.TipsText = Text("TipsText", canvas);
        m.SettingsGamemodeBtn = Button("SettingsGamemodeBtn", s, m._SwitchGameMode, "Co - op").gameObject;
        m.ThemeBtnImg = Button("_Change_Theme", s, m._Change_Theme).GetComponent<Image>();
        m.RandomColorSprite = new Sprite { name = "RandomColor" };
        Button("_settings_OK_Btn", s, m._settings_OK_Btn, "OK");
        Button("_settings_Cancel_Btn", s, m._settings_Cancel_Btn, "Cancel");
        Button("_Shadow_Toggle_Btn", s, m._Shadow_Toggle_Btn, "Shadows");
        Button("_Btn_ControlsToggle", s, m._Btn_ControlsToggle, "Controls");

        // Add returns the script, and its tag setter tags the Dummy object itself.
        Add<GetCollidersOnScene_Script>(Obj("Dummy")).tag = "Dummy";
        GameObject board = Obj("PlayersAliveBoard", canvas, 0, 0, true);
        // The four Image slots Alive0 to Alive3 are made before the board script is added.
        for (int i = 0; i < 4; i++) Obj("Alive" + i, board.transform, 0, 0, true).AddComponent<Image>();
        Add<PlayersAliveBoard>(board, b => { b.mng = m; b.AliveCol = Color.white; b.DeadCol = Color.grey; });

        // Host-driven physics objects with the covers the clients see, and plain obstacles.
        for (int i = 0; i < 2; i++)
        {
            // Rock0 at x -1.5 and Rock1 at x 1.5, both at y -2, on layer 8.
            GameObject rock = Sprite("Rock" + i, null, i == 0 ? -1.5f : 1.5f, -2f);
            rock.layer = 8;
            Body(rock);
            Circle(rock, 0.5f);
            // Ids 2 and 3 are fixed so each rock gets a known network identity.
            rock.AddComponent<TNObject>().id = 2 + i;
            rock.AddComponent<StillObjectMultiplayer>();
            // Sends five updates per second, with a child Cover sprite handed to the sync script.
            Add<StillObjectsSync>(rock, o => { o.UPS = 5; o.ttl = 0.2f; o.Cover = Sprite("Cover", rock.transform); });
        }
        foreach (float x in new[] { -2f, 2f })
        {
            // Obstacles at x ±2, y -4 have no body and no TNObject, so they never move or sync.
            GameObject block = Sprite("Obstacle", null, x, -4f);
            block.layer = 8;
            Circle(block, 0.4f);
            block.AddComponent<StillObjectMultiplayer>();
        }

        // MpFoe returns the prefab, so both enemies are complete here and differ only in radius.
        GameObject enemy = MpFoe("Enemy_MP", 0.25f), enemy2 = MpFoe("Enemy2_MP", 0.2f);
        m.Enemy = enemy;
        m.Enemy2 = enemy2;
        GameObject necro = MpFoe("Necromancer_MP", 0.6f);
        // Summons the plain Enemy_MP prefab through two opposite mouths.
        Add<NacromancerMultiplayer>(necro, n => { n.RotateSpeed = 60; n.ZV = 2; n.SummonTime = 2; n.zombie = enemy; n.mouths = Mouths(necro); });
        GameObject poison = Sprite("Poison_MP");
        poison.tag = "Poison";
        // Body returns the Rigidbody2D, so drag 2 is set inline.
        Body(poison).drag = 2;
        Circle(poison, 0.15f);
        poison.AddComponent<TNObject>();
        Add<Poison_Multiplayer>(poison, o => { o.ttl = 0.1f; o.MyForce = 4; o.UPS = 10; });
        GameObject scorpion = MpFoe("Scorpion_MP", 0.6f);
        // The poison becomes a prefab here, and only the scorpion holds it.
        Add<Scorpion_Multiplayer>(scorpion, o => { o.RotateSpeed = 40; o.ZV = 2; o.SummonTime = 2.5f; o.MyForce = 3; o.ttl = 0.1f; o.Poison = Prefab(poison); o.mouths = Mouths(scorpion); });
        // Enemy3 holds necromancer then scorpion, as in single player.
        m.Enemy3 = new[] { Prefab(necro), Prefab(scorpion) };

        // Both waves last 1 second; shock grows at 10, stopper at 5.
        GameObject shock = MpWave("ShockWave_MP", 10), stopper = MpWave("StopperWave_MP", 5), shield = Sprite("Shield_MP");
        Body(shield);
        Circle(shield, 0.8f);
        shield.AddComponent<Animator>();
        shield.AddComponent<StillObjectMultiplayer>();
        Add<ShieldScript>(shield, o => o.rotationSpeed = 200);
        Sprite("Ring0", shield.transform);
        Sprite("Ring1", shield.transform);
        Prefab(shield);
        // Five pickup types, 1 to 5, against four in single player. Each closure gets its own
        // type, and all share the same wave and shield prefabs.
        m.Pickups = Enumerable.Range(1, 5).Select(type =>
        {
            GameObject pickup = Sprite("Pickup_MP_" + type);
            Body(pickup);
            Circle(pickup, 0.3f);
            pickup.AddComponent<TNObject>();
            Sprite("Icon", pickup.transform);
            Add<Pickup_Multiplayer>(pickup, o => { o.UPS = 4; o.Type = type; o.ShockWave_Prefab = shock; o.StopperWave_Prefab = stopper; o.Shield_Prefab = shield; });
            return Prefab(pickup);
        }).ToArray();

        // Built last because the player needs the Enemy_MP prefab.
        m.playerPrefab = MpPlayer(enemy);
    }

    /// <summary>
    /// Every multiplayer foe is tagged Enemy and sends ten updates per second. The necromancer and
    /// scorpion get their boss scripts on the returned object afterwards.
    /// </summary>
    static GameObject MpFoe(string name, float radius)
    {
        GameObject e = Sprite(name);
        e.tag = "Enemy";
        Body(e);
        Circle(e, radius);
        e.AddComponent<TNObject>();
        Add<EnemyScriptMultiplayer>(e, o => o.UPS = 10);
        return Prefab(e);
    }

    /// <summary>
    /// Two mouths at the boss's centre, rotated 90 and 270 degrees, so they face opposite ways
    /// without offsets.
    /// </summary>
    static GameObject[] Mouths(GameObject boss) =>
        new[] { 90f, 270f }.Select(a => { GameObject o = Obj("Mouth", boss.transform); o.transform.localRotation = Quaternion.Euler(0, 0, a); return o; }).ToArray();

    static GameObject MpWave(string name, float speed)
    {
        GameObject w = Sprite(name);
        // The wave collider has a fixed radius of 0.5; growth is left to ShockOut.
        Circle(w, 0.5f);
        w.AddComponent<StillObjectMultiplayer>();
        Add<ShockOut>(w, o => { o.IncrementSpeed = speed; o.DestroyTime = 1f; });
        return Prefab(w);
    }

    // The player: its light holder as child 0 (light as its child 0), the mask and the glow; tagged MP_Player.
    static GameObject MpPlayer(GameObject enemy)
    {
        GameObject p = Obj("Player_MP");
        p.tag = "MP_Player";
        Body(p);
        Circle(p, 0.3f);
        p.AddComponent<TNObject>();
        // Created before the mask and glow, which is what makes it child 0. Adding a child earlier
        // would shift those indexes.
        GameObject lightHolder = Obj("PlayerLight", p.transform);
        var dl = lightHolder.AddComponent<DynamicLight>();
        Obj("Light", lightHolder.transform).AddComponent<Light>();
        GameObject mask = Sprite("PlayerMask", p.transform);
        Sprite("Glow", mask.transform);
        // The glow object is a bare inactive child with no sprite, unlike the visible Glow under
        // the mask.
        GameObject glow = Hide(Obj("GlowObject", p.transform));
        Add<PlayerScript_Multiplayer>(p, o =>
        {
            o.PlayerMask = mask;
            o.GlowObject = glow;
            o.dl = dl;
            o.EnemyPrefab = enemy;
            o.ps = Prefab(Sprite("PlayerBurst"));
            o.PoisonPs = Prefab(Sprite("PoisonBurst"));
            o.spee = 5;
            o.UPS = 10;
            // One mod per Skins colour, with sprites Skin0 to Skin3; size is left unset here,
            // unlike single player's 1.
            o.playerMods = Skins.Select((c, i) => new PlayerMods { spr = new Sprite { name = "Skin" + i }, PlayerColor = c, GlowColor = c }).ToArray();
        });
        return Prefab(p);
    }
}
