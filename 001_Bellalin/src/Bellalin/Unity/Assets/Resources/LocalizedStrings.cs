using System;
using System.Collections.Generic;
using System.Text;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;

namespace Bellalin.Unity.Assets.Resources {
    /// <summary>
    /// One language's string table, read from CSV text with a header line and then rows of
    /// Id,Form,Text. Id is a StringId name. Form is empty for the main text, Zero or Single for
    /// the count forms, Input:PlatformType for text shown to one input type, or
    /// Network:PlatformNetworkType for text shown on one network. Rows naming an id or platform
    /// the game does not know are skipped. A field holding a comma, quote or line break is
    /// quoted, with quotes doubled.
    /// </summary>
    public class LocalizedStrings
    {
        const string ZeroForm = "Zero";
        const string SingleForm = "Single";
        const string InputFormPrefix = "Input:";
        const string NetworkFormPrefix = "Network:";

        /// <summary>
        /// The main text of every id in the table.
        /// </summary>
        public readonly Dictionary<StringId, string> Strings = new Dictionary<StringId, string>();

        /// <summary>
        /// Indexed by (int)PlatformType. Input types without their own row hold the main text.
        /// </summary>
        public readonly Dictionary<StringId, string[]> PlatformInputTypeSpecific = new Dictionary<StringId, string[]>();

        /// <summary>
        /// Indexed by (int)PlatformNetworkType. Networks without their own row hold the main text.
        /// </summary>
        public readonly Dictionary<StringId, string[]> PlatformNetworkSpecific = new Dictionary<StringId, string[]>();

        /// <summary>
        /// Text used when the single count argument is 0.
        /// </summary>
        public readonly Dictionary<StringId, string> Zeros = new Dictionary<StringId, string>();

        /// <summary>
        /// Text used when the single count argument is 1.
        /// </summary>
        public readonly Dictionary<StringId, string> Singles = new Dictionary<StringId, string>();

        public LocalizedStrings(string csvText) {
            var inputTexts = new Dictionary<StringId, Dictionary<int, string>>();
            var networkTexts = new Dictionary<StringId, Dictionary<int, string>>();
            var rows = ReadRows(csvText);

            // The first row is the header.
            for (int index = 1; index < rows.Count; ++index) {
                var row = rows[index];
                if (row.Count < 3 || !Enum.IsDefined(typeof(StringId), row[0])) {
                    continue;
                }

                var id = (StringId)Enum.Parse(typeof(StringId), row[0]);
                var form = row[1];
                var text = row[2];

                if (form.Length == 0) {
                    Strings[id] = text;
                }
                else if (form == ZeroForm) {
                    Zeros[id] = text;
                }
                else if (form == SingleForm) {
                    Singles[id] = text;
                }
                else if (form.StartsWith(InputFormPrefix, StringComparison.Ordinal)) {
                    // Like ids, platform names the game does not know are skipped.
                    var platformName = form.Substring(InputFormPrefix.Length);
                    if (Enum.IsDefined(typeof(PlatformType), platformName)) {
                        var platformType = (PlatformType)Enum.Parse(typeof(PlatformType), platformName);
                        AddFormText(inputTexts, id, (int)platformType, text);
                    }
                }
                else if (form.StartsWith(NetworkFormPrefix, StringComparison.Ordinal)) {
                    var networkName = form.Substring(NetworkFormPrefix.Length);
                    if (Enum.IsDefined(typeof(PlatformNetworkType), networkName)) {
                        var networkType = (PlatformNetworkType)Enum.Parse(typeof(PlatformNetworkType), networkName);
                        AddFormText(networkTexts, id, (int)networkType, text);
                    }
                }
                else {
                    throw new FormatException("Unknown string form '" + form + "' for " + id);
                }
            }

            FillPlatformArrays(inputTexts, PlatformInputTypeSpecific, typeof(PlatformType));
            FillPlatformArrays(networkTexts, PlatformNetworkSpecific, typeof(PlatformNetworkType));
        }

        static void AddFormText(Dictionary<StringId, Dictionary<int, string>> texts, StringId id, int index, string text) {
            Dictionary<int, string> textsById;
            if (!texts.TryGetValue(id, out textsById)) {
                textsById = new Dictionary<int, string>();
                texts[id] = textsById;
            }
            textsById[index] = text;
        }

        /// <summary>
        /// Builds one array per id, long enough for every value of the enum, so that the lookup
        /// in Strings.LocalizeDirect finds a text for any platform passed in.
        /// </summary>
        void FillPlatformArrays(Dictionary<StringId, Dictionary<int, string>> texts, Dictionary<StringId, string[]> result, Type enumType) {
            var length = 0;
            foreach (var value in Enum.GetValues(enumType)) {
                length = Math.Max(length, Convert.ToInt32(value) + 1);
            }

            foreach (var entry in texts) {
                string mainText;
                Strings.TryGetValue(entry.Key, out mainText);

                var array = new string[length];
                for (int index = 0; index < length; ++index) {
                    string text;
                    array[index] = entry.Value.TryGetValue(index, out text) ? text : mainText;
                }
                result[entry.Key] = array;
            }
        }

        /// <summary>
        /// Splits CSV text into rows of fields. Blank lines are skipped.
        /// </summary>
        static List<List<string>> ReadRows(string csvText) {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            var inQuotes = false;
            var fieldStarted = false;

            // A byte order mark may survive the UTF-8 decoding.
            var start = csvText.Length > 0 && csvText[0] == '\uFEFF' ? 1 : 0;

            for (int index = start; index < csvText.Length; ++index) {
                var character = csvText[index];

                if (inQuotes) {
                    if (character == '"') {
                        if (index + 1 < csvText.Length && csvText[index + 1] == '"') {
                            field.Append('"');
                            ++index;
                        }
                        else {
                            inQuotes = false;
                        }
                    }
                    else {
                        field.Append(character);
                    }
                }
                else if (character == '"') {
                    inQuotes = true;
                    fieldStarted = true;
                }
                else if (character == ',') {
                    row.Add(field.ToString());
                    field.Length = 0;
                    fieldStarted = true;
                }
                else if (character == '\r' || character == '\n') {
                    if (fieldStarted || field.Length > 0) {
                        row.Add(field.ToString());
                        rows.Add(row);
                        row = new List<string>();
                    }
                    field.Length = 0;
                    fieldStarted = false;
                }
                else {
                    field.Append(character);
                    fieldStarted = true;
                }
            }

            if (fieldStarted || field.Length > 0) {
                row.Add(field.ToString());
                rows.Add(row);
            }

            return rows;
        }
    }
}
