/*
 * Holds one batch task: the input file list, the output target, the log file and the switches.
 * ProcessCommandLineArgs validates an argument array and fills the input list through Load.
 * GenerateCommandLineArgs rebuilds an argument array from the fields, which lets Program pass the
 * task, with its generated log path, on to the plugin. Save writes the list back one path per
 * line, and equality compares settings and inputs ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class NWTask
{
  public enum OutputType { File, Dir, SameDirAsSource };

  /// <summary>
  /// Path given after /i; the file it names supplies m_input_files.
  /// </summary>
  public string m_input_source_file;
  public List<string> m_input_files;
  public string m_output;
  public OutputType m_output_type;
  public bool m_overwrite_output;
  public bool m_view_on_output;
  /// <summary>
  /// Empty unless /version is given; only a non-empty value is emitted.
  /// </summary>
  public string m_output_file_version;
  /// <summary>
  /// Empty means no /log was given, and /appendlog is then rejected.
  /// </summary>
  public string m_log_file;
  public bool m_overwrite_log;
  
  public NWTask()
  {
    m_input_files = new List<string>();
    m_overwrite_output = true;
    m_output_type = OutputType.File;
    m_overwrite_log = true;
    m_output = "";
    m_log_file = "";
    m_output_file_version = "";
    m_input_source_file = "";
  }

  /// <summary>
  /// Replaces the input list with each non-empty line, skipping any line containing |, &gt; or
  /// &lt;, then closes the reader.
  /// </summary>
  public void Load(CNWStreamReader sr)
  {
    m_input_files.Clear();

    while (true)
    {
      String text = sr.ReadLine();
      if (text == null) break;
      if (text.Length == 0) continue;
      if (text.Contains("|")) continue;   // Filters not required any more
      if (text.Contains(@">")) continue;  // Outputs not required any more
      if (text.Contains(@"<")) continue;  // Inputs not required any more

      m_input_files.Add(text);
    }
    sr.Close();
  }

  public void ProcessCommandLineArgs(string[] args, Exception e, CNWFileOpener f)
  {
    //
    // Read /INPUT_SOURCE args if they exist.
    //
    if (args.Length < 2)
    {
      throw e;
    }

    if (args[0].ToLower() != "/i")
    {
      throw e;
    }

    m_input_source_file = args[1];
    try
    {
      Load(f.OpenText(m_input_source_file));
    }
    catch (FileNotFoundException)
    {
      // Rethrown with the path so the message names the missing file.
      throw new FileNotFoundException("Could not find file: " + args[1], args[1]);
    }
    //
    // Read output type and address if the exist.
    //
    int argpos = 3;
    try
    {
      // argpos starts at 3, the token after the output switch; /of and /od consume index 3 as
      // their value, moving it to 4.
      if (args[2].ToLower() == "/of")
      {
        m_output_type = OutputType.File;
        m_output = args[3];
        argpos++;
      }
      else if (args[2].ToLower() == "/od")
      {
        m_output_type = OutputType.Dir;
        m_output = args[3];
        argpos++;
      }
      else if (args[2].ToLower() == "/osd")
      {
        m_output_type = OutputType.SameDirAsSource;
      }
      else
      {
        throw e;
      }

      //
      // Log file
      //
      if (args.Length >= argpos + 2 && args[argpos].ToLower() == "/log")
      {
        // A switch name in the log-path slot means the path was left out, so it is rejected.
        m_log_file = args[argpos + 1];
        string t = m_log_file.ToLower();
        if (t == "/appendlog" || t == @"/view" || t == @"/over" || t == @"/inc")
        {
          throw e;
        }
        argpos += 2;
      }

      //
      // Next read all arg_switch arguments.
      //
      bool OverwriteOrIncremementSet = false;
      // Every remaining token must be a known switch; anything else throws e.
      for (int ArgIdx = argpos; ArgIdx < args.Length; ArgIdx++)
      {
        switch (args[ArgIdx].ToLower())
        {
          case "/view":
            // /view is refused when the output is a directory.
            if (m_output_type == OutputType.Dir)
            {
              throw e;
            }
            m_view_on_output = true;
            break;

          case "/over":
            // /over and /inc exclude each other and may appear only once; a second either throws.
            if (OverwriteOrIncremementSet)
            {
              throw e;
            }
            m_overwrite_output = true;
            OverwriteOrIncremementSet = true;
            break;

          case "/inc":
            if (OverwriteOrIncremementSet)
            {
              throw e;
            }
            m_overwrite_output = false;
            OverwriteOrIncremementSet = true;
            break;

          case "/appendlog":
            // /appendlog needs a /log given before it.
            if (m_log_file == "")
            {
              throw e;
            }
            m_overwrite_log = false;
            break;

          case "/version":
            // /version must be followed by a value, which the loop then steps over.
            if (ArgIdx + 1 == args.Length)
            {
              throw e;
            }
            ArgIdx++;
            m_output_file_version=args[ArgIdx];
            break;

          default:
            throw e;
        }
      }
    }
    catch (SystemException)
    {
      // A short argument array raises IndexOutOfRangeException, a SystemException, which is turned
      // into e here.
      throw e;
    }
  }
  
  /// <summary>
  /// Quotes already inside the value are not escaped.
  /// </summary>
  private string WithSpeechMarks(string arg, bool add_speechmarks)
  {
    if (!add_speechmarks)
    {
      return arg;
    }
    return "\"" + arg + "\"";
  }

  /// <summary>
  /// Emits /i, the output switch, /log with /appendlog, then /inc, /view and /version. /over is
  /// never emitted, since overwrite is the default. Example: Dir output C:\out with overwrite off
  /// gives /i, list, /od, C:\out, /inc.
  /// </summary>
  public string[] GenerateCommandLineArgs(bool add_speechmarks = true)
  {
    List<string> cl_args = new List<string>();

    cl_args.Add("/i");
    cl_args.Add(WithSpeechMarks(m_input_source_file, add_speechmarks));

    if (m_output_type == OutputType.SameDirAsSource)
    {
      cl_args.Add("/osd");
    }
    else if (m_output_type == OutputType.File)
    {
      cl_args.Add("/of");
      cl_args.Add(WithSpeechMarks(m_output, add_speechmarks));
    }
    else if (m_output_type == OutputType.Dir)
    {
      cl_args.Add("/od");
      cl_args.Add(WithSpeechMarks(m_output, add_speechmarks));
    }

    if (m_log_file != "")
    {
      cl_args.Add("/log");
      cl_args.Add(WithSpeechMarks(m_log_file, add_speechmarks));
      if (!m_overwrite_log)
      {
        cl_args.Add("/appendlog");
      }
    }

    if (!m_overwrite_output)
    {
      cl_args.Add("/inc");
    }
    if (m_view_on_output)
    {
      cl_args.Add("/view");
    }
    if (m_output_file_version.Length > 0)
    {
      cl_args.Add("/version");
      // The version value is never quoted.
      cl_args.Add(m_output_file_version);
    }

    return cl_args.ToArray();
  }

  public void Save(CNWStreamWriter SW)
  {
    foreach (string i in m_input_files)
    {
      SW.WriteLine(i);
    }
    // The writer is closed even when the list is empty.
    SW.Close();
  }

  public override int GetHashCode()
  {
    // A constant keeps tasks that are equal ignoring case on the same hash; every task falls into
    // one bucket.
    return 1;
  }

  public override bool Equals(object bo)
  {
    // Compares output type, the three switches, and the log and output paths ignoring case.
    // m_input_source_file and m_output_file_version are not compared.
    NWTask another = (bo as NWTask);
    if (another is null)
    {
      return false;
    }
    if (another.m_output_type != m_output_type ||
      another.m_overwrite_log != m_overwrite_log ||
      another.m_overwrite_output != m_overwrite_output ||
      another.m_view_on_output != m_view_on_output
      )
    {
      return false;
    }

    if (another.m_log_file.ToLower() != m_log_file.ToLower() ||
      another.m_output.ToLower() != m_output.ToLower())
    {
      return false;
    }

    // Comparison of input files is not case sensitive.
    string sa = string.Join("|", another.m_input_files.ToArray()).ToLower();
    // The lists are joined with | before comparing, so order matters: [A.nwd, b.nwd] equals
    // [a.NWD, B.nwd] but not [b.nwd, a.nwd].
    string sb = string.Join("|", m_input_files.ToArray()).ToLower();
    return sa == sb;
  }
  
  public static bool operator ==(NWTask a, NWTask b)
  {
    // object.Equals returns true for two nulls and false for one null, and only then calls the
    // override.
    return object.Equals(a, b);
  }
  
  public static bool operator !=(NWTask a, NWTask b)
  {
    return (!object.Equals(a, b));
  }
}
