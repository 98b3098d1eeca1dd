using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Parses a name file into key/value pairs. A single-line value sits on the line after "key=". A
/// multi-line value sits between a "key={" line and a line holding only "}".
/// </summary>
class CNameParser
{
  /// <summary>
  /// Turns CRLF and lone CR into LF so the patterns below only need "\n". CRLF must be replaced
  /// first, or each CRLF would become two line breaks.
  /// </summary>
  protected string FixLFs(string text)
  {
    text = text.Replace("\r\n", "\n");
    text = text.Replace("\r", "\n");
    return text;
  }

  public virtual Dictionary<string,string> Read(string text)
  {
    Dictionary<string,string> results = new Dictionary<string, string>();

    text = FixLFs(text);

    //
    // Find and parse all key=value pairs which are not in {} blocks
    // for single line texts.
    //
    // We allow spaces before and after the tokens.
    //
    foreach( Match MT in Regex.Matches( text, @"(?<!\{\s*)^([A-Za-z0-9_]+)\s*?\=\s*?\n(.*)\n" ,RegexOptions.Multiline))
    {
      // Add tag to results.
      results.Add(MT.Groups[1].Value,MT.Groups[2].Value);
    }
    
    //
    // Find and parse all key={} pairs, for multiline values
    //
    foreach( Match MT in Regex.Matches( text,  @"^([A-Za-z0-9_]+)\s*?\=\s*?\{\s*?\n",  RegexOptions.Multiline))
    {
      // Find end of chunk (effectively the next ^}$).
      int chunk_start=MT.Groups[0].Index + MT.Groups[0].Length;
      // The search starts at the opening line's own "\n", so a "}" on the very next line is still
      // found. That gives chunk_end below chunk_start, which the else branch stores as an empty
      // value.
      int chunk_end = text.IndexOf("\n}\n",chunk_start-1);  
      
      if (chunk_end > chunk_start)
      { 
        // Take the chunk as a substring, fix up the LFs so all are \r\n and
        // add the chunk to the results dictionary.
        // 
        string chunk = text.Substring(chunk_start, chunk_end - chunk_start);
        // Multi-line values are returned with CRLF line endings.
        chunk = chunk.Replace("\n", "\r\n");
        // A key that appears twice in the file makes Add throw, here and in the single-line loop
        // above.
        results.Add(MT.Groups[1].Value, chunk);
      }
      else
      {
        results.Add(MT.Groups[1].Value, "");
      }
    }
    return results;
  }
}

/// <summary>
/// Reads every "$name=value" line. A repeated name replaces the earlier value instead of throwing.
/// </summary>
class CSessionParser : CNameParser
{
  public override Dictionary<string, string> Read(string text)
  {
    // This Regex pattern only matches 1 line. Thus we don't require \n$ since we'll 
    // be performing line by line regexes.
    //  \s*    - allow leading spaces
    //  (\$...)     - names from the session file will always have '$'s in them
    //  \s*?   - Allow trailing spaces
    //  \=     - Required '=' sign
    //  (.*)   - Match the rest of the text - (it can be "")
    //  \n     - Ensure we match to the end of the line
    //
    Dictionary<string, string> results = new Dictionary<string, string>();

    text = FixLFs(text);

    // A last line with no trailing line break is not matched.
    foreach (Match MT in Regex.Matches(text, @"^\s*(\$[A-Za-z0-9_.]+)\s*?\=(.*)\n",RegexOptions.Multiline))
    {
      // Add tag to results (Always override - we want the very last value to file.) 
      results[MT.Groups[1].Value] = MT.Groups[2].Value;
    }
    return results;
  }
}
