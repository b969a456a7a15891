/*
 * Switches a goal between open and closed states as the buttons it depends on are toggled. While
 * enabled it listens for "ToggleBut" messages, each carrying a button and its new active flag, and
 * ignores buttons not in its list. A toggle-on opens the goal only if none of its buttons is still
 * off, and a toggle-off closes it.
 */
namespace Framework.Gameplay
{
    using LanrarixGames.EventSystem;
    using System.Collections.Generic;
    using UnityEngine;

    public class GoalObject : Actor, IRequireButton
    {
        [SerializeField] private List<ButtonObject> _requiredButtons;

        public List<ButtonObject> RequiredButtons
        {
            get
            {
                return _requiredButtons;
            }
        }

        private void OnEnable()
        {
            Messenger.AddListener<ButtonObject, bool>("ToggleBut", OnToggleButton);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (Messenger.HasEvent("ToggleBut"))
            {
                Messenger.RemoveListener<ButtonObject, bool>("ToggleBut", OnToggleButton);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Replaces any list serialized in the inspector with an empty one, so required buttons
            // come only from AddRequiredButton calls made after Awake.
            _requiredButtons = new List<ButtonObject>();
        }

        public void AddRequiredButton(ButtonObject button)
        {
            _requiredButtons.Add(button);
        }

        private void OnToggleButton(ButtonObject button, bool active)
        {
            // Check current Object is listener or not
            if (!_requiredButtons.Contains(button))
            {
                return;
            }

            if (active)
            {
                bool status = true;
                foreach (var item in _requiredButtons)
                {
                    // Null entries are skipped, so a missing button never holds the goal closed.
                    if (item != null && item.IsCurrentState<ButtonOffState>())
                    {
                        status = false;
                        break;
                    }
                }

                if (status)
                {
                    ChangeState<GoalOpenState>();
                }
                else
                {
                    ChangeState<GoalCloseState>();
                }
            }
            else
            {
                ChangeState<GoalCloseState>();
            }
        }

    }
}
