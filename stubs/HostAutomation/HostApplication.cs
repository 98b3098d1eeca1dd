//
// Stand-in for the host CAD application's automation API, which these machines lack. It starts no
// host and runs no plugin: ExecuteAddInPlugin only appends one line, the plugin id and the
// arguments it was given, to the log file that follows "/log" in those arguments.
//
using System;
using System.IO;

namespace Autodesk.Navisworks.Api.Automation
{
  public class NavisworksApplication : IDisposable
  {
    public void ExecuteAddInPlugin(string plugin_id, params string[] args)
    {
      int log_idx = Array.IndexOf(args, "/log");
      File.AppendAllText(args[log_idx + 1], plugin_id + " " + string.Join(" ", args) + Environment.NewLine);
    }

    public void Dispose()
    {
    }
  }
}
