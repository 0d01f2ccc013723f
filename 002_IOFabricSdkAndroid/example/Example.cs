// Example caller of the binding library: keeps the settings JSON in memory through ICachedSettingsIo.
using System;
using IO.Fabric.Sdk.Android.Services.Settings;
using Org.Json;

class MemorySettingsIo : Java.Lang.Object, ICachedSettingsIo
{
    long expiresAt;
    JSONObject json;

    /// <summary>
    /// Gives the stored settings only while the current Unix time in milliseconds is before the
    /// expiry. Before any write, expiresAt is 0, so the result is null.
    /// </summary>
    public JSONObject ReadCachedSettings() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() < expiresAt ? json : null;

    public void WriteCachedSettings(long settingsExpiresAt, JSONObject settingsJson)
    {
        expiresAt = settingsExpiresAt;
        json = settingsJson;
    }
}

static class Example
{
    static void Main()
    {
        ICachedSettingsIo io = new MemorySettingsIo();
        // Stores settings that expire an hour from now, so the read on the next line still returns
        // them.
        io.WriteCachedSettings(DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeMilliseconds(), new JSONObject("{\"cache_duration\":3600}"));
        Console.WriteLine(io.ReadCachedSettings());
    }
}
