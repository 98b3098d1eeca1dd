using System.IO;
using System.Threading;
using System;
using System.Collections.Generic;

using Autodesk.Navisworks.FileToolsUtils;
using Autodesk.Navisworks.Api.Automation;


namespace FiletoolsTaskRunner
{
  class Program
  {
    /// <summary>
    /// Set before the tail thread starts and cleared after the plugin returns or throws, which ends
    /// Tail's loop.
    /// </summary>
    static bool l_continue_tailing;

    /// <summary>
    /// Usage errors print only the usage text, while any other error also prints the full
    /// exception.
    /// </summary>
    private static void Main(string[] args)
    {
      try
      {
        _Main(args);
      }
      catch (CInvalidCommandLineArgsException e)
      {
        Console.WriteLine(e.Message);
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        Console.WriteLine("-----------------------");
        Console.WriteLine(e.ToString());
        Console.WriteLine("-----------------------");
      }
    }
    
    private static void _Main(string[] args)
    {
      string lang = "";
      //
      // Check for language in last 2 args.
      //
      if (args.Length > 2 && args[args.Length - 2].ToLower() == "/lang")
      {
        lang = args[args.Length - 1];
        List<string> nargs = new List<string>(args);
        // Removing the last index first keeps args.Length - 2 pointing at "/lang".
        nargs.RemoveAt(args.Length - 1);
        nargs.RemoveAt(args.Length - 2);
        args = nargs.ToArray();
      }

      //
      // Find log name file.
      //
      string log_name_file = FTUtil.FindNameFile(
            FTUtil.AppPath(),
            lang,
            "en-US",
            "filetools_log.name"
            );

      //
      // Load file.
      //
      CNameParser name_parser = new CNameParser();
      // A missing name file throws here, and a key missing from it throws KeyNotFoundException in
      // the Format below.
      string log_names_text = File.ReadAllText(log_name_file);
      Dictionary<string, string> LogNames = name_parser.Read(log_names_text);

      //
      // Work out usage if required.
      //
      string usage_str = String.Format("{0} FileToolsTaskRunner.exe /i <{1}> [/of <{2}>|/od <{3}>|/osd] [/view] [/over|/inc] [/lang <{4}>] [/version <{14}>]\n\t/i\t{5}\n\t/of\t{6}\n\t/od\t{7}\n\t/osd\t{8}\n\t/view\t{9}\n\t/over\t{10}\n\t/inc\t{11}\n\t/lang\t{12}\n\t/version\t{13}\n",
    LogNames["usage"],
    LogNames["input_file_arg"],
    LogNames["output_file_arg"],
    LogNames["output_dir_arg"],
    LogNames["lang_arg"],
    LogNames["slash_i_desc"],
    LogNames["slash_of_desc"],
    LogNames["slash_od_desc"],
    LogNames["slash_osd_desc"],
    LogNames["slash_view_desc"],
    LogNames["slash_over_desc"],
    LogNames["slash_inc_desc"],
    LogNames["slash_lang_desc"],
    LogNames["slash_version_desc"],
    LogNames["version_arg"]
    );

      //
      // Parse args and set up members of the NWTask object.
      //
      NWTask nwTask = new NWTask();
      // Built in advance, but thrown only on a syntax error.
      nwTask.ProcessCommandLineArgs(args, new CInvalidCommandLineArgsException(usage_str), new CNWFileOpener());

      string temp_log_file = "";
      Thread tail_thread = null;
      // With no /log, the plugin writes to a temp log that is echoed to the console and deleted
      // afterwards.
      if (string.IsNullOrWhiteSpace(nwTask.m_log_file))
      {
        // Generate a log file and write out to the console.
        temp_log_file = Path.GetTempFileName();
        nwTask.m_log_file = temp_log_file;

        // We cannot pass the args if they contain speechmarks, but this achieves the capablility of supporting the Navisworks 2013 mode of running.
        args = nwTask.GenerateCommandLineArgs(false);
        l_continue_tailing = true;
        tail_thread = new Thread(() =>
            {
              // Background, so the thread cannot keep the process alive.
              Thread.CurrentThread.IsBackground = true;
              Tail(temp_log_file);
            }
        );
        tail_thread.Start();
      }

      try
      {
        using (var naApp = new NavisworksApplication())
        {
          // Blocks until the plugin finishes.
          naApp.ExecuteAddInPlugin("BatchUtility.Plugin.Navisworks", args);
        }
      }
      finally
      {
        if (!string.IsNullOrEmpty(temp_log_file))
        {
          l_continue_tailing = false;
          tail_thread.Join();
          // Only the temp log is deleted; a log named by the user is kept.
          File.Delete(temp_log_file);
        }
      }
    }

    /// <summary>
    /// Echoes the lines of the new, empty temp log as they are written, polling every 100 ms, and
    /// reads once more after l_continue_tailing is cleared. FileShare.ReadWrite lets the plugin
    /// keep writing meanwhile.
    /// </summary>
    static void Tail(string filepath)
    {
      using (var fs = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (var sr = new StreamReader(fs))
      {
        // From the start, since the plugin may write before this thread opens the file.
        long lastMaxOffset = 0;

        bool tailing = true;
        while (tailing)
        {
          tailing = l_continue_tailing;
          Thread.Sleep(100);

          /* If the length of the file is same as the last time we checked, do nothing */
          if (sr.BaseStream.Length == lastMaxOffset)
            continue;

          /* Seek to the last max offset */
          sr.BaseStream.Seek(lastMaxOffset, SeekOrigin.Begin);

          /* read out of the file until the EOF */
          string line = "";
          while ((line = sr.ReadLine()) != null)
            Console.WriteLine(line);

          /* update the last max offset */
          lastMaxOffset = sr.BaseStream.Position;
        }
      }
    }
  }
}
