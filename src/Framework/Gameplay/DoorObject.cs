/*
 * A door opens only while none of its required buttons is off. While enabled, it listens for
 * ToggleBut, ignores buttons it does not require, and switches between DoorOpenState and
 * DoorCloseState.
 */
using System.Collections.Generic;
using LanrarixGames.StateMachine;
using LanrarixGames.EventSystem;
using UnityEngine;

namespace Framework.Gameplay
{
    public class DoorObject : Actor, IRequireButton
    {
        public List<ButtonObject> RequiredButtons { get { return _requiredButtons; } }
        [SerializeField]
        private List<ButtonObject> _requiredButtons;

        void OnEnable()
        {
            Messenger.AddListener<ButtonObject, bool>("ToggleBut", OnToggleButton);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if(Messenger.HasEvent("ToggleBut"))
                Messenger.RemoveListener<ButtonObject, bool>("ToggleBut", OnToggleButton);
        }

        protected override void Awake()
        {
            base.Awake();
            // Replaces any inspector-assigned list, so required buttons come only from
            // AddRequiredButton calls after Awake.
            _requiredButtons = new List<ButtonObject>();
        }

        public void AddRequiredButton(ButtonObject button)
        {
            _requiredButtons.Add(button);
        }

        private void OnToggleButton(ButtonObject button, bool active)
        {
            if (!_requiredButtons.Contains(button))
                return;

            // Example with buttons A and B required: A turning on while B is off keeps the door
            // closed; B then turning on finds no button off and opens it. Null entries are
            // skipped.
            if (active)
            {
                // check all the required buttons
                bool open = true;
                foreach (var but in _requiredButtons)
                {
                    if (but != null && but.IsCurrentState<ButtonOffState>())
                    {
                        open = false;
                        break;
                    }
                }
                if (open)
                {
                    ChangeState<DoorOpenState>();
                }
                else
                {
                    ChangeState<DoorCloseState>();
                }

            }
            else
            {
                // Any required button turning off closes the door at once.
                ChangeState<DoorCloseState>();
            }
        }
    }
}
