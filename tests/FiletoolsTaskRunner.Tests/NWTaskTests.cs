/*
 * Tests that an NWTask reads its input list from a text file, rejects bad switch sets by throwing
 * the exception the caller passes in, and turns its settings back into arguments. MakeList writes
 * text to list.txt in a fresh temporary directory and returns that path, and ProgramTests reuses
 * it. Each test builds a fresh task, runs it through Load or ProcessCommandLineArgs, and then
 * checks its fields, the saved text or the generated arguments.
 */
using System;
using System.IO;
using Xunit;

public class NWTaskTests
{
  internal static string MakeList(string text)
  {
    string list = Path.Combine(Directory.CreateTempSubdirectory().FullName, "list.txt");
    File.WriteAllText(list, text);
    return list;
  }

  [Fact]
  public void LoadSkipsBlankAndRedirectLinesAndSaveWritesTheList()
  {
    // Of the six lines, the blank one, the piped b.dwg|dwg, <in.txt and out.txt> must all be
    // dropped, leaving a.dwg and the wildcard spec in that order.
    string list = MakeList("a.dwg\n\nb.dwg|dwg\n<in.txt\nout.txt>\nC:\\models\\*.*\n");
    NWTask task = new NWTask();
    task.Load(new CNWFileOpener().OpenText(list));
    Assert.Equal(new[] { "a.dwg", "C:\\models\\*.*" }, task.m_input_files);

    string saved = list + ".saved";
    // Save writes through the writer held in m_sr and must end each kept line with
    // Environment.NewLine, so the expected text is built the same way.
    task.Save(new CNWStreamWriter { m_sr = new StreamWriter(saved) });
    Assert.Equal("a.dwg" + Environment.NewLine + "C:\\models\\*.*" + Environment.NewLine, File.ReadAllText(saved));
  }

  /// <summary>
  /// The bad sets are: an empty line, an unknown first switch, /i with no output switch, /of, /log
  /// or /version with no value after it, an unknown /ox, /od with /view, /over with /inc,
  /// /appendlog without /log, and an unknown switch after /osd.
  /// </summary>
  [Theory]
  [InlineData("")]
  [InlineData("/x LIST /of out.nwd")]
  [InlineData("/i LIST")]
  [InlineData("/i LIST /of")]
  [InlineData("/i LIST /ox out.nwd")]
  [InlineData("/i LIST /od out_dir /view")]
  [InlineData("/i LIST /of out.nwd /over /inc")]
  [InlineData("/i LIST /of out.nwd /appendlog")]
  [InlineData("/i LIST /of out.nwd /version")]
  [InlineData("/i LIST /of out.nwd /log /appendlog")]
  [InlineData("/i LIST /of out.nwd /log /over")]
  [InlineData("/i LIST /osd /bogus")]
  public void UsageErrorsThrowTheUsageException(string switches)
  {
    // LIST becomes a real list path so that only the switches can cause the failure, and
    // RemoveEmptyEntries turns the empty case into a zero-length array.
    string[] args = switches.Replace("LIST", MakeList("a.dwg\n")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
    Exception usage = new CInvalidCommandLineArgsException("usage");
    // Assert.Same requires that the given instance itself is thrown, not a new exception of the
    // same type.
    Assert.Same(usage, Assert.ThrowsAny<Exception>(() => new NWTask().ProcessCommandLineArgs(args, usage, new CNWFileOpener())));
  }

  [Fact]
  public void GeneratedArgumentsReadBackIntoAnEqualTask()
  {
    string list = MakeList("a.dwg\nb.nwc\n");
    Exception usage = new CInvalidCommandLineArgsException("usage");
    NWTask task = new NWTask();
    task.ProcessCommandLineArgs(new[] { "/i", list, "/od", "Out Dir", "/log", "run.log", "/appendlog", "/inc", "/version", "2024" }, usage, new CNWFileOpener());
    // By default each path value is wrapped in double quotes, here the list, Out Dir and run.log,
    // while the switches and 2024 stay bare.
    Assert.Equal(new[] { "/i", "\"" + list + "\"", "/od", "\"Out Dir\"", "/log", "\"run.log\"", "/appendlog", "/inc", "/version", "2024" }, task.GenerateCommandLineArgs());

    NWTask read_back = new NWTask();
    // The arguments are generated with false and read into a second task, which must then compare
    // equal under ==.
    read_back.ProcessCommandLineArgs(task.GenerateCommandLineArgs(false), usage, new CNWFileOpener());
    Assert.True(read_back == task);
    // Equality ignores case in the output value, since OUT DIR still matches Out Dir.
    read_back.m_output = "OUT DIR";
    Assert.True(read_back == task);
    // Input order counts: reversing the two files makes the tasks unequal.
    read_back.m_input_files.Reverse();
    Assert.True(read_back != task);
    // Comparing with null through == and calling Equals with a string both return false without
    // throwing.
    Assert.False(task == null);
    Assert.False(task.Equals("run.log"));
  }
}
