// The single-player runs, steering, pickups, hazards and music.
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class RunTests : Play
{
    [Fact]
    public void ClassicRunEndsWhenAnEnemyTouchesThePlayerAndReplays()
    {
        Start("horde");
        // Space starts the run; 1.5 s in, the score has moved off "0" and an enemy is out.
        Do("key Space", "wait 1.5");
        Assert.NotEqual("0", Text("Score"));
        Assert.NotNull(Obj("Enemy"));
        // Dies steps frames until no object named Player is left, for up to 60 s of game time.
        Assert.True(Dies());
        Do("wait 1.5");
        string score = Text("FinalScore");
        Assert.True(Obj("FinalUi").activeInHierarchy);
        // Prefs start empty, so this run's score becomes the best and is the one printed on the
        // leaderboard line.
        Assert.Equal("Best " + score, Text("BestScore"));
        Assert.Contains("[leaderboard] YOUR_ORIGINAL_LEADERBOARD_ID " + score, Printed);
        Do("key T", "wait 0.5");
        // T replays by loading horde a second time.
        Assert.Equal(2, Count("[scene] horde"));
        Assert.NotNull(Obj("Player"));
    }

    [Fact]
    public void CoinsAreTwoPerFullFiveSecondsAndTheBestScoreStaysTheHighest()
    {
        Start("horde", "BestScore=100");
        Get<PlayerScript>("Player").EnemySpeed = 0.15f;
        Do("key Space");
        Assert.True(Dies());
        Do("wait 1.5");
        int score = int.Parse(Text("FinalScore"));
        Assert.True(score >= 5);
        // Coins come per whole five-second block, using integer division: a score of 13 gives 13 /
        // 5 = 2 blocks, so 4 coins.
        Assert.Equal(2 * (score / 5), Int("Money"));
        // This slowed run stays under the stored 100, so the best text keeps 100.
        Assert.Equal("Best 100", Text("BestScore"));
    }

    [Fact]
    public void ACheatingBestScoreIsFlaggedAndNeverPosted()
    {
        // A stored best of 10011 counts as cheated: Cheater becomes 1 and no leaderboard line is
        // printed.
        Start("horde", "BestScore=10011");
        Do("key Space");
        Assert.True(Dies());
        Do("wait 1.5");
        Assert.Equal(1, Int("Cheater"));
        Assert.DoesNotContain("[leaderboard] YOUR_ORIGINAL_LEADERBOARD_ID ", Printed);
    }

    [Fact]
    public void SecondWaveComesAt12SecondsAndBossesFrom25()
    {
        Start("horde");
        // Enemies with speed 0 never reach the player, so the run outlives the checks below.
        Get<PlayerScript>("Player").EnemySpeed = 0;
        Do("key Space", "wait 11.5");
        Assert.Null(Obj("Enemy2"));
        // There is no second-wave enemy at 11.5 s and one by 14.5 s; no boss is out then, and one
        // of the two is by 25.5 s.
        Do("wait 3");
        Assert.NotNull(Obj("Enemy2"));
        Assert.Null(Obj("Necromancer") ?? Obj("Scorpion"));
        Do("wait 11");
        Assert.NotNull(Obj("Necromancer") ?? Obj("Scorpion"));
    }

    [Fact]
    public void OpenWorldHelpsOnTheFirstVisitFollowsThePlayerAndKeepsItsOwnBest()
    {
        Start("horde_OpenWorld");
        Assert.True(Obj("OpenWorldHelpPanel").activeSelf);
        // ControlsType reads 1 though no pref was set beforehand; Int would give -99 for a missing
        // key.
        Assert.Equal(1, Int("ControlsType"));
        Do("click _Btn_HelpClose", "wait 1.1");
        Assert.False(Obj("OpenWorldHelpPanel").activeSelf);
        Assert.Null(Obj("Rock30"));
        Assert.NotNull(Obj("Rock24"));
        // Two seconds of right axis carry the player past x = 5, with the camera trailing up to
        // 1.5 behind and the light within 0.2 of it.
        Do("key Space", "axis 1 0", "wait 2", "axis 0 0");
        Vector3 player = Obj("Player").transform.position;
        Assert.True(player.x > 5);
        Assert.InRange(Camera.main.transform.position.x, player.x - 1.5f, player.x);
        Assert.InRange(Obj("Light").transform.position.x, player.x - 0.2f, player.x + 0.2f);
        Assert.True(Dies());
        Do("wait 1.5");
        Assert.Equal(int.Parse(Text("FinalScore")), Int("BestScore_OW"));
        // The open world's best goes to BestScore_OW; BestScore stays unset, hence Int's -99.
        Assert.Equal(-99, Int("BestScore"));
        Do("key T", "wait 0.5");
        Assert.False(Obj("OpenWorldHelpPanel").activeSelf);
    }

    [Fact]
    public void AWorldObstacleFlashesWhenHitAndVanishesAfterFiveHits()
    {
        Start("horde_OpenWorld");
        SpriteRenderer rock = Get<SpriteRenderer>("Rock0");
        Color before = rock.color;
        for (int hit = 0; hit < 6; hit++)
        {
            // Each of the six hits spawns an enemy far off, lets it settle for 0.2 s, then sets it
            // on the rock for one frame; the colour change is checked only on the first hit.
            GameObject enemy = Spawn("Enemy", 50, 50);
            Do("wait 0.2");
            enemy.transform.position = rock.transform.position;
            Commands.Frame();
            if (hit == 0) Assert.NotEqual(before, rock.color);
            Do("wait 0.2");
        }
        // The rock outlasts the hits themselves and is gone 1.2 s later.
        Assert.NotNull(Obj("Rock0"));
        Do("wait 1.2");
        Assert.Null(Obj("Rock0"));
    }

    [Theory]
    [InlineData("horde", 1.4f, 1.6f)]
    [InlineData("horde_OpenWorld", -5f, -0.5f)]
    public void TouchDragMovesThePlayerRelativelyInvertedAndTripledInTheOpenWorld(string scene, float min, float max)
    {
        // The finger moves one unit right over 0.4 s; the player ends near x = 1.5 in horde, but
        // to the left, between -5 and -0.5, in the open world.
        Start(scene, "OpenWorldHelpSeen2=1");
        Do("key Space", "touch 0 -2", "wait 0.1", "touch 1 -2", "wait 0.4", "release");
        Assert.InRange(Obj("Player").transform.position.x, min, max);
    }

    [Fact]
    public void TheJoystickShowsOnPlayAndMovesThePlayer()
    {
        Start("horde", "ControlsType=1");
        Do("key Space", "axis 0 1", "wait 0.5");
        Assert.True(Obj("RightJoyCntrol").activeSelf);
        // Half a second of full up axis lifts the player to a y between 2.2 and 2.6.
        Assert.InRange(Obj("Player").transform.position.y, 2.2f, 2.6f);
    }

    [Fact]
    public void TiltIsCalibratedToThePoseWhenChosen()
    {
        Start("horde");
        // The pose is set before the three clicks on the controls toggle; holding that pose keeps
        // the player at x = 0, and tilting x by 0.3 drives it right past 0.3.
        Do("tilt 0 -0.6 -0.8", "click _settings_Btn", "click _Btn_ControlsToggle", "click _Btn_ControlsToggle", "click _Btn_ControlsToggle", "click _settings_OK_Btn");
        Do("key Space", "wait 0.5");
        Assert.InRange(Obj("Player").transform.position.x, -0.01f, 0.01f);
        Do("tilt 0.3 -0.6 -0.74", "wait 0.3");
        Assert.True(Obj("Player").transform.position.x > 0.3f);
    }

    [Fact]
    public void PickupsComeFifteenSecondsAfterTheFirstSpawn()
    {
        Start("horde");
        Get<PlayerScript>("Player").EnemySpeed = 0;
        string[] pickups = { "Pickup_Shock", "Pickup_Stopper", "Pickup_SlowMo", "Pickup_Shield" };
        Do("key Space", "wait 15.5");
        // None of the four pickups is out at 15.5 s; at least one is by 16.5 s.
        Assert.DoesNotContain(pickups, p => Obj(p) != null);
        Do("wait 1");
        Assert.Contains(pickups, p => Obj(p) != null);
    }

    [Fact]
    public void SlowMotionHalvesTimeForSixSeconds()
    {
        Start("horde");
        Spawn("Pickup_SlowMo", 0, 0);
        Do("wait 0.1");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(Camera.main.GetComponent<MotionBlur>().enabled);
        // Time scale is still 0.5 at 5.6 s and is back to 1, along with the music pitch, by 6.2 s.
        Do("wait 5.5");
        Assert.Equal(0.5f, Time.timeScale);
        Do("wait 0.6");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, Get<MusicManager>("MusicPlayer").FinalPitch);
    }

    [Fact]
    public void SlowMotionTakenLateInThePickupsLifeStillEnds()
    {
        Start("horde");
        GameObject pickup = Spawn("Pickup_SlowMo", 3, 3);
        Do("wait 20");
        // The pickup lies apart for 20 s before being moved to the origin to be taken; 12.5 s
        // later it is gone, and time scale, the 0.02 fixed step and motion blur are all back.
        pickup.transform.position = Vector3.zero;
        Do("wait 12.5");
        Assert.True(pickup == null);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
        Assert.False(Camera.main.GetComponent<MotionBlur>().enabled);
    }

    [Fact]
    public void TheShieldFollowsThePlayerForTenSeconds()
    {
        Start("horde");
        Spawn("Pickup_Shield", 0, 0);
        Do("wait 0.2");
        // The player is moved after taking the shield; 0.3 s later the shield is within 0.1 of the
        // new spot.
        Obj("Player").transform.position = new Vector3(1, 1, 0);
        Do("wait 0.3");
        Assert.True(Vector3.Distance(Obj("Shield").transform.position, new Vector3(1, 1, 0)) < 0.1f);
        Do("wait 10.5");
        Assert.Null(Obj("Shield"));
    }

    [Theory]
    [InlineData("Pickup_Shock")]
    [InlineData("Pickup_Stopper")]
    public void WavesShrinkTheEnemiesTheyReach(string pickup)
    {
        Start("horde");
        GameObject enemy = Spawn("Enemy", 1.5f, 0);
        Do("wait 0.2");
        Spawn(pickup, 0, 0);
        Do("wait 0.5");
        // The enemy starts 1.5 from the pickup; within 0.5 s it is either destroyed or has reduce
        // set.
        Assert.True(enemy == null || enemy.GetComponent<EnemyScript>().reduce);
    }

    [Fact]
    public void PoisonTrailsTheCameraAndLowersThePitchFor20SecondsStacking()
    {
        Start("horde");
        Spawn("Poison", 0, 0);
        Do("wait 3");
        Assert.Equal(CameraClearFlags.Nothing, Camera.main.clearFlags);
        Assert.True(Get<AudioSource>("MusicPlayer").pitch < 0.9f);
        Do("wait 7");
        // Each dose lasts 20 s from when it is taken: the first, at 0 s, runs to 20 s and this
        // one, at 10 s, to 30 s, so the trail is still on at 21 s and off at 31 s.
        Spawn("Poison", 0, 0);
        Do("wait 11");
        Assert.Equal(CameraClearFlags.Nothing, Camera.main.clearFlags);
        Do("wait 10");
        Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
        Assert.Equal(1f, Get<MusicManager>("MusicPlayer").FinalPitch);
    }

    [Fact]
    public void AVirusTwistsTheCameraFor16SecondsThenFadesFor4()
    {
        Start("horde");
        Do("key V", "wait 1");
        Assert.True(Camera.main.GetComponent<Vortex>().enabled);
        Assert.True(Get<Animator>("Main Camera").GetBool("Nausia"));
        // At 16.5 s the Nausia flag is off while the vignette is still on; by 20.5 s the vignette
        // is off too.
        Do("wait 15.5");
        Assert.False(Get<Animator>("Main Camera").GetBool("Nausia"));
        Assert.True(Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled);
        Do("wait 4");
        Assert.False(Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled);
    }

    [Fact]
    public void BossesSummonSpitAndDropPickups()
    {
        Start("horde");
        Spawn("Necromancer", -2, 3);
        GameObject scorpion = Spawn("Scorpion", 2, 3);
        Do("wait 2.3");
        Assert.NotNull(Obj("Poison"));
        Do("wait 0.8");
        Assert.NotNull(Obj("Zombie"));
        // Destroying the scorpion drops one of the four pickups within 0.1 s.
        Object.Destroy(scorpion);
        Do("wait 0.1");
        Assert.NotNull(new[] { "Pickup_Shock", "Pickup_Stopper", "Pickup_SlowMo", "Pickup_Shield" }.Select(Obj).FirstOrDefault(p => p != null));
    }

    [Fact]
    public void EnemiesShrinkAfterTenSecondsAndVanishOffScreen()
    {
        Start("horde");
        GameObject still = Spawn("Enemy", 1.5f, 3), leaving = Spawn("Enemy", 1.5f, -3);
        Do("wait 1");
        // Pushed at 5 units a second, the leaving enemy is destroyed within a second.
        leaving.GetComponent<Rigidbody2D>().velocity = new Vector2(5, 0);
        Do("wait 1");
        Assert.True(leaving == null);
        // At 9.5 s the still enemy is not shrinking; by 10.5 s it has either shrunk or gone.
        Do("wait 7.5");
        Assert.False(still.GetComponent<EnemyScript>().reduce);
        Do("wait 1");
        Assert.True(still == null || still.GetComponent<EnemyScript>().reduce);
    }

    [Fact]
    public void MusicFadesInOnPlayAndDownAtTheEnd()
    {
        Start("horde");
        AudioSource music = Get<AudioSource>("MusicPlayer");
        // Silent before play, the music nears full volume 1.2 s into the run and fades to about
        // 0.15 two seconds after death.
        Assert.Equal(0, music.volume);
        Do("key Space", "wait 1.2");
        Assert.True(music.isPlaying);
        Assert.InRange(music.volume, 0.95f, 1.05f);
        Assert.True(Dies());
        Do("wait 2");
        Assert.InRange(music.volume, 0.12f, 0.18f);
    }
}
