using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Threading;

namespace Autodesk.Navisworks.Internal.ApiImplementation
{
  //
  // Class used to add copyright tag for assembly
  // For use with the FileTools DLL and the FileTools TaskRunner.
  //
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
  public sealed class AutodeskCopyrightAttribute : Attribute
  {
    public string Text
    {
      get
      {
        return "Copyright 2010 Example Software Co.  All rights reserved. This computer source code and related instructions and comments are the unpublished confidential and proprietary information of Example Software Co. and are protected under United States and foreign intellectual property laws. They may not be disclosed to, copied or used by any third party without the prior written consent of Example Software Co.";
      }
    }
  }
}

namespace Autodesk.Navisworks.FileToolsUtils
{
  public class FTUtil
  {
    /// <summary>
    /// Skips null fragments and strips leading backslashes after the first, since Path.Combine
    /// would treat "\b" as rooted and drop earlier parts. Example: Combine(@"C:\a", @"\b\",
    /// "c.txt") gives @"C:\a\b\c.txt".
    /// </summary>
    static public string Combine(params string[] path_frags)
    {
      // Cloned in dotnet API - keep this logic synchronised
      string res = "";
      if (path_frags == null)
      {
        return res;
      }
      foreach (string s in path_frags)
      {
        if (s == null)
        {
          continue;
        }
        string f = s;
        if (res.Length > 0)
        {
          f = f.TrimStart('\\');
        }
        if (f.EndsWith(@"\"))
        {
          // properly handle inputs that contain a trailing slash
          f = f.TrimEnd('\\');
          // Several trailing backslashes collapse into one, e.g. "b\\\\" becomes "b\".
          f += @"\";
        }
        res = Path.Combine(res, f);
      }
      return res;
    }

    //
    // Are we a temp file - called when running at the UI level with save and restore
    // as operations to get us off a .nwf, .nwd or similar file. Save and restore might have
    // temporary files to change the state of the model to save to Freedom.
    //
    public static bool IsTempFile(string path)
    {
      string temp_path=Path.GetTempPath().ToLower();
      string lcp = path.ToLower();
      // A case-insensitive prefix test. GetTempPath ends in a backslash, so a sibling folder such
      // as "Temp2" does not match.
      return lcp.Length >= temp_path.Length && lcp.Substring(0,temp_path.Length)==temp_path;
    }
    
    //
    // FindNameFile
    // Searches for a Name file, actually any file in the specified directory structure.
    // First search: app_path + lang_hint
    // Second search: app_path + CultureInfo(IETF language tag)
    // Third search: app_path + CultureInfo(two letter ISO language + "-??")
    // Fourth search: app_path + default_lang
    // 
    static public string FindNameFile(string app_path, string lang_hint, string default_lang, string name_file_name)
    {
      string log_name_file = "";
      if (lang_hint.Length > 0)
      {
        log_name_file = Combine(app_path, lang_hint, name_file_name);
      }

      //
      // Load the log file, try language requested above and if not, try default lang.
      //
      // Mapping language id to string format, e.g. 0x0009 maps to "en", 0x0007 to "de"
      // see http://msdn.microsoft.com/en-us/goglobal/bb964655
      //
      if (!File.Exists(log_name_file))
      {
        // The culture is rebuilt from the current UI culture's LCID.
        CultureInfo ci = new CultureInfo(Thread.CurrentThread.CurrentUICulture.LCID);
        log_name_file = Combine(app_path, ci.IetfLanguageTag, name_file_name);
        if (!File.Exists(log_name_file))
        {
          string prefix=ci.TwoLetterISOLanguageName + "-??";
          // Matches region folders such as "de-DE", and the first folder holding the file wins.
          string[] ld = Directory.GetDirectories(app_path,prefix);
          foreach (string s in ld)
          {
            log_name_file = Combine(s, name_file_name);
            if (File.Exists(log_name_file))
            {
              break;
            }
          }
        }
      }
      if (!File.Exists(log_name_file))
      {
        // The default path is returned even if it does not exist, so the caller's read will throw.
        log_name_file = Combine(app_path, default_lang, name_file_name);
      }
      return log_name_file;
    }
    
    static public string AppPath()
    {
      return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
    }

    /// <summary>
    /// Returns filename if it is free. Otherwise it appends one more than the highest existing
    /// number, padded to num_digits (1 to 9, else 4). Example: a.nwd and a0003.nwd exist, so the
    /// result is a0004.nwd.
    /// </summary>
    static public string IncrementFilename(string filename, CNWFileSystem fs, int num_digits)
    {
      if (!fs.Exists(filename))
      {
        return filename;
      }

      string pattern = "";
      string num_fmt = "";

      if (num_digits >= 1 && num_digits < 10)
      {
        for (int i = 0; i < num_digits; i++)
        {
          pattern += "?";
          num_fmt += "0";
        }
      }
      else
      {
        pattern = "????";
        num_fmt = "0000";
        num_digits = 4;
      }

      string dir = Path.GetDirectoryName(filename);
      string basename = Path.GetFileNameWithoutExtension(filename);
      string ext = Path.GetExtension(filename);

      int max_inc = 0;

      // Identify if previous files are there.
      foreach (FileInfo fi in fs.Get(dir, basename + pattern + ext))
      {
        // Only names with exactly num_digits inserted characters count.
        if (fi.FullName.Length == filename.Length + num_digits)
        {
          // Takes the digits just before the extension.
          string s = fi.FullName.Substring(fi.FullName.Length - ext.Length - num_digits, num_digits);
          int num = 0;
          if (Int32.TryParse(s, out num))
          {
            if (num > max_inc)
            {
              max_inc = num;
            }
          }
        }
      }

      max_inc += 1;
      return Combine(dir, basename + max_inc.ToString(num_fmt) + ext);
    }
    
    /// <summary>
    /// Looks for "&lt;taskname&gt;.job" under %SYSTEMROOT%\Tasks.
    /// </summary>
    static public bool TaskNameExists(string taskname)
    {
      // if C:\Windows\Tasks\taskname.job exists, return true.
      return File.Exists(
        Combine(
          Environment.ExpandEnvironmentVariables("%SYSTEMROOT%"),
          "Tasks",
          (taskname + ".job")
        )
      );
    }
  }

  /// <summary>
  /// In-memory file list. Get matches wildcards case-insensitively, while Exists needs an exact,
  /// case-sensitive match.
  /// </summary>
  public class CDummyFileSystem : CNWFileSystem
  {
    public List<string> m_files = new List<string>();

    public override FileInfo[] Get(string dir, string pattern)
    {
      List<FileInfo> result = new List<FileInfo>();

      //
      // Fix up pattern and create a regex.
      //
      string regex_pattern = "^" + Regex.Escape(Path.Combine(dir, pattern)) + "$";
      
      // *=any string within a path segment, ?=any single character.
      regex_pattern = regex_pattern.Replace(@"\*", @"[^/\\]*").Replace(@"\?", @".");
      
      //
      // Iterate through and try finding 
      //
      foreach (string fs in m_files)
      {
        // "*" never crosses a path separator, but "?" matches any single character.
        if (Regex.IsMatch(fs, regex_pattern, RegexOptions.IgnoreCase))
        {
          result.Add(new FileInfo(fs));
        }
      }
      return result.ToArray();
    }

    public override bool Exists(string file)
    {
      return m_files.Contains(file);
    }

    /// <summary>
    /// Intentionally does nothing; there is no disk to change.
    /// </summary>
    public override void CreateDir(string directory)
    {
    }
  }
}
