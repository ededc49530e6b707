// Stand-in for the translation of IL into C++, which would outgrow the program: the C++ of each assembly
// prints its file name and its types at start-up.
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using NiceIO;

namespace Unity.IL2CPP;

public static class AssemblyConverter
{
    public static void ConvertAssemblies(string[] assemblies, NPath outputDirectory, List<string> additionalCpp)
    {
        var output = Directory.CreateDirectory(outputDirectory.ToString()).FullName;
        foreach (var assembly in assemblies)
        {
            using var peReader = new PEReader(File.OpenRead(assembly));
            var reader = peReader.GetMetadataReader();
            string FullName(TypeDefinitionHandle handle)
            {
                var type = reader.GetTypeDefinition(handle);
                var prefix = !type.GetDeclaringType().IsNil ? FullName(type.GetDeclaringType()) + "+"
                    : type.Namespace.IsNil ? "" : reader.GetString(type.Namespace) + ".";
                return prefix + reader.GetString(type.Name);
            }
            var line = Path.GetFileName(assembly) + ": " + string.Join(" ", reader.TypeDefinitions.Select(FullName));
            File.WriteAllText(Path.Combine(output, Path.GetFileNameWithoutExtension(assembly) + ".cpp"),
                "#include <cstdio>\nstatic int printed = std::puts(R\"(" + line + ")\");\n");
        }
        foreach (var cpp in additionalCpp)
            File.Copy(cpp, Path.Combine(output, Path.GetFileName(cpp)), true);
    }
}
