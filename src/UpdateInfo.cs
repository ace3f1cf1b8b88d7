/*
 * Plain data holder for an update: a decimal version, a URL and change-log lines. Logs starts as
 * an empty list, so it stays non-null until a caller assigns null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public sealed class UpdateInfo
{
    decimal versionNumber;
    string updateUrl;
    List<string> changeLogs = new List<string>();

    public decimal version
    {
        get { return versionNumber; }
        set { versionNumber = value; }
    }

    public string Url
    {
        get { return updateUrl; }
        set { updateUrl = value; }
    }

    public List<string> Logs
    {
        get { return changeLogs; }
        set { changeLogs = value; }
    }
}
