// Stand-in for Anti-Cheat Toolkit's storage namespace (CodeStage.AntiCheat.Storage): the scripts import it but call none of its members.
namespace CodeStage.AntiCheat.Storage
{
    /// <summary>Only here so the namespace exists; no script reads or writes through it.</summary>
    public static class ObscuredPrefs { }
}
