// Stand-in for WPF's PresentationCore on Mono: the assembly's version, the one the program's reference names.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]
