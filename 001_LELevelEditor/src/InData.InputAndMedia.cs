/*
 * Lets callers poll Unity input (gamepad buttons, mouse buttons and position, named axes, screen
 * size) and drive a video player and an audio source held by myScript. The input methods read
 * Unity's Input state for the current frame, so they give a live answer only when called each
 * frame. Every media method goes through myScript and does nothing when it is null. Getters return
 * a fallback value (false, -1, 1 or 0) and log a message when the player component is absent. Most
 * audio setters first add an AudioSource to myScript's GameObject, so later getters and play calls
 * find it. playVideo and stopVideo also start and stop that same audio source, so the video and
 * audio run together.
 */
using MoonSharp.Interpreter;
using System;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

partial class InData
{
    /// <summary>
    /// Maps a gamepad number and a button number to a Unity KeyCode and returns Input.GetKey, which
    /// is true on every frame the button is held, not just the first. Gamepad 0 uses the
    /// JoystickButtonN codes, which Unity reads from any connected joystick; gamepads 1 to 8 use
    /// JoystickMButtonN for that one device. Only buttons 1 to 19 are mapped, so button 0, negative
    /// numbers or 20 and above fall through to false. For example, checkGamepad(3, 2) reads
    /// KeyCode.Joystick2Button3, and checkGamepad(3) reads JoystickButton3 on any pad.
    /// </summary>
    public bool checkGamepad(int button, int gamepad = 0)
    {
        // Gamepad 0, the default, is the "any joystick" case, so a press on any attached pad
        // counts.
        if (gamepad == 0)
        {
            // Button 0 has no branch here or in the other blocks, so a request for it returns
            // false even though Unity has a code for it.
            if (button == 1)
                return Input.GetKey(KeyCode.JoystickButton1);
            if (button == 2)
                return Input.GetKey(KeyCode.JoystickButton2);
            if (button == 3)
                return Input.GetKey(KeyCode.JoystickButton3);
            if (button == 4)
                return Input.GetKey(KeyCode.JoystickButton4);
            if (button == 5)
                return Input.GetKey(KeyCode.JoystickButton5);
            if (button == 6)
                return Input.GetKey(KeyCode.JoystickButton6);
            if (button == 7)
                return Input.GetKey(KeyCode.JoystickButton7);
            if (button == 8)
                return Input.GetKey(KeyCode.JoystickButton8);
            if (button == 9)
                return Input.GetKey(KeyCode.JoystickButton9);
            if (button == 10)
                return Input.GetKey(KeyCode.JoystickButton10);
            if (button == 11)
                return Input.GetKey(KeyCode.JoystickButton11);
            if (button == 12)
                return Input.GetKey(KeyCode.JoystickButton12);
            if (button == 13)
                return Input.GetKey(KeyCode.JoystickButton13);
            if (button == 14)
                return Input.GetKey(KeyCode.JoystickButton14);
            if (button == 15)
                return Input.GetKey(KeyCode.JoystickButton15);
            if (button == 16)
                return Input.GetKey(KeyCode.JoystickButton16);
            if (button == 17)
                return Input.GetKey(KeyCode.JoystickButton17);
            if (button == 18)
                return Input.GetKey(KeyCode.JoystickButton18);
            // After button 19 this block ends without a return, so an unmapped button reaches the
            // shared return false below without any log message.
            if (button == 19)
                return Input.GetKey(KeyCode.JoystickButton19);
        }
        else if (gamepad == 1)
        {
            // Gamepads 1 to 8 follow the same 1 to 19 pattern, but each one reads only its own
            // device's button codes. The blocks for gamepads 2 to 8 repeat this same layout.
            if (button == 1)
                return Input.GetKey(KeyCode.Joystick1Button1);
            if (button == 2)
                return Input.GetKey(KeyCode.Joystick1Button2);
            if (button == 3)
                return Input.GetKey(KeyCode.Joystick1Button3);
            if (button == 4)
                return Input.GetKey(KeyCode.Joystick1Button4);
            if (button == 5)
                return Input.GetKey(KeyCode.Joystick1Button5);
            if (button == 6)
                return Input.GetKey(KeyCode.Joystick1Button6);
            if (button == 7)
                return Input.GetKey(KeyCode.Joystick1Button7);
            if (button == 8)
                return Input.GetKey(KeyCode.Joystick1Button8);
            if (button == 9)
                return Input.GetKey(KeyCode.Joystick1Button9);
            if (button == 10)
                return Input.GetKey(KeyCode.Joystick1Button10);
            if (button == 11)
                return Input.GetKey(KeyCode.Joystick1Button11);
            if (button == 12)
                return Input.GetKey(KeyCode.Joystick1Button12);
            if (button == 13)
                return Input.GetKey(KeyCode.Joystick1Button13);
            if (button == 14)
                return Input.GetKey(KeyCode.Joystick1Button14);
            if (button == 15)
                return Input.GetKey(KeyCode.Joystick1Button15);
            if (button == 16)
                return Input.GetKey(KeyCode.Joystick1Button16);
            if (button == 17)
                return Input.GetKey(KeyCode.Joystick1Button17);
            if (button == 18)
                return Input.GetKey(KeyCode.Joystick1Button18);
            if (button == 19)
                return Input.GetKey(KeyCode.Joystick1Button19);
        }
        else if (gamepad == 2)
        {
            if (button == 1)
                return Input.GetKey(KeyCode.Joystick2Button1);
            if (button == 2)
                return Input.GetKey(KeyCode.Joystick2Button2);
            if (button == 3)
                return Input.GetKey(KeyCode.Joystick2Button3);
            if (button == 4)
                return Input.GetKey(KeyCode.Joystick2Button4);
            if (button == 5)
                return Input.GetKey(KeyCode.Joystick2Button5);
            if (button == 6)
                return Input.GetKey(KeyCode.Joystick2Button6);
            if (button == 7)
                return Input.GetKey(KeyCode.Joystick2Button7);
            if (button == 8)
                return Input.GetKey(KeyCode.Joystick2Button8);
            if (button == 9)
                return Input.GetKey(KeyCode.Joystick2Button9);
            if (button == 10)
                return Input.GetKey(KeyCode.Joystick2Button10);
            if (button == 11)
                return Input.GetKey(KeyCode.Joystick2Button11);
            if (button == 12)
                return Input.GetKey(KeyCode.Joystick2Button12);
            if (button == 13)
                return Input.GetKey(KeyCode.Joystick2Button13);
            if (button == 14)
                return Input.GetKey(KeyCode.Joystick2Button14);
            if (button == 15)
                return Input.GetKey(KeyCode.Joystick2Button15);
            if (button == 16)
                return Input.GetKey(KeyCode.Joystick2Button16);
            if (button == 17)
                return Input.GetKey(KeyCode.Joystick2Button17);
            if (button == 18)
                return Input.GetKey(KeyCode.Joystick2Button18);
            if (button == 19)
                return Input.GetKey(KeyCode.Joystick2Button19);
        }
        else if (gamepad == 3)
        {
            if (button == 1)
                return Input.GetKey(KeyCode.Joystick3Button1);
            if (button == 2)
                return Input.GetKey(KeyCode.Joystick3Button2);
            if (button == 3)
                return Input.GetKey(KeyCode.Joystick3Button3);
            if (button == 4)
                return Input.GetKey(KeyCode.Joystick3Button4);
            if (button == 5)
                return Input.GetKey(KeyCode.Joystick3Button5);
            if (button == 6)
                return Input.GetKey(KeyCode.Joystick3Button6);
            if (button == 7)
                return Input.GetKey(KeyCode.Joystick3Button7);
            if (button == 8)
                return Input.GetKey(KeyCode.Joystick3Button8);
            if (button == 9)
                return Input.GetKey(KeyCode.Joystick3Button9);
            if (button == 10)
                return Input.GetKey(KeyCode.Joystick3Button10);
            if (button == 11)
                return Input.GetKey(KeyCode.Joystick3Button11);
            if (button == 12)
                return Input.GetKey(KeyCode.Joystick3Button12);
            if (button == 13)
                return Input.GetKey(KeyCode.Joystick3Button13);
            if (button == 14)
                return Input.GetKey(KeyCode.Joystick3Button14);
            if (button == 15)
                return Input.GetKey(KeyCode.Joystick3Button15);
            if (button == 16)
                return Input.GetKey(KeyCode.Joystick3Button16);
            if (button == 17)
                return Input.GetKey(KeyCode.Joystick3Button17);
            if (button == 18)
                return Input.GetKey(KeyCode.Joystick3Button18);
            if (button == 19)
                return Input.GetKey(KeyCode.Joystick3Button19);
        }
        else if (gamepad == 4)
        {
            if (button == 1)
                return Input.GetKey(KeyCode.Joystick4Button1);
            if (button == 2)
                return Input.GetKey(KeyCode.Joystick4Button2);
            if (button == 3)
                return Input.GetKey(KeyCode.Joystick4Button3);
            if (button == 4)
                return Input.GetKey(KeyCode.Joystick4Button4);
            if (button == 5)
                return Input.GetKey(KeyCode.Joystick4Button5);
            if (button == 6)
                return Input.GetKey(KeyCode.Joystick4Button6);
            if (button == 7)
                return Input.GetKey(KeyCode.Joystick4Button7);
            if (button == 8)
                return Input.GetKey(KeyCode.Joystick4Button8);
            if (button == 9)
                return Input.GetKey(KeyCode.Joystick4Button9);
            if (button == 10)
                return Input.GetKey(KeyCode.Joystick4Button10);
            if (button == 11)
                return Input.GetKey(KeyCode.Joystick4Button11);
            if (button == 12)
                return Input.GetKey(KeyCode.Joystick4Button12);
            if (button == 13)
                return Input.GetKey(KeyCode.Joystick4Button13);
            if (button == 14)
                return Input.GetKey(KeyCode.Joystick4Button14);
            if (button == 15)
                return Input.GetKey(KeyCode.Joystick4Button15);
            if (button == 16)
                return Input.GetKey(KeyCode.Joystick4Button16);
            if (button == 17)
                return Input.GetKey(KeyCode.Joystick4Button17);
            if (button == 18)
                return Input.GetKey(KeyCode.Joystick4Button18);
            if (button == 19)
                return Input.GetKey(KeyCode.Joystick4Button19);
        }
        else if (gamepad == 5)
        {
            if (button == 1)
                return Input.GetKey(KeyCode.Joystick5Button1);
            if (button == 2)
                return Input.GetKey(KeyCode.Joystick5Button2);
            if (button == 3)
                return Input.GetKey(KeyCode.Joystick5Button3);
            if (button == 4)
                return Input.GetKey(KeyCode.Joystick5Button4);
            if (button == 5)
                return Input.GetKey(KeyCode.Joystick5Button5);
            if (button == 6)
                return Input.GetKey(KeyCode.Joystick5Button6);
            if (button == 7)
                return Input.GetKey(KeyCode.Joystick5Button7);
            if (button == 8)
                return Input.GetKey(KeyCode.Joystick5Button8);
            if (button == 9)
                return Input.GetKey(KeyCode.Joystick5Button9);
            if (button == 10)
                return Input.GetKey(KeyCode.Joystick5Button10);
            if (button == 11)
                return Input.GetKey(KeyCode.Joystick5Button11);
            if (button == 12)
                return Input.GetKey(KeyCode.Joystick5Button12);
            if (button == 13)
                return Input.GetKey(KeyCode.Joystick5Button13);
            if (button == 14)
                return Input.GetKey(KeyCode.Joystick5Button14);
            if (button == 15)
                return Input.GetKey(KeyCode.Joystick5Button15);
            if (button == 16)
                return Input.GetKey(KeyCode.Joystick5Button16);
            if (button == 17)
                return Input.GetKey(KeyCode.Joystick5Button17);
            if (button == 18)
                return Input.GetKey(KeyCode.Joystick5Button18);
            if (button == 19)
                return Input.GetKey(KeyCode.Joystick5Button19);
        }
        else if (gamepad == 6)
        {
            if (button == 1)
                return Input.GetKey(KeyCode.Joystick6Button1);
            if (button == 2)
                return Input.GetKey(KeyCode.Joystick6Button2);
            if (button == 3)
                return Input.GetKey(KeyCode.Joystick6Button3);
            if (button == 4)
                return Input.GetKey(KeyCode.Joystick6Button4);
            if (button == 5)
                return Input.GetKey(KeyCode.Joystick6Button5);
            if (button == 6)
                return Input.GetKey(KeyCode.Joystick6Button6);
            if (button == 7)
                return Input.GetKey(KeyCode.Joystick6Button7);
            if (button == 8)
                return Input.GetKey(KeyCode.Joystick6Button8);
            if (button == 9)
                return Input.GetKey(KeyCode.Joystick6Button9);
            if (button == 10)
                return Input.GetKey(KeyCode.Joystick6Button10);
            if (button == 11)
                return Input.GetKey(KeyCode.Joystick6Button11);
            if (button == 12)
                return Input.GetKey(KeyCode.Joystick6Button12);
            if (button == 13)
                return Input.GetKey(KeyCode.Joystick6Button13);
            if (button == 14)
                return Input.GetKey(KeyCode.Joystick6Button14);
            if (button == 15)
                return Input.GetKey(KeyCode.Joystick6Button15);
            if (button == 16)
                return Input.GetKey(KeyCode.Joystick6Button16);
            if (button == 17)
                return Input.GetKey(KeyCode.Joystick6Button17);
            if (button == 18)
                return Input.GetKey(KeyCode.Joystick6Button18);
            if (button == 19)
                return Input.GetKey(KeyCode.Joystick6Button19);
        }
        else if (gamepad == 7)
        {
            if (button == 1)
                return Input.GetKey(KeyCode.Joystick7Button1);
            if (button == 2)
                return Input.GetKey(KeyCode.Joystick7Button2);
            if (button == 3)
                return Input.GetKey(KeyCode.Joystick7Button3);
            if (button == 4)
                return Input.GetKey(KeyCode.Joystick7Button4);
            if (button == 5)
                return Input.GetKey(KeyCode.Joystick7Button5);
            if (button == 6)
                return Input.GetKey(KeyCode.Joystick7Button6);
            if (button == 7)
                return Input.GetKey(KeyCode.Joystick7Button7);
            if (button == 8)
                return Input.GetKey(KeyCode.Joystick7Button8);
            if (button == 9)
                return Input.GetKey(KeyCode.Joystick7Button9);
            if (button == 10)
                return Input.GetKey(KeyCode.Joystick7Button10);
            if (button == 11)
                return Input.GetKey(KeyCode.Joystick7Button11);
            if (button == 12)
                return Input.GetKey(KeyCode.Joystick7Button12);
            if (button == 13)
                return Input.GetKey(KeyCode.Joystick7Button13);
            if (button == 14)
                return Input.GetKey(KeyCode.Joystick7Button14);
            if (button == 15)
                return Input.GetKey(KeyCode.Joystick7Button15);
            if (button == 16)
                return Input.GetKey(KeyCode.Joystick7Button16);
            if (button == 17)
                return Input.GetKey(KeyCode.Joystick7Button17);
            if (button == 18)
                return Input.GetKey(KeyCode.Joystick7Button18);
            if (button == 19)
                return Input.GetKey(KeyCode.Joystick7Button19);
        }
        else if (gamepad == 8)
        {
            if (button == 1)
                return Input.GetKey(KeyCode.Joystick8Button1);
            if (button == 2)
                return Input.GetKey(KeyCode.Joystick8Button2);
            if (button == 3)
                return Input.GetKey(KeyCode.Joystick8Button3);
            if (button == 4)
                return Input.GetKey(KeyCode.Joystick8Button4);
            if (button == 5)
                return Input.GetKey(KeyCode.Joystick8Button5);
            if (button == 6)
                return Input.GetKey(KeyCode.Joystick8Button6);
            if (button == 7)
                return Input.GetKey(KeyCode.Joystick8Button7);
            if (button == 8)
                return Input.GetKey(KeyCode.Joystick8Button8);
            if (button == 9)
                return Input.GetKey(KeyCode.Joystick8Button9);
            if (button == 10)
                return Input.GetKey(KeyCode.Joystick8Button10);
            if (button == 11)
                return Input.GetKey(KeyCode.Joystick8Button11);
            if (button == 12)
                return Input.GetKey(KeyCode.Joystick8Button12);
            if (button == 13)
                return Input.GetKey(KeyCode.Joystick8Button13);
            if (button == 14)
                return Input.GetKey(KeyCode.Joystick8Button14);
            if (button == 15)
                return Input.GetKey(KeyCode.Joystick8Button15);
            if (button == 16)
                return Input.GetKey(KeyCode.Joystick8Button16);
            if (button == 17)
                return Input.GetKey(KeyCode.Joystick8Button17);
            if (button == 18)
                return Input.GetKey(KeyCode.Joystick8Button18);
            if (button == 19)
                return Input.GetKey(KeyCode.Joystick8Button19);
        }
        else
        {
            // Only an out-of-range gamepad number, such as 9 or -1, is logged. An out-of-range
            // button on a valid gamepad returns false silently.
            debugLog("Unknown joystick number specified!");
        }

        // Shared fallback for an unknown gamepad, an unmapped button number, or a button that is
        // not held.
        return false;
    }

    /// <summary>
    /// Writes the flag on LevelHandler that gamepadTriggerClicks reads back. It is not tied to any
    /// particular myScript, so it has no per-object state.
    /// </summary>
    public void setGamepadTriggerClicks(bool _tf)
    {
        LevelHandler.enableTriggerClick = _tf;
    }

    public bool gamepadTriggerClicks()
    {
        return LevelHandler.enableTriggerClick;
    }

    /// <summary>
    /// Passes the number straight to Input.GetMouseButton, where Unity uses 0 for left, 1 for right
    /// and 2 for middle. The result is true on every frame the button is held.
    /// </summary>
    public bool checkMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    /// <summary>
    /// Reads a named axis from Unity's Input Manager and zeroes small values. Unity throws if the
    /// axis name is not configured. The value is not rescaled, so the output jumps straight from 0
    /// to the deadzone size. For example, with deadzone 0.1, a reading of -0.08 becomes 0 and 0.5
    /// stays 0.5.
    /// </summary>
    public float checkAxis(String axis, float deadzone = 0.0f)
    {
        float value = Input.GetAxis(axis);

        // Mathf.Abs applies the deadzone to both directions of the axis. The default deadzone of 0
        // never zeroes anything, because no absolute value is below 0.
        if (Mathf.Abs(value) < deadzone)
            value = 0.0f;            

        return value;
    }

    /// <summary>
    /// Formats the pixel position, measured from the bottom-left of the window, as "x,y" by string
    /// concatenation. For example, a cursor at (120, 45.5) gives "120,45.5".
    /// </summary>
    public String checkMousePos()
    {
        return "" + Input.mousePosition.x + "," + Input.mousePosition.y;
    }

    /// <summary>
    /// Treats the window as a closed rectangle from 0 to Screen.width and 0 to Screen.height. A
    /// cursor exactly on the right or top edge still counts as on screen, and anything past either
    /// edge or below zero does not.
    /// </summary>
    public bool mouseOnScreen()
    {
        if (Input.mousePosition.x < 0 || Input.mousePosition.x > Screen.width)
            return false;
        if (Input.mousePosition.y < 0 || Input.mousePosition.y > Screen.height)
            return false;
        return true;
    }

    /// <summary>
    /// Current window width in pixels, the same bound mouseOnScreen checks x against.
    /// </summary>
    public int getScreenWidth()
    {
        return Screen.width;
    }

    /// <summary>
    /// Current window height in pixels, the same bound mouseOnScreen checks y against.
    /// </summary>
    public int getScreenHeight()
    {
        return Screen.height;
    }

    /// <summary>
    /// Starts the video and the audio source on their own terms, so either one can play without the
    /// other. Only a missing video player is logged. A missing audio source is skipped silently,
    /// and a null myScript skips everything.
    /// </summary>
    public void playVideo()
    {
        if (myScript != null && myScript.m_Video != null)
            myScript.m_Video.Play();
        if (myScript != null && myScript.m_AudioSource != null)
            myScript.m_AudioSource.Play();
        if (myScript != null && myScript.m_Video == null)
        {
            debugLog("No video player attached!");
        }
    }

    /// <summary>
    /// Mirrors playVideo: it stops both the video and the audio source, and logs only when the
    /// video player is missing.
    /// </summary>
    public void stopVideo()
    {
        if (myScript != null && myScript.m_Video != null)
            myScript.m_Video.Stop();
        if (myScript != null && myScript.m_AudioSource != null)
            myScript.m_AudioSource.Stop();
        if (myScript != null && myScript.m_Video == null)
        {
            debugLog("No video player attached!");
        }
    }

    /// <summary>
    /// Sets looping on the video only. The audio source's looping is separate and is set with
    /// loopAudio.
    /// </summary>
    public void loopVideo(bool _tf)
    {
        if (myScript != null && myScript.m_Video != null)
        {
            myScript.m_Video.isLooping = _tf;
        }
        if (myScript != null && myScript.m_Video == null)
        {
            debugLog("No video player attached!");
        }
    }

    /// <summary>
    /// The false fallback for a missing player or a null myScript cannot be told apart from a video
    /// that is merely stopped.
    /// </summary>
    public bool videoPlaying()
    {
        if (myScript != null && myScript.m_Video != null)
        {
            return myScript.m_Video.isPlaying;
        }
        if (myScript != null && myScript.m_Video == null)
        {
            debugLog("No video player attached!");
        }
        return false;
    }

    /// <summary>
    /// As with videoPlaying, false means either "not looping" or "no video player".
    /// </summary>
    public bool videoLooping()
    {
        if (myScript != null && myScript.m_Video != null)
        {
            return myScript.m_Video.isLooping;
        }
        if (myScript != null && myScript.m_Video == null)
        {
            debugLog("No video player attached!");
        }
        return false;
    }

    /// <summary>
    /// Hands the asset name to myScript.ReplaceVideoWithAsset. Nothing is logged here when myScript
    /// is null.
    /// </summary>
    public void loadVideo(String name)
    {
        if (myScript != null)
        {
            myScript.ReplaceVideoWithAsset(name);
        }
    }

    /// <summary>
    /// Unlike the audio setters below, play does not create an AudioSource. A missing one is only
    /// logged, so a caller must set a property or load audio first.
    /// </summary>
    public void playAudio()
    {
        if (myScript != null && myScript.m_AudioSource != null)
            myScript.m_AudioSource.Play();
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
    }

    /// <summary>
    /// Stops only the audio source, leaving any video playing. Like playAudio, it logs a missing
    /// source rather than creating one.
    /// </summary>
    public void stopAudio()
    {
        if (myScript != null && myScript.m_AudioSource != null)
            myScript.m_AudioSource.Stop();
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
    }

    /// <summary>
    /// Lazily adds an AudioSource to myScript's GameObject and stores it in m_AudioSource. The
    /// later setters use the same pattern, so any of them makes the source exist for later play and
    /// get calls. The second null check keeps the assignment from running if AddComponent gave
    /// nothing back.
    /// </summary>
    public void loopAudio(bool _tf)
    {
        if (myScript != null)
        {
            if(myScript.m_AudioSource == null)
            {
                myScript.m_AudioSource = myScript.gameObject.AddComponent<AudioSource>();
            }
            if(myScript.m_AudioSource != null)
            {
                myScript.m_AudioSource.loop = _tf;
            }            
        }
    }

    /// <summary>
    /// Creates the source if needed, then sets its volume. Unity's AudioSource volume runs from 0
    /// (silent) to 1 (full).
    /// </summary>
    public void setAudioVol(float volume)
    {
        if (myScript != null)
        {
            if (myScript.m_AudioSource == null)
            {
                myScript.m_AudioSource = myScript.gameObject.AddComponent<AudioSource>();
            }
            if (myScript.m_AudioSource != null)
            {
                myScript.m_AudioSource.volume = volume;
            }            
        }
    }

    /// <summary>
    /// The -1 fallback lies outside the 0 to 1 volume range, so a caller can tell "no audio source"
    /// apart from a real volume of 0.
    /// </summary>
    public float getAudioVol()
    {
        if (myScript != null && myScript.m_AudioSource != null)
            return myScript.m_AudioSource.volume;
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
        return -1;
    }

    /// <summary>
    /// Sets the distance inside which the sound stays at full volume. It affects playback only when
    /// spatialBlend is above 0, that is, when the source is at least partly 3D.
    /// </summary>
    public void setAudioMinDist(float distance)
    {
        if (myScript != null)
        {
            if (myScript.m_AudioSource == null)
            {
                myScript.m_AudioSource = myScript.gameObject.AddComponent<AudioSource>();
            }
            if (myScript.m_AudioSource != null)
            {
                myScript.m_AudioSource.minDistance = distance;
            }            
        }
    }

    /// <summary>
    /// Returns -1, which is never a valid distance, when there is no audio source to read.
    /// </summary>
    public float audioMinDist()
    {
        if (myScript != null && myScript.m_AudioSource != null)
            return myScript.m_AudioSource.minDistance;
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
        return -1;
    }

    /// <summary>
    /// Sets the distance beyond which the sound stops getting quieter. Like the minimum distance,
    /// it matters only for a 3D-blended source.
    /// </summary>
    public void setAudioMaxDist(float distance)
    {
        if (myScript != null)
        {
            if (myScript.m_AudioSource == null)
            {
                myScript.m_AudioSource = myScript.gameObject.AddComponent<AudioSource>();
            }
            if (myScript.m_AudioSource != null)
            {
                myScript.m_AudioSource.maxDistance = distance;
            }            
        }
    }

    /// <summary>
    /// Uses the same -1 fallback as audioMinDist when no audio source exists.
    /// </summary>
    public float audioMaxDist()
    {
        if (myScript != null && myScript.m_AudioSource != null)
            return myScript.m_AudioSource.maxDistance;
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
        return -1;
    }

    /// <summary>
    /// The false fallback for a missing source looks the same as a source that simply is not
    /// playing.
    /// </summary>
    public bool audioPlaying()
    {
        if (myScript != null && myScript.m_AudioSource != null)
        {
            return myScript.m_AudioSource.isPlaying;
        }
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
        return false;
    }

    /// <summary>
    /// As with audioPlaying, false covers both "not looping" and "no audio source".
    /// </summary>
    public bool audioLooping()
    {
        if (myScript != null && myScript.m_AudioSource != null)
        {
            return myScript.m_AudioSource.loop;
        }
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
        return false;
    }

    /// <summary>
    /// Passes the asset name and the playAtStart flag, false by default, on to
    /// myScript.ReplaceAudioWithAsset. Nothing happens when myScript is null.
    /// </summary>
    public void loadAudio(String name, bool playAtStart = false)
    {
        if (myScript != null)
        {
            myScript.ReplaceAudioWithAsset(name, playAtStart);
        }
    }

    /// <summary>
    /// Creates the source if needed, then sets its pitch. In Unity, 1 is normal speed, 2 plays at
    /// double speed and an octave higher, and negative values play backwards.
    /// </summary>
    public void setAudioPitch(float value)
    {
        if (myScript != null)
        {
            if (myScript.m_AudioSource == null)
            {
                myScript.m_AudioSource = myScript.gameObject.AddComponent<AudioSource>();
            }
            if (myScript.m_AudioSource != null)
            {
                myScript.m_AudioSource.pitch = value;
            }
        }
    }

    /// <summary>
    /// Unlike the other audio getters, this one falls back to 1, Unity's default pitch. A missing
    /// source therefore reads as normal speed rather than as an error value.
    /// </summary>
    public float getAudioPitch()
    {
        if (myScript != null && myScript.m_AudioSource != null)
        {
            return myScript.m_AudioSource.pitch;
        }
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
        return 1;
    }

    /// <summary>
    /// Creates the source if needed, then sets its pan. Unity's panStereo runs from -1 (full left)
    /// through 0 (centre) to 1 (full right).
    /// </summary>
    public void setStereoPan(float value)
    {
        if (myScript != null)
        {
            if (myScript.m_AudioSource == null)
            {
                myScript.m_AudioSource = myScript.gameObject.AddComponent<AudioSource>();
            }
            if (myScript.m_AudioSource != null)
            {
                myScript.m_AudioSource.panStereo = value;
            }
        }
    }

    /// <summary>
    /// Falls back to 0, the centred pan, so a missing source reads the same as an unpanned one
    /// apart from the log message.
    /// </summary>
    public float getStereoPan()
    {
        if (myScript != null && myScript.m_AudioSource != null)
        {
            return myScript.m_AudioSource.panStereo;
        }
        if (myScript != null && myScript.m_AudioSource == null)
        {
            debugLog("No audio player attached!");
        }
        return 0;
    }

    /// <summary>
    /// Creates the source if needed, then sets how 3D the sound is, from 0 (plain 2D, ignoring
    /// position) to 1 (fully 3D). Values in between mix the two, and only the 3D part uses the min
    /// and max distances set above.
    /// </summary>
    public void setSpatialBlend(float value)
    {
        if (myScript != null)
        {
            if (myScript.m_AudioSource == null)
            {
                myScript.m_AudioSource = myScript.gameObject.AddComponent<AudioSource>();
            }
            if (myScript.m_AudioSource != null)
            {
                myScript.m_AudioSource.spatialBlend = value;
            }
        }
    }
}
