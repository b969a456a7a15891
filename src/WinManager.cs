/*
 * Runs the win screen for a stage. When the "WinGame" message arrives, it locks input, stops
 * gameplay and drops in a panel. It then rates the clear from one to three stars by elapsed time
 * and undo use, keeps the best star count, unlocks what comes next and saves. A coroutine reveals
 * the stars one by one, then brings in the buttons and points a tutorial step at the next button.
 * The next, restart and home buttons share one pattern: mIsActive lets only the first click act,
 * the panel slides out, and an interstitial may play before the scene changes.
 */
using DG.Tweening;
using Framework.Gameplay;
using LanrarixGames.EventSystem;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinManager : MonoBehaviour
{
    #region VARS
    /// <summary>
    /// Overwritten in Start with GameplayManager.Instance, so any value assigned in the inspector
    /// is replaced.
    /// </summary>
    [SerializeField]
    private GameplayManager gm = null;

    /// <summary>
    /// Shown together with root while the win panel is up, and hidden again when a button's exit
    /// animation ends.
    /// </summary>
    [SerializeField]
    private GameObject mask = null;
    [SerializeField]
    private GameObject root = null;

    [SerializeField]
    private Button nextBtn = null;
    [SerializeField]
    private Button restartBtn = null;
    [SerializeField]
    private Button homeBtn = null;

    [SerializeField]
    private TextMeshProUGUI tmpTime = null;

    /// <summary>
    /// Each star's own active state decides whether DisplayStars plays its effect; awarding a star
    /// deactivates the star's parent instead.
    /// </summary>
    [SerializeField]
    private Transform starOn1 = null;
    [SerializeField]
    private Transform starOn2 = null;
    [SerializeField]
    private Transform starOn3 = null;

    [SerializeField]
    private RectTransform bgRectTrans = null;
    [SerializeField]
    private RectTransform btnRectTrans = null;

    [SerializeField]
    private GameObject efxVictory = null;

    /// <summary>
    /// True from the first handled win until a button is clicked, so repeated wins and double
    /// clicks do nothing.
    /// </summary>
    private bool mIsActive = false;
    #endregion

    #region UNITY CALLBACKS
    void Awake()
    {
        // Hidden in Awake so the panel cannot appear before a win, even though listeners are only
        // added in Start.
        mask.SetActive(false);
        root.SetActive(false);
    }

    // Use this for initialization
    private void Start()
    {
        gm = GameplayManager.Instance;

        nextBtn.onClick.AddListener(OnNextClicked);
        restartBtn.onClick.AddListener(OnRestartClicked);
        homeBtn.onClick.AddListener(OnHomeClicked);

        // Registered here and removed in OnDestroy; removal is only attempted while the messenger
        // still reports the event.
        Messenger.AddListener("WinGame", OnWinGame);
    }

    void OnDestroy()
    {
        if (Messenger.HasEvent("WinGame"))
        {
            Messenger.RemoveListener("WinGame", OnWinGame);
        }
    }
    #endregion

    #region GENERAL METHODS
    private void OnWinGame()
    {
        // The sound plays on every WinGame message, including repeats that the mIsActive check
        // below ignores.
        SoundManager.PlaySoundWithDelay("success_01", 0f, false);

        if (!mIsActive)
        {
            mIsActive = true;

            Statics.IsInputLocked = true;

            // Each handled win adds one; the button handlers show an interstitial once this
            // reaches 3 and then reset it.
            Statics.StartGameCounter++;

            gm.GameStop();

            mask.SetActive(true);

            root.SetActive(true);

            // Buttons stay hidden until DisplayStars has revealed every earned star.
            btnRectTrans.gameObject.SetActive(false);

            Sequence sequence = DOTween.Sequence();

            // From() makes the panel fall from y 2048 to its layout position in 0.35 s, then it
            // wobbles to +2°, to -2° and back to 0°, so the entrance lasts 0.55 s.
            sequence.Insert(0f, bgRectTrans.DOAnchorPosY(2048, 0.35f).From().SetEase(Ease.OutBack));
            sequence.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, 2f), 0.05f).SetEase(Ease.Linear));
            sequence.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, -2f), 0.1f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.Linear));
            // The rating is computed only after the wobble, so the stars begin appearing once the
            // panel is still.
            sequence.Append(bgRectTrans.DORotate(new Vector3(0f, 0f, 0f), 0.05f).SetEase(Ease.Linear).OnComplete(() =>
            {
                // Elapsed seconds are the countdown length minus the remaining time truncated to
                // int; e.g. 300 − (int)150.7 = 150.
                var duration = gm.CountdownDuration - (int)gm.CountdownTimer.GetTimeRemaining();
                // The stored rating is read before it is overwritten, so the Max below can restore
                // a better earlier result.
                int bestStar = Statics.LevelPrefs[Statics.LevelSelected].stages[Statics.StageSelected].star;

                // Without undo, up to 120 s gives 3 stars, 121–180 gives 2 and anything slower
                // gives 1. With undo the cap is 2; e.g. 150 s gives 2 without undo but 1 with it.
                if (!gm.IsUndoUsed)
                {
                    if (duration <= 120)
                    {
                        Statics.LevelPrefs[Statics.LevelSelected].stages[Statics.StageSelected].star = 3;

                        StartCoroutine(DisplayStars(3));
                    }
                    else if (duration > 120 && duration <= 180)
                    {
                        Statics.LevelPrefs[Statics.LevelSelected].stages[Statics.StageSelected].star = 2;

                        StartCoroutine(DisplayStars(2));
                    }
                    else
                    {
                        Statics.LevelPrefs[Statics.LevelSelected].stages[Statics.StageSelected].star = 1;

                        StartCoroutine(DisplayStars(1));
                    }
                }
                else
                {
                    if (duration <= 120)
                    {
                        Statics.LevelPrefs[Statics.LevelSelected].stages[Statics.StageSelected].star = 2;

                        StartCoroutine(DisplayStars(2));
                    }
                    else
                    {
                        Statics.LevelPrefs[Statics.LevelSelected].stages[Statics.StageSelected].star = 1;

                        StartCoroutine(DisplayStars(1));
                    }
                }

                // A slower replay, or one with undo, keeps the best result.
                Statics.LevelPrefs[Statics.LevelSelected].stages[Statics.StageSelected].star =
                    Mathf.Max(bestStar, Statics.LevelPrefs[Statics.LevelSelected].stages[Statics.StageSelected].star);
            }));

            // Runs when the whole 0.55 s entrance sequence completes.
            sequence.OnComplete(() =>
            {
                // Index of the following stage in the current level.
                int stageSelected = Statics.StageSelected + 1;

                // e.g. with 10 stages and StageSelected 9, index 10 is past the end. The next
                // level and its first stage are unlocked instead, and IsUnlockNewMap records that
                // level's index.
                if (stageSelected >= Statics.LevelPrefs[Statics.LevelSelected].stages.Length)
                {
                    // The last museum has no next one to unlock.
                    if (Statics.LevelSelected + 1 < Statics.LevelPrefs.Length)
                    {
                        Statics.LevelPrefs[Statics.LevelSelected + 1].unlocked = 1;
                        Statics.LevelPrefs[Statics.LevelSelected + 1].stages[0].unlocked = 1;

                        Statics.IsUnlockNewMap = Statics.LevelSelected + 1;
                    }
                }
                else
                {
                    if (Statics.LevelPrefs[Statics.LevelSelected].stages[stageSelected].unlocked == 0)
                    {
                        Statics.LevelPrefs[Statics.LevelSelected].stages[stageSelected].unlocked = 1;
                    }
                }

                // Saves the star rating and unlock flags written by the entrance callbacks.
                GameSaver.Instance.SaveGameAll();
            });

            // Asks for a rating on stage indices 5, 10, 15 and so on, but never at index 0. Only
            // an acceptance sets RateUs, so declining lets the prompt return on a later multiple
            // of 5.
            if (Statics.StageSelected > 0 && Statics.StageSelected % 5 == 0)
            {
                if (!Statics.RateUs)
                {
                    RateManager.ShowPrompt(
                    // User wants to rate the game.
                    () =>
                    {
                        Statics.RateUs = true;
                    },
                    // User declined to rate the game.
                    () =>
                    {

                    });
                }
            }

            // show banner ads
            AdsManager.ShowBanner();
        }
    }

    /// <summary>
    /// Waits 0.25 s, then handles stars 0 to star−1 at 0.5 s intervals. With 3 stars the buttons
    /// appear after 1.75 s.
    /// </summary>
    private IEnumerator DisplayStars(int star)
    {
        yield return new WaitForSeconds(0.25f);

        for (int i = 0; i < star; i++)
        {
            if (i == 0)
            {
                if (!starOn1.gameObject.activeSelf)
                {
                    // The star's parent is hidden and a victory effect is spawned at the star's
                    // world position.
                    starOn1.parent.gameObject.SetActive(false);

                    GameObject efxObject = Instantiate(efxVictory);
                    efxObject.transform.position = starOn1.transform.position;
                    // Keeping the world position puts the effect under the panel without moving
                    // it, and the scale is reset to 1 after reparenting.
                    efxObject.transform.SetParent(bgRectTrans, true);
                    efxObject.transform.localScale = Vector3.one;
                }
            }
            else if (i == 1)
            {
                if (!starOn2.gameObject.activeSelf)
                {
                    starOn2.parent.gameObject.SetActive(false);

                    GameObject efxObject = Instantiate(efxVictory);
                    efxObject.transform.position = starOn2.transform.position;
                    efxObject.transform.SetParent(bgRectTrans, true);
                    efxObject.transform.localScale = Vector3.one;
                }
            }
            else if (i == 2)
            {
                if (!starOn3.gameObject.activeSelf)
                {
                    starOn3.parent.gameObject.SetActive(false);

                    GameObject efxObject = Instantiate(efxVictory);
                    efxObject.transform.position = starOn3.transform.position;
                    efxObject.transform.SetParent(bgRectTrans, true);
                    efxObject.transform.localScale = Vector3.one;
                }
            }

            // Plays once per earned star, even when that star's effect was skipped.
            SoundManager.PlaySound("star_01");

            yield return new WaitForSeconds(0.5f);
        }

        btnRectTrans.gameObject.SetActive(true);

        // From() slides the buttons from anchored y 0 to their layout position.
        btnRectTrans.DOAnchorPosY(0, 0.25f).From().OnComplete(() =>
        {
            // Tutorial step 3 highlights the next button, and its callback goes through
            // OnNextClicked, so the mIsActive guard still applies.
            TutorialManager.Instance.GetTutByIndex(3).Show(
                OnNextClicked, 
                nextBtn.transform.position, 
                new Vector2(112f, 72f), 
                nextBtn.gameObject,
                false);
        });
    }

    /// <summary>
    /// Clearing mIsActive first stops the other two buttons and repeat clicks from starting another
    /// exit.
    /// </summary>
    private void OnNextClicked()
    {
        if (mIsActive)
        {
            mIsActive = false;

            SoundManager.PlaySound("button_click_01");

            Sequence sequence = DOTween.Sequence();

            // The buttons drop to y −100 and are deactivated, then the panel slides out to x 1280,
            // for 0.67 s in all.
            sequence.Insert(0f, btnRectTrans.DOAnchorPosY(-100, 0.35f).SetEase(Ease.InBack).OnComplete(() =>
            {
                btnRectTrans.gameObject.SetActive(false);
            }));
            sequence.Append(bgRectTrans.DOAnchorPosX(1280, 0.32f).SetEase(Ease.InBack));

            sequence.OnComplete(() =>
                {
                    mask.SetActive(false);
                    root.SetActive(false);

                    // An interstitial is shown past stage index 4 once at least 3 wins have been
                    // counted. The scene change then happens in the ad callback whatever its
                    // result.
                    if (Statics.StageSelected > 4 && Statics.StartGameCounter >= 3)
                    {
                        Statics.StartGameCounter = 0;

                        // show interstitial ads
                        AdsManager.ShowInterstitial((AdsManager.ShowAdResult result) =>
                        {
                            // After a level's last stage the player returns to level select;
                            // otherwise the next stage is selected and the game scene reloads.
                            if (Statics.StageSelected + 1 >= Statics.LevelPrefs[Statics.LevelSelected].stages.Length)
                            {
                                Initiate.Fade("scene_level", Color.black, 1f);
                            }
                            else
                            {
                                // normal game play
                                if (TutorialManager.Instance.IsComplete)
                                {
                                    Statics.StageSelected++;

                                    Initiate.Fade("scene_game", Color.black, 1f);
                                }
                                else
                                {
                                    // While tutorial step 3 is done but step 4 is not, the player
                                    // goes to level select with IsNextStageClicked set, and
                                    // StageSelected is not advanced.
                                    if (TutorialManager.Instance.GetTutByIndex(3).IsComplete
                                        && !TutorialManager.Instance.GetTutByIndex(4).IsComplete)
                                    {
                                        Statics.IsNextStageClicked = true;

                                        Initiate.Fade("scene_level", Color.black, 1f);
                                    }
                                    else
                                    {
                                        Statics.StageSelected++;

                                        Initiate.Fade("scene_game", Color.black, 1f);
                                    }
                                }
                            }
                        });
                    }
                    else
                    {
                        // Same routing as inside the ad callback, for when no interstitial is due.
                        if (Statics.StageSelected + 1 >= Statics.LevelPrefs[Statics.LevelSelected].stages.Length)
                        {
                            Initiate.Fade("scene_level", Color.black, 1f);
                        }
                        else
                        {
                            // normal game play
                            if (TutorialManager.Instance.IsComplete)
                            {
                                Statics.StageSelected++;

                                Initiate.Fade("scene_game", Color.black, 1f);
                            }
                            else
                            {
                                if (TutorialManager.Instance.GetTutByIndex(3).IsComplete
                                    && !TutorialManager.Instance.GetTutByIndex(4).IsComplete)
                                {
                                    Statics.IsNextStageClicked = true;

                                    Initiate.Fade("scene_level", Color.black, 1f);
                                }
                                else
                                {
                                    Statics.StageSelected++;

                                    Initiate.Fade("scene_game", Color.black, 1f);
                                }
                            }
                        }
                    }
                });

            // hide banner ads
            AdsManager.HideBannder();
        }
    }

    /// <summary>
    /// Leaves StageSelected unchanged and reloads the game scene directly, without the fade the
    /// other buttons use.
    /// </summary>
    private void OnRestartClicked()
    {
        if (mIsActive)
        {
            mIsActive = false;

            SoundManager.PlaySound("button_click_01");

            Sequence sequence = DOTween.Sequence();

            sequence.Insert(0f, btnRectTrans.DOAnchorPosY(-100, 0.35f).SetEase(Ease.InBack).OnComplete(() =>
            {
                btnRectTrans.gameObject.SetActive(false);
            }));
            sequence.Append(bgRectTrans.DOAnchorPosX(1280, 0.32f).SetEase(Ease.InBack));

            sequence.OnComplete(() =>
                {
                    mask.SetActive(false);
                    root.SetActive(false);

                    if (Statics.StageSelected > 4 && Statics.StartGameCounter >= 3)
                    {
                        Statics.StartGameCounter = 0;

                        // show interstitial ads
                        AdsManager.ShowInterstitial((AdsManager.ShowAdResult result) =>
                        {
                            SceneManager.LoadScene("scene_game");
                        });
                    }
                    else
                    {
                        SceneManager.LoadScene("scene_game");
                    }
                });

            // hide banner ads
            AdsManager.HideBannder();
        }
    }

    /// <summary>
    /// Returns to level select through the same exit animation and interstitial gate as the other
    /// buttons.
    /// </summary>
    private void OnHomeClicked()
    {
        if (mIsActive)
        {
            mIsActive = false;

            SoundManager.PlaySound("button_click_01");

            Sequence sequence = DOTween.Sequence();

            sequence.Insert(0f, btnRectTrans.DOAnchorPosY(-100, 0.35f).SetEase(Ease.InBack).OnComplete(() =>
            {
                btnRectTrans.gameObject.SetActive(false);
            }));
            sequence.Append(bgRectTrans.DOAnchorPosX(1280, 0.32f).SetEase(Ease.InBack));

            sequence.OnComplete(() =>
                {
                    mask.SetActive(false);
                    root.SetActive(false);

                    if (Statics.StageSelected > 4 && Statics.StartGameCounter >= 3)
                    {
                        Statics.StartGameCounter = 0;

                        // show interstitial ads
                        AdsManager.ShowInterstitial((AdsManager.ShowAdResult result) =>
                        {
                            Initiate.Fade("scene_level", Color.black, 1f);
                        });
                    }
                    else
                    {
                        Initiate.Fade("scene_level", Color.black, 1f);
                    }
                });

            // hide banner ads
            AdsManager.HideBannder();
        }
    }
    #endregion
}
