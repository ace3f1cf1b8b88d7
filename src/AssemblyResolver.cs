/*
 * Resolves assembly load requests that the runtime could not satisfy by serving assemblies stored
 * as manifest resources of the executing assembly. RegisterResolver hooks ResolveAssembly onto
 * AppDomain.CurrentDomain.AssemblyResolve once. Each request is first matched against assemblies
 * already loaded in the domain. Otherwise it is looked up by a derived key in tables filled by the
 * static constructor, and the matching resource is read (inflated when its name carries the
 * compressed suffix) and loaded from bytes, with any symbol resource. Names that could not be
 * served are remembered under a lock, so repeated or recursive requests for them return null at
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

/// <summary>
/// This class helps to locate assemblies as the .Net runtime does not properly handle embedded resources.
/// </summary>
internal static class AssemblyResolver
{
    /// <summary>
    /// Fills the tables that map a resolution key to a manifest resource name. The static field
    /// initializers run before this body, so the dictionaries already exist here. Dictionary.Add
    /// throws on a repeated key, so every key must be distinct or type initialization fails.
    /// </summary>
    static AssemblyResolver()
    {
        assemblyResources.Add( StringLookup.LookupString(-1523880658), StringLookup.LookupString(-1523880484) );
        // The key added on the line above also gets a symbol resource, so that one assembly is
        // loaded with its debugging symbols; every other key has assembly data only.
        symbolResources.Add( StringLookup.LookupString(-1523880658), StringLookup.LookupString(-1523880461) );
        assemblyResources.Add( StringLookup.LookupString(-1523880554), StringLookup.LookupString(-1523880529) );
        assemblyResources.Add( StringLookup.LookupString(-1523880851), StringLookup.LookupString(-1523880950) );
        assemblyResources.Add( StringLookup.LookupString(-1523880752), StringLookup.LookupString(-1523880719) );
        assemblyResources.Add( StringLookup.LookupString(-1523880825), StringLookup.LookupString(-1523880791) );
        assemblyResources.Add( StringLookup.LookupString(-1523880128), StringLookup.LookupString(-1523880078) );
        assemblyResources.Add( StringLookup.LookupString(-1523880179), StringLookup.LookupString(-1523880136) );
        assemblyResources.Add( StringLookup.LookupString(-1523879972), StringLookup.LookupString(-1523879986) );
        assemblyResources.Add( StringLookup.LookupString(-1523880039), StringLookup.LookupString(-1523880051) );
        assemblyResources.Add( StringLookup.LookupString(-1523880026), StringLookup.LookupString(-1523880372) );
        assemblyResources.Add( StringLookup.LookupString(-1523880421), StringLookup.LookupString(-1523880436) );
        assemblyResources.Add( StringLookup.LookupString(-1523880410), StringLookup.LookupString(-1523880244) );
        assemblyResources.Add( StringLookup.LookupString(-1523880293), StringLookup.LookupString(-1523880306) );
        assemblyResources.Add( StringLookup.LookupString(-1523881638), StringLookup.LookupString(-1523881612) );
        assemblyResources.Add( StringLookup.LookupString(-1523881673), StringLookup.LookupString(-1523881509) );
        assemblyResources.Add( StringLookup.LookupString(-1523881484), StringLookup.LookupString(-1523881582) );
        assemblyResources.Add( StringLookup.LookupString(-1523881895), StringLookup.LookupString(-1523881868) );
        assemblyResources.Add( StringLookup.LookupString(-1523881944), StringLookup.LookupString(-1523881780) );
        assemblyResources.Add( StringLookup.LookupString(-1523881847), StringLookup.LookupString(-1523881823) );
        assemblyResources.Add( StringLookup.LookupString(-1523881106), StringLookup.LookupString(-1523881194) );
        assemblyResources.Add( StringLookup.LookupString(-1523881177), StringLookup.LookupString(-1523881015) );
        assemblyResources.Add( StringLookup.LookupString(-1523880992), StringLookup.LookupString(-1523881074) );
        assemblyResources.Add( StringLookup.LookupString(-1523881387), StringLookup.LookupString(-1523881353) );
        assemblyResources.Add( StringLookup.LookupString(-1523881410), StringLookup.LookupString(-1523881253) );
        assemblyResources.Add( StringLookup.LookupString(-1523881235), StringLookup.LookupString(-1523881333) );
        assemblyResources.Add( StringLookup.LookupString(-1523882658), StringLookup.LookupString(-1523882631) );
        assemblyResources.Add( StringLookup.LookupString(-1523882743), StringLookup.LookupString(-1523882704) );
        assemblyResources.Add( StringLookup.LookupString(-1523882560), StringLookup.LookupString(-1523882527) );
        assemblyResources.Add( StringLookup.LookupString(-1523882569), StringLookup.LookupString(-1523882923) );
        assemblyResources.Add( StringLookup.LookupString(-1523882984), StringLookup.LookupString(-1523883004) );
        assemblyResources.Add( StringLookup.LookupString(-1523882807), StringLookup.LookupString(-1523882764) );
        assemblyResources.Add( StringLookup.LookupString(-1523882824), StringLookup.LookupString(-1523882841) );
        assemblyResources.Add( StringLookup.LookupString(-1523882133), StringLookup.LookupString(-1523882217) );
        assemblyResources.Add( StringLookup.LookupString(-1523882024), StringLookup.LookupString(-1523881992) );
        assemblyResources.Add( StringLookup.LookupString(-1523882111), StringLookup.LookupString(-1523882077) );
        assemblyResources.Add( StringLookup.LookupString(-1523882390), StringLookup.LookupString(-1523882473) );
    }

    /// <summary>
    /// Guards unresolvedNames only; it is not held while assemblies are searched or loaded.
    /// </summary>
    private static object syncRoot = new object();
    /// <summary>
    /// Holds the full requested names (args.Name) that could not be served from resources; only key
    /// presence matters, the bool value is never read.
    /// </summary>
    private static Dictionary<string, bool> unresolvedNames = new Dictionary<string, bool>();
    /// <summary>
    /// Maps a lookup key built by LoadFromResources to the manifest resource name holding the
    /// assembly bytes; symbolResources does the same for symbol bytes.
    /// </summary>
    private static Dictionary<string, string> assemblyResources = new Dictionary<string, string>();
    private static Dictionary<string, string> symbolResources = new Dictionary<string, string>();
    /// <summary>
    /// 0 until RegisterResolver first runs, then 1; changed only through Interlocked.Exchange.
    /// </summary>
    private static int isRegistered;

    /// <summary>
    /// Maps a null culture to the empty string, so a name without culture info compares equal to a
    /// neutral-culture name.
    /// </summary>
    private static string GetCultureName(System.Globalization.CultureInfo culture)
    {
        if( culture == null )
            return string.Empty;
        return culture.Name;
    }

    /// <summary>
    /// Matches on simple name and culture, both case-insensitively; version and public key token
    /// are ignored, so any loaded version satisfies the request. Returns null when nothing matches.
    /// </summary>
    private static System.Reflection.Assembly FindLoadedAssembly(System.Reflection.AssemblyName requestedName)
    {
        System.Reflection.AssemblyName loadedName;
        var domain = AppDomain.CurrentDomain;
        var assemblies = domain.GetAssemblies();
        foreach(var assembly in assemblies)
        {
            loadedName = assembly.GetName();
            if( string.Equals( loadedName.Name, requestedName.Name, StringComparison.InvariantCultureIgnoreCase ) && string.Equals(GetCultureName(loadedName.CultureInfo), GetCultureName(requestedName.CultureInfo), StringComparison.InvariantCultureIgnoreCase ) )
                return assembly;
        }
        return null;
    }

    private static void CopyStream(Stream source, Stream destination)
    {
        // Copies in 81920-byte chunks; Read returning 0 marks the end of the source.
        var buffer = new byte[81920];
        int bytesRead;
        while((bytesRead = source.Read(buffer, 0, buffer.Length) ) != 0 )
        {
            destination.Write(buffer, 0, bytesRead);
        }
    }

    private static Stream LoadResourceStream(string resourceName)
    {
        var executingAssembly = Assembly.GetExecutingAssembly();
        // Names ending in this suffix hold deflate-compressed data, which is inflated in full into
        // memory; any other name is returned as the raw manifest stream.
        if( resourceName.EndsWith( StringLookup.LookupString(-1523882279) ) )
        {
            using(var resourceStream = executingAssembly.GetManifestResourceStream(resourceName))
            using(var deflateStream = new DeflateStream(resourceStream, CompressionMode.Decompress))
            {
                MemoryStream memoryStream = new MemoryStream();
                CopyStream(deflateStream, memoryStream);
                // Rewinds so the caller reads from the first byte. The memory stream outlives the
                // using blocks, which dispose only the resource and deflate streams, and the
                // caller owns it.
                memoryStream.Position = 0;
                return memoryStream;
            }
        }
        else
        {
            return executingAssembly.GetManifestResourceStream(resourceName);
        }

    }

    /// <summary>
    /// Returns null when the key has no entry, which is how LoadFromResources tells that an
    /// assembly is not embedded.
    /// </summary>
    private static Stream OpenResource(Dictionary<string, string> resources, string key)
    {
        string resourceName;
        if( resources.TryGetValue(key, out resourceName ) )
            return LoadResourceStream(resourceName);
        else
            return null;
    }

    private static byte[] ReadAllBytes(Stream stream)
    {
        // The array is sized from stream.Length, so the stream must support Length.
        var data = new byte[stream.Length];
        stream.Read(data, 0, data.Length);
        return data;
    }

    private static System.Reflection.Assembly LoadFromResources(Dictionary<string, string> assemblies,
                      Dictionary<string, string> symbols,
                      System.Reflection.AssemblyName assemblyName)
    {
        // Lowercases the simple name, so "Foo.Bar" becomes "foo.bar". A non-empty culture name,
        // kept in its own case, is prefixed with a separator, so a satellite for "de-DE" gets
        // "de-DE", the separator, then "foo.bar".
        var key = assemblyName.Name.ToLowerInvariant();
        if( assemblyName.CultureInfo != null && !string.IsNullOrEmpty( assemblyName.CultureInfo.Name ) )
            key = assemblyName.CultureInfo.Name + StringLookup.LookupString(-1523882293) + key;

        byte[] assemblyData;
        Stream symbolStream;
        // The assembly bytes are read and their stream disposed before symbols are opened; a
        // missing entry ends the lookup with null.
        using(var assemblyStream = OpenResource(assemblies, key))
        {
            if( assemblyStream == null )
                return null;
            assemblyData = ReadAllBytes(assemblyStream);
        }
        symbolStream = OpenResource(symbols, key);
        // With symbols present, the assembly is loaded from both byte arrays; the finally disposes
        // the symbol stream whether that load returns or throws.
        try {
            {
                if( symbolStream != null )
                {
                    var symbolData = ReadAllBytes(symbolStream);
                    return System.Reflection.Assembly.Load(assemblyData, symbolData);
                }};
        }
        finally {
            if( symbolStream != null )
            symbolStream.Dispose(); }

        // Reached only when no symbol resource exists for the key.
        return System.Reflection.Assembly.Load(assemblyData);
    }

    /// <summary>
    /// Implements the OnResolveAssembly method to resolve named assemblies from embedded resources.
    /// </summary>
    /// <param name="sender">The origin of the event.</param>
    /// <param name="args">A ResolveEventArgs that contains the event data.</param>
    public static System.Reflection.Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {

        // A name that already failed returns null at once, which also ends a nested
        // AssemblyResolve raised for the same name by the fallback load below.
        lock(syncRoot)
        {
            if( unresolvedNames.ContainsKey(args.Name) )
            {
                // prevent recursion
                return null;
            }
        }

        //Get the name of the assembly from Argument
        System.Reflection.Assembly assembly;
        var assemblyName = new System.Reflection.AssemblyName(args.Name);
        assembly = FindLoadedAssembly(assemblyName);
        // The cast to object forces a reference comparison instead of Assembly's overloaded
        // equality operator.
        if( (object)assembly != null )
        {
            // The assembly is already present in the actual appdomain.
            return assembly;
        }

        assembly = LoadFromResources(assemblyResources, symbolResources, assemblyName);
        if( (object)assembly == null )
        {
            // The name is recorded before the fallback load, so if that load raises
            // AssemblyResolve for the same name again, the early check returns null instead of
            // recursing.
            lock(syncRoot)
            {
                // To avoid a recursion Remember that we are loading these assemblies
                unresolvedNames[args.Name] = true;
            }
            if( (assemblyName.Flags & AssemblyNameFlags.Retargetable) != 0 )
            {
                // To load "retargetable" assemblies i.e. .Net Core aware assemblies, we have to load it by full name.
                assembly = System.Reflection.Assembly.Load(assemblyName);
            }
        }
        // Null when neither a loaded assembly, a resource nor the retargetable fallback supplied
        // one, which leaves the request unresolved for the runtime.
        return assembly;
    }

    /// <summary>
    /// Installs the ResolveAssembly handler.
    /// </summary>
    /// <remarks>
    /// Must be called before any type from an assembly using this feature is referenced.
    /// </remarks>
    public static void RegisterResolver()
    {
        // Exchange sets the flag to 1 atomically and returns the previous value, so only the first
        // caller, which sees 0, subscribes the handler, even when calls run concurrently.
        if( Interlocked.Exchange(ref isRegistered, 1) == 1 )
        {
            // Ensure to not install the handler twice
            return;
        }
        var domain = AppDomain.CurrentDomain;
        domain.AssemblyResolve += ResolveAssembly;
    }
}
