/*
 * Appends a plain-text record of a failed request to a per-host file in the temp folder.
 * WriteToFile opens or creates the file named after the URL host. Then, under a lock, it builds
 * one text block: the URL, the header names and values from BreakHeaderIntoStrings, and name=value
 * lines flattened from the JSON body by GetBodyList, RemoveNonJsonItems and ParseJObject. The
 * block is UTF-8 encoded and appended to the end of the file. Errors while opening or writing are
 * logged, and they break into an attached debugger rather than reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using PCLStorage;
using Taldevia.PCL.Core.Logging;

namespace Taldevia.PCL.Core.RestApi.Communication
{
    /// <summary>
    /// This class is used for debugging failed REST calls. When setup, a small file will be written to 
    /// the temp folder with the header, the URL and the body that was used when this call
    /// failed. The name of the file is the name of the server that was called. Thus, each different 
    /// server called has an individual file. If the same server fails over and over,
    /// content will be appended to the text file. 
    /// 
    /// This is very useful to be able to copy the error text to the server, to test where the 
    /// call fails directly to a server, without involving the phone.
    ///
    /// The reason it doesn't write to the tranlog database is tranlog is meant for direct debugging
    /// of the phone client as it executes. The REST failure debugging is about debugging the actual REST calls 
    /// from the perspective of the web servers which is different (can be a lot of data). 
    ///
    /// It's recommended to turn this off relatively quick since the storage can start to build up.
    /// These text files can be deleted manually, they re-appear on first call to the web server.
    /// </summary>
    internal static class FilePayloadWriter
    {
        private static readonly LogHelper Log = new LogHelper(typeof(FilePayloadWriter).GetTypeInfo().FullName);

        private const int WriteTimeoutMsec = 1000; // this is default per http request. Will use the same.

        /// <summary>
        /// Header and body must not be null, because their lengths are read for the log scope
        /// before any exception handling begins.
        /// </summary>
        public static void WriteToFile(Uri url, string header, string body)
        {
            using (Log.DebugMethod($"Header={header.Length}, body={body.Length}"))
            {
                // A host name has no path separators, so the file name is the host itself. Each
                // server gets one file, and different ports on the same host share that file.
                string fileName = Path.GetFileName(url.Host);
                Log.Trace($"url={url}, feilName={fileName}");

                IFile file;
                try
                {
                    // The PCLStorage calls are blocked on with .Result, so the calling thread
                    // waits for folder and file access. OpenIfExists keeps the entries already in
                    // the file so they can be added to.
                    IFolder folder = FileSystem.Current.GetFolderFromPathAsync(OsSpecificGlobal.Instance.GetTempFolder()).Result;
                    file = folder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists).Result;
                    Log.Debug("Payload file={0}",Path.Combine(folder.Path, fileName));
                }
                catch (Exception eFileOpen)
                {
                    Log.Error("Exception in FilePayloadWriter opening file '" + fileName + "':");
                    Log.Error(eFileOpen);
                    if (Debugger.IsAttached) Debugger.Break();
                    // Without an open file there is nothing to write to, so the call ends without
                    // building the payload.
                    return;
                }

                // Only building and writing the payload is serialized, not opening the file.
                // Concurrent failures in this process each append a whole block, and blocks never
                // interleave.
                lock (typeof(FilePayloadWriter))
                {
                    string data = null;
                    try
                    {
                        var headerList = BreakHeaderIntoStrings(header);
                        var bodyList = GetBodyList(body);

                        // Concatenating onto the null string starts the block with the URL. Every
                        // later line also ends with a newline, so the next entry's URL begins on a
                        // fresh line.
                        data += url + Environment.NewLine;
                        if (headerList != null)
                        {
                            foreach (var item in headerList)
                            {
                                data += item + Environment.NewLine;
                            }
                        }
                        else
                        {
                            data += header + Environment.NewLine;
                        }

                        // A body that fails to parse gives a partial list, so only the fields read
                        // before the failure are written; with none read, the raw body is.
                        if (bodyList != null)
                        {
                            foreach (var item in bodyList)
                            {
                                data += item + Environment.NewLine;
                            }
                        }
                        else
                        {
                            data += body + Environment.NewLine;
                        }

                        Log.Debug("Payload lenght={0}",data.Length);

                        using (Stream stream = file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result)
                        {
                            // The stream opens at position zero, so seeking to the end is what
                            // turns the write into an append instead of overwriting earlier
                            // entries.
                            stream.Seek(0, SeekOrigin.End);
                            byte[] bytes = Encoding.UTF8.GetBytes(data);
                            stream.Write(bytes, 0, bytes.Length);
                            stream.Flush();
                            Log.Debug($"Payload file lengh={stream.Length}");
                        }

                    }
                    catch (Exception ex)
                    {
                        Log.Error("Exception in FilePayloadWriter when writing to payload file");
                        Log.Error(ex);
                        if (Debugger.IsAttached) Debugger.Break();
                    }

                }
            }
        }

        /// <summary>
        /// Expects an outer object whose "messages" array holds items with a string "body". Each
        /// body is trimmed by RemoveNonJsonItems and then flattened into the shared list. Any
        /// exception stops the parsing, and the list built so far is still returned; null when it
        /// is empty.
        /// </summary>
        private static List<string> GetBodyList(string requestBodyJson)
        {
            var list = new List<string>();
            try
            {
                // Break the whole json body into individual strings.
                JObject outerJObject = JObject.Parse(requestBodyJson);
                JToken messages = outerJObject?["messages"];
                if (outerJObject != null && messages != null)
                {
                    foreach (JToken message in messages)
                    {
                        // A message without a "body" or with an untrimmable body throws here, and
                        // the catch below ends processing of all remaining messages.
                        var innerJObject = JObject.Parse(RemoveNonJsonItems((string)message["body"]));
                        // Now compile a list with these new items.
                        ParseJObject(innerJObject, list);
                    }
                }
            }
            catch (Exception ex) // any type
            {
                Log.Error("Exception in FilePayloadWriter.GetBodyList");
                Log.Error(ex);
                if (Debugger.IsAttached) Debugger.Break();
            }
            return list.Count > 0 ? list : null;
        }



        /// <summary>
        /// Takes each "{name=value}" group as two lines. For "{Accept=json}{Id=7}", splitting on
        /// '{' gives "", "Accept=json}" and "Id=7}". The first piece has no '}' and is skipped, and
        /// the others add "Accept", "json", "Id" and "7". Null when no group is found.
        /// </summary>
        private static List<string> BreakHeaderIntoStrings(string header)
        {
            var list = new List<string>();
            foreach (string wholeStr in header.Split(new[] { '{' }))
            {
                // find occurance of '}'
                var n = wholeStr.LastIndexOf('}');
                if (n == -1) continue;
                var body = wholeStr.Remove(n);
                // Now split into a = b
                var splitStr = body.Split(new[] { '=' });
                // A group with no '=' or with more than one '=' splits into some other count of
                // parts and adds nothing.
                if (splitStr.Length == 2)
                {
                    // might be '=' in the variable as well, it's ok.
                    list.Add(splitStr[0]);
                    list.Add(splitStr[1]);
                }
 
            }
            return list.Count > 0 ? list : null;
        }



        /// <summary>
        /// Flattens recursively without prefixing keys with their parents. {"a":"x","b":{"c":null}}
        /// yields "a=x" and "c= null", so the same key from different levels can appear more than
        /// once.
        /// </summary>
        private static void ParseJObject(JObject jobject, ICollection<string> list)
        {
            foreach (KeyValuePair<string, JToken> jKey in jobject)
            {
                switch (jKey.Value.Type)
                {
                    case JTokenType.Array:
                        // Every array element is cast to JObject, so an array of strings or
                        // numbers throws InvalidCastException, which GetBodyList catches.
                        foreach (JObject jarr in (JArray) jKey.Value)
                        {
                            ParseJObject(jarr, list);
                        }
                        break;
                    case JTokenType.Null:
                        list.Add(jKey.Key + "= null");
                        break;
                    case JTokenType.Object:
                        ParseJObject((JObject) jKey.Value, list);
                        break;
                    case JTokenType.String:
                        // Only string and null values produce output lines. Numbers, booleans and
                        // the other types below are logged and skipped.
                        list.Add(jKey.Key + "=" + (string) jKey.Value);
                        break;
                    case JTokenType.None:
                    case JTokenType.Constructor:
                    case JTokenType.Property:
                    case JTokenType.Integer:
                    case JTokenType.Float:
                    case JTokenType.Boolean:
                    case JTokenType.Date:
                    case JTokenType.Raw:
                    case JTokenType.Bytes:
                    case JTokenType.Guid:
                    case JTokenType.Uri:
                    case JTokenType.TimeSpan:
                    case JTokenType.Undefined:
                    case JTokenType.Comment:
                        Log.Warn($"Unexpected JTokenType: {jKey.Value.Type}");
                        if (Debugger.IsAttached) Debugger.Break();
                        break;
                    default:
                        // An unlisted token type throws, and the exception is caught by
                        // GetBodyList like any other parse failure.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Keeps the text from the second '{' to the second-to-last '}'. For "{body={\"k\":\"v\"},
        /// type=0}", the steps give "body={\"k\":\"v\"}, type=0}", then "{\"k\":\"v\"}, type=0}",
        /// then "{\"k\":\"v\"}, type=0", and finally "{\"k\":\"v\"}". If a brace is missing, an
        /// index is -1 and Remove throws.
        /// </summary>
        private static string RemoveNonJsonItems(string val)
        {
            // Body is on the form ['{body={.........}, type=0,.........}'], 
            // we want to parse the inner contents in order to be able to 
            // create a JObject.
            var n = val.IndexOf('{');
            val = val.Remove(0,n+1);
            n = val.IndexOf('{');
            val = val.Remove(0, n);
            n = val.LastIndexOf('}');
            val = val.Remove(n);
            n = val.LastIndexOf('}');
            val = val.Remove(n+1);
            return val;
        }

    }


}
