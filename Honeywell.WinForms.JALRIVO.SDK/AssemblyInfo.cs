using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your project.

[assembly: AssemblyTitle("JALRIVO_SDK_Sample")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("JALRIVO_SDK_Sample")]
[assembly: AssemblyCopyright("Copyright @  2011")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// This sets the default COM visibility of types in the assembly to invisible.
// If you need to expose a type to COM, use [ComVisible(true)] on that type.
[assembly: ComVisible(false)]

// The assembly version has following format :
//
// Major.Minor.Build.Revision
//
// You can specify all values by your own or you can build default build and revision
// numbers with the '*' character (the default):

[assembly: AssemblyVersion("2.5.0.0")]

// The following attributes can be used to specify strong name signing for the assembly,
// if desired. Delay signing is an advanced option; see http://msdn.microsoft.com/en-us/library/t07t3c8a.aspx.

[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyName("")]
