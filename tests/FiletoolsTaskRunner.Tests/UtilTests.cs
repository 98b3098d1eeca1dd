/*
 * Checks the file-tools helpers against real temporary directories and, for numbered names, also
 * against an in-memory file system. MakeDir creates empty files, in subfolders too, under a fresh
 * temporary directory and returns that directory. The tests cover wildcard expansion of input
 * specs and extension matching, choosing the next numbered output name, path joining, temp-path
 * and scheduled-task checks, finding a name file for a language, and parsing name and session
 * files. Tests that change SYSTEMROOT or the UI culture restore the old value in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.Navisworks.FileToolsUtils;
using Xunit;

public class UtilTests
{
  /// <summary>
  /// Each file's parent folder is created first, so names such as Tasks/nightly.job or en-US/x.name
  /// work.
  /// </summary>
  private static string MakeDir(params string[] files)
  {
    string dir = Directory.CreateTempSubdirectory().FullName;
    foreach (string f in files)
    {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f)));
      File.WriteAllText(Path.Combine(dir, f), "");
    }
    return dir;
  }

  [Fact]
  public void ExpandDropsNwcsWithSistersAndRepeatsThatDifferInCase()
  {
    // On a case-sensitive file system a.dwg and A.DWG are two separate files, and expansion must
    // still keep only one of them.
    string dir = MakeDir("a.dwg", "A.DWG", "a.nwc", "b.nwc", "c.txt");
    CNWTaskInputFiles input = new CNWTaskInputFiles();
    input.m_file_specs.AddRange(new[] { Path.Combine(dir, "*.*"), Path.Combine(dir, "a.nwc"), Path.Combine(dir, "b.nwc") });
    // The wildcard yields one dwg and b.nwc, while a.nwc is dropped for its sister a.dwg and c.txt
    // for its extension. The explicit a.nwc is then added and the explicit b.nwc is a repeat, so
    // the nwc order is b.nwc, then a.nwc.
    List<string> found = input.Expand(new List<string> { ".dwg", ".nwc" }, new CNWFileSystem()).Cast<string>().ToList();

    Assert.Equal(3, found.Count);
    // Which case form survives depends on enumeration order, so the name is compared ignoring
    // case.
    Assert.Equal(Path.Combine(dir, "a.dwg"), found.Single(f => Path.GetExtension(f) != ".nwc"), ignoreCase: true);
    Assert.Equal(new[] { Path.Combine(dir, "b.nwc"), Path.Combine(dir, "a.nwc") }, found.Where(f => f.EndsWith(".nwc")));
  }

  [Fact]
  public void IsAcceptableMatchesListedExtensionsInAnyCase()
  {
    CNWTaskInputFiles input = new CNWTaskInputFiles();
    List<string> exts = new List<string> { ".DWG", ".tar.gz" };
    // Extensions match in any case and may contain dots: .tar.gz matches b.tar.gz, while c.gz ends
    // in neither listed extension.
    Assert.True(input.IsAcceptable("/m/a.dwg", exts));
    Assert.True(input.IsAcceptable("/m/b.tar.gz", exts));
    Assert.False(input.IsAcceptable("/m/c.gz", exts));
  }

  [Fact]
  public void IncrementFilenameOnDiskGoesPastTheHighestNumber()
  {
    string dir = MakeDir("out.nwd", "out0003.nwd", "out0001.nwd", "out12345.nwd");
    // A name with no file on disk comes back unchanged.
    Assert.Equal(Path.Combine(dir, "free.nwd"), FTUtil.IncrementFilename(Path.Combine(dir, "free.nwd"), new CNWFileSystem(), 4));
    // The existing numbers 1 and 3 give 0004; out12345 must not count as the highest, or the
    // result would be out12346.
    Assert.Equal(Path.Combine(dir, "out0004.nwd"), FTUtil.IncrementFilename(Path.Combine(dir, "out.nwd"), new CNWFileSystem(), 4));
  }

  [Fact]
  public void IncrementFilenameInMemoryDefaultsToFourDigits()
  {
    CDummyFileSystem fs = new CDummyFileSystem();
    fs.m_files.AddRange(new[] { "/m/a.nwd", "/m/a0009.nwd", "/m/A0010.NWD", "/m/a99.nwd" });
    // Although 12 is passed, the result has four digits. A0010.NWD counts despite its case, so 11
    // follows 10, and a99 is passed over, or the result would be a0100.
    Assert.Equal("/m/a0011.nwd", FTUtil.IncrementFilename("/m/a.nwd", fs, 12));
  }

  [Fact]
  public void PathHelpers()
  {
    // The null part is skipped instead of breaking the join.
    Assert.Equal("/a/b/c.txt", FTUtil.Combine("/a", null, "b", "c.txt"));
    // The temp path check ignores case.
    Assert.True(FTUtil.IsTempFile(Path.GetTempPath().ToUpper() + "SAVE.NWD"));
    Assert.False(FTUtil.IsTempFile("/srv/models/a.nwd"));

    string old_root = Environment.GetEnvironmentVariable("SYSTEMROOT");
    // Pointing SYSTEMROOT at a temporary directory that holds Tasks/nightly.job makes nightly a
    // known task and weekly an unknown one.
    Environment.SetEnvironmentVariable("SYSTEMROOT", MakeDir("Tasks/nightly.job"));
    try
    {
      Assert.True(FTUtil.TaskNameExists("nightly"));
      Assert.False(FTUtil.TaskNameExists("weekly"));
    }
    finally
    {
      Environment.SetEnvironmentVariable("SYSTEMROOT", old_root);
    }
  }

  [Fact]
  public void FindNameFileTriesHintThenUiLanguageThenDefault()
  {
    string app = MakeDir("en-US/x.name", "de-DE/x.name");
    CultureInfo old_culture = Thread.CurrentThread.CurrentUICulture;
    try
    {
      Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
      // The hint folder en-US exists, so it is used.
      Assert.Equal(Path.Combine(app, "en-US", "x.name"), FTUtil.FindNameFile(app, "en-US", "en-US", "x.name"));
      // There is no fr-FR folder and no de-AT folder, yet de-DE is returned, so a folder for the
      // same language as the UI culture is accepted.
      Assert.Equal(Path.Combine(app, "de-DE", "x.name"), FTUtil.FindNameFile(app, "fr-FR", "en-US", "x.name"));
      Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
      // The invariant culture matches no folder, so the default en-US is used.
      Assert.Equal(Path.Combine(app, "en-US", "x.name"), FTUtil.FindNameFile(app, "fr-FR", "en-US", "x.name"));
    }
    finally
    {
      Thread.CurrentThread.CurrentUICulture = old_culture;
    }
  }

  [Fact]
  public void NameFileHoldsSingleLineValuesAndBlocks()
  {
    // A line ending in = takes the next line as its value, and ={ starts a block that runs to a
    // lone }. The comment line and the blank lines add no entries, which leaves five keys.
    string text = "first=\n1\nsecond=\n2\n// messages\n\nkey=\nvalue one\n\nblock={\nline 1\nline 2\n}\n\nempty={\n}\n";
    Dictionary<string, string> names = new CNameParser().Read(text.Replace("\n", "\r\n"));
    Assert.Equal(5, names.Count);
    Assert.Equal("1", names["first"]);
    Assert.Equal("2", names["second"]);
    Assert.Equal("value one", names["key"]);
    // Block lines are joined with \r\n because the text was converted to CRLF endings.
    Assert.Equal("line 1\r\nline 2", names["block"]);
    // A block that closes at once gives an empty string.
    Assert.Equal("", names["empty"]);
  }

  [Fact]
  public void SessionFileKeepsTheLastValue()
  {
    // Each line is name=value, with leading spaces dropped from the name. d=4, which lacks a $, is
    // not kept, and the repeated $a keeps its later value, 3.
    Dictionary<string, string> names = new CSessionParser().Read("$a=1\n  $b.c=x\nd=4\n$a=3\n");
    Assert.Equal(2, names.Count);
    Assert.Equal("3", names["$a"]);
    Assert.Equal("x", names["$b.c"]);
  }
}
