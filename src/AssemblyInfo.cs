using System.Runtime.InteropServices;

// AppLauncher.Main builds the single-instance name from this Guid.
[assembly: Guid("6f1f3c2e-8d8b-4a55-9a53-2f6f2b8f3c11")]
