/*
 * Runs the skin shop: draws each skin slot from its stored unlock state, buys or selects the
 * slider's current slot with stored money, and fades the scene toward the dark or light theme each
 * frame. The rewarded-ad panel first fetches the internet time; OnTimeReceived decides whether ads
 * may be watched that day, and RecieveReward pays 5 per ad until ten ads in one day lock the panel
 * until the date changes. Skin states, money, visit count and ad bookkeeping are all kept in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.UTime;

public class ShopManager : MonoBehaviour {

    public int ItemAmount;
    public Color LockedColor, UnlockedColor, SelectedColor;
    public GameObject Holder;
    public GameObject slider;
    My_Slider my_slider;
    public bool DarkTheme = true;
    public Color[] DarkBackgrounds, LightBackgrounds;
    public Color DarkTitle, LightTitle;
    public Color DarkPlayer, LightPlayer;
    public Color GlowColor;
    public Color LightCol;
    public float lerpSpeed;
    public Text Title,MoneyCount;
    public Image BackBtn, ThemeSwitcher,BackBtn_in,ThemeSwitcher_In;

    AdsManager_MY AdsMgr;

    /// <summary>
    /// One index is used for both background arrays, so LightBackgrounds needs at least as many
    /// entries as DarkBackgrounds.
    /// </summary>
    int backgroundIndex;

    public Text TipText;

    public GameObject RewardedVideoPanel;
    public GameObject FadeUp;
    public Button BtnShowVideo;

    public Text FreeMoneyText;

    /// <summary>
    /// Set only by a successful time callback; RecieveReward compares against it.
    /// </summary>
    DateTime todaysDate;
    void Start()
    {

        AdsMgr = GameObject.FindGameObjectWithTag("AdsM").GetComponent<AdsManager_MY>();


        backgroundIndex = UnityEngine.Random.Range(0, DarkBackgrounds.Length);
        my_slider = slider.GetComponent<My_Slider>();

        updateStore();

        ShopTipShower();

    }

    public void _Btn_StoreThemeSwitch()
    {
        DarkTheme = !DarkTheme;
        // Each switch picks a new background; Update then fades toward it.
        backgroundIndex = UnityEngine.Random.Range(0, DarkBackgrounds.Length);
    }

    void Update()
    {

        // Each frame moves every themed color the fixed fraction lerpSpeed of its remaining gap:
        // with 0.1, a channel going from 0 to 1 reads 0.1, then 0.19, then 0.271. Between themes
        // the button backgrounds and their inner parts swap LightCol and LightTitle, and glows
        // fade to GlowColor or to clear.
        if (DarkTheme)
        {
            Title.color = Color.Lerp(Title.color, DarkTitle, lerpSpeed);

            BackBtn.color = Color.Lerp(BackBtn.color, LightCol, lerpSpeed);
            ThemeSwitcher.color = Color.Lerp(ThemeSwitcher.color, LightCol, lerpSpeed);

            BackBtn_in.color = Color.Lerp(BackBtn_in.color, LightTitle, lerpSpeed);
            ThemeSwitcher_In.color = Color.Lerp(ThemeSwitcher_In.color, LightTitle, lerpSpeed);


            Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, DarkBackgrounds[backgroundIndex], lerpSpeed);
            // Each slot's own sprite takes the player color, and its second child takes the glow
            // color.
            for (int k = 0; k < Holder.transform.childCount; k++)
            {
                SpriteRenderer skin = Holder.transform.GetChild(k).GetComponent<SpriteRenderer>();
                skin.color = Color.Lerp(skin.color, DarkPlayer, lerpSpeed);
                SpriteRenderer glow = Holder.transform.GetChild(k).GetChild(1).GetComponent<SpriteRenderer>();
                glow.color = Color.Lerp(glow.color, GlowColor, lerpSpeed);
            }
        }
        else
        {
            Title.color = Color.Lerp(Title.color, LightTitle, lerpSpeed);

            BackBtn.color = Color.Lerp(BackBtn.color, LightTitle, lerpSpeed);
            ThemeSwitcher.color = Color.Lerp(ThemeSwitcher.color, LightTitle, lerpSpeed);

            BackBtn_in.color = Color.Lerp(BackBtn_in.color, LightCol, lerpSpeed);
            ThemeSwitcher_In.color = Color.Lerp(ThemeSwitcher_In.color, LightCol, lerpSpeed);



            Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, LightBackgrounds[backgroundIndex], lerpSpeed);
            for (int k = 0; k < Holder.transform.childCount; k++)
            {
                SpriteRenderer skin = Holder.transform.GetChild(k).GetComponent<SpriteRenderer>();
                skin.color = Color.Lerp(skin.color, LightPlayer, lerpSpeed);
                SpriteRenderer glow = Holder.transform.GetChild(k).GetChild(1).GetComponent<SpriteRenderer>();
                glow.color = Color.Lerp(glow.color, Color.clear, lerpSpeed);
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape always returns to the Horde scene, whatever ShopToken holds.
            Application.LoadLevel("Horde");
        }
    }

    /// <summary>
    /// Slot i reads Unlockable_i: 0 means locked and is left as built, 1 unlocked, 2 selected, and
    /// any other value is also skipped. A slot's child 0 holds the colored frame, a UI block whose
    /// child 1 is hidden and whose child 2 labels the action, and a marker shown only when the slot
    /// is selected.
    /// </summary>
    void updateStore()
    {
        for (int i = 0; i < Holder.transform.childCount; i++)
        {
            if (PlayerPrefs.GetInt("Unlockable_" + i) == 0)
            {
                continue;
            }
            else if (PlayerPrefs.GetInt("Unlockable_" + i) == 1)
            {
                Holder.transform.GetChild(i).GetChild(0).GetComponent<SpriteRenderer>().color = UnlockedColor;
                Holder.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<RectTransform>().GetChild(1).gameObject.SetActive(false);
                Holder.transform.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
                Holder.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<RectTransform>().GetChild(2).GetComponent<Text>().text = "S e l e c t";
            }
            else if (PlayerPrefs.GetInt("Unlockable_" + i) == 2)
            {
                Holder.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<RectTransform>().GetChild(1).gameObject.SetActive(false);
                Holder.transform.GetChild(i).GetChild(0).GetComponent<SpriteRenderer>().color = SelectedColor;
                Holder.transform.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(true);
                Holder.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<RectTransform>().GetChild(2).GetComponent<Text>().text = "S e l e c t e d";

            }
        }
        MoneyCount.text = PlayerPrefs.GetInt("Money", 0).ToString() + " $";
    }

    public void _Btn_Select()
    {
        // Acts on the slider's current slot. A locked slot is bought when money covers ItemAmount
        // and only becomes unlocked; an unlocked slot becomes the selection while the old
        // Selected_Index slot drops back to unlocked; anything else, a selected slot or a locked
        // one too dear, only logs. With 100 money and ItemAmount 60, a purchase leaves 40.
        int money = PlayerPrefs.GetInt("Money", 0);
        if (PlayerPrefs.GetInt("Unlockable_" + my_slider.SelectIndex) == 0 && money >= ItemAmount)
        {
            money -= ItemAmount;
            PlayerPrefs.SetInt("Unlockable_" + my_slider.SelectIndex, 1);
            PlayerPrefs.SetInt("Money", money);
        }
        else if (PlayerPrefs.GetInt("Unlockable_" + my_slider.SelectIndex) == 1)
        {
            // The old selection is demoted before this slot is promoted, so the stored selection
            // moves instead of a second one being added.
            PlayerPrefs.SetInt("Unlockable_" + PlayerPrefs.GetInt("Selected_Index"), 1);
            PlayerPrefs.SetInt("Unlockable_" + my_slider.SelectIndex, 2);
            PlayerPrefs.SetInt("Selected_Index", my_slider.SelectIndex);
        }
        else {
            Debug.Log("Already Selected");
        }

        Debug.Log(PlayerPrefs.GetInt("Money", 0));
        // Redraws the slots and the money label from the new values.
        updateStore();
    }

    public void _Btn_Back()
    {
        // ShopToken 1 returns to the open-world scene; any other value returns to Horde.
        if (PlayerPrefs.GetInt("ShopToken", 0) == 1)
            Application.LoadLevel("horde_OpenWorld");
        else
            Application.LoadLevel("Horde");
    }

    void ShopTipShower () {
        // The count is read before the increment below, so visits counted 0, 5, 10 and so on show
        // a tip, and the other visits destroy the text.
        if (PlayerPrefs.GetInt ("ShopVisited") % 5 == 0) {
            TipText.gameObject.SetActive (true);
            // Integer Random.Range leaves out 2, so each note has even odds.
            if (UnityEngine.Random.Range (0, 2) == 0)
                TipText.text = "Note : Watching an Ad gives you extra money !";
            else
                TipText.text = "Note : You earn 2 $ on every 5 points";
        } else
            Destroy (TipText.gameObject);

        PlayerPrefs.SetInt ("ShopVisited", PlayerPrefs.GetInt ("ShopVisited", 0) + 1);

    }

    public void _Btn_FreeMoney () {
        RewardedVideoPanel.SetActive (true);
        // Hands this shop to the ads manager before the date is checked.
        AdsMgr.shopManager = this;

        CheckInternetDate ();
    }

    public void _Btn_FreeMoney_Cancel () {
        RewardedVideoPanel.SetActive (false);

        AdsMgr.ShowAdToken = false;

    }

    public void _Btn_FreeMoney_ShowAd () {
        
        AdsMgr.loadAdFromShop ();

        BtnShowVideo.interactable = false;
        // ShowAdToken stays raised only while an ad requested from here is pending; cancel and
        // reward lower it.
        AdsMgr.ShowAdToken = true;

        FreeMoneyText.text = "Loading Ad ...";

    }

    public void RecieveReward () {

        // Each reward adds 5 money and counts one more shop ad; at 10, which is the 50 promised,
        // today's date is saved as EnoughDate and the check below disables the button.
        AdsMgr.ShowAdToken = false;
        BtnShowVideo.interactable = true;

        FreeMoneyText.text = "You recieved 5$  : )\n\nYou can watch more";
        PlayerPrefs.SetInt ("Money", PlayerPrefs.GetInt ("Money", 0) + 5);

        PlayerPrefs.SetInt ("AdsFromShopCount", PlayerPrefs.GetInt ("AdsFromShopCount", 0) + 1);
        if (PlayerPrefs.GetInt ("AdsFromShopCount", 0) >= 10) {

            PlayerPrefs.SetString ("EnoughDate", todaysDate.ToString ("dd/MM/yyyy"));
            PlayerPrefs.SetString ("EnoughDatePrev", todaysDate.ToString ("dd/MM/yyyy"));

        }

        FadeUp.GetComponent<Animator> ().SetTrigger ("MoneyAdd");

        // Dates are compared as dd/MM/yyyy strings, so the lock lasts until the date text changes.
        if (PlayerPrefs.GetString("EnoughDate", "0") == todaysDate.ToString("dd/MM/yyyy")) {
            BtnShowVideo.interactable = false;
            FreeMoneyText.text = "come back tommorow to earn more : )";
        }



        updateStore ();

    }


    /// <summary>
    /// Starts the time request and shows a checking state with the button disabled; OnTimeReceived
    /// then settles the panel.
    /// </summary>
    void CheckInternetDate () {
        UTime.GetUtcTimeAsync(OnTimeReceived);
        UTime.HasConnection(connection =>
        {
            Debug.Log("Connection: " + connection);
        });

        BtnShowVideo.interactable = false;
        FreeMoneyText.text = "Checking for internet connection..";
    }

    private void OnTimeReceived(bool success, string error, DateTime time)
    {
        // On success, a day other than EnoughDate enables the ads; on the locked day, or when no
        // time arrives, the button stays disabled from CheckInternetDate.
        if (success)
        {
            // time.Date drops the time of day, so the whole day maps to one key.
            todaysDate = time.Date;
            if (PlayerPrefs.GetString("EnoughDate", "0") != time.Date.ToString("dd/MM/yyyy"))
            {

                // A day that differs from EnoughDatePrev, or none kept yet, resets the count and
                // keeps today as the count's day.
                if (PlayerPrefs.GetString("EnoughDatePrev", "0") != time.Date.ToString("dd/MM/yyyy"))
                {
                    PlayerPrefs.SetInt("AdsFromShopCount", 0);
                    PlayerPrefs.SetString("EnoughDatePrev", time.Date.ToString("dd/MM/yyyy"));
                }


                BtnShowVideo.interactable = true;
                FreeMoneyText.text = "Here you can earn upto 50 $ everyday by just watching some Ads.\n\nThis also helps the developer to feed his kids\n\n: )";

            }
            else {
                FreeMoneyText.text = "come back tommorow to earn more : )";
            }
        }
        else
        {
            FreeMoneyText.text = "Sorry but you need an internet connection for this";
        }
    }


}
