/*
 * Runs the pause panel. On the "PauseGame" message it pauses gameplay, slides the panel in and
 * sets the volume sliders and icons to the current sound and music volume. Slider changes update
 * the mute icons and pass rounded volumes to the sound component. Close plays the panel out in
 * reverse, restores its layout and resumes the game. Resume and home leave by fading to a scene,
 * and resume shows an interstitial first for any stage above 0. The mIsActive flag makes all three
 * buttons act only while the panel is open.
 */
using DG.Tweening;
using Framework.Gameplay;
using LanrarixGames.EventSystem;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseManager : MonoBehaviour
{
    [SerializeField]
    private GameplayManager gm;
    [SerializeField]
    private SoundManagerComponent smc;
    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnResume;
    [SerializeField]
    private Button btnHome;
    [SerializeField]
    private Slider soundSlider;
    [SerializeField]
    private Slider musicSlider;
    [SerializeField]
    private Image soundIcon;
    [SerializeField]
    private Image musicIcon;
    [SerializeField]
    private Sprite soundNormalSprite;
    [SerializeField]
    private Sprite soundMuteSprite;
    [SerializeField]
    private Sprite musicNormalSprite;
    [SerializeField]
    private Sprite musicMuteSprite;
    [SerializeField]
    private RectTransform bgRectTrans;
    [SerializeField]
    private RectTransform btnRectTrans;
    private bool mIsActive;

    private void Awake()
    {
        
        // Both panels start hidden until the game is paused.
        mask.SetActive(false);
        root.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        btnClose.onClick.AddListener(OnCloseClicked);
        btnResume.onClick.AddListener(OnResumeClicked);
        btnHome.onClick.AddListener(OnHomeClicked);

        soundSlider.onValueChanged.AddListener(OnSoundValueChanged);
        musicSlider.onValueChanged.AddListener(OnMusicValueChanged);

        Messenger.AddListener("PauseGame", OnPauseGame);
    }

    private void OnDestroy()
    {
        btnClose.onClick.RemoveListener(OnCloseClicked);
        btnResume.onClick.RemoveListener(OnResumeClicked);
        btnHome.onClick.RemoveListener(OnHomeClicked);

        if (Messenger.HasEvent("PauseGame"))
        {
            Messenger.RemoveListener("PauseGame", OnPauseGame);
        }
    }

    private void OnSoundValueChanged(float value)
    {
        // A value of exactly 0 shows the mute sprite; any positive value shows the normal one.
        if(value > 0f)
        {
            soundIcon.sprite = soundNormalSprite;
        } else
        {
            soundIcon.sprite = soundMuteSprite;
        }

        // The volume is rounded to two places, so 0.456 is sent as 0.46.
        smc.ChangeSoundVolume((float)Math.Round(value, 2));
    }

    private void OnMusicValueChanged(float value)
    {
        if (value > 0f)
        {
            musicIcon.sprite = musicNormalSprite;
        }
        else
        {
            musicIcon.sprite = musicMuteSprite;
        }

        smc.ChangeMusicVolume((float)Math.Round(value, 2));
    }

    private void OnPauseGame()
    {
        // Further PauseGame messages are ignored while the panel is open.
        if(!mIsActive)
        {
            mIsActive = true;

            mask.SetActive(true);
            root.SetActive(true);

            gm.GamePause();

            btnRectTrans.gameObject.SetActive(false);

            Sequence s = DOTween.Sequence();
            s.Insert(0f, bgRectTrans.DOAnchorPosY(2048f, 0.35f).From().SetEase(Ease.OutBack));
            s.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, 2f), 0.05f).SetEase(Ease.Linear));
            s.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, -2f), 0.1f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.Linear));
            s.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, 0f), 0.05f).SetEase(Ease.Linear));
            s.Append(btnRectTrans.DOAnchorPosY(-100f, 0.35f).From().SetEase(Ease.OutBack).OnStart(() => {
                btnRectTrans.gameObject.SetActive(true);
            }));

            // The icons are set directly because assigning a slider value raises onValueChanged
            // only when the value actually changes.
            if (SoundManager.GetSoundVolume() > 0f)
            {
                soundIcon.sprite = soundNormalSprite;
            }
            else
            {
                soundIcon.sprite = soundMuteSprite;
            }
            // When the value does change, the slider's change handler runs and sends the rounded
            // volume back to the sound component.
            soundSlider.value = SoundManager.GetSoundVolume();

            if (SoundManager.GetMusicVolume() > 0f)
            {
                musicIcon.sprite = musicNormalSprite;
            }
            else
            {
                musicIcon.sprite = musicMuteSprite;
            }
            musicSlider.value = SoundManager.GetMusicVolume();
        }
    }

    private void OnCloseClicked()
    {
        if(mIsActive)
        {
            // The flag is cleared before the exit animation, so further clicks on close, resume or
            // home are ignored while it plays.
            mIsActive = false;
            SoundManager.PlaySound("button_click_01");

            // The tweens move both rects off screen, so their resting positions are cached here
            // and restored once the panel is hidden. This lets the next pause's From() tweens land
            // in the same place.
            Vector2 cacheTransfrmBg = bgRectTrans.anchoredPosition;
            Vector2 cacheTransformBgBtn = btnRectTrans.anchoredPosition;

            Sequence s = DOTween.Sequence();
            // The buttons sink to Y -100 and hide, then the background rises to Y 2048, both with
            // an InBack ease. The game resumes only after both tweens finish.
            s.Insert(0f, btnRectTrans.DOAnchorPosY(-100f, 0.35f).SetEase(Ease.InBack).OnComplete(() => {
                btnRectTrans.gameObject.SetActive(false);
            }));
            s.Append(bgRectTrans.DOAnchorPosY(2048f, 0.35f).SetEase(Ease.InBack));
            s.OnComplete(() => {
                mask.SetActive(false);
                root.SetActive(false);

                bgRectTrans.localScale = Vector3.one;
                btnRectTrans.gameObject.SetActive(true);

                bgRectTrans.anchoredPosition = cacheTransfrmBg;
                btnRectTrans.anchoredPosition = cacheTransformBgBtn;

                gm.GameResume();
            });
        }
    }

    private void OnResumeClicked()
    {
        if (!mIsActive) return;

        SoundManager.PlaySound("button_click_01");

        SoundManager.StopMusic();
        // The interstitial callback fades to scene_game whatever its result, so the scene changes
        // after the ad ends. At stage 0 or below, the fade starts at once.
        if (Statics.StageSelected > 0)
        {
            // Show Interstitial Ads
            AdsManager.ShowInterstitial((result) =>
            {
                Initiate.Fade("scene_game", Color.black, 1f);
            });
        }
        else
        {
            Initiate.Fade("scene_game", Color.black, 1f);
        }
    }

    private void OnHomeClicked()
    {
        if (!mIsActive) return;

        SoundManager.PlaySound("button_click_01");
        // Home leaves for the level scene without an ad.
        Initiate.Fade("scene_level", Color.black, 1f);
    }
}
