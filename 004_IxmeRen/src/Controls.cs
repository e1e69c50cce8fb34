/*
 * Tracks named keyboard actions, mouse buttons and first-gamepad buttons, and turns their raw
 * per-frame state into down and up events. HandleInput must run once per frame with the elapsed
 * seconds. It captures the keyboard and then the mouse, moves a software cursor by relative mouse
 * motion and by the right thumbstick, and keeps that cursor inside the viewport. Each control
 * keeps its own Down flag and countdown timers, which the loops update so that a press fires once,
 * and fires again while held only if the control has a positive toggle delay. Mouse and gamepad
 * handlers receive the cursor position.
 */
using System;
using System.Collections.Generic;
using MOIS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace IxmeRen {
    public class Controls {
        /// <summary>
        /// Keyed by action name rather than key code, so several actions may share one key, but
        /// each name can be bound only once.
        /// </summary>
        private Dictionary<string, KeyControl> keyControls;
        /// <summary>
        /// One control per mouse button; adding the same button twice throws from Dictionary.Add.
        /// </summary>
        private Dictionary<MouseButtonID, MouseControl> mouseControls;
        private Dictionary<Buttons, ControllerControl> controllerControls;
        private MouseState_NativePtr mouseState;
        private bool isShiftDown, isAltDown, isCtrlDown;
        private Mogre.Vector2 cursorPoint = new Mogre.Vector2(0, 0);
        private EngineGameState gameState;
        private float mult = 1.0f;
        /// <summary>
        /// Stays false until the first HandleInput pass gets past the mouse loop. While false, key
        /// and mouse transitions update Down but raise no events, so a key already held at startup
        /// produces no down event.
        /// </summary>
        private bool initialized;
        private bool controllerWorks;

        public MouseState_NativePtr MouseState {
            get { return mouseState; }
        }

        public bool IsShiftDown {
            get { return isShiftDown; }
        }

        public bool IsAltDown {
            get { return isAltDown; }
        }

        public bool IsCtrlDown {
            get { return isCtrlDown; }
        }

        public Mogre.Vector2 CursorPoint {
            get { return cursorPoint; }
        }

        /// <summary>
        /// This constructor leaves controllerControls null and controllerWorks false, so every
        /// gamepad path is skipped and mult stays 1.
        /// </summary>
        public Controls() {
            keyControls = new Dictionary<string, KeyControl>();
            mouseControls = new Dictionary<MouseButtonID, MouseControl>();
        }

        public Controls(EngineGameState gameState)
            : this() {
            this.gameState = gameState;
            try {
                controllerControls = new Dictionary<Buttons, ControllerControl>();
                controllerWorks = true;
            }
            catch {
                controllerWorks = false;
            }

            // Thumbstick speed grows with the square of the width relative to 800 pixels: a
            // 1600-pixel viewport gives (1600/800)^2 = 4, and an 800-pixel one gives 1.
            if (gameState.Viewport != null)
                mult = (float)Math.Pow(gameState.Viewport.ActualWidth / 800.0f, 2);
            else mult = 1;
        }


        /// <summary>
        /// Only the bindings are removed; the cursor position, the modifier flags and the
        /// initialized flag are kept.
        /// </summary>
        public void Clear() {
            keyControls.Clear();
            mouseControls.Clear();
            if (controllerWorks)
                controllerControls.Clear();
        }


        /// <summary>
        /// Returns null and writes a debug line for an unbound button, so callers must check for
        /// null before subscribing.
        /// </summary>
        public MouseControl this[MouseButtonID button] {
            get {
                if (mouseControls.ContainsKey(button))
                    return mouseControls[button];
                else {
                    CEDebug.WriteLine("Controls do not contain mouse button: " + button);
                    return null;
                }
            }
        }

        public KeyControl this[string name] {
            get {
                if (keyControls.ContainsKey(name))
                    return keyControls[name];
                else {
                    CEDebug.WriteLine("Controls do not contain action: " + name);
                    return null;
                }
            }
        }

        public MouseControl GetMouseControl(MouseButtonID button) {
            if (mouseControls.ContainsKey(button))
                return mouseControls[button];
            else {
                CEDebug.WriteLine("Controls do not contain mouse button: " + button);
                return null;
            }
        }

        public KeyControl GetKeyControl(string name) {
            if (keyControls.ContainsKey(name))
                return keyControls[name];
            else {
                CEDebug.WriteLine("Controls do not contain action: " + name);
                return null;
            }
        }


        /// <summary>
        /// Dictionary.Add throws ArgumentException if the name is already bound, so call Remove
        /// first to rebind.
        /// </summary>
        public KeyControl Add(string name, KeyCode key) {
            KeyControl control = new KeyControl(name, key);
            keyControls.Add(name, control);
            return control;
        }

        /// <summary>
        /// A positive toggleDelay makes a held key fire again each time that many seconds pass;
        /// zero keeps it to one event per press.
        /// </summary>
        public KeyControl Add(string name, KeyCode key, float toggleDelay) {
            KeyControl control = new KeyControl(name, key, toggleDelay);
            keyControls.Add(name, control);
            return control;
        }

        public MouseControl Add(MouseButtonID button) {
            MouseControl control = new MouseControl(button);
            mouseControls.Add(button, control);
            return control;
        }

        /// <summary>
        /// Returns null when gamepad support is off, so the result must be null-checked.
        /// </summary>
        public ControllerControl Add(Buttons button) {
            if (controllerWorks) {
                ControllerControl control = new ControllerControl(button);
                controllerControls.Add(button, control);
                return control;
            } else return null;
        }


        public bool Remove(string name) {
            return keyControls.Remove(name);
        }

        public bool Remove(MouseButtonID button) {
            return mouseControls.Remove(button);
        }

        public bool Remove(Buttons button) {
            if (!controllerWorks) return false;
            return controllerControls.Remove(button);
        }


        public void HandleInput(float timeElapsed, MOIS.Keyboard keyboard, MOIS.Mouse mouse) {
            keyboard.Capture();
            isShiftDown = keyboard.IsModifierDown(MOIS.Keyboard.Modifier.Shift);
            isAltDown = keyboard.IsModifierDown(MOIS.Keyboard.Modifier.Alt);
            isCtrlDown = keyboard.IsModifierDown(MOIS.Keyboard.Modifier.Ctrl);

            foreach (KeyControl control in keyControls.Values) {
                // The countdown runs every frame, pressed or not, and may go negative; it is reset
                // on each fire and on each release.
                control.ToggleWait -= timeElapsed;
                if (keyboard.IsKeyDown(control.Key)) {
                    // Fires on a fresh press, or on a held key whose positive ToggleDelay has run
                    // out. Example: with ToggleDelay 0.5 and 0.2-second frames, ToggleWait goes
                    // 0.3, 0.1, then -0.1, so the key fires again on the third held frame after
                    // the press.
                    if (!control.Down ||
                        control.ToggleDelay > 0.0f && control.ToggleWait <= 0.0f) {
                        control.Down = true;
                        control.ToggleWait = control.ToggleDelay;
                        if (initialized)
                            control.FireKeyDown();
                    }
                }
                else {
                    if (control.Down) {
                        control.Down = false;
                        control.ToggleWait = 0.0f;
                        if (initialized)
                            control.FireKeyUp();
                    }
                }
                // A handler may put the game state into destruction. The method then returns at
                // once and leaves the remaining controls, the mouse, the gamepad and the cursor
                // clamp unprocessed for this frame.
                if (gameState != null && gameState.IsDestructing)
                    return;
            }

            mouse.Capture();
            mouseState = mouse.MouseState;

            // On the first pass the cursor starts at the viewport centre, for example (400, 300)
            // in an 800 by 600 viewport, before this frame's relative motion is added.
            if (!initialized) {
                cursorPoint = new Mogre.Vector2(
                    gameState.Viewport.ActualWidth / 2,
                    gameState.Viewport.ActualHeight / 2);
            }

            cursorPoint += new Mogre.Vector2(mouseState.X.rel, mouseState.Y.rel);

            foreach (MouseControl control in mouseControls.Values) {
                control.ToggleWait -= timeElapsed;
                control.ClickWait -= timeElapsed;
                if (mouseState.ButtonDown(control.Button)) {
                    // A mouse button also needs ClickWait spent. Because release zeroes ClickWait,
                    // ClickDelay only limits how fast a held button repeats, not how soon a new
                    // press is accepted.
                    if (control.ClickWait <= 0.0f && (!control.Down ||
                        control.ToggleDelay > 0.0f && control.ToggleWait <= 0.0f)) {
                        control.Down = true;
                        control.ToggleWait = control.ToggleDelay;
                        control.ClickWait = control.ClickDelay;
                        if (initialized)
                            control.FireMouseDown(cursorPoint.x, cursorPoint.y);
                    }
                }
                else {
                    if (control.Down) {
                        control.Down = false;
                        control.ToggleWait = 0.0f;
                        control.ClickWait = 0.0f;

                        if (initialized)
                            control.FireMouseUp(cursorPoint.x, cursorPoint.y);
                    }
                }
                if (gameState != null && gameState.IsDestructing)
                    return;
            }




            // Set here, after the keyboard and mouse loops, so the first call fires no key or
            // mouse events, while the gamepad loop below already fires on that same call.
            initialized = true;

            if (controllerWorks) {
                // Only player one's pad is read. When it is disconnected, gamepad controls keep
                // their Down state and timers, and the thumbstick adds nothing.
                GamePadState state = GamePad.GetState(PlayerIndex.One);
                if (state.IsConnected) {
                    foreach (ControllerControl control in controllerControls.Values) {
                        control.ToggleWait -= timeElapsed;
                        control.ClickWait -= timeElapsed;
                        if (IsControllerButtonDown(control.Button)) {
                            if (control.ClickWait <= 0.0f && (!control.Down ||
                                control.ToggleDelay > 0.0f && control.ToggleWait <= 0.0f)) {
                                control.Down = true;
                                control.ToggleWait = control.ToggleDelay;
                                control.ClickWait = control.ClickDelay;
                                if (initialized)
                                    control.FireButtonDown(cursorPoint.x, cursorPoint.y);
                            }
                        }
                        else {
                            if (control.Down) {
                                control.Down = false;
                                control.ToggleWait = 0.0f;
                                control.ClickWait = 0.0f;
                                if (initialized)
                                    control.FireButtonUp(cursorPoint.x, cursorPoint.y);
                            }
                        }

                        if (gameState != null && gameState.IsDestructing)
                            return;
                    }

                    // Stick Y is negated so that pushing up moves the cursor toward y = 0. A full
                    // right deflection with mult 4 moves it 1 * 6 * 4 = 24 pixels per frame,
                    // whatever the frame time.
                    cursorPoint += new Mogre.Vector2(
                        state.ThumbSticks.Right.X, -state.ThumbSticks.Right.Y) * 6 * mult;
                }

                
            }

            // The bounds are inclusive, so x ends in [0, ActualWidth] and y ends in [0,
            // ActualHeight].
            if (cursorPoint.x < 0)
                cursorPoint.x = 0;
            if (cursorPoint.x > gameState.Viewport.ActualWidth)
                cursorPoint.x = gameState.Viewport.ActualWidth;

            if (cursorPoint.y < 0)
                cursorPoint.y = 0;
            if (cursorPoint.y > gameState.Viewport.ActualHeight)
                cursorPoint.y = gameState.Viewport.ActualHeight;

        }

        /// <summary>
        /// Triggers are analog, so they count as pressed only past half travel; other buttons use
        /// the pad's digital state. Each call reads a fresh pad state rather than the one taken in
        /// HandleInput.
        /// </summary>
        private bool IsControllerButtonDown(Buttons button) {
            if (button == Buttons.RightTrigger) {
                GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
                GamePadTriggers triggers = gamePadState.Triggers;
                if (triggers.Right > 0.5f)
                    return true;
                return false;
            }
            else if (button == Buttons.LeftTrigger) {
                GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
                if (gamePadState.Triggers.Left > 0.5f)
                    return true;
                return false;
            }


            return GamePad.GetState(PlayerIndex.One).IsButtonDown(button);
        }
    }
}
