/*
 * Turns the local player's keyboard, mouse or XInput gamepad input into calls on the movement,
 * look, railgun and cloak components. Each Update searches for a connected pad when none is set or
 * the last one disconnected, then reads its state. While the cursor is locked, input goes to the
 * gamepad handler when pad input is active this frame and to the keyboard and mouse handler
 * otherwise. Keeping both the current and previous pad state lets the gamepad handler act on
 * presses rather than on held buttons.
 */
using UnityEngine;
using System.Collections;
using XInputDotNetPure;

public class CharInputController : MonoBehaviour
{
    bool playerIndexSet;
    PlayerIndex playerIndex;
    GamePadState state;
    GamePadState prevState;
    bool isVibrating;

    CharMovementController movementControllerScript;
    CharFpsCameraController playerRotationControllerscript;
    CharFpsCameraController cameraControllerScript;
    RailGunWeapon railgunWeaponScript;
    CloakWeapon cloakWeaponScript;

    void Start()
    {
        // Only disables the component; the rest of Start still runs and gathers references.
        if (!networkView.isMine)
            enabled = false;

        // The controller on "PlayerCamera" handles pitch (RotateY), and the other one handles yaw
        // (RotateX).
        CharFpsCameraController[] cameras = GetComponentsInChildren<CharFpsCameraController>();
        foreach (CharFpsCameraController c in cameras)
        {
            if (c.name != "PlayerCamera")
                playerRotationControllerscript = c;
            else
                cameraControllerScript = c;
        }

        movementControllerScript = GetComponent<CharMovementController>();
        railgunWeaponScript = GetComponent<RailGunWeapon>();
        cloakWeaponScript = GetComponent<CloakWeapon>();

        isVibrating = false;
    }

    void Update()
    {
        if(!playerIndexSet || !prevState.IsConnected)
        {
            // The loop does not break, so when several pads are connected, the highest-numbered of
            // the four is chosen.
            for(int i = 0; i < 4; ++i)
            {
                PlayerIndex testPlayerIndex = (PlayerIndex)i;
                if(GamePad.GetState(testPlayerIndex).IsConnected)
                {
                    playerIndex = testPlayerIndex;
                    playerIndexSet = true;
                }
            }

        }

        // The previous frame's state is kept for edge detection in GamepadControlsManager.
        prevState = state;
        state = GamePad.GetState(playerIndex);



        if (Screen.lockCursor)
        {
            if (state.IsConnected == true)
            {
                // Decided again every frame, so an idle connected pad still leaves keyboard and
                // mouse in control.
                if (CheckIfUsingGamePad() == true)
                {
                    GamepadControlsManager();
                }
                else
                {
                    KeyboardMouseControlsManager();
                }
            }

            else
                KeyboardMouseControlsManager();
        }

    }

    void KeyboardMouseControlsManager()
    {
        movementControllerScript.Move(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        // Mouse input is scaled by 0.5 for yaw and 0.8 for pitch before each controller applies
        // its sensitivity.
        playerRotationControllerscript.RotateX(Input.GetAxis("Mouse X") * 0.5f);
        cameraControllerScript.RotateY(Input.GetAxis("Mouse Y") * 0.8f);

        if (Input.GetButtonDown("Jump"))
            movementControllerScript.Jump();

        // Crouch toggles each time it is called: the hold button calls it on both press and
        // release, and the toggle button calls it on press only.
        if (Input.GetButtonDown("Crouch (Hold)") || Input.GetButtonUp("Crouch (Hold)") || Input.GetButtonDown("Toggle Crouch"))
            movementControllerScript.Crouch();

        if (Input.GetButtonDown("Fire Weapon"))
            railgunWeaponScript.RailGunFire();

        if (Input.GetButtonDown("Use Tool"))
            cloakWeaponScript.Cloak();

        if (Input.GetKeyDown(KeyCode.I))
            railgunWeaponScript.ChargeCheat();
    }

    void GamepadControlsManager()
    {
        movementControllerScript.Move(state.ThumbSticks.Left.X, state.ThumbSticks.Left.Y);
        playerRotationControllerscript.RotateX(state.ThumbSticks.Right.X * .5f);
        cameraControllerScript.RotateY(state.ThumbSticks.Right.Y * .5f);

        // A is checked without the previous state, so Jump is called on every frame the button is
        // held.
        if (state.Buttons.A == ButtonState.Pressed)
            movementControllerScript.Jump();

        if ((state.Buttons.B == ButtonState.Pressed && prevState.Buttons.B == ButtonState.Released)
                || (state.Buttons.LeftStick == ButtonState.Pressed && prevState.Buttons.LeftStick == ButtonState.Released))
            movementControllerScript.Crouch();

        // A trigger counts only when it reaches exactly 1 after not being at 1, giving one shot
        // per full pull. The pad vibrates only when RailGunFire returns true.
        if (state.Triggers.Right == 1 && prevState.Triggers.Right != 1)
        {
            if (railgunWeaponScript.RailGunFire())
                StartCoroutine(Vibrate());
        }

        if (state.Triggers.Left == 1 && prevState.Triggers.Left != 1)
            cloakWeaponScript.Cloak();

        if (state.Buttons.RightShoulder == ButtonState.Pressed)
            railgunWeaponScript.ChargeCheat();

    }

    bool CheckIfUsingGamePad()
    {
        // This local shadows the state field, so this.state refers to the pad. The keyboard and
        // mouse checks set false, which is already the starting value, so any active pad input
        // below makes the result true.
        bool state = false;

        if (Input.anyKeyDown)
            state = false;

        if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            state = false;

        if (this.state.Buttons.Start == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.Back == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.A == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.B == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.X == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.Y == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.RightShoulder == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.LeftShoulder == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.RightStick == ButtonState.Pressed)
            state = true;

        if (this.state.Buttons.LeftStick == ButtonState.Pressed)
            state = true;

        if (this.state.DPad.Up == ButtonState.Pressed)
            state = true;

        if (this.state.DPad.Right == ButtonState.Pressed)
            state = true;

        if (this.state.DPad.Down == ButtonState.Pressed)
            state = true;

        if (this.state.DPad.Left == ButtonState.Pressed)
            state = true;

        if (this.state.ThumbSticks.Right.X != 0 || this.state.ThumbSticks.Right.Y != 0 ||
                this.state.ThumbSticks.Left.X != 0 || this.state.ThumbSticks.Left.Y != 0)
            state = true;

        if (this.state.Triggers.Right != 0 || this.state.Triggers.Left != 0)
            state = true;

        return state;
    }

    IEnumerator Vibrate()
    {
        // isVibrating keeps overlapping calls from stopping the rumble early; each call rumbles at
        // half strength for 0.5 seconds.
        if (isVibrating == false)
        {
            isVibrating = true;
            GamePad.SetVibration(playerIndex, 0.5f, 0.5f);
            yield return new WaitForSeconds(0.5f);

            GamePad.SetVibration(playerIndex, 0, 0);
            isVibrating = false;
        }
    }

}
