/*
 * Loads a compressed, language-specific string table from Unity resources and turns StringId
 * values and game model objects into display text. SetLocaleAsync is a coroutine that picks a
 * resource file by language, decompresses and parses it, waits for fonts, then swaps the shared
 * static LocalizedStrings and CurrentCulture. Every lookup reads those statics, so SetLocaleAsync
 * must have finished at least once before any Localize call. The Challenge and ContentString
 * overloads reduce to StringId.Localize, which forwards to LocalizeDirect. LocalizeDirect picks
 * platform, network, zero or singular variants, strips routing arguments, localizes nested
 * arguments and applies per-id formatting, using private helpers that turn modifiers, modes,
 * times, levels and input actions into text or sprite tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Unity.Assets.UI.ModernUI;
using Ionic.Zlib;
using UnityEngine;

namespace Bellalin.Unity.Assets.Resources {
    /// <summary>
    /// Holds the active string table and culture as static state, plus extension methods, so any
    /// StringId, ContentString or Challenge can be localized without passing a context object.
    /// </summary>
    public static class Strings
    {
        // Internal Member Variables
        public static CultureInfo CurrentCulture;
        /// <summary>
        /// Null until the first SetLocaleAsync completes. SetLocaleAsync replaces it as a whole
        /// object only after parsing succeeds, so lookups see either the old table or the new one,
        /// never a half-filled one.
        /// </summary>
        public static LocalizedStrings LocalizedStrings = null;

        /// <summary>
        /// Scratch buffer shared by every ArgsMerge call. Each call empties it before returning, so
        /// it holds nothing between calls.
        /// </summary>
        static readonly List<object> tempList = new List<object>();

        // A public method to support runtime language changing.
        public static IEnumerator SetLocaleAsync(CultureInfo cultureInfo) {
            // We start loading things in the background immediately.
            string fileToLoad = "EnUSLocalizedStrings";

            // Chooses the table by two-letter language code. Any code not listed keeps the English
            // default assigned above, and a few listed codes map to English explicitly. Both
            // Norwegian codes share one table, and Portuguese uses the BR table.
            switch (cultureInfo.TwoLetterISOLanguageName) {
                case "ar": fileToLoad = "EnUSLocalizedStrings"; break; // Translation Missing XB1-3667
                case "cs": fileToLoad = "CsCZLocalizedStrings"; break; // CZ
                case "da": fileToLoad = "DaDKLocalizedStrings"; break; // DA
                case "de": fileToLoad = "DeDELocalizedStrings"; break; // DE
                case "en": fileToLoad = "EnUSLocalizedStrings"; break; // EN
                case "es": fileToLoad = "EsESLocalizedStrings"; break; // ES
                case "fi": fileToLoad = "FiFILocalizedStrings"; break; // FI
                case "fr": fileToLoad = "FrFRLocalizedStrings"; break; // FR
                case "hu": fileToLoad = "HuHULocalizedStrings"; break; // HU
                case "it": fileToLoad = "ItITLocalizedStrings"; break; // IT
                case "ja": fileToLoad = "JaJPLocalizedStrings"; break; // JA
                case "ko": fileToLoad = "KoKRLocalizedStrings"; break; // KO
                case "nl": fileToLoad = "NlNLLocalizedStrings"; break; // NL
                case "nb": fileToLoad = "NnNOLocalizedStrings"; break; // NO
                case "nn": fileToLoad = "NnNOLocalizedStrings"; break; // NO
                case "pl": fileToLoad = "PlPLLocalizedStrings"; break; // PL
                case "pt": fileToLoad = "PtBRLocalizedStrings"; break; // BR
                case "ro": fileToLoad = "EnUSLocalizedStrings"; break; // Translation Missing XB1-3667
                case "ru": fileToLoad = "RuRULocalizedStrings"; break; // RU
                case "sv": fileToLoad = "SvSELocalizedStrings"; break; // SE
                case "th": fileToLoad = "ThTHLocalizedStrings"; break; // TH
                case "tr": fileToLoad = "TrTRLocalizedStrings"; break; // TR
                case "uk": fileToLoad = "EnUSLocalizedStrings"; break; // Translation Missing XB1-3667
                case "zh": //CN, TW/HK
                    // Chinese needs the full culture name. Only "zh-HK" selects the HK table;
                    // every other name, "zh-TW" included, falls to the default and gets the CN
                    // table.
                    switch (cultureInfo.Name) {
                        case "zh-CH": fileToLoad = "ZhCNLocalizedStrings"; break;
                        case "zh-HK": fileToLoad = "ZhHKLocalizedStrings"; break;
                        default: fileToLoad = "ZhCNLocalizedStrings"; break;
                    }
                    break;
            }

            // For a German culture the path is "LocaleSpecific/DeDELocalizedStrings.csv.zip". The
            // load starts here and runs in the background while the coroutine is suspended.
            var asyncRequest = UnityEngine.Resources.LoadAsync<TextAsset>("LocaleSpecific/" + fileToLoad + ".csv.zip");

            // Yielding the request suspends the coroutine until Unity finishes loading. Callers
            // must therefore run this through StartCoroutine or yield it from another coroutine.
            yield return asyncRequest;

            // After we've loaded the file...
            string localizations;
            var textAsset = (TextAsset) asyncRequest.asset;
            localizations = string.Empty;
            // The asset bytes are a GZip stream, inflated with Ionic.Zlib. Data is copied in
            // 4096-byte chunks until Read returns 0, which marks the end of the stream.
            using (var cryptedStream = new MemoryStream(textAsset.bytes))
            using (var decompressedStream = new GZipStream(cryptedStream, CompressionMode.Decompress))
            using (var resultStream = new MemoryStream()) {
                var data = new byte[4096];
                int byteRead;

                while ((byteRead = decompressedStream.Read(data, 0, data.Length)) != 0)
                    resultStream.Write(data, 0, byteRead);

                // All chunks are decoded in one pass after collection, so a multi-byte UTF-8
                // character split across a chunk boundary still decodes correctly.
                localizations = System.Text.Encoding.UTF8.GetString(resultStream.ToArray());
            }

            // The table is parsed into a new object rather than into the live one, so current
            // strings stay usable while the fonts below are loading.
            var newLocalizedStrings = new LocalizedStrings(localizations);
            // The TextAsset is no longer needed once its text is parsed, so it is unloaded to
            // release the compressed data.
            UnityEngine.Resources.UnloadAsset(textAsset);

            // And before we update everything.
            yield return Fonts.SetLocaleAsync(cultureInfo);

            // Bellalin.Unity.Assets.UI.ModernUI.Fonts.SetLocale already ensures fonts are loaded.
            LocalizedStrings = newLocalizedStrings;
            // The culture is set together with the table, after fonts are ready, because date and
            // number formatting in LocalizeDirect reads CurrentCulture.
            CurrentCulture = cultureInfo;
            Icons.SetLocale(cultureInfo);
        }

        // Common Helpers
        public static string Localize(this Challenge challenge) {
            // Uses the highest-numbered content slot that has a value and passes that many
            // localized contents as format arguments. It assumes lower slots are filled whenever a
            // higher one is, since .Value on an empty nullable throws.
            if (challenge.DescriptionContent4.HasValue) {
                return challenge.Description.Localize(
                    challenge.DescriptionContent0.Value.Localize(),
                    challenge.DescriptionContent1.Value.Localize(),
                    challenge.DescriptionContent2.Value.Localize(),
                    challenge.DescriptionContent3.Value.Localize(),
                    challenge.DescriptionContent4.Value.Localize());
            }
            else if (challenge.DescriptionContent3.HasValue) {
                return challenge.Description.Localize(
                    challenge.DescriptionContent0.Value.Localize(),
                    challenge.DescriptionContent1.Value.Localize(),
                    challenge.DescriptionContent2.Value.Localize(),
                    challenge.DescriptionContent3.Value.Localize());
            }
            else if (challenge.DescriptionContent2.HasValue) {
                return challenge.Description.Localize(
                    challenge.DescriptionContent0.Value.Localize(),
                    challenge.DescriptionContent1.Value.Localize(),
                    challenge.DescriptionContent2.Value.Localize());
            }
            else if (challenge.DescriptionContent1.HasValue) {
                return challenge.Description.Localize(
                    challenge.DescriptionContent0.Value.Localize(),
                    challenge.DescriptionContent1.Value.Localize());
            }
            else if (challenge.DescriptionContent0.HasValue) {
                return challenge.Description.Localize(
                    challenge.DescriptionContent0.Value.Localize());
            }

            // With no content slots the description is localized with no arguments, so its table
            // text is returned without string.Format.
            return challenge.Description.Localize();
        }

        public static string Localize(this ContentString contentString, params object[] args) {
            // An Unknown id means the content is literal text. ValueString is returned as it is,
            // with no lookup and no formatting.
            if (contentString.ValueId == StringId.Unknown) {
                return contentString.ValueString;
            }

            // With an id but no literal text, the alternate ids are checked in order 0, 1, 2, and
            // the first Unknown one stops the list. Each set alternate is localized and appended
            // after the caller's args. For example, with Alt0 and Alt1 set and Alt2 Unknown, the
            // format receives args followed by two localized strings.
            if (string.IsNullOrEmpty(contentString.ValueString)) {
                if (contentString.AltValueString0 == StringId.Unknown) {
                    return contentString.ValueId.Localize(args);
                }
                
                if (contentString.AltValueString1 == StringId.Unknown) {
                    return contentString.ValueId.LocalizeDirect(ArgsMerge(args, contentString.AltValueString0.Localize()));
                }
                
                if (contentString.AltValueString2 == StringId.Unknown) {
                    return contentString.ValueId.LocalizeDirect(ArgsMerge(args, contentString.AltValueString0.Localize(), contentString.AltValueString1.Localize()));
                }

                return contentString.ValueId.LocalizeDirect(ArgsMerge(args, contentString.AltValueString0.Localize(), contentString.AltValueString1.Localize(), contentString.AltValueString2.Localize()));
            }

            // An id plus literal text appends the text as the last format argument. For example,
            // args {5} with ValueString "Bob" become {5, "Bob"}.
            return contentString.ValueId.LocalizeDirect(ArgsMerge(args, contentString.ValueString));
        }

        // Runtime string lookup methods.
        public static string Localize(this StringId id, params object[] args) {
            // The params form gathers loose arguments. LocalizeDirect takes an array as it is, so
            // callers that already hold one (ArgsMerge results, IStringDescription.Arguments) pass
            // it directly instead of having it wrapped as a single element.
            return id.LocalizeDirect(args);
        }

        /// <summary>
        /// Steps run in a fixed order: variant selection and routing-argument removal, count forms,
        /// conversion of nested argument types, then per-id formatting. Because later steps rely on
        /// earlier conversions, reordering them changes the output.
        /// </summary>
        public static string LocalizeDirect(this StringId id, object[] args) {
            // An id missing from the current table yields an empty string before any argument is
            // inspected.
            if (!LocalizedStrings.Strings.ContainsKey(id)) {
                return string.Empty;
            }

            // Input button ids ignore the table text entirely. args[0] must be an ActionType boxed
            // as UInt64, and args[1] must be a PlatformType.
            if (id == StringId.InputActionButton) {
                return LocalizeActionType(args);
            }

            var result = LocalizedStrings.Strings[id];

            // For ids with per-input variants, args[0] is a PlatformType whose integer value
            // indexes the variant array, and args[1] is the services type. Both are then dropped.
            // For example, {Gamepad, services, 3} selects the Gamepad text and leaves {3}. Callers
            // pass both leading values, since the new array is sized Length - 2.
            if (LocalizedStrings.PlatformInputTypeSpecific.ContainsKey(id)) {
                if (args != null && args.Length > 0) {
                    var platformType = (PlatformType)args[0];
                    result = LocalizedStrings.PlatformInputTypeSpecific[id][(int)platformType];

                    // The platform and services arguments are only used for picking the string.
                    var remainingArgs = new object[args.Length - 2];
                    for (int index = 2; index < args.Length; ++index) {
                        remainingArgs[index - 2] = args[index];
                    }
                    args = remainingArgs;
                }
            }
            else if (LocalizedStrings.PlatformNetworkSpecific.ContainsKey(id)) {
                // For network-specific ids, args[1] is mapped through ToNetworkType to index the
                // variant array. args[0] is dropped along with it, unused.
                if (args != null && args.Length > 0) {
                    var platformServicesType = (PlatformServicesType)args[1];
                    var networkType = platformServicesType.ToNetworkType();
                    result = LocalizedStrings.PlatformNetworkSpecific[id][(int)networkType];

                    var remainingArgs = new object[args.Length - 2];
                    for (int index = 2; index < args.Length; ++index) {
                        remainingArgs[index - 2] = args[index];
                    }
                    args = remainingArgs;
                }
            }
            else if (args != null && args.Length > 0 && args[0] is PlatformType) {
                var remainingArgs = new object[args.Length - 2];
                for (int index = 2; index < args.Length; ++index) {
                    remainingArgs[index - 2] = args[index];
                }
                args = remainingArgs;
            }
            else if (args != null && args.Length > 0 && args[0] is CultureInfo) {
                // A culture is shown by its own native name, for example "Deutsch" for German. The
                // replacement is written into the args array itself, so a caller that passed its
                // own array sees the change.
                args[0] = ((CultureInfo)args[0]).NativeName;
            }
            else if (args != null && args.Length > 0 && args[0] is ColorMode) {
                // A ColorMode is replaced by its localized display name from the private
                // Localize(ColorMode) helper.
                args[0] = Localize((ColorMode)args[0]);
            }

            // With no arguments left, the raw table text is returned without string.Format, so any
            // braces in it stay literal.
            if (args == null || args.Length == 0) {
                return result;
            }

            // Zero and singular forms only apply to a single count, optionally followed by the platform arguments.
            if ((args.Length == 1 || args.Length == 3) && args[0] is int) {
                var useCountForms = true;
                if (args.Length == 3 && (!(args[1] is PlatformType) || !(args[2] is PlatformServicesType))) {
                    useCountForms = false;
                }

                if (useCountForms) {
                    var count = (int)args[0];
                    if (count == 0 && LocalizedStrings.Zeros.ContainsKey(id)) {
                        result = LocalizedStrings.Zeros[id];
                    }
                    else if (count == 1 && LocalizedStrings.Singles.ContainsKey(id)) {
                        result = LocalizedStrings.Singles[id];
                    }
                }
            }

            // Modifiers become their localized titles before the StringId pass, so the
            // ModifierName case below receives a string.
            for (int index = 0; index < args.Length; ++index) {
                if (args[index] is ConfigurationModifier) {
                    args[index] = ModifierToString((ConfigurationModifier)args[index]);
                }
            }

            // Bare StringId arguments are localized with no arguments of their own.
            for (int index = 0; index < args.Length; ++index) {
                if (args[index] is StringId) {
                    args[index] = ((StringId)args[index]).Localize();
                }
            }

            // Descriptions are resolved recursively with their own argument arrays, after plain
            // StringIds have been handled.
            for (int index = 0; index < args.Length; ++index) {
                var description = args[index] as IStringDescription;
                if (description != null) {
                    args[index] = description.StringId.Localize((object[])description.Arguments);
                }
            }

            // Most cases replace result and fall through to the return. Some return at once, which
            // skips the default composite formatting.
            switch (id) {
                case StringId.FriendlyTime:
                    // args[0] is a count of seconds, and the table text for this id is not used.
                    result = ToFriendlyTime((int)args[0]);
                    break;
                case StringId.LevelId:
                    result = ToLevelId((int)args[0]);
                    break;
                case StringId.TimeMilliseconds:
                    // Milliseconds become fractional seconds for the seconds string; for example,
                    // 2500 becomes 2.5.
                    return StringId.TimeSeconds.Localize((int)args[0] / 1000f);
                case StringId.StartDate: {
                    var days = (int)args[0];
                    // int.MaxValue marks "no date" and yields the unformatted Never text. Any
                    // other value counts days from Constants.BaseDate and is formatted with the
                    // current culture.
                    if (days == int.MaxValue) {
                        result = LocalizedStrings.Strings[StringId.StartDateNever];
                    }
                    else {
                        result = string.Format(CurrentCulture, result, Constants.BaseDate.AddDays(days));
                    }
                    break;
                }
                case StringId.EndDate: {
                    var days = (int)args[0];
                    // Uses the same int.MaxValue sentinel and BaseDate day offset as StartDate,
                    // but with the end-date texts.
                    if (days == int.MaxValue) {
                        result = LocalizedStrings.Strings[StringId.EndDateNever];
                    }
                    else {
                        result = string.Format(CurrentCulture, result, Constants.BaseDate.AddDays(days));
                    }
                    break;
                }
                case StringId.ModeName:
                    // Returns the mode name straight from the table, with no formatting.
                    return ToModeName((int)args[0]);
                case StringId.InGameInterfaceModeTimer:
                    // args[0] is a count of deciseconds. ConvertDecisecondsToString picks a
                    // seconds or minutes layout from it.
                    return ConvertDecisecondsToString(args);
                case StringId.ModifierName:
                    // The ConfigurationModifier pass above has already turned args[0] into its name.
                    return (string)args[0];
                case StringId.ChallengeDescription:
                    // args[0] must be a Challenge, which is localized from its own description and
                    // content slots.
                    return ((Challenge)args[0]).Localize();
                case StringId.TimeDeciseconds:
                case StringId.AverageDeciseconds:
                    // Deciseconds become seconds with one decimal; for example, 125 becomes 12.5.
                    result = string.Format(CurrentCulture, result, (int)args[0] / 10f);
                    break;
                case StringId.MultiplayerMode: {
                    // The mode type in args[0] is replaced by its localized name before
                    // formatting. Any type other than the three listed throws.
                    var multiplayerModeType = (MultiplayerModeType)args[0];
                    switch (multiplayerModeType) {
                        case MultiplayerModeType.Pressure:
                            args[0] = StringId.ModePressure.Localize();
                            break;
                        case MultiplayerModeType.Clash:
                            args[0] = StringId.ModeClash.Localize();
                            break;
                        case MultiplayerModeType.Rush:
                            args[0] = StringId.ModeRush.Localize();
                            break;
                        default:
                            throw new ArgumentException("Don't know how to convert MultiplayerModeType to string: " + multiplayerModeType);
                    }
                    result = string.Format(CurrentCulture, result, args);
                    break;
                }
                case StringId.PlayerLevel:
                    // args[0] is an experience total, which is converted to a level number before
                    // formatting.
                    result = string.Format(CurrentCulture, result, Progress.CalculateLevelForExperience((int)args[0]));
                    break;
                case StringId.ControllerName: {
                    // The text is the localized name of the controller id for the given platform.
                    // The table text for ControllerName is not used.
                    var platformType = (PlatformType)args[0];
                    result = string.Format(ControllerIdHelpers.ToStringId(platformType).Localize());
                    break;
                }
                default:
                    // Default path: composite formatting with CurrentCulture over the converted
                    // arguments.
                    result = string.Format(CurrentCulture, result, args);
                    break;
            }

            return result;
        }

        private static string LocalizeActionType(object[] args) {
            // Unboxing needs the exact boxed type, so args[0] must hold a ulong; the value is then
            // cast to ActionType.
            var actionType = (ActionType)(UInt64)args[0];
            var platformInputType = (PlatformType)args[1];
            var stringId = StringId.Unknown;

            // Touch input gets instruction text instead of a sprite tag. Actions other than the
            // three listed throw.
            if (platformInputType == PlatformType.Touch) {
                switch (actionType) {
                    case ActionType.MoveUp:
                        stringId = StringId.TouchInstructionsMoveUp;
                        break;
                    case ActionType.MoveLeft:
                        stringId = StringId.TouchInstructionsMoveUp;
                        break;
                    case ActionType.UIBackAlt:
                        stringId = StringId.TouchInstructionsConfirm;
                        break;
                    default:
                        throw new ArgumentException("Unexpected ActionType: " + actionType);
                }

                return stringId.Localize();
            }

            // Every other input type builds a rich-text sprite tag from a sheet name and a sprite
            // name.
            var addressButtonType = "";
            var addressPlatformType = "";
            var spriteAssetName = "";

            // The button part of the sprite name depends only on the action. Unlisted actions
            // throw.
            switch (actionType) {
                case ActionType.MoveUp:
                    addressButtonType = "Fire";
                    break;
                case ActionType.MoveLeft:
                    addressButtonType = "MoveLeft";
                    break;
                case ActionType.UIConfirm:
                    addressButtonType = "SnapLeft";
                    break;
                case ActionType.UIBackAlt:
                    addressButtonType = "ResetPuzzle";
                    break;
                default:
                    throw new ArgumentException("Unexpected ActionType: " + actionType);
            }

            // Sets the sprite sheet and the sprite-name prefix for the input type. Several inputs
            // share one sheet with different prefixes; for example, inverted layouts reuse their
            // normal sheet with an "Inverted" prefix.
            switch (platformInputType) {
                case PlatformType.KeyboardMouse:
                    spriteAssetName = "Keyboard";
                    addressPlatformType = "Keyboard";
                    break;
                case PlatformType.Gamepad:
                    spriteAssetName = "Xbox";
                    addressPlatformType = "Xbox";
                    break;
                case PlatformType.Touch:
                    spriteAssetName = "Touch";
                    addressPlatformType = "Touch";
                    break;
                case PlatformType.WiiU:
                    spriteAssetName = "WiiU";
                    addressPlatformType = "WiiU";
                    break;
                case PlatformType.WiiUGamepad:
                    spriteAssetName = "WiiU";
                    addressPlatformType = "WiiURemote";
                    break;
                case PlatformType.XboxOne:
                    spriteAssetName = "XboxOne";
                    addressPlatformType = "XboxOne";
                    break;
                case PlatformType.PlayStation4:
                    spriteAssetName = "PS4";
                    addressPlatformType = "PS4";
                    break;
                case PlatformType.PlayStation3:
                    spriteAssetName = "PS3";
                    addressPlatformType = "PS3";
                    break;
                case PlatformType.PlayStationVita:
                    spriteAssetName = "PSVita";
                    addressPlatformType = "PSVita";
                    break;
                case PlatformType.PlayStation4Inverted:
                    spriteAssetName = "PS4";
                    addressPlatformType = "PS4Inverted";
                    break;
                case PlatformType.PlayStation3Inverted:
                    spriteAssetName = "PS3";
                    addressPlatformType = "PS3Inverted";
                    break;
                case PlatformType.PlayStationVitaInverted:
                    spriteAssetName = "PSVita";
                    addressPlatformType = "PSVitaInverted";
                    break;
                case PlatformType.FireTVRemote:
                    spriteAssetName = "FireTV";
                    addressPlatformType = "FireTVRemote";
                    break;
                case PlatformType.FireTVGamepad:
                    spriteAssetName = "FireTV";
                    addressPlatformType = "FireTVController";
                    break;
                case PlatformType.WiiUPro:
                    spriteAssetName = "WiiU";
                    addressPlatformType = "WiiUPro";
                    break;
                case PlatformType.WiiUClassic:
                    spriteAssetName = "WiiU";
                    addressPlatformType = "WiiUClassic";
                    break;
                default:
                    throw new ArgumentException("Unexpected platform input type: " + platformInputType);
            }

            // For example, KeyboardMouse with MoveLeft gives <sprite="KeyboardButtons"
            // name="Keyboard_MoveLeft">.
            return $"<sprite=\"{spriteAssetName}Buttons\" name=\"{addressPlatformType}_{addressButtonType}\">";
        }

        /// <summary>
        /// Flattens one level: items that are object[] are spread in place, and all other items,
        /// null included, are appended as single elements. For example, ArgsMerge(new object[] {5},
        /// "x") gives {5, "x"}. Arrays nested deeper stay as single elements.
        /// </summary>
        static object[] ArgsMerge(params object[] args) {
            foreach (var item in args) {
                // Merges additional items into a single dimension array.
                var itemAsArray = item as object[];
                if (itemAsArray == null) {
                    tempList.Add(item);
                }
                else {
                    foreach (var arrayItem in itemAsArray) {
                        tempList.Add(arrayItem);
                    }
                }
            }
            // The buffer is copied before it is cleared, so the result stays intact while the
            // shared buffer starts empty on the next call.
            var result = tempList.ToArray();
            tempList.Clear();
            return result;
        }

        /// <summary>
        /// Maps each modifier to its how-to title. None maps to the Empty string id, and any other
        /// value throws.
        /// </summary>
        static string ModifierToString(ConfigurationModifier modifier) {
            switch (modifier) {
                case ConfigurationModifier.None:
                    return StringId.Empty.Localize();
                case ConfigurationModifier.Shifter:
                    return StringId.ShifterHowtoTitle.Localize();
                case ConfigurationModifier.Precision:
                    return StringId.PrecisionHowtoTitle.Localize();
                case ConfigurationModifier.Feast:
                    return StringId.FeastHowtoTitle.Localize();
                case ConfigurationModifier.Chaos:
                    return StringId.ChaosHowtoTitle.Localize();
                case ConfigurationModifier.TwoOfaKind:
                    return StringId.TwoOfaKindHowtoTitle.Localize();
                case ConfigurationModifier.ThreeOfaKind:
                    return StringId.ThreeOfaKindHowtoTitle.Localize();
                case ConfigurationModifier.Horde:
                    return StringId.HordeHowtoTitle.Localize();
                case ConfigurationModifier.BeatTheClock:
                    return StringId.BeatTheClockHowtoTitle.Localize();
                case ConfigurationModifier.BadBreak:
                    return StringId.BadBreakHowtoTitle.Localize();
                case ConfigurationModifier.TheZone:
                    return StringId.TheZoneHowtoTitle.Localize();
                case ConfigurationModifier.Bingeing:
                    return StringId.BingeingHowtoTitle.Localize();
                default:
                    throw new ArgumentException("Don't know how to localize modifier: " + modifier);
            }
        }

        /// <summary>
        /// Works in seconds. For example, 754 deciseconds gives totalTime 75.4, milliseconds 15.4
        /// (the seconds within the minute) and minutes 1.256, floored to 1. A value of 123 gives
        /// 12.3 and takes the seconds-only layout.
        /// </summary>
        static string ConvertDecisecondsToString(object[] args) {
            float totalTime = (int) args[0] / 10f;

            float milliseconds = totalTime % 60;
            float minutes = totalTime / 60;

            // Early out for seconds, since we're only tracking tenths.
            if (totalTime < 60) {
                return string.Format(
                    CurrentCulture,
                    LocalizedStrings.Strings[StringId.InGameInterfaceModeTimerSeconds],
                    milliseconds);
            }

            // Early out to minutes.
            // Minutes into hours (overflow rendering) not handled in the last conversion.
            return string.Format(
                CurrentCulture,
                LocalizedStrings.Strings[StringId.InGameInterfaceModeTimerFormatMinutes],
                (int) Math.Floor(minutes),
                milliseconds);
        }

        /// <summary>
        /// A negative id means no mode and yields empty text. Several mode types share one name,
        /// such as Mirage and Calm, and unlisted types throw.
        /// </summary>
        static string ToModeName(int modeId) {
            if (modeId < 0) {
                return StringId.Empty.Localize();
            }

            var modeType = (ModeType) modeId;

            switch (modeType) {
                case ModeType.CollapseHorizontal:
                    return LocalizedStrings.Strings[StringId.ModeMaelstrom];
                case ModeType.Collapse:
                    return LocalizedStrings.Strings[StringId.Mode0CollapseName];
                case ModeType.Focus:
                    return LocalizedStrings.Strings[StringId.ModeFocus];
                case ModeType.Swap:
                    return LocalizedStrings.Strings[StringId.ModeClash];
                case ModeType.Twist:
                    return LocalizedStrings.Strings[StringId.ModeRush];
                case ModeType.Pressure:
                    return LocalizedStrings.Strings[StringId.ModePressure];
                case ModeType.Mirage:
                case ModeType.Calm:
                    return LocalizedStrings.Strings[StringId.ModeBlockMode];
                case ModeType.Frenzy:
                    return LocalizedStrings.Strings[StringId.ConfigEditFrenzy];
                default:
                    throw new ArgumentException("Unexpected mode type");
            }
        }

        /// <summary>
        /// A value of 0 means no story progress and yields empty text. Otherwise hundreds give the
        /// chapter and the remainder plus one gives the level; for example, 205 becomes "2-6".
        /// </summary>
        static string ToLevelId(int furthestStory) {
            if (furthestStory == 0) {
                return StringId.Empty.Localize();
            }

            var chapter = furthestStory / 100;
            var level = furthestStory % 100 + 1;

            return string.Format(CurrentCulture, "{0}-{1}", chapter, level);
        }

        /// <summary>
        /// Shows only the largest nonzero unit, in whole units. For example, 3725 gives hours 1,
        /// 125 gives minutes 2 and 45 gives seconds 45. Seconds are passed as a float, so they
        /// never match the int count check and never pick Zeros or Singles text.
        /// </summary>
        static string ToFriendlyTime(int time) {
            float seconds = time % 60;
            var minutes = time / 60;
            var hours = minutes / 60;

            if (hours > 0) {
                return StringId.FriendlyTimeHours.Localize(hours);
            }
            if (minutes > 0) {
                return StringId.FriendlyTimeMinutes.Localize(minutes);
            }
            return StringId.FriendlyTimeSeconds.Localize(seconds);
        }

        /// <summary>
        /// Localizes each element with no arguments. Any element that is not a StringId throws
        /// NotSupportedException.
        /// </summary>
        static string[] LocalizeArray(object[] elements) {
            var localizedResult = new string[elements.Length];

            for (int index = 0; index < elements.Length; ++index) {
                if (!(elements[index] is StringId)) {
                    throw new NotSupportedException("Can only localize arrays of StringIds: " + elements[index]);
                }
                var element = (StringId)elements[index];
                localizedResult[index] = element.Localize();
            }
            return localizedResult;
        }

        /// <summary>
        /// Reads the table directly instead of going through LocalizeDirect, so a missing entry
        /// throws KeyNotFoundException rather than returning empty text. Unlisted avatar types
        /// throw ArgumentException.
        /// </summary>
        static string Localize(this AvatarType id) {
            var stringId = StringId.Empty;
            switch (id) {
                case AvatarType.Ambient:
                    stringId = StringId.AvatarAmbient;
                    break;
                case AvatarType.Infrared:
                    stringId = StringId.AvatarInfrared;
                    break;
                case AvatarType.RadioWaves:
                    stringId = StringId.AvatarRadioWaves;
                    break;
                case AvatarType.Rainbow:
                    stringId = StringId.AvatarRainbow;
                    break;
                case AvatarType.SolarFlare:
                    stringId = StringId.AvatarSolarFlare;
                    break;
                case AvatarType.Starlight:
                    stringId = StringId.AvatarStarlight;
                    break;
                case AvatarType.Ultraviolet:
                    stringId = StringId.AvatarUltraviolet;
                    break;
                case AvatarType.XRays:
                    stringId = StringId.AvatarXRays;
                    break;
                case AvatarType.TV:
                    stringId = StringId.AvatarTV;
                    break;
                case AvatarType.Night:
                    stringId = StringId.AvatarNight;
                    break;
                case AvatarType.Party:
                    stringId = StringId.AvatarParty;
                    break;
                case AvatarType.Evolution:
                    stringId = StringId.AvatarEvolution;
                    break;
                default:
                    throw new ArgumentException("AvatarType not supported");
            }
            return LocalizedStrings.Strings[stringId];
        }

        /// <summary>
        /// Each color mode maps to its own string id, and any unlisted mode throws.
        /// </summary>
        static string Localize(ColorMode colorMode) {
            switch (colorMode) {
                case ColorMode.Normal:
                    return StringId.ColorModeNormal.Localize();
                case ColorMode.ColorBlindMode1:
                    return StringId.ColorModeColorBlindMode1.Localize();
                case ColorMode.ColorBlindMode2:
                    return StringId.ColorModeColorBlindMode2.Localize();
                default:
                    throw new ArgumentException("ColorMode not supported");
            }
        }

        /// <summary>
        /// Groups services that share one network text variant. The result's integer value indexes
        /// PlatformNetworkSpecific in LocalizeDirect, and unlisted services map to None.
        /// </summary>
        static PlatformNetworkType ToNetworkType(this PlatformServicesType platformServicesType) {
            switch (platformServicesType) {
                case PlatformServicesType.FacebookOculus:
                    return PlatformNetworkType.FacebookOculus;
                case PlatformServicesType.GooglePlayGames:
                    return PlatformNetworkType.GooglePlayGames;
                case PlatformServicesType.Steam:
                    return PlatformNetworkType.Steam;
                case PlatformServicesType.PlayStation3:
                case PlatformServicesType.PlayStation4:
                case PlatformServicesType.NintendoWiiU:
                    return PlatformNetworkType.PlayStation3_4_WiiUCommon;
                case PlatformServicesType.PlayStationVita:
                case PlatformServicesType.PlayStation4Instant:
                case PlatformServicesType.PlayStation3Instant:
                    return PlatformNetworkType.PlaystationVitaCommon;
                case PlatformServicesType.Xbox360:
                case PlatformServicesType.XboxOGDownload:
                case PlatformServicesType.XboxOneDownload:
                    return PlatformNetworkType.XBLiveCommon;
                case PlatformServicesType.Android:
                    return PlatformNetworkType.Android;
                case PlatformServicesType.IOS:
                case PlatformServicesType.IOSFacebook:
                case PlatformServicesType.IOSGameCenter:
                case PlatformServicesType.IOSGooglePlayGames:
                case PlatformServicesType.IOSN3DS:
                    return PlatformNetworkType.IOSCommon;
                default:
                    return PlatformNetworkType.None;
            }
        }
    }
}
