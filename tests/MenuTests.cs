// Settings, sound, ads and remote config, leaderboards, first run and prompts, the daily gift
// notification and the player name.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void SettingsKeepSensitivityOnlyOnOkAndANewThemeReloadsTheScene()
    {
        Start("horde");
        Do("click _settings_Btn", "slide SensitivitySlider 100", "wait 0.1");
        // The slider already drives the player while the panel is open, before any OK.
        Assert.Equal(2f, Get<PlayerScript>("Player").val);
        Do("click _settings_Cancel_Btn");
        // Cancel leaves the pref unset, so the -1 default comes back.
        Assert.Equal(-1f, PlayerPrefs.GetFloat("Sensitivity", -1));
        Do("click _settings_Btn", "slide SensitivitySlider 100", "click _settings_OK_Btn");
        // Only OK stores the setting, here as 1.
        Assert.Equal(1f, PlayerPrefs.GetFloat("Sensitivity", -1));
        Do("click _settings_Btn", "click _Change_Theme", "click _settings_OK_Btn", "wait 0.5");
        // Confirming a new theme reloads horde, so its scene line is counted twice: once for the
        // first load and once for the reload.
        Assert.Equal(2, Count("[scene] horde"));
        // One theme click from the start lands on index 0, as the cycling test shows, so the
        // camera takes CamColors[0].
        Assert.Equal(Get<ManagerScript>("Manager").CamColors[0].CamColor, Camera.main.backgroundColor);
    }

    [Fact]
    public void ShadowsToggleTheLightsLayers()
    {
        Start("horde");
        Do("click _settings_Btn", "click _Shadow_Toggle_Btn");
        // One click switches shadows off: the pref becomes 0, the light's layer mask empties and
        // the label turns grey.
        Assert.Equal(0, Int("ShadowToggle"));
        Assert.Equal(0, Get<DynamicLight>("Light").Layer.value);
        Assert.Equal(Color.grey, Get<Text>("ShadowEnabledTxt").color);
        Do("click _Shadow_Toggle_Btn");
        // A second click on the still-open panel restores the mask 1 << 8, which is 256, meaning
        // layer 8 alone.
        Assert.Equal(1 << 8, Get<DynamicLight>("Light").Layer.value);
    }

    [Fact]
    public void ControlsCycleTouchJoystickRightJoystickLeftTilt()
    {
        Start("horde");
        Do("click _settings_Btn");
        // Four clicks walk the whole cycle and wrap back to touch drag, so touch drag is the
        // starting mode.
        string[] seen = Enumerable.Range(0, 4).Select(_ => { Do("click _Btn_ControlsToggle"); return Text("contrlTxt"); }).ToArray();
        Assert.Equal(new[] { "J o y s t i c - R i g h t", "J o y s t i c - L e f t", "T i l t", "T o u c h - D r a g" }, seen);
        // Two more clicks give right and then left joystick; after OK and Space, only the left
        // joystick control is active.
        Do("click _Btn_ControlsToggle", "click _Btn_ControlsToggle", "click _settings_OK_Btn", "key Space", "wait 0.1");
        Assert.True(Obj("LeftJoyCntrol").activeSelf);
        Assert.False(Obj("RightJoyCntrol").activeSelf);
    }

    [Fact]
    public void NotificationsCycleFiveTypesWithTheirIcons()
    {
        Start("horde");
        Do("click _settings_Btn");
        // Joins the names of whichever of the four sound and vibration icons are active, always in
        // this fixed order.
        string Icons() => string.Join(",", new[] { "Snd_Icon", "Snd_Icon_Crossed", "Vib_Icon", "Vib_Icon_Crossed" }.Where(n => Obj(n).activeSelf));
        // Type 0 shows both uncrossed icons.
        Assert.Equal("Snd_Icon,Vib_Icon", Icons());
        var icons = Enumerable.Range(0, 5).Select(_ => { Do("click _Btn_NotifToggle"); return Int("NotifType") + ":" + Icons(); }).ToArray();
        // Types 1 to 3 cross out sound, vibration or both, type 4 shows no icon, and the fifth
        // click wraps back to 0.
        Assert.Equal(new[] { "1:Snd_Icon_Crossed,Vib_Icon", "2:Snd_Icon,Vib_Icon_Crossed", "3:Snd_Icon_Crossed,Vib_Icon_Crossed", "4:", "0:Snd_Icon,Vib_Icon" }, icons);
        Assert.Equal(5, Count("[notification]"));
        Assert.Contains("(vibrate)", Printed);
    }

    [Fact]
    public void ThemesCycleFromRandomThroughTheGreyVariantsBackToRandom()
    {
        Start("horde");
        Do("click _settings_Btn");
        // Eight clicks from the start give 0 to 6 and then wrap to -1.
        int[] seen = Enumerable.Range(0, 8).Select(_ => { Do("click _Change_Theme"); return Int("ThemeIndex"); }).ToArray();
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, -1 }, seen);
    }

    [Theory]
    [InlineData(5, 3)]
    [InlineData(6, 0)]
    public void GreyThemesPastTheEndUseAFixedThemeInGreyscale(int index, int theme)
    {
        Start("horde", "ThemeIndex=" + index);
        // Index 5 takes theme 3 and index 6 takes theme 0, each with the Grayscale effect enabled
        // on the main camera.
        Assert.True(Camera.main.GetComponent<Grayscale>().enabled);
        Assert.Equal(Get<ManagerScript>("Manager").CamColors[theme].CamColor, Camera.main.backgroundColor);
    }

    [Fact]
    public void TappingTheSoundButtonFlipsTheSound()
    {
        Start("horde");
        Do("tap SoundBtn");
        Assert.Equal(0, Int("SoundEnabled"));
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Obj("SoundCrossed").activeSelf);
        // While the settings panel is open a tap leaves the sound off; after Cancel the next tap
        // turns it back on, restoring volume and hiding the cross.
        Do("click _settings_Btn", "tap SoundBtn");
        Assert.Equal(0, Int("SoundEnabled"));
        Do("click _settings_Cancel_Btn", "tap SoundBtn");
        Assert.Equal(1, Int("SoundEnabled"));
        Assert.Equal(1, AudioListener.volume);
        Assert.False(Obj("SoundCrossed").activeSelf);
    }

    [Fact]
    public void RemoteConfigSetsTheAdsAndEveryThirdReplayShowsAnAdThatPaysTwo()
    {
        // The host is set before Start so that the launch already uses it.
        Environment.SetEnvironmentVariable("WWW_HOST", Web);
        Start("horde");
        // Polls until remote config has set adsCount to 3 and the test ad id.
        Assert.True(Answered(() => Int("adsCount") == 3 && Get<AdsManager_MY>("AdsManager").AdId == "ca-app-pub-test/placeholder"));
        Do("key T", "wait 1.5");
        Assert.DoesNotContain("[ads]", Printed);
        // Counting the launch game, the second replay is the third game and the first to show an
        // interstitial.
        Do("key T", "wait 0.5");
        Assert.Contains("[ads] interstitial", Printed);
        Assert.Equal(1, Int("AdShown"));
        Do("wait 1");
        // A second later the ad is no longer shown and it has paid 2 money.
        Assert.Equal(0, Int("AdShown"));
        Assert.Equal(2, Int("Money"));
    }

    [Theory]
    [InlineData("horde", "YOUR_ORIGINAL_LEADERBOARD_ID")]
    [InlineData("horde_OpenWorld", "YOUR_OPENWORLD_LEADERBOARD_ID")]
    public void SignInAtLaunchAndTheRankButtonShowsTheModesBoard(string scene, string board)
    {
        // Each scene signs in at launch, and its rank button opens that scene's own board.
        Start(scene);
        Assert.Contains("Login Sucessful", Printed);
        Do("tap rankBtn");
        Assert.Contains("[leaderboard] " + board + ":", Printed);
    }

    [Fact]
    public void TheLeaderboardTutorialShowsTheBoardOnTheSixthStart()
    {
        Start("horde");
        // The loop runs four times, for starts 2 to 5, and the tutorial stays hidden through all
        // of them.
        for (int start = 2; start <= 5; start++) Do("key T", "wait 0.5");
        Assert.False(Obj("LB_tut").activeSelf);
        Do("key T", "wait 0.5");
        Assert.True(Obj("LB_tut").activeSelf);
        // Five seconds after the sixth start the original board opens and neverSeenTut2 is set to
        // 1.
        Do("wait 5");
        Assert.Contains("[leaderboard] YOUR_ORIGINAL_LEADERBOARD_ID:", Printed);
        Assert.Equal(1, Int("neverSeenTut2"));
    }

    [Fact]
    public void TheTutorialShowsOnTheFirstGameOnly()
    {
        Start("horde");
        // The first game shows the tutorial after about a second, fires its fadeOut trigger within
        // the next four, and destroys it by about ten seconds; a replay never brings it back.
        Do("wait 1.1");
        Assert.True(Obj("FirstTutorial").activeSelf);
        Do("wait 4");
        Assert.Contains("fadeOut", Get<Animator>("FirstTutorial").triggers);
        Do("wait 5");
        Assert.Null(Obj("FirstTutorial"));
        Do("key T", "wait 1.5");
        Assert.Null(Obj("FirstTutorial"));
    }

    [Fact]
    public void TheRatingPromptOnGame23OpensTheStoreThenThanksWithAGift()
    {
        // With GameNo preset to 22 the rating prompt is already showing at launch.
        Start("horde", "GameNo=22");
        Assert.True(Obj("RateUs").activeSelf);
        Do("click RateUsButton", "wait 0.6");
        Assert.Contains("[url] https://play.google.com/store/apps/details?id=", Printed);
        // Rating opens the store page and sets Rated; the gift then pays 30, and the prompt is
        // gone on the next game.
        Assert.Equal(1, Int("Rated"));
        Do("click OpenGiftButton", "click DailyGift_ThankYouButton");
        Assert.Equal(30, Int("Money"));
        Do("key T", "wait 0.5");
        Assert.Null(Obj("RateUs"));
    }

    [Theory]
    [InlineData(2, "[analytics] UserOpenion Voted_For=2")]
    [InlineData(4, "[url] mailto:")]
    public void TheOpinionPollOnGame20SendsTheVote(int vote, string sent)
    {
        // Vote 4 opens a mail link and logs no analytics event, while vote 2 logs one; either way
        // the poll buttons hide.
        Start("horde", "GameNo=19");
        Do("click _Btn_Openion_" + vote);
        Assert.Contains(sent, Printed);
        Assert.False(Obj("_Btn_Openion_1").activeSelf);
        Assert.Equal(vote == 4 ? 0 : 1, Count("[analytics]"));
    }

    [Fact]
    public void EscapeShowsTheExitDialogueThenQuits()
    {
        Start("horde");
        // The first Escape only plays the exit message's animation; the second one requests the
        // quit.
        Do("key Escape");
        Assert.Contains("MoneyAdd", Get<Animator>("ExitMsg").triggers);
        Assert.False(Engine.QuitRequested);
        Do("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TheFirstLaunchSelectsSkinZeroAndSchedulesTheGiftReminder()
    {
        // On a device whose calendar is not the Gregorian one.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // th-TH uses the Thai Buddhist calendar, whose years run 543 ahead of the Gregorian ones,
        // so a date written in that culture's format would fail the invariant parse or range
        // below.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        // The culture is restored in finally so that a failing Start cannot leak it into other
        // tests.
        try { Start("horde"); } finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(2, Int("Unlockable_0"));
        Assert.Contains("[notification] in 23:00:00: Free Daily Gift  30 $ (sound, vibrate)", Printed);
        // The saved date must parse in invariant format and lie 22.9 to 23 hours ahead, matching
        // the 23-hour reminder.
        Assert.InRange(DateTime.Parse(PlayerPrefs.GetString("NextGift_DateTime"), CultureInfo.InvariantCulture), DateTime.Now.AddHours(22.9), DateTime.Now.AddHours(23));
        Assert.False(Obj("ComeBack").activeSelf);
    }

    [Fact]
    public void DisabledNotificationsScheduleNothing()
    {
        // With notifications off, not even the first-launch gift reminder is scheduled.
        Start("horde", "NotifType=4");
        Assert.DoesNotContain("[notification]", Printed);
    }

    [Fact]
    public void TheComeBackPanelGivesTheDailyGiftWhenItIsDue()
    {
        // A gift time one minute in the past, written in invariant format before launch, makes the
        // gift due.
        PlayerPrefs.SetString("NextGift_DateTime", DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
        Start("horde", "GameNo_New=3");
        Assert.True(Obj("ComeBack").activeSelf);
        Do("click OpenGiftButton", "click DailyGift_ThankYouButton");
        Assert.Equal(30, Int("Money"));
        Assert.Contains("[notification]", Printed);
    }

    [Fact]
    public void TheFirstMultiplayerPressAsksForANameThenOpensTheLobby()
    {
        Start("horde");
        // With no saved name the first press opens the name scene; Done stores the name and goes
        // straight to ConnectionScene.
        Do("click _Btn_MultiPlayer", "wait 0.5");
        Assert.Equal("NameChangeScene", Engine.LoadedScene);
        Do("type NameField Bob", "click _Btn_Done");
        Assert.Equal("Bob", PlayerPrefs.GetString("MP_PlayerName"));
        Assert.Equal("ConnectionScene", Engine.LoadedScene);
        Commands.Load("horde");
        // Once a name is saved, the press skips the name scene and opens ConnectionScene.
        Do("click _Btn_MultiPlayer", "wait 0.5");
        Assert.Equal("ConnectionScene", Engine.LoadedScene);
    }

    [Theory]
    [InlineData("", "Noobie", "")]
    [InlineData("Ann", "Ann", "Ann")]
    public void AnEmptyNameIsNoobieAndASavedNameIsShown(string typed, string saved, string shownNextTime)
    {
        Start("NameChangeScene");
        // An empty entry is saved as Noobie, yet the reloaded field shows empty, while a real name
        // is shown again; Cancel leads to ConnectionScene.
        Do("type NameField " + typed, "click _Btn_Done");
        Assert.Equal(saved, PlayerPrefs.GetString("MP_PlayerName"));
        Commands.Load("NameChangeScene");
        Assert.Equal(shownNextTime, Get<InputField>("NameField").text);
        Do("click _Btn_Cancel", "wait 0.5");
        Assert.Equal("ConnectionScene", Engine.LoadedScene);
    }
}
