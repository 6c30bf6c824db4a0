/*
 * Wraps Debug.Log to print rich-text colored messages whose header names the calling object. Info,
 * Warning and Error print only when GameManager.Main exists and reports a dev build, while Editor
 * prints regardless. Info gets its color from HeaderColor, which maps a Log.Color or Log.Source
 * through the two tables to a hex string. The other three methods use fixed colors. All four
 * methods build their output in OutputMessage.
 */
using System.Collections.Generic;
using UnityEngine;

namespace polymorphic
{
    public class Log
    {
        private const Color defaultColor = Color.White;
        private const Source defaultSource = Source.Generic;

        /// <summary>
        /// Gives each Source the color its Info headers use when no explicit color is passed. Every
        /// Source member has an entry, so the lookup in HeaderColor cannot miss.
        /// </summary>
        private static readonly Dictionary<Source, Color> logSourceColors = new Dictionary<Source, Color>
        {
            { Source.Audio, Color.Tan },
            { Source.Event, Color.Sky },
            { Source.Generic, Color.White },
            { Source.Interaction, Color.Green },
            { Source.Level, Color.Blue },
            { Source.Listener, Color.Yellow },
            { Source.Logic, Color.Cream },
            { Source.Player, Color.Pink },
            { Source.Puzzle, Color.Magenta },
            { Source.System, Color.Lime },
            { Source.Test, Color.Maroon },
            { Source.UI, Color.Lavender },
        };

        private static readonly Dictionary<Color, string> logColors = new Dictionary<Color, string>
        {
            { Color.Black, "#000000" },
            { Color.Blue, "#5474fd" },
            { Color.Brown, "#371f00" },
            { Color.Charcoal, "#2a2a2a" },
            { Color.Cream, "#feef87" },
            { Color.Cyan, "#18c4cf" },
            { Color.Forest, "#063d06" },
            { Color.Green, "#00a304" },
            { Color.Grey, "#dcdcdc" },
            { Color.Lavender, "#c38dfb" },
            { Color.Lime, "#9df16b" },
            { Color.Magenta, "#dd087b" },
            { Color.Maroon, "#591923" },
            { Color.Orange, "#ff7f01" },
            { Color.Pink, "#ff81c5" },
            { Color.Purple, "#540497" },
            { Color.Red, "#eb172b" },
            { Color.Seafoam, "#a0faca" },
            { Color.Sky, "#9dfffe" },
            { Color.Tan, "#dbad68" },
            { Color.White, "#ffffff" },
            { Color.Yellow, "#f5dd12" },
        };

        /// <summary>
        /// Prints a message with an italicized header, colored by the given color or else by the source. Use for most debug logs.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="message"></param>
        /// <param name="src"></param>
        /// <param name="color"></param>
        public static void Info(UnityEngine.Object context, string message, Source src = Source.Generic, Color color = Color.White)
        {
            // Returns before any formatting when there is no GameManager or it is not a dev build,
            // so release builds print nothing.
            if (GameManager.Main == null || !GameManager.Main.IsDevBuild) return;

            OutputMessage(context, message, HeaderColor(color, src), LogLevel.Info);
        }

        public static void Warning(UnityEngine.Object context, string message)
        {
            if (GameManager.Main == null || !GameManager.Main.IsDevBuild) return;
            OutputMessage(context, message, logColors[Color.Orange], LogLevel.Warning);
        }

        public static void Error(UnityEngine.Object context, string message)
        {
            if (GameManager.Main == null || !GameManager.Main.IsDevBuild) return;
            OutputMessage(context, message, logColors[Color.Red], LogLevel.Error);
        }

        /// <summary>
        /// Outputs logs from editor tooling.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        public static void Editor(LogLevel level, string message)
        {
            // Prints in brown using the Info format with no context object, so the header becomes
            // "Info > ", and no dev-build check applies.
            OutputMessage(null, message, logColors[Color.Brown], LogLevel.Info);
        }

        private static void OutputMessage(Object context, string message, string color, LogLevel level)
        {
            // For a MonoBehaviour, the header is its type name without the "polymorphic." prefix
            // plus its GameObject's name; a SettingsMenu on "Settings" gives "SettingsMenu |
            // Settings > ". Another non-null Object uses its own name. With no context, Info gets
            // "Info > " and the others get " > ".
            string header = context is MonoBehaviour ? context.GetType().ToString()?.Replace("polymorphic.", "") + " | " + ((MonoBehaviour)context).gameObject.name + " > " : context != null ? context.GetType().ToString()?.Replace("polymorphic.", "") + " | " + context.name + " > " : level == LogLevel.Info ? "Info > " : level == LogLevel.Warning ? " > " : level == LogLevel.Error ? " > " : "Message > ";

            switch (level)
            {
                case LogLevel.Info:
                    // Info headers are italic. The context argument lets the console select that
                    // object when the entry is clicked.
                    Debug.Log("<color=" + color + "><i>" + header + "</i></color>" + message, context);
                    break;
                case LogLevel.Warning:
                    // Warning and Error headers are bold and prefixed with WARNING or ERROR.
                    Debug.Log("<color=" + color + "><b>WARNING " + header + "</b></color>" + message, context);
                    break;
                case LogLevel.Error:
                    Debug.Log("<color=" + color + "><b>ERROR " + header + "</b></color>" + message, context);
                    break;
            }
        }

        // Helper Functions
        private static string HeaderColor(Color logColor, Source logSource)
        {
            // An explicit non-white color wins, then the source's color, then white. For example,
            // White with Source.Puzzle gives Magenta ("#dd087b"), while Orange with Source.Puzzle
            // gives "#ff7f01".
            if (logColor != Color.White) return logColors[logColor];
            if (logSource != Source.Generic) return logColors[logSourceColors[logSource]];
            return logColors[Color.White];
        }

        // Custom Logging ENUMs
        public enum LogLevel
        {
            Info, Warning, Error
        }

        /// <summary>
        /// This is the class's own palette, not UnityEngine.Color; inside Log, the name Color
        /// resolves to this enum.
        /// </summary>
        public enum Color
        {
            Black, Blue, Brown, Charcoal, Cream, Cyan, Forest, Green, Grey, Lavender, Lime, Magenta, Maroon, Orange, Pink, Purple, Red, Seafoam, Sky, Tan, White, Yellow
        }

        public enum Source
        {
            Audio, Event, Generic, Interaction, Level, Listener, Logic, Player, Puzzle, System, Test, UI
        }
    }
}
