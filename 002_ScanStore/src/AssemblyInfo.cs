using System.Reflection;
using System.Runtime.CompilerServices;

// Information about this assembly is defined by the following attributes.

[assembly: AssemblyTitle("PxxDataCopy")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("PxxDataCopy")]
[assembly: AssemblyCopyright("Copyright ©  2020")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//

[assembly: AssemblyVersion("3.0.122.0")]
[assembly: AssemblyFileVersion("3.0.122.0")]
