// The skin shop and free money.
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : Play
{
    [Fact]
    public void TheCarouselSnapsToASkinThatIsBoughtThenSelectedAndWornNextGame()
    {
        // With 50 money, dragging left by 2.6 snaps the carousel to index 1 at x = -3; the first
        // Select buys that skin for 20 (50 → 30) and the second Select picks it.
        PlayerPrefs.SetInt("Money", 50);
        Start("Shop");
        Do("touch 0 0", "wait 0.2", "touch -2.6 0", "wait 0.3", "release", "wait 2");
        Assert.Equal(1, Get<My_Slider>("Carousel").SelectIndex);
        Assert.InRange(Obj("Carousel").transform.position.x, -3.05f, -2.95f);
        Do("click _Btn_Select");
        Assert.Equal(1, Int("Unlockable_1"));
        Assert.Equal(30, Int("Money"));
        Assert.Equal("30 $", Text("MoneyCount"));
        Do("click _Btn_Select");
        Assert.Equal(2, Int("Unlockable_1"));
        Assert.Equal(1, Int("Selected_Index"));
        Do("click _Btn_Back", "wait 0.1");
        Assert.Equal("horde", Engine.LoadedScene);
        Assert.Equal("Skin1", Get<SpriteRenderer>("PlayerMask").sprite.name);
    }

    [Fact]
    public void ASkinIsNotSoldForLessThanItsPrice()
    {
        PlayerPrefs.SetInt("Money", 19);
        Start("Shop");
        Do("touch 0 0", "wait 0.2", "touch -3 0", "wait 0.3", "release", "wait 2", "click _Btn_Select");
        // 19 is one short of the price of 20, so nothing changes; GetInt is called directly here,
        // so an unbought skin reads 0 rather than -99.
        Assert.Equal(0, PlayerPrefs.GetInt("Unlockable_1"));
        Assert.Equal(19, Int("Money"));
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    [InlineData(5, true)]
    public void TheTipShowsOnEveryFifthVisit(int visited, bool shown)
    {
        Start("Shop", "ShopVisited=" + visited);
        // ShopVisited holds the visits made before this one: counts of 0 and 5 show the tip, 1
        // does not, and each visit adds one.
        Assert.Equal(shown, Obj("TipText") != null);
        Assert.Equal(visited + 1, Int("ShopVisited"));
    }

    [Theory]
    [InlineData(0, "horde")]
    [InlineData(1, "horde_OpenWorld")]
    public void BackOrEscapeReturnsToTheModeTheShopWasOpenedFrom(int token, string scene)
    {
        Start(scene == "horde" ? "horde" : "horde_OpenWorld");
        // The store button stores the mode in ShopToken, 0 for horde and 1 for the open world, and
        // Back returns to that mode; Escape from a Shop loaded directly lands in horde in both
        // cases.
        Do("click _Btn_Store", "wait 0.5");
        Assert.Equal(token, Int("ShopToken"));
        Assert.Equal("Shop", Engine.LoadedScene);
        Do("click _Btn_Back");
        Assert.Equal(scene, Engine.LoadedScene);
        Commands.Load("Shop");
        Do("key Escape");
        Assert.Equal("horde", Engine.LoadedScene);
    }

    [Fact]
    public void FreeMoneyPaysFivePerAdUntilTenADay()
    {
        // The ad count is served by the loopback stub server; with 8 ads already counted today,
        // the watch button waits for that answer, two ads pay 5 each, and reaching ten stores
        // today's date as EnoughDate.
        Environment.SetEnvironmentVariable("UTIME_URL", Web + "/adsCount");
        PlayerPrefs.SetInt("AdsFromShopCount", 8);
        PlayerPrefs.SetString("EnoughDatePrev", DateTime.UtcNow.ToString("dd/MM/yyyy"));
        Start("Shop");
        Button watch = Get<Button>("_Btn_FreeMoney_ShowAd");
        Do("click _Btn_FreeMoney");
        Assert.False(watch.interactable);
        Assert.True(Answered(() => watch.interactable));
        Do("click _Btn_FreeMoney_ShowAd", "wait 0.6");
        Assert.Equal(5, Int("Money"));
        Do("click _Btn_FreeMoney_Cancel", "click _Btn_FreeMoney");
        Assert.True(Answered(() => watch.interactable));
        Do("click _Btn_FreeMoney_ShowAd", "wait 0.6");
        Assert.Equal(10, Int("Money"));
        Assert.Equal(DateTime.UtcNow.ToString("dd/MM/yyyy"), PlayerPrefs.GetString("EnoughDate"));
        Do("click _Btn_FreeMoney_Cancel", "click _Btn_FreeMoney");
        // A third opening reports the limit and leaves the button off.
        Assert.True(Answered(() => Text("FreeMoneyText").StartsWith("come back")));
        Assert.False(watch.interactable);
    }

    [Fact]
    public void AdsCountedOnAnEarlierDayDoNotCountToday()
    {
        Environment.SetEnvironmentVariable("UTIME_URL", Web + "/adsCount");
        // With no EnoughDatePrev stored, the 8 earlier ads are dropped and today's date is
        // recorded.
        PlayerPrefs.SetInt("AdsFromShopCount", 8);
        Start("Shop");
        Do("click _Btn_FreeMoney");
        Assert.True(Answered(() => Get<Button>("_Btn_FreeMoney_ShowAd").interactable));
        Assert.Equal(0, Int("AdsFromShopCount"));
        Assert.Equal(DateTime.UtcNow.ToString("dd/MM/yyyy"), PlayerPrefs.GetString("EnoughDatePrev"));
    }

    [Fact]
    public void FreeMoneyNeedsAConnection()
    {
        // UTIME_URL is left null by Play's constructor, so the panel asks for a connection and
        // keeps the watch button off.
        Start("Shop");
        Do("click _Btn_FreeMoney", "wait 0.1");
        Assert.StartsWith("Sorry but you need an internet connection", Text("FreeMoneyText"));
        Assert.False(Get<Button>("_Btn_FreeMoney_ShowAd").interactable);
    }
}
