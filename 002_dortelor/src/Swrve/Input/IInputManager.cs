/*
 * Interface for mouse input: button-up and button-down queries by button id, and a mouse position
 * as a Vector3.
 */
using UnityEngine;

namespace Swrve.Input
{
    public interface IInputManager
    {
        bool GetMouseButtonUp(int buttonId);
        bool GetMouseButtonDown(int buttonId);
        Vector3 GetMousePosition();
    }
}
