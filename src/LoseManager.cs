/*
 * Shows a lose panel when the "LoseGame" message arrives: it stops the music and the game, locks
 * input, animates the panel in and shows a banner ad. The restart and home buttons fade to the
 * game or level scene. They first show an interstitial ad when the selected stage is above 4 and
 * the start counter has reached 3.
 */
using DG.Tweening;
using Framework.Gameplay;
using LanrarixGames.EventSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoseManager : MonoBehaviour
{
    [SerializeField]
    private GameplayManager gm;
    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private Button restartBtn;
    [SerializeField]
    private Button homeBtn;
    [SerializeField]
    private RectTransform bgRectTrans;
    [SerializeField]
    private RectTransform btnRectTrans;
    private bool mIsActive;

    private void Awake()
    {
        // Both panels start hidden so nothing shows before a loss.
        mask.SetActive(false);
        root.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        restartBtn.onClick.AddListener(OnRestartClicked);
        homeBtn.onClick.AddListener(OnHomeClicked);

        Messenger.AddListener("LoseGame", OnLoseGame);
    }

    private void OnDestroy()
    {
        if (Messenger.HasEvent("LoseGame"))
        {
            Messenger.RemoveListener("LoseGame", OnLoseGame);
        }
    }

    private void OnLoseGame()
    {
        SoundManager.StopMusic();
        // Music stops on every LoseGame message. The panel, sound and counter step run only once
        // per instance, because mIsActive is never cleared here.
        if (!mIsActive)
        {
            mIsActive = true;
            Statics.IsInputLocked = true;
            // Counts losses toward the interstitial threshold that both buttons check.
            Statics.StartGameCounter++;
            SoundManager.PlaySound("failure_01");
            gm.GameStop();

            mask.SetActive(true);
            root.SetActive(true);

            // The buttons stay hidden until their slide-in tween starts, through the OnStart
            // callback below.
            btnRectTrans.gameObject.SetActive(false);

            Sequence s = DOTween.Sequence();
            // From() animates from the given value to the current one, so the background drops in
            // from anchored Y 2048. The appended wobble and button slide follow it, about 0.9
            // seconds in all.
            s.Insert(0f, bgRectTrans.DOAnchorPosY(2048f, 0.35f).From().SetEase(Ease.OutBack));
            s.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, 2f), 0.05f).SetEase(Ease.Linear));
            s.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, -2f), 0.1f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.Linear));
            s.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, 0f), 0.05f).SetEase(Ease.Linear));
            s.Append(btnRectTrans.DOAnchorPosY(-100f, 0.35f).From().SetEase(Ease.OutBack).OnStart(()=> {
                btnRectTrans.gameObject.SetActive(true);
            }));

            // Show Banner Ads
            AdsManager.ShowBanner();
        }
    }

    private void OnRestartClicked()
    {
        SoundManager.PlaySound("button_click_01");
        // At stage 5 after a third loss, for example, the counter is 3. It is reset to 0, and the
        // scene fade waits for the ad callback whatever the result.
        if(Statics.StageSelected > 4 && Statics.StartGameCounter >= 3)
        {
            Statics.StartGameCounter = 0;
            AdsManager.ShowInterstitial((result)=> {
                Initiate.Fade("scene_game", Color.black, 1f);
            });
        } else
        {
            Initiate.Fade("scene_game", Color.black, 1f);
        }
    }

    private void OnHomeClicked()
    {
        SoundManager.PlaySound("button_click_01");
        if (Statics.StageSelected > 4 && Statics.StartGameCounter >= 3)
        {
            Statics.StartGameCounter = 0;
            AdsManager.ShowInterstitial((result) => {
                Initiate.Fade("scene_level", Color.black, 1f);
            });
        }
        else
        {
            Initiate.Fade("scene_level", Color.black, 1f);
        }
    }
}
