// The simulated desk and registry of one test project (CARDLOGON_STUBS and MONO_REGISTRY_PATH come from
// its run settings), emptied before each test. Tests share them, so they run one at a time.
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestDesk
{
    public static readonly string Folder = Environment.GetEnvironmentVariable("CARDLOGON_STUBS");

    /// <summary>Empties the desk and the registry; the reader is present, with no card.</summary>
    public static void Reset()
    {
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        Directory.CreateDirectory(Folder);
        RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).DeleteSubKeyTree(@"Software\MIREVIK", false);
    }

    public static void PutCard(string serialHex) => File.WriteAllText(Path.Combine(Folder, "card"), serialHex);

    public static void Write(string name, string text) => File.WriteAllText(Path.Combine(Folder, name), text);

    public static void Remove(string name) => File.Delete(Path.Combine(Folder, name));

    public static bool Has(string name) => File.Exists(Path.Combine(Folder, name));

    public static string Read(string name) => Has(name) ? File.ReadAllText(Path.Combine(Folder, name)) : "";
}
