/// <summary>
/// Resolves the full path of the running executable.
/// </summary>
public static class AppLocation
{
    public static string ResolveExecutablePath()
    {
        return System.IO.Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
    }
}
