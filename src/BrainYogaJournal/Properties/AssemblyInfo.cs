using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("BrainYogaJournal")]
[assembly: AssemblyDescription("A meditation journal for an EEG headset")]
[assembly: AssemblyProduct("BrainYogaJournal")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
