/*
 * Exposes VR hand, controller and 3D-text operations as public methods on InData, most taking or
 * returning comma-separated strings. Hand names resolve by substring to tagged hand objects, and
 * LevelHandler.flipVRHands decides which physical hand the "m" and "s" names mean. Controller
 * reads go through OVRInput and return false, zero or an empty string unless LevelHandler.WasVR is
 * set. Grab state lives on the current RunLUA as a hand code: 0 for none, 1 for left, 2 for right.
 * The 3D-text methods act on the script's own text when index is negative, or on an entry of
 * storedObjs otherwise.
 */
using MoonSharp.Interpreter;
using UnityEngine;

partial class InData {

  public void parentToHand(string hand, string offset = "", string angle = ""){
    GameObject _go = null;
    // Letters are tested in the order m, s, l, r, so the first match wins. "left" has no m or s
    // and reaches the l branch, but any name holding an m goes to the m branch even if it also
    // holds an l or r.
    if(hand.ToLower().Contains("m")){
      // With flipVRHands set, m and s swap sides: m maps to the left tag and s to the right.
      // Unflipped, m is right and s is left. The l and r branches never flip.
      if(LevelHandler.flipVRHands){
        _go = GameObject.FindWithTag("VR_Hand_Left");
      }else{
        _go = GameObject.FindWithTag("VR_Hand_Right");
      }
    }else if(hand.ToLower().Contains("s")){
      if(!LevelHandler.flipVRHands){
        _go = GameObject.FindWithTag("VR_Hand_Left");
      }else{
        _go = GameObject.FindWithTag("VR_Hand_Right");
      }
    }else if(hand.ToLower().Contains("l")){
      _go = GameObject.FindWithTag("VR_Hand_Left");
    }else if(hand.ToLower().Contains("r")){
      _go = GameObject.FindWithTag("VR_Hand_Right");
    }
    else{
      debugLog("Hand not found: " + hand);
    }

    // Setting transform.parent keeps the world position, so with an empty offset the object stays
    // where it was and is only attached.
    if(_go != null && myScript != null){
      myScript.transform.parent = _go.transform;
      // A non-empty offset with fewer than three comma parts leaves x, y and z at 0, which snaps
      // the object to the hand's origin. Parts past the third are ignored, and a part that fails
      // to parse becomes 0. For example, "0,0.1" gives (0,0,0).
      if(offset != ""){
        float x = 0;
        float y = 0;
        float z = 0;
        string[] vals = offset.Split(',');
        if(vals.Length > 2){
          float.TryParse(vals[0], out x);
          float.TryParse(vals[1], out y);
          float.TryParse(vals[2], out z);
        }
        myScript.transform.localPosition = new Vector3(x,y,z);
      }

      // Parsed the same way as offset. An angle such as "90,,0" gives (90,0,0) because the empty
      // part fails to parse.
      if(angle != ""){
        float x = 0;
        float y = 0;
        float z = 0;
        string[] vals = angle.Split(',');
        if(vals.Length > 2){
          float.TryParse(vals[0], out x);
          float.TryParse(vals[1], out y);
          float.TryParse(vals[2], out z);
        }
        myScript.transform.localEulerAngles = new Vector3(x,y,z);
      }
    }
  }

  /// <summary>
  /// Uses the same hand resolution as parentToHand and returns the hand's world position as
  /// "x,y,z". It returns an empty string when no tagged hand exists or the name matches no letter.
  /// </summary>
  public string getHandPos(string hand){
    GameObject _go = null;
    string ret = "";
    if(hand.ToLower().Contains("m")){
      if(LevelHandler.flipVRHands){
        _go = GameObject.FindWithTag("VR_Hand_Left");
      }else{
        _go = GameObject.FindWithTag("VR_Hand_Right");
      }
    }else if(hand.ToLower().Contains("s")){
      if(!LevelHandler.flipVRHands){
        _go = GameObject.FindWithTag("VR_Hand_Left");
      }else{
        _go = GameObject.FindWithTag("VR_Hand_Right");
      }
    }else if(hand.ToLower().Contains("l")){
      _go = GameObject.FindWithTag("VR_Hand_Left");
    }else if(hand.ToLower().Contains("r")){
      _go = GameObject.FindWithTag("VR_Hand_Right");
    }
    else{
      debugLog("Hand not found: " + hand);
    }
    if(_go != null){
      ret = _go.transform.position.x + "," + _go.transform.position.y + "," + _go.transform.position.z;
    }

    return ret;
  }

  /// <summary>
  /// Unlike getHandPos, this returns local Euler angles, so the values are relative to the hand's
  /// parent.
  /// </summary>
  public string getHandEuler(string hand){
    GameObject _go = null;
    string ret = "";
    if(hand.ToLower().Contains("m")){
      if(LevelHandler.flipVRHands){
        _go = GameObject.FindWithTag("VR_Hand_Left");
      }else{
        _go = GameObject.FindWithTag("VR_Hand_Right");
      }
    }else if(hand.ToLower().Contains("s")){
      if(!LevelHandler.flipVRHands){
        _go = GameObject.FindWithTag("VR_Hand_Left");
      }else{
        _go = GameObject.FindWithTag("VR_Hand_Right");
      }
    }else if(hand.ToLower().Contains("l")){
      _go = GameObject.FindWithTag("VR_Hand_Left");
    }else if(hand.ToLower().Contains("r")){
      _go = GameObject.FindWithTag("VR_Hand_Right");
    }
    else{
      debugLog("Hand not found: " + hand);
    }
    if(_go != null){
      ret = _go.transform.localEulerAngles.x + "," + _go.transform.localEulerAngles.y + "," + _go.transform.localEulerAngles.z;
    }

    return ret;
  }
  //******************************************************************************
  //BUTTONS AND ANALOGS FOR OVR
  //******************************************************************************

  public bool buttonVR(string button){
    // Outside VR every name returns false. Named buttons must match exactly after lowercasing,
    // while the thumbstick names only need to be contained. For example, "primarythumbstick"
    // selects PrimaryThumbstick.
    if(LevelHandler.WasVR){
      OVRInput.Button buttonCode = OVRInput.Button.Any;
      
      if(button.ToLower() == "start"){
        buttonCode = OVRInput.Button.Start;
      }else if(button.ToLower() == "one"){
        buttonCode = OVRInput.Button.One;
      }else if(button.ToLower() == "two"){
        buttonCode = OVRInput.Button.Two;
      }else if(button.ToLower() == "three"){
        buttonCode = OVRInput.Button.Three;
      }else if(button.ToLower() == "four"){
        buttonCode = OVRInput.Button.Four;
      }else if(button.ToLower().Contains("primarythumb")){
        buttonCode = OVRInput.Button.PrimaryThumbstick;
      }else if(button.ToLower().Contains("secondarythumb")){
        buttonCode = OVRInput.Button.SecondaryThumbstick;
      }else if(button.ToLower() == "touchl"){
        return OVRInput.GetDown(OVRInput.Touch.PrimaryThumbRest);
      }else if(button.ToLower() == "touchr"){
        return OVRInput.GetDown(OVRInput.Touch.SecondaryThumbRest);
      }else{
        // An unknown name queries Button.Any, so it reports true when any button goes down this
        // frame.
        return OVRInput.GetDown(buttonCode);
      }      

      // Reached only by the named-button branches above. GetDown is true only on the frame the
      // press begins, not while the button is held.
      return OVRInput.GetDown(buttonCode);
    }
    return false;
  }

  public float triggerVR(string hand, string type, float deadzone = 0.0f){
    if(LevelHandler.WasVR){
      float _amt = 0.0f;
      // Only "r" is tested here, and flipVRHands is ignored. Any name without an r, such as
      // "main", reads the primary (left) controller. The type string picks the index trigger when
      // it holds "trig" and the hand trigger otherwise.
      if(hand.ToLower().Contains("r")){
        if(type.ToLower().Contains("trig")){
          _amt = OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger);
        }else{
          _amt = OVRInput.Get(OVRInput.Axis1D.SecondaryHandTrigger);
        }
      }else{
        if(type.ToLower().Contains("trig")){
          _amt = OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger);
        }else{
          _amt = OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger);
        }
      }
      // The deadzone only zeroes small readings and does not rescale the others. With a deadzone
      // of 0.1, a reading of 0.05 gives 0 and 0.3 stays 0.3.
      if(Mathf.Abs(_amt) < deadzone){
        _amt = 0.0f;
      }
      return _amt;
    }
    return 0.0f;
  }
  /// <summary>
  /// The letter order here is m, s, r, l, so r is tested before l, unlike the hand lookups above.
  /// Unflipped, m reads the secondary stick and s the primary. Outside VR the result is an empty
  /// string. Inside VR an unmatched name logs a message and returns "0,0".
  /// </summary>
  public string thumbstickVR(string hand, float deadzone = 0.0f){
    string ret = "";
    Vector2 _thumb = new Vector2(0.0f, 0.0f);
    if(LevelHandler.WasVR){
      if(hand.ToLower().Contains("m")){
        if(!LevelHandler.flipVRHands){
          _thumb = OVRInput.Get(OVRInput.Axis2D.SecondaryThumbstick);
        }else{
          _thumb = OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick);
        }
      }
      else if(hand.ToLower().Contains("s")){
        if(LevelHandler.flipVRHands){
          _thumb = OVRInput.Get(OVRInput.Axis2D.SecondaryThumbstick);
        }else{
          _thumb = OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick);
        }
      }
      else if(hand.ToLower().Contains("r")){
        _thumb = OVRInput.Get(OVRInput.Axis2D.SecondaryThumbstick);
      }
      else if(hand.ToLower().Contains("l")){
        _thumb = OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick);
      }
      else{
        debugLog("Thumbstick not found: " + hand);
      }
      // Each axis is zeroed on its own. With a deadzone of 0.1, a stick at (0.05, 0.8) gives
      // "0,0.8".
      if(Mathf.Abs(_thumb.x) < deadzone){
        _thumb.x = 0.0f;
      }
      if(Mathf.Abs(_thumb.y) < deadzone){
        _thumb.y = 0.0f;
      }
      ret = ret + _thumb.x.ToString() + "," + _thumb.y.ToString();
    }
    return ret;
  }

  public void setHandColliderOn(string hand, bool _tf){
    // Outside VR this does nothing. It changes the first Collider that GetComponent returns on the
    // resolved hand, and a hand without a collider is left alone.
    if(LevelHandler.WasVR){
      if(hand.ToLower().Contains("m")){
        if(LevelHandler.flipVRHands){
          GameObject _hand = GameObject.FindWithTag("VR_Hand_Left");
          if(_hand != null){
            Collider col = _hand.GetComponent<Collider>();
            if(col != null){
              col.enabled = _tf;
            }
          }
        }else{
          GameObject _hand = GameObject.FindWithTag("VR_Hand_Right");
          if(_hand != null){
            Collider col = _hand.GetComponent<Collider>();
            if(col != null){
              col.enabled = _tf;
            }
          }
        }
      }else if(hand.ToLower().Contains("s")){
        if(!LevelHandler.flipVRHands){
          GameObject _hand = GameObject.FindWithTag("VR_Hand_Left");
          if(_hand != null){
            Collider col = _hand.GetComponent<Collider>();
            if(col != null){
              col.enabled = _tf;
            }
          }
        }else{
          GameObject _hand = GameObject.FindWithTag("VR_Hand_Right");
          if(_hand != null){
            Collider col = _hand.GetComponent<Collider>();
            if(col != null){
              col.enabled = _tf;
            }
          }
        }
      }else if(hand.ToLower().Contains("l")){
        GameObject _hand = GameObject.FindWithTag("VR_Hand_Left");
        if(_hand != null){
          Collider col = _hand.GetComponent<Collider>();
          if(col != null){
            col.enabled = _tf;
          }
        }
      }else if(hand.ToLower().Contains("r")){
        GameObject _hand = GameObject.FindWithTag("VR_Hand_Right");
        if(_hand != null){
          Collider col = _hand.GetComponent<Collider>();
          if(col != null){
            col.enabled = _tf;
          }
        }
      }
      else{
        debugLog("Hand not found: " + hand);
      }
    }
  }

  public bool handColliderOn(string hand){
    // Returns true only in VR when the resolved hand exists, has a Collider and that collider is
    // enabled. Every other path falls through to false.
    if(LevelHandler.WasVR){
      if(hand.ToLower().Contains("m")){
        if(LevelHandler.flipVRHands){
          GameObject _hand = GameObject.FindWithTag("VR_Hand_Left");
          if(_hand != null){
            Collider col = _hand.GetComponent<Collider>();
            if(col != null){
              if(col.enabled){
                return true;
              }
            }
          }
        }else{
          GameObject _hand = GameObject.FindWithTag("VR_Hand_Right");
          if(_hand != null){
            Collider col = _hand.GetComponent<Collider>();
            if(col != null){
              if(col.enabled){
                return true;
              }
            }
          }
        }
      }else if(hand.ToLower().Contains("s")){
        if(!LevelHandler.flipVRHands){
          GameObject _hand = GameObject.FindWithTag("VR_Hand_Left");
          if(_hand != null){
            Collider col = _hand.GetComponent<Collider>();
            if(col != null){
              if(col.enabled){
                return true;
              }
            }
          }
        }else{
          GameObject _hand = GameObject.FindWithTag("VR_Hand_Right");
          if(_hand != null){
            Collider col = _hand.GetComponent<Collider>();
            if(col != null){
              if(col.enabled){
                return true;
              }
            }
          }
        }
      }else if(hand.ToLower().Contains("l")){
        GameObject _hand = GameObject.FindWithTag("VR_Hand_Left");
        if(_hand != null){
          Collider col = _hand.GetComponent<Collider>();
          if(col != null){
            if(col.enabled){
              return true;
            }
          }
        }
      }else if(hand.ToLower().Contains("r")){
        GameObject _hand = GameObject.FindWithTag("VR_Hand_Right");
        if(_hand != null){
          Collider col = _hand.GetComponent<Collider>();
          if(col != null){
            if(col.enabled){
              return true;
            }
          }
        }
      }
      else{
        debugLog("Hand not found: " + hand);
      }
    }
    return false;
  }

  /// <summary>
  /// These visibility flags are static on LevelHandler, so a change made from any script affects
  /// all of them.
  /// </summary>
  public void setHandsVisible(bool _tf){
    LevelHandler.showVRHands = _tf;
  }
  public bool getHandsVisible(){
    return LevelHandler.showVRHands;
  }

  public void setBodyVisible(bool _tf){
    LevelHandler.showVRBody = _tf;
  }
  public bool getBodyVisible(){
    return LevelHandler.showVRBody;
  }
  //VR GRAB FUNCTIONS
  public void setGrabbable(bool _tf){
    if(myScript != null){
      myScript.m_VRGrab = _tf;
    }
  }

  public bool isGrabbable(){
    if(myScript != null){
      return myScript.m_VRGrab;
    }
    return false;
  }

  /// <summary>
  /// Hand codes are 1 for left and 2 for right, and isGrabbed treats 0 as not held. False lets go
  /// (code 0), whatever the hand.
  /// </summary>
  public void setGrabbed(string hand, bool _tf){
    // On a non-grabbable object the call changes nothing, even a release. A true value with an
    // unmatched hand name leaves the previous hand code in place.
    if(myScript != null && myScript.m_VRGrab){
      if(!_tf){
        myScript.m_VRHand = 0;
      }else if(hand.ToLower().Contains("m")){
        if(LevelHandler.flipVRHands){
          myScript.m_VRHand = 1;
        }else{
          myScript.m_VRHand = 2;
        }
      }else if(hand.ToLower().Contains("s")){
        if(!LevelHandler.flipVRHands){
          myScript.m_VRHand = 1;
        }else{
          myScript.m_VRHand = 2;
        }
      }else if(hand.ToLower().Contains("l")){
          myScript.m_VRHand = 1;
      }else if(hand.ToLower().Contains("r")){
          myScript.m_VRHand = 2;
      }
      else{
        debugLog("Hand not found: " + hand);
      }
    }
  }

  /// <summary>
  /// Any positive code counts as held. Without a script the result is false.
  /// </summary>
  public bool isGrabbed(){
    if(myScript != null){
      if(myScript.m_VRHand > 0){
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Returns the raw code from setGrabbed. It returns 0 when there is no script.
  /// </summary>
  public int grabHand(){
    if(myScript != null){
      return myScript.m_VRHand;
    }
    return 0;
  }

  public void enableDefaultVRGrab(bool _tf){
    LevelHandler.defaultVRGrab = _tf;
  }
  public bool getDefaultVRGrab(){
    return LevelHandler.defaultVRGrab;
  }
  //HAND FLIPPING FOR LEFT HANDED VR USERS!!!
  public void setVRLeftHanded(bool _tf){
    // The static flag is stored even outside VR, and every later hand lookup in this class reads
    // it. In VR it is also pushed to the player controller so the rig itself swaps hands.
    LevelHandler.flipVRHands = _tf;
    if(LevelHandler.WasVR){
      OVRPlayerController player = GameObject.FindObjectOfType<OVRPlayerController>();
      if(player != null){
        player.flipHands = _tf;
      }
    }
  }
  public bool getVRLeftHanded(){
    return LevelHandler.flipVRHands;
  }

  //FIXING TURNING
  public void snapTurnVR(){
    // The LevelHandler flags are written even outside VR. The player controller is updated only
    // when one exists in a VR session.
    LevelHandler.rotateVR = true;
    LevelHandler.snapVR = true;
    if(LevelHandler.WasVR){
      OVRPlayerController player = GameObject.FindObjectOfType<OVRPlayerController>();
      if(player != null){
        player.EnableRotation = true;
        player.SnapRotation = true;
      }
    }
  }
  public void smoothTurnVR(){
    LevelHandler.rotateVR = true;
    LevelHandler.snapVR = false;
    if(LevelHandler.WasVR){
      OVRPlayerController player = GameObject.FindObjectOfType<OVRPlayerController>();
      if(player != null){
        player.EnableRotation = true;
        player.SnapRotation = false;
      }
    }
  }
  public void noTurnVR(){
    // snapVR keeps its previous value, so only rotateVR shows that turning is off.
    LevelHandler.rotateVR = false;
    if(LevelHandler.WasVR){
      OVRPlayerController player = GameObject.FindObjectOfType<OVRPlayerController>();
      if(player != null){
        player.EnableRotation = false;
      }
    }
  }
  //OTHER VR STUFF
  public void floatingText(string text, string position = "", int type = 2){
    float x = 0;
    float y = 0;
    float z = 0;
    // The default empty position splits into a single part and falls back to this object's world
    // position. Without a script, the text appears at (0,0,0).
    string[] vals = position.Split(',');
    if(vals.Length > 2){
      float.TryParse(vals[0], out x);
      float.TryParse(vals[1], out y);
      float.TryParse(vals[2], out z);
    }
    else if(myScript != null){
      x = myScript.gameObject.transform.position.x;
      y = myScript.gameObject.transform.position.y;
      z = myScript.gameObject.transform.position.z;
    }

    // The type value is passed on unchanged, and its meaning is defined by FloatingText.
    FloatingText.instance.InitializeScriptableText(type, new Vector3(x,y,z), text);
  }
  public void set3DText(string text, int index = -1){
    // A negative index targets this script's own text, and any other index selects a storedObjs
    // entry. A RunLUA component is added to the stored object if it has none. A freshly added
    // component may have no m_Text, in which case nothing changes.
    if(index < 0){
      if(myScript.m_Text != null){
        myScript.m_Text.text = text;
      }
    }else if (index < storedObjs.Count){
      GameObject _go = storedObjs[index];
      RunLUA _myScript = _go.GetComponent<RunLUA>();
      if (_myScript == null){
        _myScript = _go.AddComponent<RunLUA>();
      }
      if(_myScript != null){
        if(_myScript.m_Text != null){
          _myScript.m_Text.text = text;
        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }
  }
  public void set3DTextScale(string scale, int index = -1){
    float x = 0;
    float y = 0;
    float z = 0;
    string[] vals = scale.Split(',');
    // A scale string with fewer than three parts leaves the scale at (0,0,0), which shrinks the
    // text to nothing.
    if(vals.Length > 2){
      float.TryParse(vals[0], out x);
      float.TryParse(vals[1], out y);
      float.TryParse(vals[2], out z);
    }
    if(index < 0){
      if(myScript.m_TextObj != null){
        myScript.m_TextObj.transform.localScale = new Vector3(x,y,z);
      }
    }else if (index < storedObjs.Count){
      GameObject _go = storedObjs[index];
      RunLUA _myScript = _go.GetComponent<RunLUA>();
      if (_myScript == null){
        _myScript = _go.AddComponent<RunLUA>();
      }
      if(_myScript != null){
        if(_myScript.m_TextObj != null){
          _myScript.m_TextObj.transform.localScale = new Vector3(x,y,z);
        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }
  }
  public void set3DTextOffset(string pos, int index = -1){
    float x = 0;
    float y = 0;
    float z = 0;
    string[] vals = pos.Split(',');
    if(vals.Length > 2){
      float.TryParse(vals[0], out x);
      float.TryParse(vals[1], out y);
      float.TryParse(vals[2], out z);
    }
    if(index < 0){
      if(myScript.m_TextObj != null){
        // When the text object carries a CopyPosition, the offset goes to that component instead
        // of the transform. get3DTextOffset reads from the same place.
        CopyPosition copyPos = myScript.m_TextObj.GetComponent<CopyPosition>();
        if(copyPos != null){
          copyPos.setOffset(new Vector3(x,y,z));
        }else{
          myScript.m_TextObj.transform.localPosition = new Vector3(x,y,z);
        }
      }
    }else if (index < storedObjs.Count){
      GameObject _go = storedObjs[index];
      RunLUA _myScript = _go.GetComponent<RunLUA>();
      if (_myScript == null){
        _myScript = _go.AddComponent<RunLUA>();
      }
      if(_myScript != null){
        if(_myScript.m_TextObj != null){
          CopyPosition copyPos = _myScript.m_TextObj.GetComponent<CopyPosition>();
          if(copyPos != null){
            copyPos.setOffset(new Vector3(x,y,z));
          }else{
            _myScript.m_TextObj.transform.localPosition = new Vector3(x,y,z);
          }
        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }
  }
  public void set3DTextEuler(string euler, int index = -1){
    float x = 0;
    float y = 0;
    float z = 0;
    string[] vals = euler.Split(',');
    if(vals.Length > 2){
      float.TryParse(vals[0], out x);
      float.TryParse(vals[1], out y);
      float.TryParse(vals[2], out z);
    }
    // Here a null myScript leads to the log message, while an index at or past storedObjs.Count
    // does nothing.
    if(myScript != null){
      if(index < 0){
        if(myScript.m_TextObj != null){
          FaceTo faceTo = myScript.m_TextObj.GetComponent<FaceTo>();
          if(faceTo != null){
            // The FaceTo target is cleared before the angles are written, and reset3DTextAngle
            // restores it with targetCamera. These angles are world Euler angles, which matches
            // get3DTextEuler.
            faceTo.setTarget(null);
          }
          myScript.m_TextObj.transform.eulerAngles = new Vector3(x,y,z);
        }
      }else if (index < storedObjs.Count){
        GameObject _go = storedObjs[index];
        RunLUA _myScript = _go.GetComponent<RunLUA>();
        if (_myScript == null){
          _myScript = _go.AddComponent<RunLUA>();
        }
        if(_myScript != null){
          if(_myScript.m_TextObj != null){
            FaceTo faceTo = _myScript.m_TextObj.GetComponent<FaceTo>();
            if(faceTo != null){
              faceTo.setTarget(null);
            }
            _myScript.m_TextObj.transform.eulerAngles = new Vector3(x,y,z);
          }
        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }
  }
  /// <summary>
  /// Undoes set3DTextEuler by pointing FaceTo back at the camera. A text object without FaceTo is
  /// left unchanged.
  /// </summary>
  public void reset3DTextAngle(int index = -1){
    if(myScript != null){
      if(index < 0){
        if(myScript.m_TextObj != null){
          FaceTo faceTo = myScript.m_TextObj.GetComponent<FaceTo>();
          if(faceTo != null){
            faceTo.targetCamera();
          }
        }
      }else if (index < storedObjs.Count){
        GameObject _go = storedObjs[index];
        RunLUA _myScript = _go.GetComponent<RunLUA>();
        if (_myScript == null){
          _myScript = _go.AddComponent<RunLUA>();
        }
        if(_myScript != null){
          if(_myScript.m_TextObj != null){
            FaceTo faceTo = _myScript.m_TextObj.GetComponent<FaceTo>();
            if(faceTo != null){
              faceTo.targetCamera();
            }
          }
        }
      }else{
        debugLog("No object found at index: " + index);
      }
    }
  }
  public void set3DTextColor(string color, int index = -1){
    float r = 0;
    float g = 0;
    float b = 0;
    float a = 0;
    string[] vals = color.Split(',');
    // A color needs four parts (r,g,b,a), read as floats. Fewer parts give (0,0,0,0), which is
    // fully transparent. "1,0,0,1" gives opaque red.
    if(vals.Length > 3){
      float.TryParse(vals[0], out r);
      float.TryParse(vals[1], out g);
      float.TryParse(vals[2], out b);
      float.TryParse(vals[3], out a);
    }
    if(index < 0){
      if(myScript.m_Text != null){
        myScript.m_Text.color = new Color(r,g,b,a);
      }
    }else if (index < storedObjs.Count){
      GameObject _go = storedObjs[index];
      RunLUA _myScript = _go.GetComponent<RunLUA>();
      if (_myScript == null){
        _myScript = _go.AddComponent<RunLUA>();
      }
      if(_myScript != null){
        if(_myScript.m_Text != null){
          _myScript.m_Text.color = new Color(r,g,b,a);
        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }
  }
  /// <summary>
  /// The size is written as given, with no range check.
  /// </summary>
  public void set3DTextSize(int size, int index = -1){
    if(index < 0){
      if(myScript.m_Text != null){
        myScript.m_Text.fontSize = size;
      }
    }else if (index < storedObjs.Count){
      GameObject _go = storedObjs[index];
      RunLUA _myScript = _go.GetComponent<RunLUA>();
      if (_myScript == null){
        _myScript = _go.AddComponent<RunLUA>();
      }
      if(_myScript != null){
        if(_myScript.m_Text != null){
          _myScript.m_Text.fontSize = size;
        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }
  }
  /// <summary>
  /// Even this getter adds a RunLUA component to a stored object that lacks one. It returns an
  /// empty string for an out-of-range index or missing text.
  /// </summary>
  public string get3DText(int index = -1){
    string text = "";
    if(index < 0){
      if(myScript.m_Text != null){
        text = myScript.m_Text.text;
      }
    }else if (index < storedObjs.Count){
      GameObject _go = storedObjs[index];
      RunLUA _myScript = _go.GetComponent<RunLUA>();
      if (_myScript == null){
        _myScript = _go.AddComponent<RunLUA>();
      }
      if(_myScript != null){
        if(_myScript.m_Text != null){
          text = _myScript.m_Text.text;
        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }

    return text;
  }
  /// <summary>
  /// Mirrors set3DTextOffset: it reads the CopyPosition offset when that component exists,
  /// otherwise the local position, formatted as "x,y,z".
  /// </summary>
  public string get3DTextOffset(int index = -1){
    string offset = "";
    if(index < 0){
      if(myScript.m_TextObj != null){
        CopyPosition copyPos = myScript.m_TextObj.GetComponent<CopyPosition>();
        if(copyPos != null){
          Vector3 offsetVect = copyPos.getOffset();
          offset = offsetVect.x + "," + offsetVect.y + "," + offsetVect.z;
        }else{
          offset = myScript.m_TextObj.transform.localPosition.x + "," + myScript.m_TextObj.transform.localPosition.y + "," + myScript.m_TextObj.transform.localPosition.z;
        }
      }
    }else if (index < storedObjs.Count){
      GameObject _go = storedObjs[index];
      RunLUA _myScript = _go.GetComponent<RunLUA>();
      if (_myScript == null){
        _myScript = _go.AddComponent<RunLUA>();
      }
      if(_myScript != null){
        if(_myScript.m_TextObj != null){
          CopyPosition copyPos = _myScript.m_TextObj.GetComponent<CopyPosition>();
          if(copyPos != null){
            Vector3 offsetVect = copyPos.getOffset();
            offset = offsetVect.x + "," + offsetVect.y + "," + offsetVect.z;
          }else{
            offset = _myScript.m_TextObj.transform.localPosition.x + "," + _myScript.m_TextObj.transform.localPosition.y + "," + _myScript.m_TextObj.transform.localPosition.z;
          }
        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }

    return offset;
  }
  /// <summary>
  /// Returns world Euler angles as "x,y,z". While FaceTo is targeting, these reflect the rotation
  /// it has applied.
  /// </summary>
  public string get3DTextEuler(int index = -1){
    string euler = "";
    if(index < 0){
      if(myScript.m_TextObj != null){
        
        euler = myScript.m_TextObj.transform.eulerAngles.x + "," + myScript.m_TextObj.transform.eulerAngles.y + "," + myScript.m_TextObj.transform.eulerAngles.z;

      }
    }else if (index < storedObjs.Count){
      GameObject _go = storedObjs[index];
      RunLUA _myScript = _go.GetComponent<RunLUA>();
      if (_myScript == null){
        _myScript = _go.AddComponent<RunLUA>();
      }
      if(_myScript != null){
        if(_myScript.m_TextObj != null){

          euler = _myScript.m_TextObj.transform.eulerAngles.x + "," + _myScript.m_TextObj.transform.eulerAngles.y + "," + _myScript.m_TextObj.transform.eulerAngles.z;

        }
      }
    }else{
      debugLog("No object found at index: " + index);
    }

    return euler;
  }
}
