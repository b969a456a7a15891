/*
 * Shows a popup offering 5 extra moves for a rewarded video when the "WatchAdsConfirm" messenger
 * event fires, pausing gameplay while it is open. The watch button requests the ad, and its result
 * callback adds the moves or shows an error, then hides the button. Closing slides the panel out
 * and resumes gameplay only once that tween finishes; mIsActive keeps opens and closes from
 * overlapping.
 */
using DG.Tweening;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;
using Framework.Gameplay;
using TMPro;
using LanrarixGames.EventSystem;

public class WatchAdsConfirm : MonoBehaviour {

    [SerializeField]
    private GameplayManager gm;
    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private RectTransform bgRectTrans;
    [SerializeField]
    private TextMeshProUGUI tmpNotify;
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnWatch;

    private bool mIsActive = false;

    // Use this for initialization
    void Start ()
    {
        tmpNotify.text = "watch a short video ads to receive 5 moves";   
        SetListener();
        Messenger.AddListener("WatchAdsConfirm", OnWatchAdsConfirm);
    }

    void OnDestroy()
    {
        if (Messenger.HasEvent("WatchAdsConfirm"))
        {
            Messenger.RemoveListener("WatchAdsConfirm", OnWatchAdsConfirm);
        }        
    }

    void SetListener()
    {
        btnClose.onClick.AddListener(OnCloseClicked);
        btnWatch.onClick.AddListener(OnWatchClicked);
    }

    void OnWatchAdsConfirm()
    {
        // Every open resets the message and shows the watch button again, because the previous ad
        // result replaced the text and hid the button.
        if (!mIsActive)
        {
            mIsActive = true;
            mask.SetActive(true);
            root.SetActive(true);
            tmpNotify.text = "watch a short video ads to receive 5 moves";
            btnWatch.gameObject.SetActive(true);
            // Paired with GameResume in the close tween's completion, so gameplay stays paused for
            // the whole time the popup is visible.
            gm.GamePause();

            var seq = DOTween.Sequence();

            seq.Insert(0f, bgRectTrans.DOAnchorPosY(2048f, 0.35f).From().SetEase(Ease.InQuint));
            seq.Append(bgRectTrans.DORotate(new Vector3(0, 0, 2), 0.05f).SetEase(Ease.Linear));
            seq.Append(bgRectTrans.DORotate(new Vector3(0, 0, -2), 0.1f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.Linear));
            seq.Append(bgRectTrans.DORotate(new Vector3(0, 0, 0), 0.05f).SetEase(Ease.Linear));
        }
    }

    void OnWatchClicked()
    {      
        // The callback runs when the ad reports a result; only Successful grants moves, 5 per
        // watch.
        AdsManager.ShowRewarded((result) =>
        {
            switch (result)
            {
                case AdsManager.ShowAdResult.Successful:
                    GameplayManager.Instance.NumMoves += 5;
                    tmpNotify.text = "The Gift has been received successfully!";
                    break;
                case AdsManager.ShowAdResult.Failure:
                    tmpNotify.text = "Faild to load ads! Please try again later!";
                    break;
                default:
                    break;
            }            
            // Runs for every result, including ones matched by default, so each opening allows one
            // ad request.
            btnWatch.gameObject.SetActive(false);
        });
    }

    void OnCloseClicked()
    {
        if (mIsActive)
        {
            mIsActive = false;
            SoundManager.PlaySound("button_click_01");

            var cacheTransfrmBg = bgRectTrans.anchoredPosition;

            var seq = DOTween.Sequence();

            seq.Insert(0f, bgRectTrans.DOAnchorPosY(2048f, 0.35f).SetEase(Ease.OutQuint));
            seq.OnComplete(() =>
            {
                mask.SetActive(false);
                root.SetActive(false);

                // Restores the pre-slide position so the next open's From() tween lands on screen,
                // then resumes gameplay.
                bgRectTrans.anchoredPosition = cacheTransfrmBg;
                gm.GameResume();
            });
        }
    }
}
