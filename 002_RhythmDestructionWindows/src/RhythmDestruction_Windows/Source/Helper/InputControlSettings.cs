/*
 * Keeps a remappable keyboard layout for nine player actions and answers whether each action is
 * held or was just pressed. A fixed table of 35 keys and a parallel table of display names share
 * indices. Each action stores only an index into them, so an action's key and label always change
 * together. The label and key getters read those indices, and the pressed checks add gamepad input
 * for the four move directions and for sprint. ChangeControlKey rebinds an action and calls
 * HandleSwappingControls first, so an action that already owned the new key takes the old one and
 * two actions never end up on one key.
 */
using global::Microsoft.Xna.Framework.Input;
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;

namespace RhythmDestruction_Windows.Source.Helper
{
    public class InputControlSettings
    {
        /// <summary>
        /// Names the nine rebindable actions. NONE is the value ChangeControlKey keeps when the
        /// given label matches no action, and this file uses these values only to choose a switch
        /// case.
        /// </summary>
        public enum PlayerControls
        {
            MOVE_UP = 0,
            MOVE_DOWN,
            MOVE_LEFT,
            MOVE_RIGHT,
            ATTACK_UP,
            ATTACK_DOWN,
            ATTACK_LEFT,
            ATTACK_RIGHT,
            SPRINT,
            NONE

        }

        /// <summary>
        /// Fixed table of every key that can be bound. Its order defines the indices stored in the
        /// action fields below, so inserting or reordering entries silently changes every default
        /// binding.
        /// </summary>
        public Keys[] keyIds = new Keys[35];
        /// <summary>
        /// Display names in the same order as keyIds. Entry i must describe keyIds[i], because
        /// labels are looked up with the same index and ChangeControlKey finds an action by its
        /// label.
        /// </summary>
        public string[] keyLabels = new string[35];

   

        /// <summary>
        /// Default move bindings as indices into keyIds: 22 is W, 18 is S, 0 is A and 3 is D. Every
        /// action field must stay between 0 and 34, or the getters index past both tables.
        /// </summary>
        public int moveUp = 22;
        public int moveDown = 18;
        public int moveLeft = 0;
        public int moveRight = 3;

        /// <summary>
        /// Default attacks use indices 26 to 29, the four arrow keys.
        /// </summary>
        public int attackUp = 26;
        public int attackDown = 27;
        public int attackLeft = 28;
        public int attackRight = 29;

        /// <summary>
        /// Index 30 is Space.
        /// </summary>
        public int sprint = 30;


        /// <summary>
        /// Fills both tables in matching order. count ends at 35, exactly the array length, so
        /// adding a key means enlarging both arrays and extending both lists at the same position.
        /// </summary>
        public InputControlSettings()
        {
            //set keyIDs
            int count = 0;
            keyIds[count++] = Keys.A;
            keyIds[count++] = Keys.B;
            keyIds[count++] = Keys.C;
            keyIds[count++] = Keys.D;
            keyIds[count++] = Keys.E;
            keyIds[count++] = Keys.F;
            keyIds[count++] = Keys.G;
            keyIds[count++] = Keys.H;
            keyIds[count++] = Keys.I;
            keyIds[count++] = Keys.J;
            keyIds[count++] = Keys.K;
            keyIds[count++] = Keys.L;
            keyIds[count++] = Keys.M;
            keyIds[count++] = Keys.N;
            keyIds[count++] = Keys.O;
            keyIds[count++] = Keys.P;
            keyIds[count++] = Keys.Q;
            keyIds[count++] = Keys.R;
            keyIds[count++] = Keys.S;
            keyIds[count++] = Keys.T;
            keyIds[count++] = Keys.U;
            keyIds[count++] = Keys.V;
            keyIds[count++] = Keys.W;
            keyIds[count++] = Keys.X;
            keyIds[count++] = Keys.Y;
            keyIds[count++] = Keys.Z;
            keyIds[count++] = Keys.Up;
            keyIds[count++] = Keys.Down;
            keyIds[count++] = Keys.Left;
            keyIds[count++] = Keys.Right;
            keyIds[count++] = Keys.Space;
            keyIds[count++] = Keys.LeftShift;
            keyIds[count++] = Keys.RightShift;
            keyIds[count++] = Keys.LeftControl;
            keyIds[count++] = Keys.RightControl;


            //set key labels
            count = 0;

            keyLabels[count++] = "A";
            keyLabels[count++] = "B";
            keyLabels[count++] = "C";
            keyLabels[count++] = "D";
            keyLabels[count++] = "E";
            keyLabels[count++] = "F";
            keyLabels[count++] = "G";
            keyLabels[count++] = "H";
            keyLabels[count++] = "I";
            keyLabels[count++] = "J";
            keyLabels[count++] = "K";
            keyLabels[count++] = "L";
            keyLabels[count++] = "M";
            keyLabels[count++] = "N";
            keyLabels[count++] = "O";
            keyLabels[count++] = "P";
            keyLabels[count++] = "Q";
            keyLabels[count++] = "R";
            keyLabels[count++] = "S";
            keyLabels[count++] = "T";
            keyLabels[count++] = "U";
            keyLabels[count++] = "V";
            keyLabels[count++] = "W";
            keyLabels[count++] = "X";
            keyLabels[count++] = "Y";
            keyLabels[count++] = "Z";
            keyLabels[count++] = "Up Arrow";
            keyLabels[count++] = "Down Arrow";
            keyLabels[count++] = "Left Arrow";
            keyLabels[count++] = "Right Arrow";
            keyLabels[count++] = "Space";
            keyLabels[count++] = "Left Shift";
            keyLabels[count++] = "Right Shift";
            keyLabels[count++] = "Left Control";
            keyLabels[count++] = "Right Control";
        }

        /// <summary>
        /// Each label getter returns the display name of the key the action is bound to now. For
        /// example, it returns "A" for moveLeft at its default of 0.
        /// </summary>
        public string GetLeftLabel()
        {
            return keyLabels[moveLeft];
        }

        public string GetRightLabel()
        {
            return keyLabels[moveRight];
        }

        public string GetUpLabel()
        {
            return keyLabels[moveUp];
        }

        public string GetDownLabel()
        {
            return keyLabels[moveDown];
        }

        public string GetAttackLeftLabel()
        {
            return keyLabels[attackLeft];
        }

        public string GetAttackRightLabel()
        {
            return keyLabels[attackRight];
        }

        public string GetSprintLabel()
        {
            return keyLabels[sprint];
        }

        public string GetAttackUpLabel()
        {
            return keyLabels[attackUp];
        }

        public string GetAttackDownLabel()
        {
            return keyLabels[attackDown];
        }

        /// <summary>
        /// Each key getter returns the bound Keys value from keyIds. The pressed checks below pass
        /// this value to Input.
        /// </summary>
        public Keys GetLeftKey()
        {
            return keyIds[moveLeft];
        }

        public Keys GetRightKey()
        {
            return keyIds[moveRight];
        }

        public Keys GetUpKey()
        {
            return keyIds[moveUp];
        }

        public Keys GetDownKey()
        {
            return keyIds[moveDown];
        }

        public Keys GetSprintKey()
        {
            return keyIds[sprint];
        }

        public Keys GetAttackLeftKey()
        {
            return keyIds[attackLeft];
        }

        public Keys GetAttackRightKey()
        {
            return keyIds[attackRight];
        }

        public Keys GetAttackUpKey()
        {
            return keyIds[attackUp];
        }

        public Keys GetAttackDownKey()
        {
            return keyIds[attackDown];
        }

        /// <summary>
        /// Attack checks consult only the keyboard; no gamepad input maps to an attack here.
        /// </summary>
        public bool GetIsAttackLeftPressed()
        {
            if(Input.Keyboard.IsKeyDown(GetAttackLeftKey()))
            {
                return true;
            }

            return false;
        }

        public bool GetIsAttackRightPressed()
        {
            if (Input.Keyboard.IsKeyDown(GetAttackRightKey()))
            {
                return true;
            }

            return false;
        }

        public bool GetIsAttackUpPressed()
        {
            if (Input.Keyboard.IsKeyDown(GetAttackUpKey()))
            {
                return true;
            }

            return false;
        }

        public bool GetIsAttackDownPressed()
        {
            if (Input.Keyboard.IsKeyDown(GetAttackDownKey()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Left and right accept either the bound key or the gamepad d-pad, with no separate flag
        /// as up and down have.
        /// </summary>
        public bool GetIsLeftPressed()
        {
            if (Input.Keyboard.IsKeyDown(GetLeftKey()) ||
                Input.GamePad.IsButtonDown(Buttons.DPadLeft))
            {
                return true;
            }

            return false;
        }

        public bool GetIsRightPressed()
        {
            if (Input.Keyboard.IsKeyDown(GetRightKey()) ||
                Input.GamePad.IsButtonDown(Buttons.DPadRight))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Up and down add a third source on top of the key and the d-pad: Input.GamePadUpPressed
        /// here and GamePadDownPressed for down.
        /// </summary>
        public bool GetIsUpPressed()
        {
            if (Input.Keyboard.IsKeyDown(GetUpKey()) ||
                Input.GamePad.IsButtonDown(Buttons.DPadUp) ||
                Input.GamePadUpPressed == true)
            {
                return true;
            }

            return false;
        }

        public bool GetIsDownPressed()
        {
            if (Input.Keyboard.IsKeyDown(GetDownKey()) ||
                Input.GamePad.IsButtonDown(Buttons.DPadDown) ||
                Input.GamePadDownPressed == true)
            {
                return true;
            }

            return false;
        }

        public bool GetIsSprintPressed()
        {
            // Sprint counts the bound key first. Only while Input.IsGamePadConnected is true does
            // it also accept either trigger beyond 0.1, or either shoulder button held; trigger
            // values of 0.1 or less are ignored.
            if(Input.Keyboard.IsKeyDown( GetSprintKey()))
            {
                return true;
            }
            else if( (Input.IsGamePadConnected == true) &&
                ((Input.GamePad.Triggers.Left > 0.1f) || (Input.GamePad.Triggers.Right > 0.1f) || 
                (Input.GamePad.Buttons.LeftShoulder == Microsoft.Xna.Framework.Input.ButtonState.Pressed) || 
                (Input.GamePad.Buttons.RightShoulder == Microsoft.Xna.Framework.Input.ButtonState.Pressed)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The just-pressed attack checks pass the bound key to Input.KeyboardKeyJustPressed and,
        /// like the held checks, ignore the gamepad.
        /// </summary>
        public bool GetIsAttackLeftJustPressed()
        {
            if (Input.KeyboardKeyJustPressed(GetAttackLeftKey()))
            {
                return true;
            }

            return false;
        }

        public bool GetIsAttackRightJustPressed()
        {
            if (Input.KeyboardKeyJustPressed(GetAttackRightKey()))
            {
                return true;
            }

            return false;
        }

        public bool GetIsAttackUpJustPressed()
        {
            if (Input.KeyboardKeyJustPressed(GetAttackUpKey()))
            {
                return true;
            }

            return false;
        }

        public bool GetIsAttackDownJustPressed()
        {
            if (Input.KeyboardKeyJustPressed(GetAttackDownKey()))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// The just-pressed direction checks also accept the matching gamepad just-pressed flag
        /// from Input.
        /// </summary>
        public bool GetIsLeftJustPressed()
        {
            if (Input.KeyboardKeyJustPressed(GetLeftKey()) ||  
                Input.GamePadLeftJustPressed)
            {
                return true;
            }

            return false;
        }

        public bool GetIsRightJustPressed()
        {
            if (Input.KeyboardKeyJustPressed(GetRightKey()) || 
            Input.GamePadRightJustPressed)
            {
                return true;
            }

            return false;
        }

        public bool GetIsUpJustPressed()
        {
            if (Input.KeyboardKeyJustPressed(GetUpKey()) ||
                Input.GamePadUpJustPressed)
            {
                return true;
            }

            return false;
        }

        public bool GetIsDownJustPressed()
        {
            if (Input.KeyboardKeyJustPressed(GetDownKey()) ||
                Input.GamePadDownJustPressed)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Rebinds an action to newKey and returns the label of the new key, or null when nothing
        /// changed. The action is found by comparing controlToChange with the label of each
        /// action's current key, so callers pass the label currently shown, not an action name. If
        /// newKey is not in keyIds, the loop never matches and the method returns null.
        /// </summary>
        public string ChangeControlKey(Keys newKey, string controlToChange)
        {
            string retString = null;

            PlayerControls control = PlayerControls.NONE;

            // The bindings stay distinct, because the defaults are distinct and every rebind
            // swaps. So at most one branch of this chain can match, and the order matters only if
            // that ever stops holding.
            if (controlToChange == keyLabels[moveUp])
            {
                control = PlayerControls.MOVE_UP;
            }
            else if (controlToChange == keyLabels[moveDown])
            {
                control = PlayerControls.MOVE_DOWN;
            }
            else if (controlToChange == keyLabels[moveLeft])
            {
                control = PlayerControls.MOVE_LEFT;
            }
            else if (controlToChange == keyLabels[moveRight])
            {
                control = PlayerControls.MOVE_RIGHT;
            }
            else if (controlToChange == keyLabels[attackUp])
            {
                control = PlayerControls.ATTACK_UP;
            }
            else if (controlToChange == keyLabels[attackDown])
            {
                control = PlayerControls.ATTACK_DOWN;
            }
            else if (controlToChange == keyLabels[attackLeft])
            {
                control = PlayerControls.ATTACK_LEFT;
            }
            else if (controlToChange == keyLabels[attackRight])
            {
                control = PlayerControls.ATTACK_RIGHT;
            }
            else if (controlToChange == keyLabels[sprint])
            {
                control = PlayerControls.SPRINT;
            }


            // When no label matched, control stays NONE and the method returns null without
            // touching any binding.
            if (control != PlayerControls.NONE)
            {
                // Every entry in keyIds is distinct, so at most one index matches newKey. Example:
                // with moveUp at 22 (W) and newKey S (index 18), HandleSwappingControls(18, 22)
                // moves moveDown from 18 to 22. Then moveUp becomes 18 and the method returns "S".
                for (int i = 0; i < keyIds.Length; ++i)
                {
                    if (newKey == keyIds[i])
                    {
                        switch (control)
                        {
                            case PlayerControls.MOVE_UP:
                                // HandleSwappingControls must run before the field is assigned.
                                // Otherwise the action itself would already hold i and, depending
                                // on the check order, could be reset to its old index instead of
                                // the action that owned the key.
                                HandleSwappingControls(i, moveUp);
                                moveUp = i;
                                retString = keyLabels[moveUp];
                                break;
                            case PlayerControls.MOVE_DOWN:
                                HandleSwappingControls(i, moveDown);
                                moveDown = i;
                                retString = keyLabels[moveDown];
                                break;
                            case PlayerControls.MOVE_LEFT:
                                HandleSwappingControls(i, moveLeft);
                                moveLeft = i;
                                retString = keyLabels[moveLeft];
                                break;
                            case PlayerControls.MOVE_RIGHT:
                                HandleSwappingControls(i, moveRight);
                                moveRight = i;
                                retString = keyLabels[moveRight];
                                break;
                            case PlayerControls.ATTACK_UP:
                                HandleSwappingControls(i, attackUp);
                                attackUp = i;
                                retString = keyLabels[attackUp];
                                break;
                            case PlayerControls.ATTACK_DOWN:
                                HandleSwappingControls(i, attackDown);
                                attackDown = i;
                                retString = keyLabels[attackDown];
                                break;
                            case PlayerControls.ATTACK_LEFT:
                                HandleSwappingControls(i, attackLeft);
                                attackLeft = i;
                                retString = keyLabels[attackLeft];
                                break;
                            case PlayerControls.ATTACK_RIGHT:
                                HandleSwappingControls(i, attackRight);
                                attackRight = i;
                                retString = keyLabels[attackRight];
                                break;
                            case PlayerControls.SPRINT:
                                HandleSwappingControls(i, sprint);
                                sprint = i;
                                retString = keyLabels[sprint];
                                break;
                        }
                    }
                }
            }

            // retString stays null unless a switch case ran.
            return retString;
        }

        /// <summary>
        /// Gives the old index to whichever action already holds newKey, so binding a key that is
        /// in use swaps two actions. newKey and oldKey are indices into keyIds, not Keys values.
        /// Only the first match in this order is changed. When an action is rebound to the key it
        /// already has, the index found is written back unchanged.
        /// </summary>
        private void HandleSwappingControls(int newKey, int oldKey)
        {
            if (moveDown == newKey)
            {
                moveDown = oldKey;
            }
            else if (moveUp == newKey)
            {
                moveUp = oldKey;
            }
            else if (moveLeft == newKey)
            {
                moveLeft = oldKey;
            }
            else if (moveRight == newKey)
            {
                moveRight = oldKey;
            }
            else if (attackUp == newKey)
            {
                attackUp = oldKey;
            }
            else if (attackDown == newKey)
            {
                attackDown = oldKey;
            }
            else if (attackLeft == newKey)
            {
                attackLeft = oldKey;
            }
            else if (attackRight == newKey)
            {
                attackRight = oldKey;
            }
            else if (sprint == newKey)
            {
                sprint = oldKey;
            }
        }
    }
}
