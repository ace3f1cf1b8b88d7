using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// A key combination. Two hotkeys are equal when their keys are equal, so special hotkeys on the
/// same keys are found together.
/// </summary>
public sealed class Hotkey
{
    public string Name;
    public List<HotkeyKey> Keys = new List<HotkeyKey>();

    [JsonIgnore]
    public bool HasKeys => Keys != null && Keys.Count > 0;

    /// <summary>
    /// True while every one of its keys is down, as HotkeyManager last saw them.
    /// </summary>
    [JsonIgnore]
    public bool Pressed => HasKeys && Keys.All(k => k.Pressed);

    public override bool Equals(object obj)
    {
        return obj is Hotkey other && (Keys ?? new List<HotkeyKey>()).Select(k => k.Key).SequenceEqual((other.Keys ?? new List<HotkeyKey>()).Select(k => k.Key));
    }

    public override int GetHashCode()
    {
        int hash = 17;
        foreach (HotkeyKey key in Keys ?? new List<HotkeyKey>())
        {
            hash = hash * 31 + key.Key.GetHashCode();
        }
        return hash;
    }
}

public sealed class HotkeyKey
{
    public System.Windows.Forms.Keys Key;

    [JsonIgnore]
    public bool Pressed;
}

/// <summary>
/// The names HotkeyManager reports back; each equals the Name of the hotkey it stands for.
/// </summary>
public static class HotkeysConstants
{
    public const string KHkVolumeIncrease = "kVolumeIncrease";
    public const string KHkVolumeDecrease = "kVolumeDecrease";
    public const string KHkVolumeMute = "kVolumeMute";
    public const string KHkSwitchDevice = "kSwitchDevice";
    public const string KHkShowOSD = "kShowOSD";
    public const string KHkToggleOSD = "kToggleOSD";
    public const string KHkWinVolumeMixer = "kWinVolumeMixer";
    public const string KHkSessionKeyUp = "kSessionKeyUp";
    public const string KHkSessionKeyDn = "kSessionKeyDn";
    public const string KHkSessionKeyLt = "kSessionKeyLt";
    public const string KHkSessionKeyRt = "kSessionKeyRt";
    public const string KHkSessionKeyWKn = "kSessionKeyWKn";
}
