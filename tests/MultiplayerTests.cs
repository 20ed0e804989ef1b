// The multiplayer lobby and match: this process hosts, a second example process on
// loopback plays the other player; then the rules they rest on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TNet;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests : Play, IDisposable
{
    Process other;
    readonly StringBuilder seen = new StringBuilder();

    public MultiplayerTests() { Commands.Pace = true; }

    void IDisposable.Dispose()
    {
        if (other != null && !other.HasExited) other.Kill();
        TNManager.Disconnect();
        TNServerInstance.Stop();
        Commands.Pace = false;
        Dispose();
    }

    // The other player: the example host in its own process with its own PlayerPrefs ("KEY\tTYPE\tVALUE" lines).
    void Other(string prefs)
    {
        string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid());
        File.WriteAllText(file, "MP_PlayerName\ts\tJoiny\nMultiplayerHelpSeen\ti\t1\n" + prefs);
        var start = new ProcessStartInfo("dotnet", $"\"{typeof(Commands).Assembly.Location}\" ConnectionScene")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.Environment["PLAYERPREFS"] = file;
        other = Process.Start(start);
        other.OutputDataReceived += (s, e) => { lock (seen) seen.AppendLine(e.Data); };
        other.BeginOutputReadLine();
    }

    void Tell(params string[] lines)
    {
        foreach (string l in lines) other.StandardInput.WriteLine(l);
        other.StandardInput.Flush();
    }

    string Seen { get { lock (seen) return seen.ToString(); } }

    // Asks the other player to show NAME and returns the text it shows.
    string SeenText(string name)
    {
        var shown = new Regex(name + " active=.* text=\"([^\"]*)\"");
        int before = shown.Matches(Seen).Count;
        Tell("show " + name);
        Until(() => shown.Matches(Seen).Count > before, 10);
        return shown.Matches(Seen).Last().Groups[1].Value;
    }

    // Runs frames here on the wall clock, the other player's too, until cond holds or the time is up.
    new bool Until(Func<bool> cond, float seconds = 30)
    {
        for (int f = 0; !cond() && f < seconds * 50; f++)
        {
            if (other != null && f % 5 == 0) Tell("wait 0.1");
            Commands.Frame();
        }
        return cond();
    }

    void Run(float seconds) => Until(() => false, seconds);

    static ManageMultiplayer Manager => Get<ManageMultiplayer>("Local_Manager");

    // Both in ConnectionScene: this one hosts (as Hosty), the other (Joiny) finds the game and joins.
    void Lobby(bool elimination = false, string otherPrefs = "")
    {
        PlayerPrefs.SetString("MP_PlayerName", "Hosty");
        Start("ConnectionScene");
        Other(otherPrefs);
        Do("click HostBtn");
        if (elimination) Do("click ButtonGameMode");
        Assert.True(Until(() => Seen.Contains("[scene] ConnectionScene")));
        Run(1.5f);
        Assert.Equal("Game Server's Game", SeenText("WhosGame"));
        Tell("click JoinButton");
        Assert.True(Until(() => Get<Text>("PlayerListDisplay").text == "Hosty\nJoiny", 10));
    }

    // DoneBtn takes both to Horde_MP; returns once every player's object is on both screens.
    void ToMatch()
    {
        Do("click DoneBtn");
        Assert.True(Until(() => Engine.LoadedScene == "Horde_MP" && Manager.AlivePlayers.Length == 2
            && Printed.Contains("Gamemode :") && Seen.Contains("Gamemode :")));
    }

    void BothReady()
    {
        Do("key Return");
        Tell("key Return");
        Assert.True(Until(() => Manager.Started && Seen.Contains("Started !")));
    }

    [Fact]
    public void HostFindJoinAndGoToTheMatch()
    {
        Lobby();
        Assert.Equal("Joiny\\nHosty", SeenText("PlayerListDisplay"));
        Assert.True(Obj("DoneBtn").activeSelf);
        ToMatch();
        Assert.Contains("[scene] Horde_MP", Seen);
        Assert.Equal("ServerClosed", TNServerInstance.serverName);
    }

    [Fact]
    public void CoopMatchOnBothScreens()
    {
        Lobby();
        ToMatch();
        // The alive-players board has a slot with a look for each of the two, the others empty.
        Assert.NotNull(Get<Image>("Alive1").sprite);
        Assert.Equal(Color.clear, Get<Image>("Alive2").color);
        // The other player drags its player; its copy here follows.
        GameObject them = Manager.AlivePlayers.First(p => !p.GetComponent<TNObject>().isMine);
        Tell("touch 2 2.6", "wait 0.3", "touch 1 0", "wait 1", "release");
        Assert.True(Until(() => Vector3.Distance(them.transform.position, new Vector3(2, 2.6f, 0)) > 1, 10));

        // Ready here alone does not start; the other's ready does.
        Do("key Return");
        Run(2);
        Assert.False(Manager.Started);
        Tell("key Return");
        Assert.True(Until(() => Manager.Started && Seen.Contains("Started !")));

        // The host's enemies reach both; when every player is gone, both show the host's time.
        Assert.True(Until(() => Obj("FinalUi").activeSelf && Seen.Contains("Game Over"), 60));
        string score = Get<Text>("FinalScore").text;
        Assert.NotEqual("", score);
        Assert.Equal(score, SeenText("FinalScore"));
        Assert.Equal(int.Parse(score), Int("BestScore_Mult_0"));
    }

    [Fact]
    public void Elimination_TheLastOneLeftWins_BestPerMode()
    {
        PlayerPrefs.SetInt("BestScore_Mult_0", 500);
        Lobby(elimination: true, otherPrefs: "BestScore_Mult_1\ti\t500\n");
        ToMatch();
        // Enemies stand still until the respawn check below, so the other one is alive then.
        Manager.EnemySpeed = 0;
        BothReady();
        float started = Time.time;
        // This player is hit at once, as an enemy's touch does; the other one is left.
        Manager.MyPlayer.GetComponent<TNObject>().Send(16, Target.AllSaved, false);
        Assert.True(Until(() => Get<Image>("Alive1").color.Equals(Color.grey), 10));
        Assert.Equal(Color.white, Get<Image>("Alive0").color);
        // The other screen shows the same: the fallen player's slot in DeadCol.
        Tell("show Alive1");
        Assert.True(Until(() => Regex.IsMatch(Seen, @"Alive1 active=True .*color=RGBA\(0\.50, 0\.50, 0\.50"), 10));
        // A pickup moves on its owner's physics alone, 0.02 a frame at speed 1: the other screen's
        // copy never moves it.
        TNManager.Instantiate(0, "PickupObject", "Pickup_MP_1", false, new Vector3(-8, -8, 0), new Vector2(1, 0));
        Assert.True(Until(() => Obj("Pickup_MP_1") != null, 5));
        Transform pickup = Obj("Pickup_MP_1").transform;
        float x = pickup.position.x, jump = 0;
        // No respawn pickup in elimination, where co-op has one every 20 s.
        Until(() => { jump = Math.Max(jump, Math.Abs(pickup.position.x - x)); x = pickup.position.x; return Time.time > started + 21; }, 25);
        Assert.InRange(jump, 0.01f, 0.03f);
        Assert.Null(Obj("Pickup_MP_5"));
        Manager.EnemySpeed = 0.45f;
        Assert.True(Until(() => Obj("FinalUi").activeSelf && Seen.Contains("Game Over"), 60));

        Assert.False(Obj("VictoryTxt").activeSelf);
        SeenText("VictoryTxt");
        Assert.Contains("VictoryTxt active=True", Seen);
        int mine = int.Parse(Get<Text>("FinalScore").text), theirs = int.Parse(SeenText("FinalScore"));
        Assert.True(theirs > mine, theirs + " > " + mine);
        // Each mode keeps its own best: mine for elimination, the other's earlier 500 stays.
        Assert.Equal(mine, Int("BestScore_Mult_1"));
        Assert.Equal(500, Int("BestScore_Mult_0"));
        Assert.Equal(mine.ToString(), Get<Text>("BestScore").text);
        Assert.Equal("500", SeenText("BestScore"));

        // The back key asks before leaving the match: Cancel stays, Okay goes back to horde.
        int errors = Count("ERROR");
        Do("key Escape");
        Assert.True(Obj("ExitDialog").activeSelf);
        Do("click Cancel");
        Assert.False(Obj("ExitDialog").activeSelf);
        Do("key Escape", "click Okay");
        Assert.True(Until(() => Engine.LoadedScene == "horde", 5));
        Assert.Equal(errors, Count("ERROR"));
    }

    [Fact]
    public void ALonePlayerCannotCloseTheLobbyNorStart()
    {
        Start("ConnectionScene");
        Assert.True(Obj("MultiplayerHelpPanel").activeSelf);
        Do("click _Btn_Help_Close", "click HostBtn");
        Assert.True(Until(() => TNManager.isInChannel, 5));
        Do("click DoneBtn");
        Run(1);
        Assert.Equal("ConnectionScene", Engine.LoadedScene);

        Engine.LoadScene("Horde_MP");
        Assert.True(Until(() => Manager.AlivePlayers.Length == 1, 5));
        Do("key Return");
        Run(2);
        Assert.True(Manager.IsReady);
        Assert.False(Manager.Started);
    }
}
