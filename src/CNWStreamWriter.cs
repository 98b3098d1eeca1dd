/*
 * Thin overridable wrappers over StreamWriter, StreamReader and File.OpenText, through which
 * NWTask reads and writes its input file list.
 */
using System.IO;

public class CNWStreamWriter
{
  public StreamWriter m_sr;

  public virtual void WriteLine(string text)
  {
    m_sr.WriteLine(text);
  }

  public virtual void Close()
  {
    // Close does nothing when no stream was ever assigned.
    if (m_sr != null)
    {
      m_sr.Close();
    }
  }
}

public class CNWStreamReader
{
  public StreamReader m_sr;

  public virtual string ReadLine()
  {
    return m_sr.ReadLine();
  }
  
  public virtual void Close()
  {
    if (m_sr != null)
    {
      m_sr.Close();
    }
  }
}

public class CNWFileOpener
{
  public virtual CNWStreamReader OpenText(string filename)
  {
    CNWStreamReader reader = new CNWStreamReader();
    reader.m_sr = File.OpenText(filename);
    return reader;
  }
}
