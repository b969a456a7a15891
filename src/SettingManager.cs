/*
 * Runs the settings popup: a "SettingGame" messenger event refreshes the sound and music icons
 * from the current volumes and, if the panel is closed, shows it with a slide-in and wobble tween.
 * The buttons then toggle volumes through the sound component, restore purchases, or open store
 * and social pages. Closing slides the panel out and restores it only when the tween finishes.
 * mIsActive is the shared open flag, and restore results arrive through purchasing events
 * subscribed while the object is enabled.
 */
using DG.Tweening;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;
using LanrarixGames.EventSystem;

public class SettingManager : MonoBehaviour
{
    [SerializeField]
    private LevelManager levelManager;
    [SerializeField]
    private SoundManagerComponent smc;
    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private ButtonView btnSound;
    [SerializeField]
    private ButtonView btnMusic;
    [SerializeField]
    private Button btnFacebook;
    [SerializeField]
    private Button btnRateUs;
    [SerializeField]
    private Button btnRestore;
    [SerializeField]
    private Sprite soundOnSprite;
    [SerializeField]
    private Sprite soundOffSprite;
    [SerializeField]
    private Sprite musicOnSprite;
    [SerializeField]
    private Sprite musicOffSprite;
    [SerializeField]
    private RectTransform bgRectTrans;

    /// <summary>
    /// True from the start of an open until close is clicked; guards against starting a second open
    /// or close tween.
    /// </summary>
    private bool mIsActive;

    void Awake()
    {
        // Both start hidden so the panel only appears once OnSettings runs.
        mask.SetActive(false);
        root.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {          
        SetListener();
        // The panel opens only through this event; button handlers are wired first so the panel is
        // usable as soon as it appears.
        Messenger.AddListener("SettingGame", OnSettings);
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable in matching pairs, so a disabled panel gets no
        // restore callbacks.
        InAppPurchasing.RestoreCompleted += RestoreCompletedHandler;
        InAppPurchasing.RestoreFailed += RestoreFailedHandler;
    }

    void OnDisable()
    {
        InAppPurchasing.RestoreCompleted -= RestoreCompletedHandler;
        InAppPurchasing.RestoreFailed -= RestoreFailedHandler;        
    }

    void OnDestroy()
    {
        btnClose.onClick.RemoveListener(OnCloseClicked);
        btnSound.onClick.RemoveListener(OnSoundClicked);
        btnMusic.onClick.RemoveListener(OnMusicClicked);
        btnRateUs.onClick.RemoveListener(OnRateClicked);
        btnFacebook.onClick.RemoveListener(OnFacebookClicked);
        if (Messenger.HasEvent("SettingGame"))
        {
            Messenger.RemoveListener("SettingGame", OnSettings);
        }        
    }

    #region BUTTON

    void SetListener()
    {
        btnClose.onClick.AddListener(OnCloseClicked);
        btnSound.onClick.AddListener(OnSoundClicked);
        btnMusic.onClick.AddListener(OnMusicClicked);
        btnRateUs.onClick.AddListener(OnRateClicked);
        btnFacebook.onClick.AddListener(OnFacebookClicked);
        btnRestore.onClick.AddListener(OnRestoreClicked);
    }

    /// <summary>
    /// Icons are refreshed on every event, even when the panel is already open, so they match
    /// volumes changed elsewhere.
    /// </summary>
    void OnSettings()
    {
        if (SoundManager.GetSoundVolume() > 0)
        {
            btnSound.GetComponent<Image>().sprite = soundOnSprite;
        }
        else
        {
            btnSound.GetComponent<Image>().sprite = soundOffSprite;
        }

        if (SoundManager.GetMusicVolume() > 0)
        {
            btnMusic.GetComponent<Image>().sprite = musicOnSprite;
        }
        else
        {
            btnMusic.GetComponent<Image>().sprite = musicOffSprite;
        }
        // A second event while open leaves the running tween alone.
        if (!mIsActive)
        {
            mIsActive = true;
            mask.SetActive(true);
            root.SetActive(true);

            var seq = DOTween.Sequence();

            // From() makes the panel travel from Y 2048 to its current anchored position over 0.35
            // s; the three rotations then tilt it to 2°, -2° and back to 0°, giving about 0.55 s
            // in all.
            seq.Insert(0f, bgRectTrans.DOAnchorPosY(2048f, 0.35f).From().SetEase(Ease.InQuint));
            seq.Append(bgRectTrans.DORotate(new Vector3(0, 0, 2), 0.05f).SetEase(Ease.Linear));
            seq.Append(bgRectTrans.DORotate(new Vector3(0, 0, -2), 0.1f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.Linear));
            seq.Append(bgRectTrans.DORotate(new Vector3(0, 0, 0), 0.05f).SetEase(Ease.Linear));           
        }
    }

    void OnCloseClicked()
    {
        if (mIsActive)
        {
            // Cleared at once, so repeated close clicks during the 0.35 s slide-out start no
            // second tween.
            mIsActive = false;
            SoundManager.PlaySound("button_click_01");

            // Saved before the slide-out because the open tween's From() lands on whatever
            // position the panel holds; left at Y 2048, the next open would animate from 2048 to
            // 2048 and stay off screen.
            var cacheTransfrmBg = bgRectTrans.anchoredPosition;

            var seq = DOTween.Sequence();

            seq.Insert(0f, bgRectTrans.DOAnchorPosY(2048f, 0.35f).SetEase(Ease.OutQuint));
            // Hiding and resetting wait until the panel is off screen, then DOPlay is called on
            // the level manager's SettingAnimation.
            seq.OnComplete(() =>
            {
                mask.SetActive(false);
                root.SetActive(false);

                bgRectTrans.transform.localScale = Vector3.one;
                bgRectTrans.anchoredPosition = cacheTransfrmBg;
                levelManager.SettingAnimation.DOPlay();
            });
        }
    }

    void OnMusicClicked()
    {
        // Any volume above zero counts as on: 0.4 goes to 0, and 0 goes back to 1, not to 0.4.
        if (SoundManager.GetMusicVolume() > 0)
        {
            smc.ChangeMusicVolume(0);
            btnMusic.GetComponent<Image>().sprite = musicOffSprite;
        }
        else
        {
            smc.ChangeMusicVolume(1);
            btnMusic.GetComponent<Image>().sprite = musicOnSprite;
        }
        // Resizes the image to the new sprite's own dimensions.
        btnMusic.GetComponent<Image>().SetNativeSize();
    }

    void OnSoundClicked()
    {
        // Same on/off rule as the music button, applied to sound effects.
        if (SoundManager.GetSoundVolume() > 0)
        {
            smc.ChangeSoundVolume(0);
            btnSound.GetComponent<Image>().sprite = soundOffSprite;
        }
        else
        {
            smc.ChangeSoundVolume(1);
            btnSound.GetComponent<Image>().sprite = soundOnSprite;
        }

        btnSound.GetComponent<Image>().SetNativeSize();
    }

    void OnRemoveAdsClicked()
    {

    }

    void OnRestoreClicked()
    {
        InAppPurchasing.RestorePurchases();
    }

    void OnRateClicked()
    {
        // Builds a store link from the running app's own identifier.
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    void OnFacebookClicked()
    {
        // The web page is opened as well only when the level time read after the app link is
        // within one second of this reading.
        float time = Time.timeSinceLevelLoad;
        Application.OpenURL("fb://page/000000000000000");
        if (Time.timeSinceLevelLoad - time <= 1)
        {
            Application.OpenURL("https://www.facebook.com/example-page-000000000000000");
        }
    }

    #endregion

    void RestoreCompletedHandler()
    {
        // Shows a native alert once the purchasing library reports the restore has finished.
        NativeUI.Alert("Alert", "Restore Purchases Complete");
    }

    void RestoreFailedHandler()
    {

    }

    void PurchseFailure(string productId, IapManager.BuyFailureReason result)
    {

    }

    void PurchseSuccess(string productId)
    {
        // Only this product ID turns off ads: the flag is set, saved through GameSaver, and the
        // banner hidden.
        if (productId == "com.mirorex.diamond.drop.removeads")
        {
            Statics.RemoveAds = true;
            GameSaver.Instance.SaveRemoveAds();
            AdsManager.HideBannder();
        }
    }
}
