using System.Text;

namespace EldeLio.Utils
{

    /// <summary>
    /// 
    /// For Xamarin, HTML Labels use a set of tags specific to the control:
    /// https://developer.xamarin.com/api/property/Xamarin.Forms.Label.Text/
    /// 
    /// "To enable interpretation of HTML-formatted text, set the TextType property to TextType.Html." 
    /// 
    /// The HTML tags and attributes supported by every platform contain: <br>, <p>, <b>, <i>, <u>, <strong>, <small>, <em>, <sub>, <sup> and <span> with the style, 
    /// font and color attributes. Although this limited set may be extended in the future, it's a good idea to test HTML strings against multiple renderers. 
    /// </summary>
    public static class HtmlLabelUtils
    {
        /// <summary>
        /// HTML collapses ordinary spaces, so each indent level adds two non-breaking spaces.
        /// </summary>
        private const string Indent = "&nbsp;&nbsp;";

        public enum LineStyle
        {
            Normal,
            Success,
            Warning,
            Error,
            h1,
            h2,
            h3,
            h4,
            Bold,
            Small
        }

        /// <summary>
        /// A null builder is ignored. Line text is appended as given, so markup inside it is
        /// interpreted.
        /// </summary>
        public static void AddLine(StringBuilder sb, string line, int indent = 0, LineStyle lineStyle = LineStyle.Normal)
        {
            if (sb == null)
            {
                return;
            }
            // The separator goes only between lines, so the first line carries no leading break.
            if (sb.Length > 0)
            {
                sb.Append("<br/>");
            }

            // Opening tags here must mirror the closing switch below. Normal gets neither.
            switch (lineStyle)
            {
                case LineStyle.Success:
                    sb.Append("<font color=\"#008800\">");
                    break;
                case LineStyle.Warning:
                    sb.Append("<font color=\"#000088\">");
                    break;
                case LineStyle.Error:
                    sb.Append("<font color=\"#FF0000\">");
                    break;
                case LineStyle.h1:
                    sb.Append("<h1>");
                    break;
                case LineStyle.h2:
                    sb.Append("<h2>");
                    break;
                case LineStyle.h3:
                    sb.Append("<h3>");
                    break;
                case LineStyle.h4:
                    sb.Append("<h4>");
                    break;
                case LineStyle.Bold:
                    sb.Append("<b>");
                    break;
                case LineStyle.Small:
                    sb.Append("<small>");
                    break;
            }

            // Indentation goes inside the style tag, so it takes the line's formatting.
            if (indent > 0)
            {
                for (int n = 0; n < indent; n++)
                {
                    sb.Append(Indent);
                }
            }

            sb.Append(line);
            // Closes the tag opened by the first switch for the same lineStyle.
            switch (lineStyle)
            {
                case LineStyle.Success:
                case LineStyle.Warning:
                case LineStyle.Error:
                    sb.Append("</font>");
                    break;
                case LineStyle.h1:
                    sb.Append("</h1>");
                    break;
                case LineStyle.h2:
                    sb.Append("</h2>");
                    break;
                case LineStyle.h3:
                    sb.Append("</h3>");
                    break;
                case LineStyle.h4:
                    sb.Append("</h4>");
                    break;
                case LineStyle.Bold:
                    sb.Append("</b>");
                    break;
                case LineStyle.Small:
                    sb.Append("</small>");
                    break;
            }
        }

        /// <summary>
        /// added a line with a value like: Line = Value
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="line"></param>
        public static void AddLineWithValue(StringBuilder sb, string line, object value, int indent = 0, LineStyle lineStyle = LineStyle.Normal)
        {
            if (sb != null)
            {
                // A null value is shown as "(null)". Other values are turned into text by string
                // concatenation.
                line = line + ": " + (value ?? "(null)");
                AddLine(sb, line, indent, lineStyle);
            }
        }

        /// <summary>
        /// adds an empty line
        /// </summary>
        /// <param name="sb"></param>
        public static void AddEmptyLine(StringBuilder sb)
        {
            // Appended even to an empty builder. A following AddLine adds its own break as well,
            // giving a blank line.
            sb?.Append("<br/>");
        }

        /// <summary>
        /// adds a separator (Line)
        /// </summary>
        /// <param name="sb"></param>
        public static void AddSeparator(StringBuilder sb)
        {
            sb?.Append("<hr/>");
        }
    }
}
