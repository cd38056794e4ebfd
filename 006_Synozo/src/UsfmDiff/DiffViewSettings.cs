using System;
using System.Text;
using Utilities;

namespace Synozo.UsfmDiff
{
    /// <summary>This class represents the view settings for the diffed CrpText window.</summary>
    public sealed class DiffViewSettings
    {
        /// <summary>Indicates how the changes should be displayed.</summary>
        public readonly DiffChangeStyle DiffChangeStyle;

        /// <summary>
        /// Indicate whether to use two different styles to represent differences
        /// (one for added text, one for deleted text). This is ignored when
        /// DiffChangeStyle is set to UnderlineStrikethrough.
        /// </summary>
        public readonly bool IsTwoPane;

        /// <summary>
        /// Indicate whether to do a (HTML) line break after every HTML div tag (USFM chapter or paragraph break).
        /// </summary>
        public readonly bool IsDoubleSpaced;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiffViewSettings"/> class.
        /// </summary>
        /// <param name="settingsString">The string (created from ToString()), representing
        /// all the settings.</param>
        public DiffViewSettings(string settingsString)
        {
            // The format is three parts separated by '|', in the order written by ToString. A null
            // string throws here.
            var settings = settingsString.Split('|');
            // Fewer than three parts leaves the fields at their C# defaults: the first
            // DiffChangeStyle value, false and false.
            if (settings.Length < 3)
                return; // Defaults

            DiffChangeStyle = EnumUtils.ParseString<DiffChangeStyle>(settings[0]);
            // An unparsable flag leaves the field false, because TryParse writes false when it
            // fails.
            bool.TryParse(settings[1], out IsTwoPane);
            bool.TryParse(settings[2], out IsDoubleSpaced);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiffViewSettings"/> instance with
        /// the specified settings.
        /// </summary>
        /// <param name="diffChangeStyle"><see cref="DiffChangeStyle"/></param>
        /// <param name="isTwoPane"><see cref="IsTwoPane"/></param>
        /// <param name="isDoubleSpaced"><see cref="IsDoubleSpaced"/></param>
        public DiffViewSettings(DiffChangeStyle diffChangeStyle, bool isTwoPane, bool isDoubleSpaced)
        {
            DiffChangeStyle = diffChangeStyle;
            IsTwoPane = isTwoPane;
            IsDoubleSpaced = isDoubleSpaced;
        }

        /// <summary>
        /// Constructs a string which can be parsed by the constructor to recreate an
        /// identical <see cref="DiffViewSettings"/> instance.
        /// </summary>
        /// <returns>The string representation of the diff view settings.</returns>
        public override string ToString()
        {
            var builder = new StringBuilder();
            // The enum name and bool.ToString ("True"/"False") are written so the string
            // constructor can parse them back.
            builder.Append(DiffChangeStyle).Append("|");
            builder.Append(IsTwoPane).Append("|");
            builder.Append(IsDoubleSpaced);
            return builder.ToString();
        }
    }
}
