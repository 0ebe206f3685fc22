/*
 * Keeps program settings in config.json in the application base directory, with dot-separated keys
 * naming nested JSON objects. Callers share one instance; GetValue and SetValue lock it and reload
 * the whole file through Load on every call, so nothing is cached and each SetValue rewrites the
 * complete document.
 */
namespace UserTools
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.IO;

    /// 程序目录下 config.json 中的设置，键以点分层，如 "Config.outputDir"
    public class ConfigTools
    {
        private static ConfigTools instance = new ConfigTools();
        private string configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");

        public static ConfigTools GetInstance()
        {
            return instance;
        }

        /// 未设置的键返回 ""
        public string GetValue(string key)
        {
            lock (this)
            {
                // SelectToken walks the path, so "Config.outputDir" finds outputDir inside Config.
                // A missing step gives null and thus "", while a found object comes back as its
                // JSON text.
                JToken token = Load().SelectToken(key);
                return token == null ? "" : token.ToString();
            }
        }

        /// 设置后立即保存到文件
        public void SetValue(string key, string value)
        {
            lock (this)
            {
                JObject config = Load();
                JObject node = config;
                string[] names = key.Split('.');
                for (int i = 0; i < names.Length - 1; i++)
                {
                    // A missing part, or one holding a non-object such as a string, becomes an
                    // empty object and its old value is lost: setting "a.b" over {"a":"x"} gives
                    // {"a":{"b":value}}.
                    if (!(node[names[i]] is JObject))
                    {
                        node[names[i]] = new JObject();
                    }
                    node = (JObject)node[names[i]];
                }
                node[names[names.Length - 1]] = value;
                File.WriteAllText(configFile, config.ToString());
            }
        }

        private JObject Load()
        {
            // With no file, settings start empty. Text that is not a JSON object makes Parse
            // throw, and the exception leaves GetValue or SetValue.
            return File.Exists(configFile) ? JObject.Parse(File.ReadAllText(configFile)) : new JObject();
        }
    }
}
