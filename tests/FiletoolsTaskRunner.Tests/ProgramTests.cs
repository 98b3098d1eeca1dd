/*
 * Checks what four command lines print or leave in a log file: a normal run, a run without /log, a
 * run with no output switch, and a missing list file. Each run reads list files made by
 * NWTaskTests.MakeList.
 */
using System;
using System.IO;
using Xunit;

//
// The program's own entry point, as a user starts it. Kept in one class, since each
// test swaps Console.Out.
//
public class ProgramTests
{
  /// <summary>
  /// Console.Out is restored in finally, so an entry point that throws cannot leave later tests
  /// writing into this StringWriter.
  /// </summary>
  private static string Run(params string[] args)
  {
    TextWriter old_out = Console.Out;
    StringWriter output = new StringWriter();
    Console.SetOut(output);
    try
    {
      // The args array is wrapped in an object[] so that Invoke passes it as the single string[]
      // parameter instead of spreading its elements.
      typeof(NWTask).Assembly.EntryPoint.Invoke(null, new object[] { args });
    }
    finally
    {
      Console.SetOut(old_out);
    }
    return output.ToString();
  }

  [Fact]
  public void RunsThePluginWithTheArgumentsAsTypedAndItsLog()
  {
    string list = NWTaskTests.MakeList("a.dwg\n");
    string log = Path.Combine(Path.GetDirectoryName(list), "run.log");
    string[] args = { "/i", list, "/of", "out.nwd", "/log", log, "/appendlog", "/view", "/inc", "/version", "2024" };
    Run(args);
    // The log line must hold the plugin id and every argument in the order typed.
    Assert.Equal("BatchUtility.Plugin.Navisworks " + string.Join(" ", args) + Environment.NewLine, File.ReadAllText(log));
  }

  [Fact]
  public void WithoutLogEchoesATemporaryLogAndDeletesIt()
  {
    string list = NWTaskTests.MakeList("a.dwg\n");
    string output = Run("/i", list, "/od", "out_dir", "/inc");
    // Without /log, the printed line has /log and a temporary path after the output switches and
    // before /inc.
    string prefix = "BatchUtility.Plugin.Navisworks /i " + list + " /od out_dir /log ";
    Assert.StartsWith(prefix, output);
    Assert.EndsWith(" /inc" + Environment.NewLine, output);
    // The token after /log names the temporary log, which must be gone once the run ends.
    Assert.False(File.Exists(output.Substring(prefix.Length).Split(' ')[0]));
  }

  [Fact]
  public void MissingSwitchesPrintUsageInTheFallbackLanguage()
  {
    string usage = Run();
    Assert.StartsWith("Usage: FileToolsTaskRunner.exe /i <input list file> [/of <output file>|/od <output directory>|/osd]", usage);
    // Asking for fr-FR, with no output switch given, prints the same usage text as a run with no
    // arguments.
    Assert.Equal(usage, Run("/i", NWTaskTests.MakeList("a.dwg\n"), "/lang", "fr-FR"));
  }

  [Fact]
  public void MissingListFileIsNamedAsTyped()
  {
    string output = Run("/i", "no_such_list.txt", "/of", "out.nwd");
    // The message repeats the path as typed, not made absolute, followed by a dashed line and
    // details that include the exception type name.
    Assert.StartsWith("Could not find file: no_such_list.txt" + Environment.NewLine + "-----", output);
    Assert.Contains("FileNotFoundException", output);
  }
}
