/*
 * Mirror extensions that write a DateTime as its 64-bit tick count and rebuild it from that count.
 */
using Mirror;
using System;

public static class DateTimeReaderWriter
{
    public static void WriteDateTime(this NetworkWriter writer, DateTime dateTime)
    {
        writer.WriteInt64(dateTime.Ticks);
    }

    public static DateTime ReadDateTime(this NetworkReader reader)
    {
        return new DateTime(reader.ReadInt64());
    }
}
