/*
 * Splits a bundled tuning blob into one JSON file per section. The input is a sequence of records,
 * each a header line "name|signature" followed by a single line of JSON, with runs of CR and LF
 * bytes between lines. Load walks the bytes with a two-state parser and writes each valid JSON
 * line to name.json. It records every header in a TuningDBDocInfo, saves that as __sections.json,
 * and returns the names of the files it wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Newtonsoft.Json;
using SportsData;

namespace Sky
{
    public static class TuningCacheLoader
    {
        private enum TuningCacheParseState
        {
            SectionName = 0,
            JsonValue
        }

        /// <summary>
        /// Advances i past a run of CR/LF bytes, then steps back one so the caller's loop increment
        /// lands on the first byte after the run, which also becomes next. For example, with
        /// "a|s\r\n{" and i at 3, i ends at 4 and next at 5.
        /// </summary>
        private static void EatWhitespace(byte[] bytes, ref int i, ref int next)
        {
            while (i < bytes.Length && IsDelimiter(bytes[i]))
            {
                i++;
            }

            i = i - 1;
            next = i + 1;
        }

        private static bool IsDelimiter(byte curr)
        {
            var result = ((curr == 13) || // CR
                            (curr == 10)); // LF

            return result;
        }

        /// <summary>
        /// A record is rejected when its section name is empty, or when its line does not begin
        /// with '{' and end with '}'.
        /// </summary>
        private static bool IsError(string section, byte[] bytes, int start, int end)
        {
            bool result = false;
            result = result || String.IsNullOrEmpty(section);
            result = result || bytes[start] != '{';
            result = result || bytes[end] != '}';

            return result;
        }

        public static List<string> Load(byte[] bytes, string tuningCacheBasePath, Action<bool, string> AssertFn)
        {
            var actualSections = new List<string>();
            TuningCacheParseState state = TuningCacheParseState.SectionName;

            int start = 0;

            string section = string.Empty;
            string sig = string.Empty;
            TuningDBDocInfo tuningDBDocInfo = new TuningDBDocInfo();

            for (int i = 0; i < bytes.Length; i++)
            {
                var isDelimtier = IsDelimiter(bytes[i]);

                if (isDelimtier)
                {
                    if (state == TuningCacheParseState.SectionName)
                    {
                        // Each header must contain '|', or val[1] throws; any text after a second
                        // '|' is dropped.
                        var tempSectionName = Encoding.UTF8.GetString(bytes, start, i - start);
                        var val = tempSectionName.Split('|');
                        section = val[0];
                        sig = val[1];

                        // Every header is recorded, even when its JSON is later rejected.
                        tuningDBDocInfo.Update(section, sig);
                        state = TuningCacheParseState.JsonValue;

                        EatWhitespace(bytes, ref i, ref start);
                    }
                    else if (state == TuningCacheParseState.JsonValue)
                    {
                        // The JSON runs from start up to the byte before this delimiter, so each
                        // JSON value must sit on a single line.
                        int numBytes = i - start;
                        int endOfJson = i - 1;

                        if (!IsError(section, bytes, start, endOfJson))
                        {
                            var path = tuningCacheBasePath + section + ".json";
                            // FileMode.Create truncates any existing file with the same name.
                            using (FileStream fs = new FileStream(path, FileMode.Create))
                            {
                                using (BinaryWriter writer = new BinaryWriter(fs))
                                {
                                    writer.Write(bytes, start, numBytes);
                                }
                            }
                            actualSections.Add(section);
                        }
                        else
                        {
                            AssertFn(false, string.Format("Error loading '{0}'. start='{1}', end='{2}'.", section, (char)bytes[start], (char)bytes[i]));
                        }
                        state = TuningCacheParseState.SectionName;

                        EatWhitespace(bytes, ref i, ref start);
                    }
                    else
                    {
                        AssertFn(false, "TuningCacheParseState:" + state.ToString());
                    }
                }
            }

            var sectionsFilename = tuningCacheBasePath + "__sections.json";
            File.WriteAllText(sectionsFilename, JsonConvert.SerializeObject(tuningDBDocInfo));

            // The state is back at SectionName only when the last JSON line ended with a
            // delimiter. Without a final newline, that line is never written and this assert
            // fires.
            AssertFn(state == TuningCacheParseState.SectionName, "Section failed to parse: " + section + "  . Is the JSON missing?");

            return actualSections;
        }
    }
}
