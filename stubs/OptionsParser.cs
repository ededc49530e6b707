// Stand-in for the options library, which no registry serves: sets [ProgramOptions] fields from --name=value.
using System.Reflection;

namespace Unity.Options;

public class ProgramOptionsAttribute : Attribute;

public static class OptionsParser
{
    public static void Prepare(string[] args, Assembly assembly)
    {
        var fields = assembly.GetTypes().Where(t => t.IsDefined(typeof(ProgramOptionsAttribute))).SelectMany(t => t.GetFields()).ToList();
        foreach (var arg in args)
        {
            var parts = arg.Split('=', 2);
            var field = fields.FirstOrDefault(f => string.Equals("--" + f.Name, parts[0], StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Unknown option: " + arg);
            var value = parts.Length > 1 ? parts[1] : null;
            var type = field.FieldType;
            field.SetValue(null, type == typeof(bool) ? value == null || bool.Parse(value)
                : type == typeof(string) ? value
                : type == typeof(string[]) ? value.Split(',') : value.Split(',').ToList());
        }
    }
}
