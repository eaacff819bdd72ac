/*
 * Keeps a per-key cache of locally persisted data objects and mirrors each object to PlayerPrefs
 * as a Base64 string of its serialized bytes. GetOrInit builds a key from data id, event id and
 * generation, returns the cached object or creates one and fills it from PlayerPrefs, then caches
 * it. The game settings object is reached through this cache; each Change method mutates it in
 * memory and raises its event, and nothing is written until SaveGameSettings or Save runs.
 * SaveAndDispatch sends the object to the internal event bus first and then persists it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.CoreLib.Runtime.Patterns.EventBus;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

#endregion

namespace SelviVio.Runtime.Core.Models.Local
{
  public static class LocalModel
  {
    /// <summary>
    /// Placeholders are data id, event id and generation, so dataId 3 with eventId 0 at generation
    /// 0 gives "lcl.d_3_0_0".
    /// </summary>
    private const string FormatKey = "lcl.d_{0}_{1}_{2}";

    /// <summary>
    /// Every event starts with an empty handler, so it is never null even when nobody has
    /// subscribed.
    /// </summary>
    public static event Action<string> OnCameraNameChanged = _ => { };

    public static event Action<string> OnMicrophoneNameChanged = _ => { };

    public static event Action OnNoiseReductionChanged = () => { };

    public static event Action OnRotateSensitivityChanged = () => { };

    public static event Action OnShowBadgesChanged = () => { };

    public static event Action OnShowHotKeysChanged = () => { };

    public static event Action OnSpecialObjectLocalIdsChanged = () => { };

    public static event Action OnUsePushToTalkChanged = () => { };

    public static event Action OnUseThirdPersonCameraChanged = () => { };

    public static event Action OnVideosVolumeChanged = () => { };

    /// <summary>
    /// Callers that pass only a data id share the event id 0 and generation 0 key, the same one
    /// GameSettings uses.
    /// </summary>
    public static TData GetOrInit<TData>(int dataId, int eventId = 0, int generation = 0)
      where TData : LocalSerializedData, new() => GetOrInit<TData>(GetKey(dataId, eventId, generation));

    public static void SaveAndDispatch(LocalSerializedData data)
    {
      // Listeners receive the object before it is written to PlayerPrefs.
      EventBus.Dispatching.Dispatch(data);
      Save(data);
    }

    /// <summary>
    /// Writes the object under its Key, so it must come from GetOrInit or otherwise have Key set.
    /// </summary>
    public static void Save(LocalSerializedData data) => SaveToPlayerPreferences(data);

    /// <summary>
    /// Looks the object up in the key cache on each access; after the first load it is the same
    /// cached instance every time.
    /// </summary>
    public static GameSettingsData GameSettings => GetOrInit<GameSettingsData>(DataIds.GameSettings);

    public static string CameraName => GameSettings.CameraName;

    public static string MicrophoneName => GameSettings.MicrophoneName;

    public static float NoiseReduction => GameSettings.NoiseReduction;

    public static float RotateSensitivity => GameSettings.RotateSensitivity;

    public static bool ShowBadges => GameSettings.ShowBadges;

    public static bool ShowChatNotifications => GameSettings.ShowChatNotifications;

    public static bool ShowHotKeys => GameSettings.ShowHotKeys;

    public static int[] SpecialObjectLocalIds => GameSettings.SpecialObjectLocalIds;

    public static bool UsePushToTalk => GameSettings.UsePushToTalk;

    public static bool UseThirdPersonCamera => GameSettings.UseThirdPersonCamera;

    public static float VideosVolume => GameSettings.VideosVolume;

    /// <summary>
    /// Changes the value in memory only; the new name reaches PlayerPrefs only when
    /// SaveGameSettings or Save runs.
    /// </summary>
    public static void ChangeCameraName(string value)
    {
      GameSettings.CameraName = value;
      OnCameraNameChanged.SafeInvoke(value);
    }

    public static void ChangeMicrophoneName(string value)
    {
      GameSettings.MicrophoneName = value;
      OnMicrophoneNameChanged.SafeInvoke(value);
    }

    public static void ChangeNoiseReduction(float value)
    {
      GameSettings.NoiseReduction = value;
      OnNoiseReductionChanged.SafeInvoke();
    }

    public static void ChangeRotateSensitivity(float value)
    {
      GameSettings.RotateSensitivity = value;
      OnRotateSensitivityChanged.SafeInvoke();
    }

    public static void ChangeShowBadges(bool value)
    {
      GameSettings.ShowBadges = value;
      OnShowBadgesChanged.SafeInvoke();
    }

    /// <summary>
    /// Unlike the other Change methods, this raises no event.
    /// </summary>
    public static void ChangeShowChatNotifications(bool value) => GameSettings.ShowChatNotifications = value;

    public static void ChangeShowHotKeys(bool value)
    {
      GameSettings.ShowHotKeys = value;
      OnShowHotKeysChanged.SafeInvoke();
    }

    public static void ChangeSpecialObjectLocalIds(IEnumerable<int> value)
    {
      // Duplicates are dropped while the first order of the remaining ids is kept, so {4, 2, 4} is
      // stored as {2, 4}.
      GameSettings.SpecialObjectLocalIds = value.Distinct().ToArray();
      OnSpecialObjectLocalIdsChanged.SafeInvoke();
    }

    public static void ChangeUsePushToTalk(bool value)
    {
      GameSettings.UsePushToTalk = value;
      OnUsePushToTalkChanged.SafeInvoke();
    }

    public static void ChangeUseThirdPersonCamera(bool value)
    {
      GameSettings.UseThirdPersonCamera = value;
      OnUseThirdPersonCameraChanged.SafeInvoke();
    }

    public static void ChangeVideosVolume(float value)
    {
      GameSettings.VideosVolume = value;
      OnVideosVolumeChanged.SafeInvoke();
    }

    /// <summary>
    /// Persists every pending Change made to the game settings in one write.
    /// </summary>
    public static void SaveGameSettings() => Save(GameSettings);

    private static readonly EventBus<LocalSerializedData> EventBus = new();

    /// <summary>
    /// Holds one loaded object per key; entries are never removed, so later reads skip PlayerPrefs.
    /// </summary>
    private static readonly Dictionary<string, LocalSerializedData> DataByKey = new();

    /// <summary>
    /// The cache is keyed by data id and event id only, so it holds generation 0 keys only; other
    /// generations are formatted on each call.
    /// </summary>
    private static readonly Dictionary<int, int, string> KeyByEventIdDataId = new();

    /// <summary>
    /// Only generation 0 keys are cached here, so a nonzero generation is formatted again on every
    /// call.
    /// </summary>
    private static string GetKey(int dataId, int eventId, int generation)
    {
      // Reuses the key so the string is formatted only once per pair at generation 0.
      if (generation == 0 && KeyByEventIdDataId.TryGetValue(dataId, eventId, out var key))
        return key;

      // For example, dataId 5, eventId 2 and generation 1 give "lcl.d_5_2_1", and that string is
      // not cached.
      key = string.Format(FormatKey, dataId, eventId, generation);
      if (generation == 0)
        KeyByEventIdDataId.Set(dataId, eventId, key);

      return key;
    }

    private static TData GetOrInit<TData>(string key) where TData : LocalSerializedData, new()
    {
      // Returns a cached object even if it was first created as another type; the as cast then
      // yields null.
      var data = CollectionsUtil.GetOrNull(key, DataByKey);
      if (data is not null)
        return data as TData;

      // Sets Key on the new object so a later Save can write it back under the same entry.
      var newData = new TData { Key = key };

      data = newData;

      // Runs before caching, so if stored bytes fail to decode or deserialize, nothing is cached
      // and the next call tries again.
      GetFromPlayerPreferences(data, key);
      DataByKey[key] = data;

      return data as TData;
    }

    private static void GetFromPlayerPreferences(SerializedData data, string key)
    {
      var dataBase64 = PlayerPrefs.GetString(key, string.Empty);

      // No stored entry or an empty one leaves the new object with its initializer defaults.
      if (dataBase64.Length <= 0)
        return;

      // A stored string that is not valid Base64 makes this throw FormatException.
      var bytes = Convert.FromBase64String(dataBase64);
      data.DeserializeBytes(bytes);
    }

    private static void SaveToPlayerPreferences(LocalSerializedData data)
    {
      var dataBase64 = Convert.ToBase64String(data.SerializeBytes());
      PlayerPrefs.SetString(data.Key, dataBase64);
      // Flushes PlayerPrefs to disk on every call, not only at shutdown.
      PlayerPrefs.Save();
    }
  }
}
