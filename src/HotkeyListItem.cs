/// <summary>
/// List entry whose text is the bound hotkey's formatted keys, or a looked-up fallback string when
/// the hotkey is null or has no keys.
/// </summary>
internal sealed class HotkeyListItem
{
    public MasterVolumeHotkeyController.Models.SpecialHotkey Binding;

    public override string ToString()
    {
        Hotkey hotkey = Binding.Hotkey;
        if (hotkey != null && hotkey.Keys != null && hotkey.Keys.Count > 0)
        {
            return WinApi.HotkeyToString(hotkey);
        }
        return StringLookup.LookupString(-1523885477);
    }
}
