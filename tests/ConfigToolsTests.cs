/*
 * Tests ConfigTools against the real config.json in the test base directory. An unset key reads as
 * "", and a set value lands nested under Config in the file and reads back. The tests share that
 * file, and the written value stays in it afterwards.
 */
namespace UserTools.Tests
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.IO;
    using Xunit;

    public class ConfigToolsTests
    {
        [Fact]
        public void KeyNotSetGivesEmptyString()
        {
            // Holds only while no test or earlier run writes Config.neverSet.
            Assert.Equal("", ConfigTools.GetInstance().GetValue("Config.neverSet"));
        }

        [Fact]
        public void ValueSetIsInTheFileAndReadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ObnoDor");
            ConfigTools.GetInstance().SetValue("Config.outputDir", dir);

            JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.json")));
            Assert.Equal(dir, (string)saved["Config"]["outputDir"]);
            Assert.Equal(dir, ConfigTools.GetInstance().GetValue("Config.outputDir"));
        }
    }
}
