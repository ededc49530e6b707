/*
 * Builds one executable from the top-level .cpp files of a directory with the system c++ compiler.
 * Each source is first compiled to an object file, and then all the object files are linked in a
 * single call. An object file's name carries a SHA-256 hash of its source, so an edited source
 * gets a new object. An unchanged source is skipped unless ignoreOldObjectFiles forces a rebuild.
 * Any compiler run that exits nonzero throws, which stops the build.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using NiceIO;

namespace Unity.IL2CPP.Building;

public abstract class IL2CPPOutputBuilder
{
    public static IL2CPPOutputBuilder ForCurrentPlatform() => new LinuxIL2CPPOutputBuilder();

    public abstract void Build(string outputFile, NPath cppDirectory, bool ignoreOldObjectFiles);
}

public class LinuxIL2CPPOutputBuilder : IL2CPPOutputBuilder
{
    public override void Build(string outputFile, NPath cppDirectory, bool ignoreOldObjectFiles)
    {
        // Select is lazy, so the per-file compiles run one at a time when the spread in the
        // Compile call below enumerates them. All of them therefore finish before linking starts.
        var objectFiles = Directory.GetFiles(cppDirectory.ToString(), "*.cpp").Select(cpp =>
        {
            // Named by its source's hash, so it is reused while the source is unchanged.
            var objectFile = Path.ChangeExtension(cpp, Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(cpp))) + ".o");
            if (ignoreOldObjectFiles || !File.Exists(objectFile))
                Compile("-c", cpp, "-o", objectFile);
            return objectFile;
        });
        Compile([.. objectFiles, "-o", outputFile]);
    }

    static void Compile(params string[] arguments)
    {
        using var process = Process.Start("c++", arguments);
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new Exception("c++ " + string.Join(" ", arguments) + " failed with exit code " + process.ExitCode);
    }
}
