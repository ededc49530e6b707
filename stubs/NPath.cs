// Stand-in for NiceIO's path class, which no registry serves: only what the program calls.
namespace NiceIO;

public class NPath(string path)
{
    public static NPath CurrentDirectory => new(Directory.GetCurrentDirectory());
    public bool IsRelative => !Path.IsPathRooted(path);
    public NPath Combine(string other) => new(Path.Combine(path, other));
    public NPath Combine(NPath other) => Combine(other.ToString());
    public static NPath CreateTempDirectory(string prefix) => new(Directory.CreateTempSubdirectory(prefix).FullName);
    public override string ToString() => path;
}
