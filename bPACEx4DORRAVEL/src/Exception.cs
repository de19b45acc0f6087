/*
 * Defines the exceptions that print jobs throw: four subclasses share PrintException's integer
 * Max, while the last two derive straight from Exception and carry no data.
 */
using System;

namespace bPACEx4DORRAVEL
{
  /// <summary>
  /// Each print exception carries the page or copy limit that was exceeded, for the caller's
  /// message.
  /// </summary>
  [Serializable]
  public class PrintException : Exception
  {
    /// <summary>
    /// The setter is private, so Max is fixed by the constructor.
    /// </summary>
    public int Max { get; private set; }
    public PrintException(int max) { Max = max; }
  }
  [Serializable]
  public class CopyException : PrintException
  {
    public CopyException(int max) : base(max) { }
  }
  [Serializable]
  public class SerialNumberCountException : PrintException
  {
    public SerialNumberCountException(int max) : base(max) { }
  }
  [Serializable]
  public class PageLimitException : PrintException
  {
    public PageLimitException(int max) : base(max) { }
  }
  [Serializable]
  public class RangeException : PrintException
  {
    /// <summary>
    /// Max here holds the table's row count, or 0, not a page or copy limit.
    /// </summary>
    public RangeException(int max) : base(max) { }
  }
  /// <summary>
  /// Having no fields, this and the next exception are told apart by type alone.
  /// </summary>
  [Serializable]
  public class SerialNumberIsOpenedException : Exception
  {
    public SerialNumberIsOpenedException() { }
  }
  [Serializable]
  public class DriverDamagedException : Exception
  {
    public DriverDamagedException() { }
  }
}
