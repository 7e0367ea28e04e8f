/*
 * These tests cover the fastJSON parser and pretty-printer, the GetOpt readers on parsed JSON
 * dictionaries, and the Log threshold together with StopWatch. The log test hooks
 * Application.logMessageReceived and Log.ThresholdChanged, then in finally unhooks both and sets
 * the threshold back to Warn, so no later test inherits its handlers or level.
 */
using System.Collections.Generic;
using FenleNix;
using FenleNix.Impl;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UtilityTests
    {
        [Fact]
        public void FastJsonParsesIntoDictionariesListsAndNumbers()
        {
            var json = (Dictionary<string, object>)FenleNix.fastJSON.JSON.Instance.Parse(
                "{\"a\": [1, -2.5e1, \"x\\n\\u0041\"], \"b\": {\"c\": true, \"d\": null}, \"e\": false}");
            var list = (List<object>)json["a"];
            // Plain integers come back as long and exponent forms as double, so -2.5e1 reads as
            // -25.0.
            Assert.Equal(1L, list[0]);
            Assert.Equal(-25.0, list[1]);
            Assert.Equal("x\nA", list[2]);
            var inner = (Dictionary<string, object>)json["b"];
            Assert.Equal(true, inner["c"]);
            Assert.Null(inner["d"]);
            Assert.Equal(false, json["e"]);
            // The quote, comma and colon inside the string value must stay inside it and not be
            // laid out as JSON structure.
            Assert.Contains("\"it's, a: b\"", FenleNix.fastJSON.Formatter.PrettyPrint("{\"s\":\"it's, a: b\"}"));
            // Input cut off mid-array and text after a complete value must both fail to parse.
            Assert.ThrowsAny<System.Exception>(() => FenleNix.fastJSON.JSON.Instance.Parse("[1,"));
            Assert.ThrowsAny<System.Exception>(() => FenleNix.fastJSON.JSON.Instance.Parse("{} x"));
        }

        [Fact]
        public void JsonUtilsReadValuesWithDefaults()
        {
            var json = new Dictionary<string, object> { { "n", 5L }, { "b", true }, { "s", "text" }, { "nil", null }, { "o", new Dictionary<string, object>() } };
            // A long value is read back as its text, "5".
            Assert.Equal("5", json.GetOptString("n"));
            // A key that holds null yields the given default, just as a missing key does.
            Assert.Equal("def", json.GetOptString("nil", "def"));
            Assert.True(json.GetOptBool("b"));
            Assert.True(json.GetOptBool("missing", true));
            Assert.Equal(5, json.GetOptInt("n"));
            // A string that is not a number yields the default, 7; likewise GetOptJson gives null
            // for a value that is not a dictionary.
            Assert.Equal(7, json.GetOptInt("s", 7));
            Assert.Equal(5L, json.GetOptLong("n"));
            Assert.NotNull(json.GetOptJson("o"));
            Assert.Null(json.GetOptJson("s"));
        }

        [Fact]
        public void LogWritesOnlyAtOrAboveTheThreshold()
        {
            var lines = new List<string>();
            // Each line is recorded as the LogType name plus the text, so Log.E("error") shows up
            // as "Error error".
            Application.LogCallback record = (text, stack, type) => lines.Add(type + " " + text);
            Application.logMessageReceived += record;
            LogLevel changed = LogLevel.Mute;
            System.Action<LogLevel> onChange = level => changed = level;
            Log.ThresholdChanged += onChange;
            try
            {
                Log.Threshold = LogLevel.Info;
                Assert.Equal(LogLevel.Info, changed);
                // At Info the debug line is dropped while the info and error lines are written.
                Log.D("debug");
                Log.I("info");
                Log.E("error");
                // At Info this StopWatch writes nothing; at Debug it writes the "[watch]
                // Duration:" line.
                using (new StopWatch("watch")) { }
                Log.Threshold = LogLevel.Debug;
                using (new StopWatch("watch")) { }
                Log.Threshold = LogLevel.Mute;
                // Mute drops even errors, but Log.Temp is still written, which makes four lines in
                // all.
                Log.E("muted");
                Log.Temp("temp");
            }
            finally
            {
                Application.logMessageReceived -= record;
                Log.ThresholdChanged -= onChange;
                Log.Threshold = LogLevel.Warn;
            }
            Assert.Equal(new[] { "Log info", "Error error" }, lines.GetRange(0, 2));
            Assert.StartsWith("Log [watch] Duration: ", lines[2]);
            Assert.Equal("Log temp", lines[3]);
            Assert.Equal(4, lines.Count);
        }
    }
}
