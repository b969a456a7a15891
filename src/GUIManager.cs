/*
 * Connects the game screen's HUD to the event bus. Each float "TimeGame" broadcast rewrites the
 * countdown text, and the two buttons turn into "PauseGame" and "WatchAdsConfirm" broadcasts. The
 * root stays hidden from Awake until ActiveGUI is called.
 */
using LanrarixGames.EventSystem;
using LanrarixGames.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The game screen's HUD: countdown, pause and add-moves buttons.
public class GUIManager : SingletonMonoBehaviour<GUIManager>
{
    [SerializeField] private GameObject _root;
    [SerializeField] private TextMeshProUGUI _txtTimer;
    [SerializeField] private Button _btnPause;
    [SerializeField] private Button _btnAddMoves;

    #region UNITY CALLBACKS
    protected override void Awake()
    {
        base.Awake();
        // Hidden until the board is ready.
        _root.SetActive(false);
    }

    private void Start()
    {
        _btnPause.onClick.AddListener(OnPauseClicked);
        _btnAddMoves.onClick.AddListener(OnAddMovesClicked);

        // The listener is added in Start and removed in OnDestroy, so the static Messenger keeps
        // no handler of a destroyed HUD.
        Messenger.AddListener<float>("TimeGame", SetTextTimer);
    }

    private void OnDestroy()
    {
        if (Messenger.HasEvent("TimeGame"))
        {
            Messenger.RemoveListener<float>("TimeGame", SetTextTimer);
        }
    }
    #endregion

    public void ActiveGUI()
    {
        _root.SetActive(true);
    }

    // Shows m:ss of the whole seconds left.
    public void SetTextTimer(float seconds)
    {
        // The cast cuts the fraction and negatives clamp to 0. For example, 125.9 gives 125, which
        // shows as 2:05, and -3 shows as 0:00.
        int time = Mathf.Max(0, (int)seconds);
        _txtTimer.text = string.Format("{0}:{1:00}", time / 60, time % 60);
    }

    private void OnPauseClicked()
    {
        Messenger.Broadcast("PauseGame");
    }

    private void OnAddMovesClicked()
    {
        Messenger.Broadcast("WatchAdsConfirm");
    }
}
