/*
 * Static helpers for writing and reading whole text files, creating directories, listing files,
 * and saving or loading objects as JSON with Newtonsoft.Json. Readers return null or default when
 * the file is absent instead of throwing. Text-read and listing failures are rewrapped as
 * lorlaVelException, with the original message in the text. The JSON methods retry briefly after
 * an error, blocking the calling thread between attempts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace lorlaVel.Utilities
{
    public class FileUtils
    {
        public static async Task CreateTextFileAsync(string fileName, string contents)
        {
            // FileMode.Create truncates an existing file, so the text replaces any earlier
            // contents; disposing the writer flushes it before the stream closes.
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                using (var writer = new StreamWriter(stream))
                {
                    await writer.WriteAsync(contents);
                }
            }
        }

        public static void CreateTextFile(string fileName, string contents)
        {
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(contents);
                }
            }
        }

        public static async Task<string> ReadFromTextFileAsync(string fileName)
        {
            string contents = null;

            // A missing file yields null, not an exception. The existence check and the open are
            // separate steps, so a file removed between them fails in the catch below.
            if (!File.Exists(fileName))
                return contents;

            try
            {
                using (StreamReader reader = File.OpenText(fileName))
                {
                    contents = await reader.ReadToEndAsync();
                }
            }
            catch (Exception ex)
            {
                // Only the original error's message survives, inside the new exception's text; no
                // inner exception is attached.
                throw new lorlaVelException("Unable to read text file: {0} Ex={1}",fileName, ex.Message);
            }

            return contents;
        }

        public static string ReadFromTextFile(string fileName)
        {
            string contents = null;

            if (!File.Exists(fileName))
                return contents;

            try
            {
                using (StreamReader reader = File.OpenText(fileName))
                {
                    contents = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw new lorlaVelException("Unable to read text file: {0} Ex={1}", fileName, ex.Message);
            }

            return contents;
        }

        public static void MakeTree(string path)
        {
            // CreateDirectory also builds any missing parent folders, so a nested path needs only
            // one call.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        public static IEnumerable<string> GetFiles(string baseDirectoryName, string searchPattern, bool fIncludeSubdirectories = true)
        {
            try
            {
                string[] files = null;

                if (Directory.Exists(baseDirectoryName))
                {
                    if (fIncludeSubdirectories)
                        files = Directory.GetFiles(baseDirectoryName, searchPattern, SearchOption.AllDirectories);
                    else
                        files = Directory.GetFiles(baseDirectoryName, searchPattern, SearchOption.TopDirectoryOnly);
                }

                // A missing base directory gives an empty list rather than null or an error.
                if (files != null)
                    return files;

                return new List<string>();
            }
            catch (Exception ex)
            {
                throw new lorlaVelException("Unable to get log file listings for: {0} Ex={1}", baseDirectoryName, ex.Message);
            }
        }

        public static T ReadAsJson<T>(string filepath)
        {
            // Counts failures: the first waits 10 ms, the second 20 ms and the third rethrows, so
            // at most three read attempts are made.
            int maxRetries = 0;
            bool retry;
            do
            {
                retry = false;
                try
                {
                    if (!File.Exists(filepath))
                    {
                        // A missing file returns default(T), which is null for reference types,
                        // and is not retried.
                        return default(T);
                    }

                    using (var file = new StreamReader(filepath))
                    using (JsonReader reader = new JsonTextReader(file))
                    {
                        // A fresh serializer with Newtonsoft defaults, not the System.Text.Json
                        // options in DefaultSerializerOptions.
                        JsonSerializer serializer = new JsonSerializer();
                        return serializer.Deserialize<T>(reader);
                    }
                }
                catch (Exception ex)
                {
                    maxRetries++;
                    if (maxRetries > 2)
                    {
                        throw ex;
                    }

                    // File may be in use - retry after a small delay
                    retry = true;
                    Task.Delay(10 * maxRetries).Wait();
                }
            }
            while (retry);

            return default(T);
        }

        public static void SaveAsJson<T>(string filepath, T entity)
        {
            // Stricter than ReadAsJson: the first failure waits 10 ms and the second rethrows, so
            // at most two write attempts are made.
            int maxRetries = 0;
            bool retry;
            do
            {
                retry = false;
                try
                {
                    // StreamWriter on a path overwrites an existing file and creates it if absent.
                    using (var file = new StreamWriter(filepath))
                    using (JsonWriter writer = new JsonTextWriter(file))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        serializer.Serialize(writer, entity, typeof(T));
                    }
                }
                catch (Exception ex)
                {
                    maxRetries++;
                    if (maxRetries > 1)
                    {
                        throw ex;
                    }

                    // File may be in use - retry after a small delay
                    retry = true;
                    Task.Delay(10 * maxRetries).Wait();
                }
            }
            while (retry);
        }
    }
}
