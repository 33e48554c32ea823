// Stand-in for Rewired's Unity UI integration: the input module on the EventSystem's object that
// turns player 0's UI actions into UI events for the selected object: the UIHorizontal and
// UIVertical axes move the selection, UISubmit submits it.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        private void Update()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null || eventSystem.gameObject != gameObject || eventSystem.currentSelectedGameObject == null)
            {
                return;
            }

            Player player = ReInput.players.GetPlayer(0);
            float horizontal = player.GetAxis("UIHorizontal");
            float vertical = player.GetAxis("UIVertical");
            if (horizontal != 0f || vertical != 0f)
            {
                AxisEventData axisData = new AxisEventData(eventSystem);
                if (Mathf.Abs(horizontal) >= Mathf.Abs(vertical))
                {
                    axisData.moveDir = horizontal > 0f ? MoveDirection.Right : MoveDirection.Left;
                }
                else
                {
                    axisData.moveDir = vertical > 0f ? MoveDirection.Up : MoveDirection.Down;
                }
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisData, ExecuteEvents.moveHandler);
            }

            if (player.GetButtonDown("UISubmit"))
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
            }
        }
    }
}
