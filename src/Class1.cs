namespace Launcher.Extension
{
    /// <summary>
    /// Has no members; anything added here becomes part of the public surface of the assembly.
    /// </summary>
    public class Class1
    {
    }
}
