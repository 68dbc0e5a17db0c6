// A plain stand-in for the XInputDotNetPure gamepad library, written for this project: a virtual
// pad per player index, unplugged until the host or a test plugs it in and sets its controls.
using System;

namespace XInputDotNetPure
{
    public enum PlayerIndex { One, Two, Three, Four }

    public enum ButtonState { Released, Pressed }

    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Start, Back, LeftShoulder, RightShoulder, LeftStick, RightStick;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadThumbSticks
    {
        public struct StickValue
        {
            public float X, Y;
        }

        public StickValue Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class GamePad
    {
        static readonly GamePadState[] pads = new GamePadState[4];
        static readonly float[,] vibration = new float[4, 2];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return pads[(int)playerIndex];
        }

        /// <summary>
        /// The motor values are only stored for GetVibration. No device is driven, unlike the real
        /// library, which sends them to the controller.
        /// </summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            vibration[(int)playerIndex, 0] = leftMotor;
            vibration[(int)playerIndex, 1] = rightMotor;
        }

        // Host-facing: the last vibration set for that pad (left, right motor).
        public static float[] GetVibration(PlayerIndex playerIndex)
        {
            return new[] { vibration[(int)playerIndex, 0], vibration[(int)playerIndex, 1] };
        }

        // Host-facing: plug in a pad with every control at rest, or pull it out.
        public static void Plug(PlayerIndex playerIndex)
        {
            pads[(int)playerIndex] = new GamePadState { IsConnected = true };
        }

        public static void Unplug(PlayerIndex playerIndex)
        {
            pads[(int)playerIndex] = new GamePadState();
            vibration[(int)playerIndex, 0] = vibration[(int)playerIndex, 1] = 0;
        }

        // Host-facing: set one control by name; buttons are pressed when value is not 0.
        public static void Set(PlayerIndex playerIndex, string field, float value)
        {
            GamePadState s = pads[(int)playerIndex];
            ButtonState b = value != 0 ? ButtonState.Pressed : ButtonState.Released;
            switch (field)
            {
                case "connected": s.IsConnected = value != 0; break;
                case "A": s.Buttons.A = b; break;
                case "B": s.Buttons.B = b; break;
                case "X": s.Buttons.X = b; break;
                case "Y": s.Buttons.Y = b; break;
                case "Start": s.Buttons.Start = b; break;
                case "Back": s.Buttons.Back = b; break;
                case "LeftShoulder": s.Buttons.LeftShoulder = b; break;
                case "RightShoulder": s.Buttons.RightShoulder = b; break;
                case "LeftStick": s.Buttons.LeftStick = b; break;
                case "RightStick": s.Buttons.RightStick = b; break;
                case "DPadUp": s.DPad.Up = b; break;
                case "DPadDown": s.DPad.Down = b; break;
                case "DPadLeft": s.DPad.Left = b; break;
                case "DPadRight": s.DPad.Right = b; break;
                // Stick and trigger values are stored exactly as given, with no clamping or
                // dead-zone handling. A test can therefore feed values outside the -1 to 1 stick
                // range and the 0 to 1 trigger range that real hardware reports through the
                // library.
                case "LeftX": s.ThumbSticks.Left.X = value; break;
                case "LeftY": s.ThumbSticks.Left.Y = value; break;
                case "RightX": s.ThumbSticks.Right.X = value; break;
                case "RightY": s.ThumbSticks.Right.Y = value; break;
                case "LeftTrigger": s.Triggers.Left = value; break;
                case "RightTrigger": s.Triggers.Right = value; break;
                default: throw new ArgumentException("unknown pad field " + field);
            }
            pads[(int)playerIndex] = s;
        }
    }
}
