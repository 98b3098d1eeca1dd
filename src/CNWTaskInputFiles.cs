using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class CNWTaskInputFiles
{
  // File specs, e.g. C:\models\some_mss_file.mss or C:\models\*.*
  public List<string> m_file_specs = new List<string>();

  /// <summary>
  /// Lazily yields ExpandWithDuplicates' paths without case-insensitive repeats, keeping the first
  /// spelling and the original order.
  /// </summary>
  public IEnumerable Expand(List<string> allowable_exts, CNWFileSystem fs)
  {
    Dictionary<string, bool> seen = new Dictionary<string, bool>();
    foreach (string s in ExpandWithDuplicates(allowable_exts, fs))
    {
      string sl = s.ToLower();
      if (!seen.ContainsKey(sl))
      {
        seen.Add(sl, true);
        yield return s;
      }
    }
  }

  public IEnumerable ExpandWithDuplicates(List<string> allowable_exts, CNWFileSystem fs)
  {
    foreach (string fs_raw in m_file_specs)
    {
      string dir = Path.GetDirectoryName(fs_raw);
      string pattern = Path.GetFileName(fs_raw);

      // Only the exact "*.*" pattern gets the NWC filtering. Any other pattern returns every
      // acceptable match.
      if (pattern == "*.*")
      {
        // Wildcard for getting files. 
        var good_nwcs = new List<string>();
        //
        // Filter NWCs that have corresponding files -- and don't try 
        // to find out what this means for the specificed wildcard.
        //
        foreach (FileInfo fi in fs.Get(dir, "*.nwc"))
        {
          good_nwcs.Add(fi.FullName.ToLower());
        }
        //
        // Find all files.
        //
        var files = fs.Get(dir, pattern);

        //
        // Remove NWCs for which we have (sister files)
        //
        if (good_nwcs.Count > 0)
        {
          // Drops each NWC that has a non-NWC sister with the same base name. Example: with a.dwg,
          // a.nwc and b.nwc, only b.nwc survives.
          foreach (var fi in files)
          {
            if (fi.Extension.ToLower() != ".nwc")
            {
              good_nwcs.Remove(Path.Combine(fi.DirectoryName, Path.GetFileNameWithoutExtension(fi.FullName) + ".nwc").ToLower());
              if (good_nwcs.Count == 0)
              {
                // Stops early once every NWC has a sister.
                break;
              }
            }
          }
        }

        //
        // Generate list, removing NWCs filtered above.
        //
        foreach (var fi in files)
        {
          string fi_full = fi.FullName;

          string fi_ext = Path.GetExtension(fi_full).ToLower();
          if (IsAcceptable(fi_full, allowable_exts))
          {
            if (fi_ext == ".nwc")
            {
              if (good_nwcs.Contains(fi_full.ToLower()))
              {
                yield return fi_full;
              }
            }
            else
            {
              yield return fi_full;
            }
          }
        }
      }
      else 
      {
        // Wildcard for getting files.  Could be a wildcard pattern or a straightforward filename.
        // Don't check for any duplicates as this is intended to be a fixed filespec.
        foreach(var fi in fs.Get(dir, pattern))
        {
          if (IsAcceptable(fi.FullName, allowable_exts))
          {
            yield return fi.FullName;
          }
        }
      }
    }
  }

  /// <summary>
  /// True when the lower-cased extension is listed, e.g. ".dwg". Otherwise the name is matched
  /// case-insensitively against "*" plus each entry, which also catches entries such as ".DWG" or
  /// ".tar.gz".
  /// </summary>
  public bool IsAcceptable(string filename, List<string> allowable_exts)
  {
    string ext = Path.GetExtension(filename).ToLower();
    if (allowable_exts.Contains(ext))
    {
      return true;
    }

    Autodesk.Navisworks.FileToolsUtils.CDummyFileSystem cdfs = new Autodesk.Navisworks.FileToolsUtils.CDummyFileSystem();
    cdfs.m_files.Add(filename);
    string dir = Path.GetDirectoryName(filename);

    foreach (var e in allowable_exts)
    {
      var l = cdfs.Get(dir, "*" + e);
      if (l.Length > 0)
      {
        return true;
      }
    }
    return false;
  }
}
