/*
 * Exception type for a rejected command line; its message carries usage text.
 */
using System;

class CInvalidCommandLineArgsException : Exception
{
  public CInvalidCommandLineArgsException(string message) : base(message) {}
}
