/*
 * These classes hold the values for special hotkeys and for per-device volume behaviour. A
 * SpecialHotkey bundles a Hotkey, a Preset and a file path, each created by its field initializer,
 * so none of them starts null. VolumeBehaviourSettings objects are the values stored per key in
 * SettingsIO.VolumeBehaviours.
 */
namespace MasterVolumeHotkeyController.Models
{
    /// <summary>
    /// What a special hotkey applies: a device switch, a master level (set, raised or lowered by
    /// MasterVolume percent) and a mute state.
    /// </summary>
    public sealed class Preset
    {
        public bool CkSwitchDevice;
        public string SwitchToDeviceId;
        public string SwitchToDeviceName;
        public bool CkChangeMasterVol;
        public bool CkChangeMasterMute;
        /// <summary>
        /// Not initialised, so it starts as Set, which is value 0 of MasterVolumeMode.
        /// </summary>
        public MasterVolumeMode MasterVolumeMode;
        public decimal MasterVolume = 50;
        public bool RadMasterVolMute = true;
        public bool RadMasterVolUnmute;

        /// <summary>
        /// A shallow copy is enough: every field is a value type or a string, so the copy shares
        /// nothing that can change.
        /// </summary>
        public Preset Clone()
        {
            return (Preset)MemberwiseClone();
        }
    }

    public sealed class SpecialHotkey
    {
        public Hotkey Hotkey = new Hotkey { Name = StringLookup.LookupString(-1523885754) };
        public bool CkSpcRunPreset;
        public Preset Preset = new Preset();
        public bool CkSpcRunFile;
        public string TbSpcFile = string.Empty;
    }

    public sealed class VolumeBehaviourSettings
    {
        /// <summary>
        /// Every new instance starts in Sharp mode with the step counts and intervals below.
        /// </summary>
        public VolumeBehaviourMode VolumeBehaviourMode = VolumeBehaviourMode.Sharp;
        public bool CkCapMaxVol;
        public decimal NbCapMaxVol = 100;
        public decimal NbVolumeSharpSteps = 2;
        public decimal NbVolumeSmoothSteps = 1;
        public int NbVolumeSmoothInterval = 50;
        public decimal NbVolumeHybridFirstSteps = 2;
        public int NbVolumeHybridFirstInterval = 400;
        public decimal NbVolumeHybridSteps = 1;
        public int NbVolumeHybridInterval = 50;
    }
}

namespace MasterVolumeHotkeyController.Views
{
    public sealed class ListAppVolEntry
    {
    }
}
