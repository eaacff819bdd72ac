/*
 * Binds the action HUD's buttons and matching hot keys to character, avatar, map and camera
 * actions. Awake builds the two indexed delegates first, then wires the single buttons and the two
 * indexed button arrays. While the input module reports HUD or middle UI mode, Update polls the
 * single hot keys and the two key-code arrays, routing each press to the same handlers the buttons
 * use. Every handler except the panel and reactions toggles first hides the actions middle panel.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Screens.Game.Popups;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Actions
{
  public class ActionsHudSubview : BaseHudSubview
  {
    #region Unity Events
    protected override void Awake()
    {
      base.Awake();

      InitActions();
      AddUIHandlers();

      // InitActions must run before these calls, since each listener invokes the delegate value
      // passed here; a null delegate would throw on every click.
      AddHandlers(_buttonsAnimatedReactions, _actionAnimatedReaction);
      AddHandlers(_buttonsFeatures, _actionFeature);
    }

    //----------------------------------------------------------------------------------------------
    protected override void Update()
    {
      base.Update();

      // Outside HUD or middle UI mode no hot key is handled at all.
      if (!InputModule.IsHudOrMiddleUIMode)
        return;

      ProcessKeys();

      // Unlike the single-key else-if chain, these loops are not exclusive: one frame can fire
      // several indexed handlers plus one single-key handler.
      ProcessKeys(_keyCodesAnimatedReactions, _actionAnimatedReaction);
      ProcessKeys(_keyCodesFeatures, _actionFeature);
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    private static void AddHandlers(IReadOnlyList<Button> buttons, Action<int> handler)
    {
      for (var i = 0; i < buttons.Count; i++)
      {
        // Copying i into a per-iteration local gives each listener its own index; capturing the
        // shared loop variable would make every button pass buttons.Count. Button 2 calls
        // handler(2).
        var index = i;
        buttons[i].onClick.AddListener(() => handler(index));
      }
    }

    //----------------------------------------------------------------------------------------------
    private static void ProcessKeys(KeyCode[] keyCodes, Action<int> handler)
    {
      for (var i = 0; i < keyCodes.Length; i++)
      {
        // A key's position in the array is the action index: with keys {Alpha1, Alpha2}, pressing
        // Alpha2 calls handler(1). An empty array does nothing.
        if (Input.GetKeyDown(keyCodes[i]))
          handler(i);
      }
    }

    //----------------------------------------------------------------------------------------------
    private void AddUIHandlers()
    {
      // Each single button is optional; a null one gets no listener here, and ProcessKeys also
      // ignores its hot key.
      if (_buttonActions != null)
        _buttonActions.onClick.AddListener(HandleActions);

      if (_buttonAvatar != null)
        _buttonAvatar.onClick.AddListener(HandleAvatar);

      if (_buttonLocation != null)
        _buttonLocation.onClick.AddListener(HandleLocation);

      if (_buttonPhoto != null)
        _buttonPhoto.onClick.AddListener(HandlePhoto);

      if (_buttonVideo != null)
        _buttonVideo.onClick.AddListener(HandleVideo);
    }

    //----------------------------------------------------------------------------------------------
    private void HandleActions()
    {
      // Toggles the panel by flipping its GameObject's active state directly, whereas the other
      // handlers close it through Hide.
      if (_actionsMiddleSubview != null)
        _actionsMiddleSubview.gameObject.SetActive(!_actionsMiddleSubview.gameObject.activeSelf);
    }

    //----------------------------------------------------------------------------------------------
    private void HandleReactions()
    {
      // Reached only from ProcessKeys, which checks the toggle is assigned; setting isOn also
      // raises the toggle's own onValueChanged listeners.
      _toggleReactions.isOn = !_toggleReactions.isOn;
    }

    //----------------------------------------------------------------------------------------------
    private void HandleAnimatedReaction(int index)
    {
      HideActionsSubview();

      // If there is no local character, the null-conditional call skips the reaction without
      // error.
      CharacterModule.GetMyLocalCharacter()?.ActivateAnimatedReaction(index);
    }

    //----------------------------------------------------------------------------------------------
    private void HandleAvatar()
    {
      HideActionsSubview();

      AvatarsModule.EnterCustomizerMode();
    }

    //----------------------------------------------------------------------------------------------
    private void HandleFeature(int index)
    {
      HideActionsSubview();

      CharacterModule.ActivateFeature(index);
    }

    //----------------------------------------------------------------------------------------------
    private void HandleLocation()
    {
      HideActionsSubview();

      // TeleportMe is passed to the map popup as a callback; this handler does not teleport by
      // itself.
      GamePopups.Map.Show(CharacterModule.TeleportMe);
    }

    //----------------------------------------------------------------------------------------------
    private void HandlePhoto()
    {
      HideActionsSubview();

      CamerasModule.ChangeCurrentMode(CameraMode.SelfieA);
    }

    //----------------------------------------------------------------------------------------------
    private void HandleVideo()
    {
      HideActionsSubview();

      CamerasModule.ChangeCurrentMode(CameraMode.SelfieB);
    }

    //----------------------------------------------------------------------------------------------
    private void InitActions()
    {
      // Reusing these fields in Update avoids converting the method groups into new delegates
      // every frame.
      _actionAnimatedReaction = HandleAnimatedReaction;
      _actionFeature = HandleFeature;
    }

    //----------------------------------------------------------------------------------------------
    private void ProcessKeys()
    {
      // At most one of these keys is handled per frame, in this priority: actions, reactions,
      // avatar, location, photo, video. A key whose button or toggle is unassigned counts as
      // unbound, so the next branch is still checked.
      if (Input.GetKeyDown(_keyCodeActions) && _buttonActions != null)
      {
        HandleActions();
      }
      else if (Input.GetKeyDown(_keyCodeReactions) && _toggleReactions != null)
      {
        HandleReactions();
      }
      else if (Input.GetKeyDown(_keyCodeAvatar) && _buttonAvatar != null)
      {
        HandleAvatar();
      }
      else if (Input.GetKeyDown(_keyCodeLocation) && _buttonLocation != null)
      {
        HandleLocation();
      }
      else if (Input.GetKeyDown(_keyCodePhoto) && _buttonPhoto != null)
      {
        HandlePhoto();
      }
      else if (Input.GetKeyDown(_keyCodeVideo) && _buttonVideo != null)
      {
        HandleVideo();
      }
    }

    //----------------------------------------------------------------------------------------------
    private void HideActionsSubview()
    {
      if (_actionsMiddleSubview != null)
        _actionsMiddleSubview.Hide();
    }

    [SerializeField]
    private ActionsMiddleSubview _actionsMiddleSubview;
    [SerializeField]
    private Button _buttonActions;
    [SerializeField]
    private Button _buttonAvatar;
    [SerializeField]
    private Button _buttonLocation;
    [SerializeField]
    private Button _buttonPhoto;
    [SerializeField]
    private Button _buttonVideo;
    [SerializeField]
    private Toggle _toggleReactions;
    /// <summary>
    /// Indexed in step with _keyCodesAnimatedReactions: button n and key n both trigger reaction n;
    /// the two arrays may differ in length.
    /// </summary>
    [SerializeField]
    private Button[] _buttonsAnimatedReactions = Array.Empty<Button>();
    [SerializeField]
    private Button[] _buttonsFeatures = Array.Empty<Button>();
    [SerializeField]
    private KeyCode _keyCodeActions = KeyCode.Q;
    [SerializeField]
    private KeyCode _keyCodeAvatar = KeyCode.B;
    [SerializeField]
    private KeyCode _keyCodeLocation = KeyCode.L;
    [SerializeField]
    private KeyCode _keyCodePhoto = KeyCode.P;
    [SerializeField]
    private KeyCode _keyCodeReactions = KeyCode.R;
    [SerializeField]
    private KeyCode _keyCodeVideo = KeyCode.V;
    [SerializeField]
    private KeyCode[] _keyCodesAnimatedReactions = Array.Empty<KeyCode>();
    [SerializeField]
    private KeyCode[] _keyCodesFeatures = Array.Empty<KeyCode>();

    /// <summary>
    /// Set in InitActions during Awake and null before it.
    /// </summary>
    private Action<int> _actionAnimatedReaction;
    private Action<int> _actionFeature;
  }
}
