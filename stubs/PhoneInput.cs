// Stand-in for the phone's touch screen and Back key on a desktop: the left mouse button is a
// finger that follows the mouse, the right button a second finger pinned where it was pressed,
// and a press of Escape presses the Back button of a virtual game controller, which GamePad
// reports for one frame, as the phone reported its Back key: pressed after a frame is drawn, let go
// after the next frame's update (or, if that update returned early, after the next draw).
namespace Stubs
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;

    public class PhoneInput : DrawableGameComponent
    {
        private const string Sdl = "libSDL2-2.0.so.0";
        private const int BackButton = 4;

        [DllImport(Sdl)]
        private static extern uint SDL_GetMouseState(out int x, out int y);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)]
        private static extern void SDL_JoystickUpdate();

        private static readonly MethodInfo AddEvent = typeof(TouchPanel).GetMethod("AddEvent",
            BindingFlags.Static | BindingFlags.NonPublic, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        private IntPtr _joystick;
        private bool _left, _right, _escape;
        private Vector2 _leftPosition, _rightPosition;

        public PhoneInput(Game game) : base(game)
        {
        }

        /// <summary>
        /// Sends one touch event to the TouchPanel, as the phone's screen would.
        /// </summary>
        public static void Touch(int id, TouchLocationState state, Vector2 position)
        {
            AddEvent.Invoke(null, new object[] { id, state, position });
        }

        /// <summary>
        /// Holds or lets go of the phone's Back button.
        /// </summary>
        public void SetBack(bool pressed)
        {
            if (_joystick == IntPtr.Zero)
            {
                // 1 is SDL's game controller type; with five buttons button 4 is Back.
                _joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 0, 5, 0));
            }
            SDL_JoystickSetVirtualButton(_joystick, BackButton, (byte)(pressed ? 1 : 0));
            SDL_JoystickUpdate();
        }

        public override void Update(GameTime gameTime)
        {
            var buttons = SDL_GetMouseState(out int x, out int y);
            var position = new Vector2(x, y);
            var left = (buttons & 1) != 0;
            var right = (buttons & 4) != 0;

            if (left && !_left)
                Touch(1, TouchLocationState.Pressed, position);
            else if (left && position != _leftPosition)
                Touch(1, TouchLocationState.Moved, position);
            else if (!left && _left)
                Touch(1, TouchLocationState.Released, position);
            _left = left;
            _leftPosition = position;

            if (right && !_right)
            {
                _rightPosition = position;
                Touch(2, TouchLocationState.Pressed, position);
            }
            else if (!right && _right)
                Touch(2, TouchLocationState.Released, _rightPosition);
            _right = right;

            SetBack(false);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            var escape = Keyboard.GetState().IsKeyDown(Keys.Escape);
            SetBack(escape && !_escape);
            _escape = escape;
        }
    }
}
