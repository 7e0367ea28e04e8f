/*
 * Converts a DateTime to Unix time: whole seconds since the epoch, truncated to int.
 */
using System;

namespace QuaroLor
{
  static class DateTimeExtension
  {
    private static readonly DateTime _origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int ToUnixTimestamp(this DateTime dateTime)
    {
      return (int)(dateTime - _origin).TotalSeconds;
    }
  }
}
