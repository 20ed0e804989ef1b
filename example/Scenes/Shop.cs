// Builds the Shop scene for the host: the skin carousel (My_Slider over the Holder), buy/select, theme switch, free money.
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
    /// <summary>
    /// Builds the skin carousel first, then the UI canvas, so that Holder and the carousel object
    /// already exist when ShopManager is handed them at the end.
    /// </summary>
    public static void Shop()
    {
        Singletons();
        MainCamera(new Color(0.1f, 0.1f, 0.15f));
        // Gap in world units between neighbouring skins. It sets each item's x, the slider's step
        // distInBetween and its MinX bound, so changing it keeps all three in step.
        const float slot = 3;
        // Holder child k: skin sprite; child 0 plate (sprite; child 0 canvas with price, lock, label; child 1 selected mark); child 1 glow.
        GameObject carousel = Obj("Carousel");
        carousel.AddComponent<Rigidbody>();
        GameObject holder = Obj("Holder", carousel.transform);
        for (int k = 0; k < Skins.Length; k++)
        {
            // Skin k sits at x = k * slot, so three skins land at 0, 3 and 6.
            GameObject item = Sprite("Skin" + k, holder.transform, k * slot, 0.5f, Skins[k]);
            GameObject plate = Sprite("Plate", item.transform, 0, -1.2f, Color.grey);
            Transform canvas = Obj("ItemCanvas", plate.transform, 0, 0, true).transform;
            Text("Price", canvas, "20 $");
            Panel("Lock", canvas);
            Text("Label", canvas, "B u y");
            // The selected mark starts hidden and becomes the plate's second child, after the item
            // canvas, in the order the layout note above gives.
            Hide(Sprite("SelectedMark", plate.transform));
            Sprite("Glow", item.transform);
        }
        // MinX mirrors the last item's position. With three skins it is -(3 - 1) * 3 = -6 against
        // the last skin at x 6, and MaxX 0 matches the first skin at x 0. The Rigidbody added
        // above sits on this same carousel object.
        Add<My_Slider>(carousel, s => { s.MinVel = 0.5f; s.ttl = 0.2f; s.MinX = -(Skins.Length - 1) * slot; s.MaxX = 0; s.distInBetween = slot; s.Holder = holder; });

        Transform ui = Canvas().transform;
        var shop = Obj("ShopManager").AddComponent<ShopManager>();
        Button back = Button("_Btn_Back", ui, shop._Btn_Back);
        Button theme = Button("_Btn_StoreThemeSwitch", ui, shop._Btn_StoreThemeSwitch);
        Button("_Btn_Select", ui, shop._Btn_Select, "S e l e c t");
        Button("_Btn_FreeMoney", ui, shop._Btn_FreeMoney, "F r e e   $");
        GameObject panel = Panel("RewardedVideoPanel", ui, false);
        Button("_Btn_FreeMoney_Cancel", panel.transform, shop._Btn_FreeMoney_Cancel, "C a n c e l");
        GameObject fadeUp = Obj("FadeUp", ui, 0, 0, true);
        fadeUp.AddComponent<Animator>();
        Text("Text", fadeUp.transform, "+ 5 $");

        shop.ItemAmount = 20;
        shop.LockedColor = Color.grey; shop.UnlockedColor = Color.white; shop.SelectedColor = new Color(0.3f, 1, 0.4f);
        shop.Holder = holder; shop.slider = carousel;
        shop.DarkBackgrounds = new[] { new Color(0.1f, 0.1f, 0.15f), new Color(0.15f, 0.05f, 0.1f), new Color(0.05f, 0.12f, 0.1f) };
        shop.LightBackgrounds = new[] { new Color(0.9f, 0.9f, 0.95f), new Color(0.95f, 0.9f, 0.85f), new Color(0.85f, 0.95f, 0.9f) };
        shop.DarkTitle = Color.white; shop.LightTitle = new Color(0.15f, 0.15f, 0.2f);
        shop.DarkPlayer = Color.white; shop.LightPlayer = new Color(0.2f, 0.2f, 0.25f);
        shop.GlowColor = new Color(0.5f, 0.8f, 1); shop.LightCol = Color.white; shop.lerpSpeed = 0.1f;
        shop.Title = Text("Title", ui, "S h o p");
        shop.MoneyCount = Text("MoneyCount", ui, "0 $");
        // The back button and the theme switch each get an Icon panel inside them. ShopManager
        // receives both the outer button Image and the inner icon Image.
        shop.BackBtn = back.GetComponent<Image>();
        shop.BackBtn_in = Panel("Icon", back.transform).GetComponent<Image>();
        shop.ThemeSwitcher = theme.GetComponent<Image>();
        shop.ThemeSwitcher_In = Panel("Icon", theme.transform).GetComponent<Image>();
        shop.TipText = Text("TipText", ui);
        // The tip text is created and then switched off, so the scene opens without it.
        shop.TipText.gameObject.SetActive(false);
        shop.RewardedVideoPanel = panel;
        shop.FadeUp = fadeUp;
        // FreeMoneyText and the show-ad button live inside RewardedVideoPanel, as does the Cancel
        // button added earlier.
        shop.FreeMoneyText = Text("FreeMoneyText", panel.transform);
        shop.BtnShowVideo = Button("_Btn_FreeMoney_ShowAd", panel.transform, shop._Btn_FreeMoney_ShowAd, "W a t c h   a n   a d");
    }
}
