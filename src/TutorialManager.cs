/*
 * Runs seven tutorials one at a time. Each Tutorial asks the manager to Open only while its
 * Statics.Tutorials entry is not 1. Open places the hit area over the target, copies the target's
 * sprite and shows the mask. Close fires on a click or a long click depending on the mode; it
 * marks the tutorial done, saves through GameSaver, hides the mask, and only then runs the done
 * callback.
 */
using System;
using Framework.Util;
using LanrarixGames.Util;
using UnityEngine;
using UnityEngine.UI;

// Shows one tutorial at a time: a mask over the screen with a single hit area left open.
public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    [SerializeField] private GameObject _root;
    [SerializeField] private LongClickButton _hitArea;
    [SerializeField] private Image _hitImage;

    private readonly Tutorial[] _tutorials = new Tutorial[7];
    private int _current = -1;
    private Action _onDone;
    /// <summary>
    /// Chooses which of the hit area's two events closes the tutorial: a plain click when false, a
    /// long click when true.
    /// </summary>
    private bool _longPress;

    /// <summary>
    /// True only once every one of the seven entries is 1.
    /// </summary>
    public bool IsComplete => Array.TrueForAll(_tutorials, t => t.IsComplete);

    protected override void Awake()
    {
        base.Awake();
        _root.SetActive(false);
        for (int i = 0; i < _tutorials.Length; i++)
            _tutorials[i] = new Tutorial(this, i);

        _hitArea.onClick.AddListener(() => { if (!_longPress) Close(); });
        _hitArea.onLongClick.AddListener(() => { if (_longPress) Close(); });
    }

    public Tutorial GetTutByIndex(int index) => _tutorials[index];

    // The hit area takes the target's place, size and look.
    public void Open(int index, Action onDone, Vector3 position, Vector2 size, GameObject target, bool longPress)
    {
        // An Open while another tutorial is shown replaces its index and callback, so the first
        // callback never runs.
        _current = index;
        _onDone = onDone;
        _longPress = longPress;
        _hitArea.transform.position = position;
        ((RectTransform)_hitArea.transform).sizeDelta = size;
        var targetImage = target.GetComponent<Image>();
        // A target without an Image leaves the hit area with no sprite.
        _hitImage.sprite = targetImage != null ? targetImage.sprite : null;
        _root.SetActive(true);
    }

    private void Close()
    {
        // Guards against a close event arriving when no tutorial is open.
        if (_current < 0)
            return;

        Statics.Tutorials[_current] = 1;
        GameSaver.Instance.SaveTutorial();
        _root.SetActive(false);
        _current = -1;

        // The callback is taken out and the state reset before it runs, so a callback that opens
        // the next tutorial is not undone by this Close.
        var onDone = _onDone;
        _onDone = null;
        onDone?.Invoke();
    }
}

public class Tutorial
{
    private readonly TutorialManager _manager;
    private readonly int _index;

    public Tutorial(TutorialManager manager, int index)
    {
        _manager = manager;
        _index = index;
    }

    public bool IsComplete => Statics.Tutorials[_index] == 1;

    // Does nothing once done.
    public void Show(Action onDone, Vector3 position, Vector2 size, GameObject target, bool longPress)
    {
        if (!IsComplete)
            _manager.Open(_index, onDone, position, size, target, longPress);
    }
}
