/*
 * Converts the given assemblies to C++ and then, if a builder is chosen, compiles the generated
 * code. Run resets both option classes, hands the arguments to OptionsParser.Prepare, picks an
 * absolute output directory and resolves the builder. It then times and profiles the conversion,
 * records the elapsed time in Stats and passes the output directory to the builder. Main prints
 * any escaping exception and rethrows it, so 0 is returned only when Run completes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NiceIO;
using Unity.Options;
using Unity.IL2CPP;
using Unity.IL2CPP.Building;
using Unity.TinyProfiling;

namespace il2cpp
{
    public class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                using (TinyProfiler.Section("il2cpp.exe"))
                {
                    Run(args);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("il2cpp.exe didn't catch exception: " + ex);
                // Rethrowing keeps the original stack trace and makes the process fail instead of
                // returning 0.
                throw;
            }
            return 0;
        }

        static void Run(string[] args)
        {
            // Defaults are set before Prepare so that values from the arguments replace them, not
            // the other way round.
            CodeGenOptions.SetToDefaults();
            IL2CPPOptions.SetToDefaults();

            OptionsParser.Prepare(args, typeof(Program).Assembly);

            // With no directory given, a new temporary directory is used; a relative path is
            // anchored to the current directory.
            NPath cppOutputDirectory = IL2CPPOptions.Generatedcppdir == null ? NPath.CreateTempDirectory("il2cpp_generatedcpp") : new NPath(IL2CPPOptions.Generatedcppdir);
            if (cppOutputDirectory.IsRelative)
                cppOutputDirectory = NPath.CurrentDirectory.Combine(cppOutputDirectory);

            if (IL2CPPOptions.ProfilerReport)
                TinyProfiler.ConfigureOutput(cppOutputDirectory.Combine("profile.svg"), "IL2CPP " + IL2CPPOptions.Assembly.First());

            // The builder is resolved before conversion, so an unknown builder name fails before
            // any conversion work is done.
            var builder = BuilderFor(IL2CPPOptions.Builder);

            var conversionSW = new Stopwatch();
            conversionSW.Start();

            using (TinyProfiler.Section("ConvertAssemblies"))
            {
                AssemblyConverter.ConvertAssemblies(IL2CPPOptions.Assembly, cppOutputDirectory, IL2CPPOptions.AdditionalCpp);
            }

            conversionSW.Stop();
            Stats.ConversionMilliseconds = conversionSW.ElapsedMilliseconds;

            if (CodeGenOptions.EnableStats)
                Stats.WriteStats(Console.Out);

            if (builder != null)
            {
                using (TinyProfiler.Section("Build"))
                {
                    builder.Build(IL2CPPOptions.Out, cppOutputDirectory, IL2CPPOptions.IgnoreOldObjectFiles);
                }
            }
        }

        static IL2CPPOutputBuilder BuilderFor(string builderName)
        {
            // The two keywords are checked before any type lookup.
            if (builderName == "native") // it's a keyword
                return IL2CPPOutputBuilder.ForCurrentPlatform();
            if (builderName == "none") // it's a keyword
                return null;

            // For example, "Foo" becomes "FooIL2CPPOutputBuilder", looked up ignoring case in the
            // assembly that defines IL2CPPOutputBuilder.
            var typeName = builderName + "IL2CPPOutputBuilder";
            var type = typeof(IL2CPPOutputBuilder).Assembly.GetType(typeName, false, true);
            if (type == null)
                throw new ArgumentException("Cannot find buildertype: " + typeName);
            // The "as" cast yields null for a type that does not derive from IL2CPPOutputBuilder,
            // which triggers the second error.
            var builder = Activator.CreateInstance(type) as IL2CPPOutputBuilder;
            if (builder == null)
                throw new ArgumentException("Builders need to derive from IL2CPPOutputBuilder");
            return builder;
        }

        [ProgramOptions]
        public static class IL2CPPOptions
        {
            public static string[] Assembly;
            public static string Generatedcppdir;
            public static string Builder;

            public static List<string> AdditionalCpp = new List<string>();

            public static string Out;
            public static bool IgnoreOldObjectFiles = false;

            public static bool ProfilerReport;

            public static void SetToDefaults()
            {
                Out = null;
                // The "native" default means the output is compiled for the current platform
                // unless another builder is named.
                Builder = "native";
                Generatedcppdir = null;
                Assembly = null;
                AdditionalCpp = new List<string>();
                IgnoreOldObjectFiles = false;
            }
        }
    }
}
