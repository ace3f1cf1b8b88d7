/// <summary>
/// The program hides its own strings behind numeric ids, and their data is not in this repository.
/// This is a placeholder: it returns a text made from the id alone (no table, no plain text, no
/// decoder), so every looked-up text, format pattern, name or separator is that placeholder.
/// </summary>
public static class StringLookup
{
    public static string LookupString(int id)
    {
        // Letters only, so the placeholder is safe as a decimal separator and as a format pattern.
        uint value = unchecked((uint)id);
        var text = new System.Text.StringBuilder("s");
        do
        {
            text.Append((char)('a' + value % 26));
            value /= 26;
        } while (value > 0);
        return text.ToString();
    }
}
