/*
 * Builds the level-select screen in Start. It marks the first launch through GameSaver, makes a
 * grid of one button per stage of every museum in Statics.LevelPrefs, and remembers the button of
 * the stage after the selected one. Clicking an unlocked stage stores museum and stage in Statics
 * and fades to the game scene; a locked stage only plays an error sound. The settings button
 * pauses its animation and broadcasts "SettingGame".
 */
using DG.Tweening;
using LanrarixGames.EventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The level-select screen: a button per stage of each museum, and the settings button.
public class LevelManager : MonoBehaviour
{
    [SerializeField] private Button _stageButtonPrefab;
    [SerializeField] private Transform _stageRoot;
    [SerializeField] private Button _settingButton;
    [SerializeField] private DOTweenAnimation _settingAnimation;

    public DOTweenAnimation SettingAnimation => _settingAnimation;

    private void Start()
    {
        GameSaver.Instance.GameFirstLaunch();
        _settingButton.onClick.AddListener(OnSettingClicked);

        Button next = null;
        for (int m = 0; m < Statics.LevelPrefs.Length; m++)
        {
            for (int s = 0; s < Statics.LevelPrefs[m].stages.Length; s++)
            {
                var button = CreateStageButton(m, s);
                // Matches the stage after the last one played, within the same museum only.
                if (m == Statics.LevelSelected && s == Statics.StageSelected + 1)
                    next = button;
            }
        }

        // Back from the win panel's Next: tutorial 4 leads to the next stage.
        if (Statics.IsNextStageClicked)
        {
            // Cleared first, so the tutorial is offered only on this one return. Tutorial 4's Show
            // does nothing once it is done, and then no stage is opened by itself.
            Statics.IsNextStageClicked = false;
            // Copied into locals so the callback opens the stage chosen now, even if Statics
            // changes before the click.
            int museum = Statics.LevelSelected, stage = Statics.StageSelected + 1;
            TutorialManager.Instance.GetTutByIndex(4).Show(() => OnStageClicked(museum, stage),
                next.transform.position, ((RectTransform)next.transform).sizeDelta, next.gameObject, false);
        }
    }

    // Named Stage{m}-{s}, labelled with its stars, "-" for none, or "locked".
    private Button CreateStageButton(int museum, int stage)
    {
        var prefs = Statics.LevelPrefs[museum].stages[stage];
        var button = Instantiate(_stageButtonPrefab, _stageRoot);
        button.gameObject.name = $"Stage{museum + 1}-{stage + 1}";
        ((RectTransform)button.transform).anchoredPosition = new Vector2(-375 + stage * 150, 150 - museum * 150);
        button.GetComponentInChildren<TextMeshProUGUI>().text = $"{museum + 1}-{stage + 1} "
            + (prefs.unlocked == 0 ? "locked" : prefs.star > 0 ? new string('*', prefs.star) : "-");
        button.onClick.AddListener(() => OnStageClicked(museum, stage));
        return button;
    }

    private void OnStageClicked(int museum, int stage)
    {
        // The lock is read from the prefs at click time, not from the label made in Start.
        if (Statics.LevelPrefs[museum].stages[stage].unlocked == 0)
        {
            SoundManager.PlaySound("error_01");
            return;
        }

        SoundManager.PlaySound("button_click_01");
        Statics.LevelSelected = museum;
        Statics.StageSelected = stage;
        Initiate.Fade("scene_game", Color.black, 1f);
    }

    private void OnSettingClicked()
    {
        SoundManager.PlaySound("button_click_01");
        // SettingManager plays it again on close.
        _settingAnimation.DOPause();
        Messenger.Broadcast("SettingGame");
    }
}
